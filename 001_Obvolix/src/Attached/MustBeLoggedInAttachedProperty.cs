/*
 * Attached IsRequired property that gates a Button, ImageButton or TapGestureRecognizer on
 * ApiRouterService's authentication state. For buttons, it adds a Clicked handler that opens the
 * login flow for unauthenticated users and wraps the existing Command so it runs only when
 * authenticated. For tap gestures, it replaces the command with one that either runs the original
 * or opens login. The login flow shows a long toast and then pushes a page built from LoginView
 * onto Shell navigation.
 */
using System.Windows.Input;
using Obvolix.Services;
using Obvolix.Views;

namespace Obvolix.Attached;

public static class MustBeLoggedInAttachedProperty
{
    public static readonly BindableProperty IsRequiredProperty =
        BindableProperty.CreateAttached(
            "IsRequired",
            typeof(bool),
            typeof(MustBeLoggedInAttachedProperty),
            defaultValue: false,
            propertyChanged: OnIsRequiredChanged);

    public static bool GetIsRequired(BindableObject view) =>
        (bool)view.GetValue(IsRequiredProperty);

    public static void SetIsRequired(BindableObject view, bool value) =>
        view.SetValue(IsRequiredProperty, value);

    private static void OnIsRequiredChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var isRequired = (bool)newValue;

        if (bindable is Button button)
        {
            // Removing before adding keeps repeated true assignments from attaching the handler
            // twice.
            button.Clicked -= OnButtonClicked;
            if (isRequired)
                button.Clicked += OnButtonClicked;
            // Only the Command that is present when IsRequired changes gets wrapped.
            if (isRequired && button.Command != null)
                button.Command = GuardCommand(button.Command);
        }
        else if (bindable is ImageButton imageButton)
        {
            imageButton.Clicked -= OnButtonClicked;
            if (isRequired)
                imageButton.Clicked += OnButtonClicked;
            if (isRequired && imageButton.Command != null)
                imageButton.Command = GuardCommand(imageButton.Command);
        }
        else if (bindable is TapGestureRecognizer tapGesture)
        {
            // A gesture has no Clicked event, so the check lives inside the replacement command.
            if (isRequired)
                WrapGestureCommand(tapGesture);
        }
    }

    private static async void OnButtonClicked(object? sender, EventArgs e)
    {
        bool isLoggedIn = CheckUserAuthenticationStatus();
        if (!isLoggedIn)
        {
            if (e is System.ComponentModel.HandledEventArgs handledArgs)
                handledArgs.Handled = true;

            await openLoginView();
        }
    }

    private static ICommand GuardCommand(ICommand originalCommand)
    {
        var guarded = new Command(
            parameter =>
            {
                // CanExecute is checked again at execution time, because the state may have
                // changed since the button was enabled.
                if (CheckUserAuthenticationStatus() && originalCommand.CanExecute(parameter))
                    originalCommand.Execute(parameter);
            },
            parameter => originalCommand.CanExecute(parameter));
        // Forwarding CanExecuteChanged keeps the button's enabled state in step with the original
        // command.
        originalCommand.CanExecuteChanged += (s, a) => guarded.ChangeCanExecute();
        return guarded;
    }

    private static void WrapGestureCommand(TapGestureRecognizer gesture)
    {
        var originalCommand = gesture.Command;

        gesture.Command = new Command(async (parameter) =>
        {
            bool isLoggedIn = CheckUserAuthenticationStatus();
            if (isLoggedIn)
            {
                if (originalCommand != null && originalCommand.CanExecute(parameter))
                    originalCommand.Execute(parameter);
            }
            else
            {
                await openLoginView();
            }
        }, (parameter) =>
        {
            // With no original command, CanExecute is true, so taps still reach the login check.
            return originalCommand?.CanExecute(parameter) ?? true;
        });
    }

    private static async Task openLoginView()
    {
        var toast = CommunityToolkit.Maui.Alerts.Toast.Make(
            "يجب عليكم تسجيل الدخول لاستعمال هذه الخاصية",
            CommunityToolkit.Maui.Core.ToastDuration.Long,
            14);

        await toast.Show();
        await Shell.Current.Navigation.PushAsync(Tools.GeneratePageFromView(new LoginView(), ""));
    }

    private static bool CheckUserAuthenticationStatus() => 
        ApiRouterService.Instance.IsAuthenticated();
}
