// Stand-in for UraniumUI's set-up call (UseUraniumUI): its controls are plain MAUI views, so nothing needs
// registering.
namespace UraniumUI;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseUraniumUI(this MauiAppBuilder builder) => builder;
}
