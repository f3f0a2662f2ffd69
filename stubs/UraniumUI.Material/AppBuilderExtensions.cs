// Stand-in for UraniumUI.Material's set-up call (UseUraniumUIMaterial): its fields are plain MAUI views, so
// nothing needs registering.
[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Controls")]

namespace UraniumUI;

public static class MaterialAppBuilderExtensions
{
    public static MauiAppBuilder UseUraniumUIMaterial(this MauiAppBuilder builder) => builder;
}
