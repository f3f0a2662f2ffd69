// Stands in for Syncfusion.Maui.Core.Dialogs' DialogBase: a modal dialog (title, close button, body, footer buttons)
// laid over a dimmed backdrop. It is compiled with the viewer, not in the Core stand-in, because its buttons are the
// viewer's own MaterialButton and MaterialTextButton, which are internal to this assembly.
namespace Syncfusion.Maui.Core.Dialogs
{
    using Microsoft.Maui.Controls.Shapes;
    using Syncfusion.Maui.PdfViewer;

    /// <summary>
    /// A dialog is open while it is in the view tree; its owner adds it to show it and removes it when the dialog asks
    /// to close.
    /// </summary>
    internal class DialogBase : ContentView
    {
        private readonly VerticalStackLayout body = new VerticalStackLayout();
        private readonly HorizontalStackLayout footer = new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.End };

        internal DialogBase()
        {
            this.Name = this.GetType().Name;
            this.TitleLabel = new Label
            {
                FontSize = 20,
                FontAutoScalingEnabled = false,
                VerticalTextAlignment = TextAlignment.Center,
                AutomationId = this.Name + "Title",
            };
            this.CloseButton = new MaterialIconButton
            {
                Text = "\uE70B",
                FontAutoScalingEnabled = false,
                NormalFontSize = 24,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 20,
                AutomationId = this.Name + "CloseButton",
            };
            this.CloseButton.Clicked += this.CloseButton_Clicked;

            var header = new Grid();
            header.Add(this.TitleLabel);
            header.Add(this.CloseButton);
            this.Dialog = new Grid
            {
                RowSpacing = 16,
                Padding = new Thickness(24),
                BackgroundColor = Colors.White,
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            };
            this.Dialog.Add(header, 0, 0);
            this.Dialog.Add(this.body, 0, 1);
            this.Dialog.Add(this.footer, 0, 2);
            this.BackgroundContent = new Border
            {
                Content = this.Dialog,
                StrokeThickness = 1,
                Stroke = Colors.Transparent,
                StrokeShape = new RoundRectangle { CornerRadius = 28 },
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            this.Content = new Grid
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 82),
                Children = { this.BackgroundContent },
            };
        }

        /// <summary>
        /// Occurs when the dialog asks its owner to close it.
        /// </summary>
        internal event EventHandler? CloseRequested;

        /// <summary>
        /// Gets or sets whether any dialog is shown over the viewer.
        /// </summary>
        internal static bool IsAnyDialogOpen { get; set; }

        /// <summary>
        /// Gets whether the dialog is shown, that is, in the view tree.
        /// </summary>
        internal bool IsOpen => this.Parent != null;

        /// <summary>
        /// Gets or sets the name the automation ids of the dialog's parts start with.
        /// </summary>
        internal string Name { get; set; }

        internal string Title
        {
            get => this.TitleLabel.Text;
            set => this.TitleLabel.Text = value;
        }

        internal Label TitleLabel { get; }

        internal MaterialButton CloseButton { get; private set; }

        /// <summary>
        /// Gets the dialog's panel: the header (title and close button) first, then the body and the footer.
        /// </summary>
        internal Grid Dialog { get; }

        /// <summary>
        /// Gets the border around the panel.
        /// </summary>
        internal Border BackgroundContent { get; }

        internal void AddBody(View view)
        {
            this.body.Children.Add(view);
        }

        /// <summary>
        /// Puts the buttons at the end of the footer, in order.
        /// </summary>
        internal void AddFooterOptions(List<MaterialButton> buttons, Thickness margin = default)
        {
            this.footer.Margin = margin;
            foreach (var button in buttons)
            {
                this.footer.Children.Add(button);
            }
        }

        /// <summary>
        /// Creates a flat text button for the footer.
        /// </summary>
        internal MaterialButton CreateTextButton(string text)
        {
            return new MaterialTextButton
            {
                Text = text,
                FontSize = 14,
                AutomationId = this.Name + text.Replace(" ", string.Empty) + "Button",
            };
        }

        /// <summary>
        /// Resets the hover or pressed look of the button that closes the dialog, as it goes.
        /// </summary>
        internal void ResetButtonStyleOnClose(object? button)
        {
            (button as MaterialButton)?.ResetStyleOnDisappearing();
        }

        /// <summary>
        /// Closes the dialog: <see cref="OnClose"/> runs, then the owner is asked to remove it.
        /// </summary>
        internal void Close()
        {
            this.OnClose();
        }

        internal void DisposeItem()
        {
            this.CloseButton.Clicked -= this.CloseButton_Clicked;
            this.CloseRequested = null;
        }

        /// <summary>
        /// Asks the owner to close the dialog; a dialog that resets its content on close does so before calling this.
        /// </summary>
        protected virtual void OnClose()
        {
            this.CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void CloseButton_Clicked(object? sender, EventArgs e)
        {
            this.ResetButtonStyleOnClose(sender);
            this.Close();
        }
    }
}
