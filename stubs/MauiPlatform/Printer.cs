// Stands in for the printer of the MAUI platform (a device this machine lacks). The PDF viewer's print service renders
// the pages of a print job and hands them over as a folder of page images put into the printer's folder (Printer, in
// the app's cache folder); the printer takes each job as it arrives and the screen text shows its pages.
using SkiaSharp;

namespace MauiPlatform;

sealed class Printer : IDisposable
{
    readonly FileSystemWatcher watcher;

    public Printer(PlatformHost host, string cacheDirectory)
    {
        watcher = new FileSystemWatcher(Directory.CreateDirectory(Path.Combine(cacheDirectory, "Printer")).FullName);
        // A job arrives under its own name once its pages are all rendered.
        watcher.Renamed += (_, e) =>
        {
            if (!Directory.Exists(e.FullPath)) return;
            var pages = Directory.GetFiles(e.FullPath, "page-*.png").OrderBy(p => int.Parse(Path.GetFileNameWithoutExtension(p)[5..])).ToList();
            foreach (var page in pages)
            {
                var image = SKBitmap.DecodeBounds(page);
                host.Notice($"printed: {Path.GetFileNameWithoutExtension(page).Replace('-', ' ')} of {pages.Count} (image {image.Width}x{image.Height}, job {e.Name})");
            }
        };
        watcher.EnableRaisingEvents = true;
    }

    public void Dispose() => watcher.Dispose();
}
