using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Dialogs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The colours of the text and buttons of the viewer's message dialogs.
    /// </summary>
    internal class MessageDialogThemeSettings
    {
        internal Color MessageTextColor { get; set; } = Color.FromRgb(73, 69, 79);

        internal Color ButtonTextColor { get; set; } = Color.FromRgb(103, 80, 164);

        internal Color ButtonHoverBackgroundColor { get; set; } = Color.FromRgba(103, 80, 164, 20);

        internal Color ButtonPressedBackgroundColor { get; set; } = Color.FromRgba(103, 80, 164, 31);

        internal Color ButtonDisabledTextColor { get; set; } = Color.FromRgba(28, 27, 31, 97);
    }

    /// <summary>
    /// The colours of the hyperlink dialog.
    /// </summary>
    internal class HyperlinkThemeSettings : MessageDialogThemeSettings
    {
    }

    /// <summary>
    /// The colours of the password dialog, and of its message when the password is wrong.
    /// </summary>
    internal class PasswordDialogThemeSettings : MessageDialogThemeSettings
    {
        internal Color ErrorTextColor { get; set; } = Color.FromRgb(179, 38, 30);
    }

    /// <summary>
    /// A dialog that tells the user something (an error, for instance): a title, a message and an OK button
    /// that closes it.
    /// </summary>
    internal class MessageDialog : DialogBase
    {
        private readonly List<MaterialButton> buttons = new List<MaterialButton>();
        private readonly Color normalBackground = Colors.White;

        internal MessageDialog()
        {
            MessageLabel = new Label
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(0, 8, 0, 8),
                TextColor = MessageDialogSettings.MessageTextColor,
            };
            AddBody(CreateBody());
            AddFooterOptions(CreateButtons());
        }

        /// <summary>
        /// Gets or sets the colours of the dialog; <see cref="ApplyStyleForButtons"/> applies them.
        /// </summary>
        internal MessageDialogThemeSettings MessageDialogSettings { get; set; } = new MessageDialogThemeSettings();

        /// <summary>
        /// Gets the label that shows the message.
        /// </summary>
        protected Label MessageLabel { get; }

        /// <summary>
        /// Gets the buttons of the dialog.
        /// </summary>
        protected IReadOnlyList<MaterialButton> Buttons => buttons;

        /// <summary>
        /// Shows the given title and message.
        /// </summary>
        internal virtual void SetContent(string title, string description)
        {
            Title = title;
            MessageLabel.Text = description;
        }

        /// <summary>
        /// Applies the colours of the settings to the message and the buttons.
        /// </summary>
        internal void ApplyStyleForButtons()
        {
            var settings = CurrentSettings;
            MessageLabel.TextColor = settings.MessageTextColor;
            foreach (var button in buttons)
            {
                button.NormalTextColor = settings.ButtonTextColor;
                button.HoverTextColor = settings.ButtonTextColor;
                button.PressedTextColor = settings.ButtonTextColor;
                button.DisabledTextColor = settings.ButtonDisabledTextColor;
                button.NormalBackgroundColor = Colors.Transparent;
                button.HoverBackgroundColor = settings.ButtonHoverBackgroundColor;
                button.PressedBackgroundColor = settings.ButtonPressedBackgroundColor;
            }
        }

        /// <summary>
        /// Gives the dialog's card the translucent background of the liquid glass look, or its own.
        /// </summary>
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            if (BackgroundContent != null)
            {
                BackgroundContent.BackgroundColor = enableLiquidGlassEffect ? LiquidGlassConstants.GlassViewColor : normalBackground;
            }
        }

        /// <summary>
        /// Gets the settings in use; the dialogs with settings of their own override it.
        /// </summary>
        protected virtual MessageDialogThemeSettings CurrentSettings => MessageDialogSettings;

        /// <summary>
        /// Makes the body of the dialog; the message by default.
        /// </summary>
        protected virtual View CreateBody() => MessageLabel;

        /// <summary>
        /// Makes the buttons of the dialog; OK, which closes it, by default.
        /// </summary>
        protected virtual List<MaterialButton> CreateButtons()
        {
            return new List<MaterialButton> { AddTextButton("Ok", "OK", (s, e) => Close()) };
        }

        /// <summary>
        /// Makes a text button with the localized text of the key, which runs the handler when clicked.
        /// </summary>
        protected MaterialButton AddTextButton(string key, string fallback, EventHandler clicked)
        {
            string text = SfPdfViewerResources.GetLocalizedString(key);
            var button = new MaterialTextButton
            {
                Text = string.IsNullOrEmpty(text) ? fallback : text,
                FontSize = 14,
                FontAutoScalingEnabled = false,
                CornerRadius = 20,
                AutomationId = GetType().Name + key,
            };
            button.Clicked += clicked;
            buttons.Add(button);
            return button;
        }
    }

    /// <summary>
    /// The dialog that tells the user a page number cannot be gone to.
    /// </summary>
    internal class PageNavigationErrorDialog : MessageDialog
    {
    }
}
