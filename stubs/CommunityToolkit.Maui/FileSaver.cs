// Stand-in for CommunityToolkit.Maui.Storage's FileSaver: there is no save dialog, so the file is written to
// the user's Documents folder and its path is returned.
namespace CommunityToolkit.Maui.Storage;

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public sealed class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
        var path = Path.Combine(folder, fileName);
        await using (var file = File.Create(path))
            await stream.CopyToAsync(file, cancellationToken);
        return new FileSaverResult(path, null);
    }
}
