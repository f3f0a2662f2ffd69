// Stands in for the MAUI platform's image (Microsoft.Maui.Graphics.Platform.PlatformImage): a device decodes,
// resizes and saves it natively, the plain build has no such code. Here SkiaSharp does it for the members the app
// calls (Width, Height, Resize, Save).
using HarmonyLib;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;

namespace MauiPlatform;

static class Images
{
    static bool patched;

    public static void Install()
    {
        if (patched) return;
        var harmony = new Harmony("MauiPlatform.Images");
        var type = typeof(PlatformImage);
        harmony.Patch(AccessTools.PropertyGetter(type, nameof(PlatformImage.Width)), new HarmonyMethod(typeof(Images), nameof(Width)));
        harmony.Patch(AccessTools.PropertyGetter(type, nameof(PlatformImage.Height)), new HarmonyMethod(typeof(Images), nameof(Height)));
        harmony.Patch(AccessTools.Method(type, nameof(PlatformImage.Resize)), new HarmonyMethod(typeof(Images), nameof(Resize)));
        harmony.Patch(AccessTools.Method(type, nameof(PlatformImage.Save)), new HarmonyMethod(typeof(Images), nameof(Save)));
        patched = true;
    }

    static SKBitmap Decode(PlatformImage image) => SKBitmap.Decode(image.Bytes);

    static bool Width(PlatformImage __instance, ref float __result)
    {
        using var codec = SKCodec.Create(new SKMemoryStream(__instance.Bytes));
        __result = codec.Info.Width;
        return false;
    }

    static bool Height(PlatformImage __instance, ref float __result)
    {
        using var codec = SKCodec.Create(new SKMemoryStream(__instance.Bytes));
        __result = codec.Info.Height;
        return false;
    }

    static bool Resize(PlatformImage __instance, float width, float height, ResizeMode resizeMode, ref Microsoft.Maui.Graphics.IImage __result)
    {
        using var bitmap = Decode(__instance);
        float scaleX = width / bitmap.Width, scaleY = height / bitmap.Height;
        if (resizeMode != ResizeMode.Stretch)
            scaleX = scaleY = resizeMode == ResizeMode.Fit ? Math.Min(scaleX, scaleY) : Math.Max(scaleX, scaleY);
        var size = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scaleX)), Math.Max(1, (int)(bitmap.Height * scaleY)));
        using var resized = bitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear));
        using var png = resized.Encode(SKEncodedImageFormat.Png, 100);
        __result = new PlatformImage(png.ToArray(), ImageFormat.Png);
        return false;
    }

    static bool Save(PlatformImage __instance, Stream stream, ImageFormat format, float quality)
    {
        using var bitmap = Decode(__instance);
        var encoded = format switch
        {
            ImageFormat.Jpeg => SKEncodedImageFormat.Jpeg,
            ImageFormat.Gif => SKEncodedImageFormat.Gif,
            ImageFormat.Bmp => SKEncodedImageFormat.Bmp,
            _ => SKEncodedImageFormat.Png,
        };
        using var data = bitmap.Encode(encoded, (int)(quality * 100));
        data.SaveTo(stream);
        return false;
    }
}
