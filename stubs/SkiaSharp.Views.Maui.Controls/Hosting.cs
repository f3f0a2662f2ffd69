// Stand-in for SkiaSharp.Views.Maui.Controls' set-up call (UseSkiaSharp): the app draws on no SkiaSharp view,
// so nothing needs registering.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
