using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The signature views over the viewer: the list of the signatures created (choosing one makes a tap on a page add
    /// it) and the pad a new one is drawn on. A signature drawn for a signature field goes into that field at once.
    /// </summary>
    internal class SignatureViewOverlay : Grid
    {
        private readonly SignaturePadDialog padDialog = new SignaturePadDialog();

        private readonly Border padCard;

        private readonly Border listCard;

        private readonly VerticalStackLayout savedSignatures = new VerticalStackLayout { Spacing = 4 };

        private readonly List<SignatureItem> signatureItems = new List<SignatureItem>();

        private SignatureFormField? signatureFieldToSign;

        internal SignatureViewOverlay(bool showToolbars)
        {
            BindingContext = new SignatureViewModel { ShowSaveSignature = showToolbars };
            ZIndex = 10;
            IsVisible = false;
            var backdrop = new BoxView { Color = Colors.Black.WithAlpha(0.2f) };
            var backdropTap = new TapGestureRecognizer();
            backdropTap.Tapped += (sender, e) => Close();
            backdrop.GestureRecognizers.Add(backdropTap);
            Children.Add(backdrop);

            var createButton = new Button { Text = Localized("CreateSignature", "Create signature"), AutomationId = "CreateSignatureButton" };
            createButton.Clicked += (sender, e) => ShowPad();
            listCard = CreateCard(new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 8,
                Children = { new Label { Text = Localized("Signatures", "Signatures"), FontSize = 16, FontAttributes = FontAttributes.Bold }, savedSignatures, createButton },
            });
            listCard.HorizontalOptions = LayoutOptions.Start;
            listCard.VerticalOptions = LayoutOptions.Start;
            listCard.WidthRequest = 240;
            Children.Add(listCard);

            padCard = CreateCard(padDialog);
            padCard.HorizontalOptions = LayoutOptions.Center;
            padCard.VerticalOptions = LayoutOptions.Center;
            padCard.WidthRequest = 500;
            padCard.HeightRequest = 320;
            Children.Add(padCard);

            padDialog.SignatureCreated += PadDialog_SignatureCreated;
            padDialog.CloseRequested += PadDialog_CloseRequested;
        }

        /// <summary>
        /// Occurs when the signature views close.
        /// </summary>
        internal event EventHandler? CloseRequested;

        /// <summary>
        /// Occurs when a signature was created or chosen.
        /// </summary>
        internal event EventHandler<SignatureCreationCompletedEventArgs>? SignatureCreated;

        /// <summary>
        /// Occurs before the pad opens for a signature field; a handler that cancels it shows a view of its own.
        /// </summary>
        internal event EventHandler<FormFieldModalViewAppearingEventArgs>? IntegratedSignatureViewAppearning;

        /// <summary>
        /// Sets the field the next signature drawn goes into; none makes it a signature to add to a page.
        /// </summary>
        internal void SetSignatureFieldToSign(SignatureFormField? signatureField)
        {
            signatureFieldToSign = signatureField;
        }

        /// <summary>
        /// Opens the pad, unless the app, told that it opens for a field, shows a view of its own: true then.
        /// </summary>
        internal bool ShowSignaturePad()
        {
            if (signatureFieldToSign != null)
            {
                var args = new FormFieldModalViewAppearingEventArgs(signatureFieldToSign);
                IntegratedSignatureViewAppearning?.Invoke(this, args);
                if (args.Cancel)
                {
                    return true;
                }
            }

            ShowPad();
            return false;
        }

        /// <summary>
        /// Opens the list of the signatures created; with none, the pad to draw the first.
        /// </summary>
        internal void ShowSignatureListDialog()
        {
            if (signatureItems.Count == 0)
            {
                ShowPad();
                return;
            }

            padCard.IsVisible = false;
            listCard.IsVisible = true;
            IsVisible = true;
        }

        /// <summary>
        /// Places the list below the toolbar button that opened it.
        /// </summary>
        internal void SetSignatureListDialogMargin(double marginLeftValue)
        {
            listCard.Margin = new Thickness(marginLeftValue, 0, 0, 0);
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            Color background = enableLiquidGlassEffect ? LiquidGlassConstants.GlassViewColor : Colors.White;
            listCard.BackgroundColor = background;
            padCard.BackgroundColor = background;
        }

        /// <summary>
        /// Hides the views and clears the pad; the field to sign is forgotten.
        /// </summary>
        internal void Hide()
        {
            IsVisible = false;
            padDialog.Reset();
            signatureFieldToSign = null;
        }

        internal void DisposeItem()
        {
            padDialog.SignatureCreated -= PadDialog_SignatureCreated;
            padDialog.CloseRequested -= PadDialog_CloseRequested;
            padDialog.DisposeItem();
            signatureItems.Clear();
            savedSignatures.Clear();
            CloseRequested = null;
            SignatureCreated = null;
            IntegratedSignatureViewAppearning = null;
        }

        private void ShowPad()
        {
            padDialog.Reset();
            listCard.IsVisible = false;
            padCard.IsVisible = true;
            IsVisible = true;
        }

        private void Close()
        {
            Hide();
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void PadDialog_CloseRequested(object? sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A signature drawn for a field becomes the field's signature, an ink on the field's page that the field fits
        /// into its box (the viewer adds it to the page as the field's signature changes); another becomes the one a tap
        /// on a page adds, kept in the list while signatures are saved.
        /// </summary>
        private void PadDialog_SignatureCreated(object? sender, EventArgs e)
        {
            if (padDialog.CreatedSignature is not InkSignatureItem item)
            {
                return;
            }

            if (signatureFieldToSign != null && Parent is SfPdfViewer)
            {
                var ink = new InkAnnotation(item.Ink.PointsCollection.Select(stroke => new List<float>(stroke)).ToList(), signatureFieldToSign.PageNumber)
                {
                    Color = item.Ink.Color,
                    BorderWidth = item.Ink.BorderWidth,
                };
                signatureFieldToSign.Signature = ink;
                SignatureCreated?.Invoke(this, new SignatureCreationCompletedEventArgs(ink, false));
            }
            else
            {
                SignatureHelper.CurrentSignatureItem = item;
                if ((BindingContext as SignatureViewModel)?.ShowSaveSignature == true)
                {
                    AddToList(item);
                }

                SignatureCreated?.Invoke(this, new SignatureCreationCompletedEventArgs(item.Ink, true));
            }

            Close();
        }

        /// <summary>
        /// Adds a row for the signature to the list; tapping it makes it the signature a tap on a page adds.
        /// </summary>
        private void AddToList(SignatureItem item)
        {
            signatureItems.Add(item);
            var name = new Label { Text = string.Format(Localized("SignatureNumber", "Signature {0}"), signatureItems.Count), VerticalTextAlignment = TextAlignment.Center };
            var row = new Border { Stroke = Colors.LightGray, StrokeThickness = 1, Padding = new Thickness(4), Content = new HorizontalStackLayout { Spacing = 8, Children = { name, item.View } } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                SignatureHelper.CurrentSignatureItem = item;
                SignatureCreated?.Invoke(this, new SignatureCreationCompletedEventArgs((item as InkSignatureItem)?.Ink, true));
                Close();
            };
            row.GestureRecognizers.Add(tap);
            savedSignatures.Add(row);
        }

        private static Border CreateCard(View content)
        {
            return new Border
            {
                BackgroundColor = Colors.White,
                StrokeShape = new RoundRectangle { CornerRadius = 12 },
                Stroke = Colors.Transparent,
                IsVisible = false,
                Content = content,
            };
        }

        private static string Localized(string key, string fallback)
        {
            string text = SfPdfViewerResources.GetLocalizedString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
