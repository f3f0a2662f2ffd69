using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;

#if IOS || MACCATALYST
using UIKit;
#endif
namespace Syncfusion.Maui.PdfViewer
{
    internal class MatchCaseToolbar : CustomStackLayout, IThemeElement
    {
        #region Bindable Property

        internal Color MatchcaseLabelTextColor
        {
            get { return (Color)GetValue(MatchcaseLabelTextColorProperty); }
            set { SetValue(MatchcaseLabelTextColorProperty, value); }
        }

        internal Color MatchcaseToolbarBackgroundColor
        {
            get { return (Color)GetValue(MatchcaseToolbarBackgroundColorProperty); }
            set { SetValue(MatchcaseToolbarBackgroundColorProperty, value); }
        }

        internal Color MatchcaseLabelCheckBoxNormalColor
        {
            get { return (Color)GetValue(MatchcaseLabelCheckBoxNormalColorProperty); }
            set { SetValue(MatchcaseLabelCheckBoxNormalColorProperty, value); }
        }

        internal Color MatchcaseLabelCheckboxIsCheckedColor
        {
            get { return (Color)GetValue(MatchcaseLabelCheckboxIsCheckedColorProperty); }
            set { SetValue(MatchcaseLabelCheckboxIsCheckedColorProperty, value); }
        }

        #endregion
        #region Fields
        private static readonly BindableProperty MatchcaseLabelTextColorProperty = BindableProperty.Create(nameof(MatchcaseLabelTextColor), typeof(Color), typeof(StampListView), Color.FromArgb("#49454F"), BindingMode.OneWay);
        private static readonly BindableProperty MatchcaseToolbarBackgroundColorProperty = BindableProperty.Create(nameof(MatchcaseToolbarBackgroundColor), typeof(Color), typeof(StampListView), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
        private static readonly BindableProperty MatchcaseLabelCheckBoxNormalColorProperty = BindableProperty.Create(nameof(MatchcaseLabelCheckBoxNormalColor), typeof(Color), typeof(StampListView), Color.FromArgb("#302D38"), BindingMode.OneWay);
        private static readonly BindableProperty MatchcaseLabelCheckboxIsCheckedColorProperty = BindableProperty.Create(nameof(MatchcaseLabelCheckboxIsCheckedColor), typeof(Color), typeof(StampListView), Color.FromArgb("#302D38"), BindingMode.OneWay);
        private SfCheckBox? matchCaseCheckBox;
        private string matchcaseText = SfPdfViewerResources.GetLocalizedString("MatchCase")
                ?? "Match Case";
        #endregion

        public MatchCaseToolbar(SfPdfViewer pdfviewer)
        {
            // Assign the base styles to the element
            ApplyDynamicStyles();

            this.BindingContext = pdfviewer.SearchToolbarViewMobile;

            matchCaseCheckBox = new SfCheckBox()
            {
                HeightRequest = 40,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 8, 4, 8),
                AutomationId = "SearchToolbarMatchCase",
            };
            SemanticProperties.SetDescription(matchCaseCheckBox, "SearchToolbarMatchCase");
            matchCaseCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, BindingHelper.CreateBinding<SearchToolbar, bool>(nameof(SearchToolbar.IsMatchCase), viewModel => viewModel.IsMatchCase, (viewModel, value) => viewModel.IsMatchCase = value, BindingMode.TwoWay));

            var matchCaseLabel = new Label()
            {
                HeightRequest = 25,
                Text = matchcaseText,
                FontSize = 16,
                FontFamily = "MauiMaterialAssets",
                MaximumWidthRequest = 312,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = MatchcaseLabelTextColor,
                FontAutoScalingEnabled = false,
                Margin = new Thickness(0, 16, 16, 15),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            
            double appliedMatchCaseWidth = 0;
            matchCaseLabel.SizeChanged += (sender, e) =>
            {
                var matchCaseWidth = matchCaseLabel.Width + (matchCaseLabel.Margin.Left + matchCaseLabel.Margin.Right) + matchCaseCheckBox.Width + (matchCaseCheckBox.Margin.Left + matchCaseCheckBox.Margin.Right);

                if (pdfviewer.MatchCaseToolbarLayoutMobile != null)
                {
                    var count = pdfviewer.MatchCaseToolbarLayoutMobile.Margin;
                    pdfviewer.MatchCaseToolbarLayoutMobile.Margin = new Thickness(count.Left - (matchCaseWidth - appliedMatchCaseWidth), count.Top, count.Right, count.Bottom);
                    appliedMatchCaseWidth = matchCaseWidth;
                }
            };

            HeightRequest = 56;
            Background = MatchcaseToolbarBackgroundColor;
            Orientation = StackOrientation.Horizontal;
            this.Children.Add(this.matchCaseCheckBox);
            this.Children.Add(matchCaseLabel);
        }

        /// <summary>
        /// Enables or disables the Liquid Glass visual effect on the search toolbar.
        /// </summary>
        /// <param name="enabled">True to enable the Liquid Glass effect; otherwise, false.</param>
        private void OnLiquidGlassEffectChanged(object sender, bool enabled)
        {
            if (enabled)
            {
                this.Background = Colors.Transparent;
                matchCaseCheckBox!.CheckedColor = LiquidGlassConstants.CheckBoxCheckedColor;
            }
            else
            {
                this.Background = MatchcaseToolbarBackgroundColor;
                matchCaseCheckBox!.CheckedColor = Color.FromArgb("#6750A4");
            }
        }

        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Applies fallback values from the theme resources dictionary to the control's bindable properties
        /// (e.g., base style) when none are defined in the current theme.
        /// Invoked by the theme system when the control theme changes.
        /// </summary>
        /// <param name="oldTheme">The previously applied control theme.</param>
        /// <param name="newTheme">The newly applied control theme.</param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            SetDynamicResource(MatchcaseLabelTextColorProperty, "SfPdfViewerMatchcaseLabelTextColor");
            SetDynamicResource(MatchcaseToolbarBackgroundColorProperty, "SfPdfViewerMatchcaseToolbarBackgroundColor");
            SetDynamicResource(MatchcaseLabelCheckBoxNormalColorProperty, "SfPdfViewerMatchcaseLabelCheckBoxNormalColor");
            SetDynamicResource(MatchcaseLabelCheckboxIsCheckedColorProperty, "SfPdfViewerMatchcaseLabelCheckboxIsCheckedColor");
        }

        /// <summary>
        /// Invoked by the theme system when the common theme changes.
        /// </summary>
        /// <param name="oldTheme">The previously applied common theme.</param>
        /// <param name="newTheme">The newly applied common theme.</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            // Liquid Glass Effect is not applied for this element.
        }
    }
}
