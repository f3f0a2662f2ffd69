// Stand-in for Syncfusion.Maui.Core's set-up call (ConfigureSyncfusionCore): the stand-in controls are plain
// MAUI views, so nothing needs registering.
namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}
