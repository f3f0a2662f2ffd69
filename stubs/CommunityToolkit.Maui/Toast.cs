// Stand-in for CommunityToolkit.Maui's toast (Toast.Make(...).Show()): the toast is written to the console,
// where the platform stand-in shows the app.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IAlert
    {
        Task Show(CancellationToken token = default);
    }

    public interface IToast : IAlert
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; private init; } = string.Empty;
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        /// <summary>
        /// Show here prints only Text and ignores Duration and TextSize, which the toolkit's toast
        /// uses for display time and size.
        /// </summary>
        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Console.Out.WriteLine($"toast: {Text}");
            return Task.CompletedTask;
        }
    }
}
