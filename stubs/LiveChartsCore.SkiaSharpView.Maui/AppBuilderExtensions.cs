// Stand-in for LiveChartsCore.SkiaSharpView.Maui's set-up call (UseLiveCharts): it configures LiveCharts to
// draw with SkiaSharp (the served LiveChartsCore.SkiaSharpView); the app shows no chart view.
namespace LiveChartsCore.SkiaSharpView.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseLiveCharts(this MauiAppBuilder builder)
    {
        LiveCharts.Configure(config => config.AddSkiaSharp().AddDefaultMappers());
        return builder;
    }
}
