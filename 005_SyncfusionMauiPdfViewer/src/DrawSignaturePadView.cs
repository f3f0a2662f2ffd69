using Syncfusion.Maui.Core.Internals;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui;
using System;
using Colors = Microsoft.Maui.Graphics.Colors;
using Syncfusion.Maui.SignaturePad;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Draw Signature pad view with a title, signature canvas, and footer action buttons.
    /// </summary>
    internal sealed class DrawSignaturePadView : Grid, ISignatureCreateView
    {
        private readonly SfSignaturePad m_signaturePad;
        private MaterialIconButton? m_backButton;
        private MaterialIconButton? m_applyButton;
        private Label m_clearLink;
        private TapGestureRecognizer? m_clearTap;
        private Grid? m_header;
        private Grid? m_padArea;
        private Grid? m_clearRow;
        private Label? m_titleLabel;

        /// <summary>
        /// Occurs when the draw signature pad is closed without applying.
        /// </summary>
        public event EventHandler? CloseRequested;

        /// <summary>
        /// Occurs when the drawn signature has been applied.
        /// </summary>
        public event EventHandler? ApplyRequested;

        /// <summary>
        /// Occurs when the drawn signature has been cleared.
        /// </summary>
        public event EventHandler? ClearRequested;

        /// <summary>
        /// Gets the rendered signature image captured when Apply is pressed.
        /// </summary>
        public ImageSource CapturedImageSource { get; private set; }

        /// <summary>
        /// Gets the drawn signature points captured when Apply is pressed.
        /// </summary>
        public List<List<float>> CapturedPoints { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawSignaturePadView"/> class.
        /// </summary>
        public DrawSignaturePadView()
        {
            Padding = new Microsoft.Maui.Thickness(0);
            Margin = new Microsoft.Maui.Thickness(0);
            RowSpacing = 0;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            m_signaturePad = new SfSignaturePad
            {
                MaximumStrokeThickness = AnnotationConstants.SignatureInkStrokeSize,
                MinimumStrokeThickness = AnnotationConstants.SignatureInkStrokeSize
            };

            this.Add(BuildHeader(), row: 0);
            this.Add(BuildPadArea(), row: 1);
            this.Add(BuildClearRow(), row: 2);

            SetActionButtonsEnabled(false);
            m_signaturePad.DrawCompleted += OnDrawCompletedEnableActions;
        }

        /// <summary>
        /// Builds the header with back, title, and apply actions.
        /// </summary>
        private Grid BuildHeader()
        {
            var header = new Grid
            {
                Padding = new Microsoft.Maui.Thickness(4, 0, 4, 0),
                ColumnSpacing = 0,
                AutomationId = "DrawSignatureHeader"
            };

            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(56) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(56) });

            var backButton = new MaterialIconButton
            {
#if NET8_0 || NET9_0
                Text = MauiIcons.Material.Back,
#else
                Text = "\uE72D",
#endif
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                NormalBackgroundColor = Colors.Transparent,
                NormalFontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DrawSignatureBackButton"
            };
            backButton.SetBinding(RotationProperty, BindingHelper.CreateBinding<DrawSignaturePadView, FlowDirection>("FlowDirection", static item => item.FlowDirection, null, Microsoft.Maui.Controls.BindingMode.Default, new FlowDirectionToRotationConverter(), null, this));
            backButton.Clicked += OnBackClicked;
            m_backButton = backButton;

            var titleLabel = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("DrawSignature") ?? "Draw Signature",
                FontAutoScalingEnabled = false,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DrawSignatureTitle"
            };
            m_titleLabel = titleLabel;

            var applyButton = new MaterialIconButton
            {
#if NET8_0 || NET9_0
                Text = MauiIcons.Material.Done,
#else
                Text = "\uE70C",
#endif
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                NormalBackgroundColor = Colors.Transparent,
                NormalFontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DrawSignatureApplyButton"
            };
            applyButton.Clicked += OnApplyClicked;
            m_applyButton = applyButton;

            header.Add(backButton, column: 0, row: 0);
            header.Add(titleLabel, column: 1, row: 0);
            header.Add(applyButton, column: 2, row: 0);
            m_header = header;

            return header;
        }

        /// <summary>
        /// Builds the signature pad area and clear action.
        /// </summary>
        private Grid BuildPadArea()
        {
            var padArea = new Grid
            {
                Padding = new Microsoft.Maui.Thickness(16, 8, 16, 8),
                AutomationId = "DrawSignaturePadContainer"
            };
            padArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            padArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            padArea.Add(m_signaturePad, column: 0, row: 0);
            m_padArea = padArea;

            return padArea;
        }

        /// <summary>
        /// Builds the footer row containing the Clear link.
        /// </summary>
        private Grid BuildClearRow()
        {
            var clearRow = new Grid
            {
                Padding = new Microsoft.Maui.Thickness(16, 4, 34, 34),
                AutomationId = "DrawSignatureClearRow"
            };
            clearRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            clearRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var clearLink = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("Clear") ?? "Clear",
                FontSize = 14,
                FontAutoScalingEnabled = false,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                AutomationId = "DrawSignatureClearLink"
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnClearTapped;
            clearLink.GestureRecognizers.Add(tap);

            m_clearLink = clearLink;
            m_clearTap = tap;

            clearRow.Add(clearLink, column: 1, row: 0);
            m_clearRow = clearRow;

            return clearRow;
        }

        /// <summary>
        /// Applies themed colors to the pad surface controls.
        /// </summary>
        internal void ApplyThemeColors(
            Color headerBackgroundColor,
            Color titleTextColor,
            Color padBackgroundColor,
            Color clearTextColor,
            Color closeNormalTextColor,
            Color closeHoverTextColor,
            Color closePressedTextColor)
        {
            BackgroundColor = padBackgroundColor;

            if (m_header != null)
            {
                m_header.BackgroundColor = headerBackgroundColor;
            }

            if (m_titleLabel != null)
            {
                m_titleLabel.TextColor = titleTextColor;
            }

            if (m_padArea != null)
            {
                m_padArea.BackgroundColor = padBackgroundColor;
            }

            if (m_clearRow != null)
            {
                m_clearRow.BackgroundColor = padBackgroundColor;
            }

            m_signaturePad.BackgroundColor = padBackgroundColor;

            if (m_backButton != null)
            {
                m_backButton.NormalTextColor = closeNormalTextColor;
                m_backButton.HoverTextColor = closeHoverTextColor;
                m_backButton.PressedTextColor = closePressedTextColor;
            }

            if (m_applyButton != null)
            {
                m_applyButton.NormalTextColor = closeNormalTextColor;
                m_applyButton.HoverTextColor = closeHoverTextColor;
                m_applyButton.PressedTextColor = closePressedTextColor;
            }

            if (m_clearLink != null)
            {
                m_clearLink.TextColor = clearTextColor;
            }
        }

        private void OnBackClicked(object? sender, EventArgs e)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnClearTapped(object? sender, EventArgs e)
        {
            m_signaturePad.Clear();
            SetActionButtonsEnabled(false);
            ClearRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnApplyClicked(object? sender, EventArgs e)
        {
            var storedPoints = m_signaturePad.GetSignaturePoints();
            if (storedPoints == null || storedPoints.Count == 0)
            {
                return;
            }

            var snapshot = new List<List<float>>(storedPoints.Count);
            foreach (var stroke in storedPoints)
            {
                snapshot.Add(new List<float>(stroke));
            }

            CapturedPoints = snapshot;
            CapturedImageSource = m_signaturePad.ToImageSource();
            ApplyRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnDrawCompletedEnableActions(object? sender, EventArgs e)
        {
            SetActionButtonsEnabled(true);
        }

        private void SetActionButtonsEnabled(bool enabled)
        {
            if (m_applyButton != null)
            {
                m_applyButton.IsEnabled = enabled;
            }

            if (m_clearLink != null)
            {
                m_clearLink.IsEnabled = enabled;
            }
        }

        internal void Reset()
        {
            m_signaturePad.Clear();
            CapturedPoints = null!;
            CapturedImageSource = null!;
            SetActionButtonsEnabled(false);
        }

        void ISignatureCreateView.Reset() => Reset();

        /// <summary>
        /// The applied strokes as a signature: an ink in the pad's coordinates, of the pad's colour and thickness, on no
        /// page yet.
        /// </summary>
        SignatureItem ISignatureCreateView.GetSignatureItem()
        {
            var ink = new InkAnnotation(CapturedPoints, 0)
            {
                Color = m_signaturePad.StrokeColor,
                BorderWidth = (float)m_signaturePad.MaximumStrokeThickness,
            };
            return new InkSignatureItem(ink);
        }

        internal void DisposeItem()
        {
            if (m_backButton != null)
            {
                m_backButton.Clicked -= OnBackClicked;
                m_backButton.Handler = null;
                m_backButton = null!;
            }

            if (m_applyButton != null)
            {
                m_applyButton.Clicked -= OnApplyClicked;
                m_applyButton.Handler = null;
                m_applyButton = null!;
            }

            if (m_clearLink != null)
            {
                if (m_clearTap != null)
                {
                    m_clearTap.Tapped -= OnClearTapped;
                    if (m_clearLink.GestureRecognizers != null && m_clearLink.GestureRecognizers.Contains(m_clearTap))
                    {
                        m_clearLink.GestureRecognizers.Remove(m_clearTap);
                    }
                }

                m_clearLink = null!;
            }

            m_clearTap = null;

            m_signaturePad.DrawCompleted -= OnDrawCompletedEnableActions;
            m_signaturePad.Clear();
            m_signaturePad.Handler = null;

            CapturedPoints = null!;
            CapturedImageSource = null!;
            CloseRequested = null;
            ApplyRequested = null;
            ClearRequested = null;

            if (this.Children != null)
            {
                for (int i = this.Children.Count - 1; i >= 0; i--)
                {
                    this.Children.RemoveAt(i);
                }
            }

            BindingContext = null;
        }
    }
}
