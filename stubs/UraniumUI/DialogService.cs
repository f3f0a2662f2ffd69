// Stand-in for UraniumUI.Dialogs' IDialogService (DisplayProgressAsync): the progress is shown as a modal
// page with the title, the message and a running indicator, closed when the returned handle is disposed.
namespace UraniumUI.Dialogs;

/// <summary>
/// Only DisplayProgressAsync is declared in this stub, unlike UraniumUI's IDialogService, which
/// also offers confirmation and prompt dialogs.
/// </summary>
public interface IDialogService
{
    Task<IDisposable> DisplayProgressAsync(string title, string message);
}

public class DefaultDialogService : IDialogService
{
    public async Task<IDisposable> DisplayProgressAsync(string title, string message)
    {
        var page = new ContentPage
        {
            Title = title,
            Content = new VerticalStackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children =
                {
                    new Label { Text = title, FontAttributes = FontAttributes.Bold },
                    new Label { Text = message },
                    new ActivityIndicator { IsRunning = true }
                }
            }
        };
        var navigation = (Shell.Current ?? Application.Current?.Windows.FirstOrDefault()?.Page)?.Navigation
            ?? throw new InvalidOperationException("No page is shown to put the progress on.");
        await navigation.PushModalAsync(page);
        return new Progress(navigation, page);
    }

    private sealed class Progress(INavigation navigation, ContentPage page) : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            page.Dispatcher.Dispatch(async () =>
            {
                if (navigation.ModalStack.LastOrDefault() == page)
                    await navigation.PopModalAsync();
            });
        }
    }
}
