// Stand-in for CommunityToolkit.Maui's set-up call (UseMauiCommunityToolkit).
using CommunityToolkit.Maui.Storage;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>Registers the toolkit's services (the file saver) and returns the builder.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton(FileSaver.Default);
        return builder;
    }
}
