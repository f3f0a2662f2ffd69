// Stands in for the MAUI platform's image (Microsoft.Maui.Graphics.Platform.PlatformImage): the portable build keeps
// the picked image's bytes but cannot measure, resize or re-encode them, which each device's build does; here SkiaSharp
// does it, in place (Harmony), as the app calls it: its size, a resize that fits the given box, a save as JPEG or PNG.
using HarmonyLib;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;

namespace MauiPlatform;

static class Images
{
    public static void Patch(Harmony harmony)
    {
        var type = typeof(PlatformImage);
        harmony.Patch(AccessTools.PropertyGetter(type, nameof(PlatformImage.Width)), new HarmonyMethod(typeof(Images), nameof(Width)));
        harmony.Patch(AccessTools.PropertyGetter(type, nameof(PlatformImage.Height)), new HarmonyMethod(typeof(Images), nameof(Height)));
        harmony.Patch(AccessTools.Method(type, nameof(PlatformImage.Resize)), new HarmonyMethod(typeof(Images), nameof(Resize)));
        harmony.Patch(AccessTools.Method(type, nameof(PlatformImage.Save)), new HarmonyMethod(typeof(Images), nameof(Save)));
    }

    static bool Width(PlatformImage __instance, ref float __result)
    {
        using var bitmap = SKBitmap.Decode(__instance.Bytes);
        __result = bitmap.Width;
        return false;
    }

    static bool Height(PlatformImage __instance, ref float __result)
    {
        using var bitmap = SKBitmap.Decode(__instance.Bytes);
        __result = bitmap.Height;
        return false;
    }

    static bool Resize(PlatformImage __instance, float width, float height, ref Microsoft.Maui.Graphics.IImage __result)
    {
        using var bitmap = SKBitmap.Decode(__instance.Bytes);
        var scale = Math.Min(width / bitmap.Width, height / bitmap.Height);
        var size = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
        using var resized = bitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear));
        using var data = resized.Encode(SKEncodedImageFormat.Png, 100);
        __result = new PlatformImage(data.ToArray(), ImageFormat.Png);
        return false;
    }

    static bool Save(PlatformImage __instance, Stream stream, ImageFormat format, float quality)
    {
        using var bitmap = SKBitmap.Decode(__instance.Bytes);
        bitmap.Encode(stream, format == ImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, (int)(quality * 100));
        return false;
    }
}
