// Stand-in for the PancakeView package's set-up call (UsePancakeViewCompat): the app uses no PancakeView, so
// nothing needs registering.
namespace PancakeView;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UsePancakeViewCompat(this MauiAppBuilder builder) => builder;
}
