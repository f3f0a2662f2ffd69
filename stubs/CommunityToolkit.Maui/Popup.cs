// Stand-in for CommunityToolkit.Maui's Popup and ShowPopupAsync: the popup is shown as a modal page holding
// it, and ShowPopupAsync completes with the result given to CloseAsync.
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        internal TaskCompletionSource<object?>? Closed;
        internal ContentPage? Host;

        /// <summary>Closes the popup; the ShowPopupAsync that opened it completes with <paramref name="result"/>.</summary>
        public async Task CloseAsync(object? result = null, CancellationToken token = default)
        {
            if (Host is { } host)
            {
                Host = null;
                if (host.Navigation.ModalStack.Contains(host))
                    await host.Navigation.PopModalAsync().WaitAsync(token);
                host.Content = null;
            }
            Closed?.TrySetResult(result);
        }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
        public static async Task<object?> ShowPopupAsync(this Page page, Popup popup, CancellationToken token = default)
        {
            var host = new ContentPage { Content = popup };
            popup.Closed = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
            popup.Host = host;
            await page.Navigation.PushModalAsync(host);
            return await popup.Closed.Task.WaitAsync(token);
        }
    }
}
