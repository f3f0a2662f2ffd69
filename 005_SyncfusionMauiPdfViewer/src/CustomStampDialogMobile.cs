using Microsoft.Maui.Controls.Handlers.Items;
using Microsoft.Maui.Graphics;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Maui.Themes;
using Syncfusion.Maui.Core;
using Microsoft.Maui.Handlers;
using System.IO;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Full-screen phone dialog for building a custom text stamp. Showing and hiding go through
    /// IsVisible: showing focuses the entry and hiding resets the layout. The content sits in a
    /// vertical ScrollView so it can scroll when it is taller than the screen.
    /// </summary>
    internal class CustomStampDialogMobile : ContentView, IThemeElement
    {
        /// <summary>
        /// Represents the PDF viewer that hosts the Custom Stamp Dialog.
        /// </summary>
        private SfPdfViewer pdfViewer;

        /// <summary>
        /// Represents the back button of the Custom Stamp Dialog.
        /// </summary>
        /// <value>
        /// A <see cref="MaterialIconButton"/> representing the back button.
        /// </value>
        /// <remarks>
        /// This button allows users to navigate back from the Custom Stamp Dialog to a previous screen.
        /// </remarks>
        internal MaterialIconButton backButton;

        /// <summary>
        /// Stores the name of the object.
        /// </summary>
        private string name;

        #region Internal properties

        #region bool properties

        /// <summary>
        /// Gets or sets a value indicating whether the view is added.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the view is added; otherwise, <see langword="false"/>.
        /// </value>
        internal bool IsAddedInView { get; set; }

        #endregion bool properties

        #endregion Internal properties

        /// <summary>
        /// Represents the layout container for the stamp grid in a mobile PDF viewer application.
        /// </summary>
        Grid StampLayout;

        /// <summary>
        /// Represents the main container for the Custom Stamp dialog in mobile PDF viewer.
        /// </summary>
        CustomGrid mainGrid;

        /// <summary>
        /// Represents the top bar container in the mobile stamp dialog.
        /// </summary>
        Grid TopBar;

        /// <summary>
        /// Represents the apply button for custom stamp functionality in mobile PDF viewer
        /// </summary>
        MaterialIconButton applyButton;

        /// <summary>
        /// Represents a scrollable view for mobile stamp dialog content.
        /// </summary>
        ScrollView scrollView;

        #region Events

        /// <summary>
        /// Raised only by the apply button, with this dialog as sender. Apply does not hide the
        /// dialog itself; within this class only the back button sets IsVisible to false.
        /// </summary>
        internal event EventHandler<CustomStampEventArgs>? CustomStampCreated;

        #endregion Events

        /// <summary>
        /// Represents the layout and controls for the custom stamp dialog interface.
        /// </summary>
        internal CustomStampDialogLayout customStampDialogLayout { get; set; }

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomStampDialogMobile"/> class.
        /// </summary>
        /// <param name="pdfviewer">The <see cref="SfPdfViewer"/> object.</param>
        internal CustomStampDialogMobile(SfPdfViewer pdfviewer)
        {
            // Must run before BuildGrid. The top bar copies the colour properties into the buttons
            // once, when it is built, so those properties need their final values by then.
            this.ApplyDynamicStyles();
            // Set before BuildGrid because CreateAutomationId prefixes every automation id with
            // this name.
            this.name = "CustomStampDialog";
            // Created before BuildGrid, which calls BuildStampLayout on it to fill the second grid
            // row.
            customStampDialogLayout = new CustomStampDialogLayout(this);
            this.Background = Microsoft.Maui.Graphics.Colors.White;
            // Assigned before BuildGrid because BuildTopBar reads the viewer's FlowDirection to
            // decide whether to rotate the back button.
            this.pdfViewer = pdfviewer;
            this.BuildGrid();

            // Opening and closing are driven by IsVisible, so the dialog is shown and hidden by
            // setting IsVisible rather than by adding or removing it.
            this.PropertyChanged += StampDialogPropertyChanged;

        }

        /// <summary>
        /// Handles the property changed event for Custom Stamp Dialog Mobile
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event data.</param>
        private async void StampDialogPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // This is an async void event handler, so the awaited delay does not hold up whoever
            // changed IsVisible.
            if (e.PropertyName == nameof(IsVisible) && this.IsVisible)
            {
                // Delay to ensure UI visibility before focusing the editor
                await Task.Delay(250);
                // CustomEntry may be null, and focusing is then skipped.
                customStampDialogLayout.CustomEntry?.Focus();
            }
            else if (e.PropertyName == nameof(IsVisible) && !this.IsVisible)
            {
                // Reset dialog UI when hidden
                customStampDialogLayout.InitializeDialog();
            }
        }

        #endregion constructor

        #region Methods

        /// <summary>
        /// Builds the layout grid for the custom stamp dialog in mobile view.
        /// </summary>
        void BuildGrid()
        {
            // Two Auto rows: the top bar goes in row 0 and the stamp layout in row 1. The grid's
            // height is the sum of both contents, and the ScrollView scrolls once that exceeds the
            // available height.
            this.mainGrid = new CustomGrid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                }
            };
            TopBar = BuildTopBar();
            Grid.SetRow(TopBar, 0);
            // The layout object builds this grid and keeps ownership of it. Apply later reads the
            // stamp border and label from that object, not from this grid.
            StampLayout = customStampDialogLayout.BuildStampLayout();
            Grid.SetRow(StampLayout, 1);
            mainGrid.Children.Add(TopBar);
            mainGrid.Children.Add(StampLayout);

            // Only vertical scrolling is allowed, with both scroll bars hidden. Centring keeps the
            // content in the middle when it is narrower than the dialog.
            this.scrollView = new()
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = this.mainGrid,
            };
            this.Content = this.scrollView;
        }

        /// <summary>
        /// Sets whether the liquid glass effect is enabled or disabled.
        /// </summary>
        /// <param name="isEffectEnable">
        /// A <see cref="bool"/> value indicating whether the liquid glass effect should be enabled.
        /// Set to <c>true</c> to enable the effect; otherwise, <c>false</c> to disable it.
        /// </param>
        internal void SetLiquidGalssEffect(bool isEffectEnable)
        {
        }


        /// <summary>
        /// Creates the top bar layout for the custom stamp dialog in mobile PDF viewer.
        /// </summary>
        /// <returns>A Grid containing the top bar layout with navigation controls.</returns>
        Grid BuildTopBar()
        {
            // One row fixed at 64 units, so the bar keeps its height whatever the buttons measure.
            var grid = new Grid { RowDefinitions = new RowDefinitionCollection(new RowDefinition() { Height = new GridLength(64) }) };
            // Copied once at build time; later changes to the property do not reach this grid.
            grid.BackgroundColor = CustomStampDialogBackgroundColor;
            // Five star columns weighted 0.5, 1, 7, 1 and 0.5, out of 10 in total. On a 400-wide
            // bar they come to 20, 40, 280, 40 and 20. The back button sits in the 40-wide column
            // 1, the apply button in column 3, and the middle column stays empty.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            // Font auto scaling is off so the icon keeps size 20 regardless of system text scaling
            // and stays within the 64-unit row.
            backButton = new MaterialIconButton()
            {
                FontSize = 20,
                FontAutoScalingEnabled = false,
                FontAttributes = FontAttributes.Bold,
                NormalTextColor = CustomStampBackButtonTextColor,
                NormalBackgroundColor = CustomStampBackButtonNormalBackgroundColor,
                PressedBackgroundColor = CustomStampBackButtonPressedBackgroundColor,
                PressedTextColor = CustomStampBackButtonPressedTextColor,
                BorderColor = Colors.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.Transparent,
                Text = "\uE72D",
                AutomationId = CreateAutomationId("BackButton")
            };

            // Flow direction is read only here, at build time. A later change to the viewer's
            // FlowDirection does not update the rotation.
            backButton.Clicked += BackButton_Clicked;
            if (pdfViewer != null && pdfViewer.FlowDirection == FlowDirection.RightToLeft)
            {
                // A 180-degree turn mirrors the back icon so it points toward the start side in
                // right-to-left layouts.
                this.backButton.Rotation = 180;
            }
            Grid.SetColumn(this.backButton, 1);

            this.applyButton = new MaterialIconButton()
            {
                FontSize = 20,
                FontAutoScalingEnabled = false,
                FontAttributes = FontAttributes.Bold,
                NormalTextColor = this.CustomStampApplyButtonTextColor,
                NormalBackgroundColor = this.CustomStampApplyButtonNormalBackgroundColor,
                PressedBackgroundColor = this.CustomStampApplyButtonPressedBackgroundColor,
                PressedTextColor = this.CustomStampApplyPressedTextColor,
                BorderColor = Colors.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.Transparent,
                Text = "\uE70C",
                AutomationId = this.CreateAutomationId("ApplyButton")
            };
            this.applyButton.Clicked += this.ApplyButton_Clicked;
            // Column 3 mirrors the back button's column 1 around the wide middle column.
            Grid.SetColumn(this.applyButton, 3);

            grid.Children.Add(this.backButton);
            grid.Children.Add(this.applyButton);

            return grid;
        }

        /// <summary>
        /// Handles the Apply button click event for the custom stamp dialog in mobile PDF viewer.
        /// </summary>
        /// <param name="sender">The source of the event (typically the Apply button).</param>
        /// <param name="e">Event data containing information about the button click event.</param>
        private void ApplyButton_Clicked(object? sender, EventArgs e)
        {
            // The annotation mode is set to None before handlers run, so they see the viewer with
            // no annotation mode active.
            if (pdfViewer != null)
            {
                // Updating the annotation mode as none
                pdfViewer.AnnotationMode = AnnotationMode.None;
            }
            // The entry is unfocused before the event is raised, so editing has ended by the time
            // handlers read the label.
            this.customStampDialogLayout.CustomEntry?.Unfocus();
            // The arguments carry the layout's border and label objects as they stand at the
            // moment of the click.
            var arg = new CustomStampEventArgs(this.customStampDialogLayout.CustomStampBorder, this.customStampDialogLayout.CustomStampLabel);
            // With no subscribers nothing happens, and the dialog stays open.
            this.CustomStampCreated?.Invoke(this, arg);
        }

        /// <summary>
        /// Handles the back button click event for the custom stamp dialog in mobile PDF viewer.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data containing information about the click event.</param>
        void BackButton_Clicked(object? sender, EventArgs e)
        {
            // The order matters: clear the annotation mode, end editing, notify the viewer, hide
            // this dialog, then show the stamp list again.
            if (this.pdfViewer != null)
            {
                this.pdfViewer.AnnotationMode = AnnotationMode.None;
            }
            customStampDialogLayout.CustomEntry?.Unfocus();
            // The viewer is told before IsVisible changes, so its handlers run while this dialog
            // is still shown.
            this.pdfViewer?.OnCustomStampModalViewDisappearing(EventArgs.Empty);
            // Raises PropertyChanged at once, which calls InitializeDialog and resets the layout
            // before the stamp list reappears.
            this.IsVisible = false;
            if (this.pdfViewer != null && this.pdfViewer.StampViewDialogMobile != null)
            {
                // Returns the user to the stamp list dialog, if the viewer has one.
                this.pdfViewer.StampViewDialogMobile.IsVisible = true;
            }
        }

        #endregion Methods

        #region Theming support

        #region Backing Property

        #region CustomStampDialogBackgroundColor

        /// <summary>
        /// Identifies the <see cref="CustomStampDialogBackgroundColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampDialogBackgroundColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampDialogBackgroundColorProperty =
            BindableProperty.Create(
                nameof(CustomStampDialogBackgroundColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#FFFFFF"),
                BindingMode.TwoWay
);
        #endregion

        #region CustomStampApplyButtonTextColor

        /// <summary>
        /// Identifies the <see cref="CustomStampApplyButtonTextColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampApplyButtonTextColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampApplyButtonTextColorProperty =
            BindableProperty.Create(
                nameof(CustomStampApplyButtonTextColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion.


        #region CustomStampBackButtonTextColor

        /// <summary>
        /// Identifies the <see cref="CustomStampBackButtonTextColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampBackButtonTextColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampBackButtonTextColorProperty =
            BindableProperty.Create(
                nameof(CustomStampBackButtonTextColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampDialogLayoutCustomEntryTextColor
        /// <summary>
        /// Identifies the <see cref="CustomStampDialogLayoutCustomEntryTextColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampDialogLayoutCustomEntryTextColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampDialogLayoutCustomEntryTextColorProperty =
            BindableProperty.Create(
                nameof(CustomStampDialogLayoutCustomEntryTextColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampDialogLayoutSelectedColorButtonHighlightColor

        /// <summary>
        /// Identifies the <see cref="CustomStampDialogLayoutSelectedColorButtonHighlightColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampDialogLayoutSelectedColorButtonHighlightColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampDialogLayoutSelectedColorButtonHighlightColorProperty =
            BindableProperty.Create(
                nameof(CustomStampDialogLayoutSelectedColorButtonHighlightColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampApplyButtonNormalBackgroundColor

        /// <summary>
        /// Identifies the <see cref="CustomStampApplyButtonNormalBackgroundColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampApplyButtonNormalBackgroundColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampApplyButtonNormalBackgroundColorProperty =
            BindableProperty.Create(
                nameof(CustomStampApplyButtonNormalBackgroundColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#00000000"),
                BindingMode.TwoWay
            );

        #endregion

        #region CustomStampApplyButtonPressedBackgroundColor

        /// <summary>
        /// Identifies the <see cref="CustomStampApplyButtonPressedBackgroundColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampApplyButtonPressedBackgroundColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampApplyButtonPressedBackgroundColorProperty =
            BindableProperty.Create(
                nameof(CustomStampApplyButtonPressedBackgroundColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#1FCAC4D0"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampApplyPressedTextColor

        /// <summary>
        /// Identifies the <see cref="CustomStampApplyPressedTextColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampApplyPressedTextColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampApplyPressedTextColorProperty =
            BindableProperty.Create(
                nameof(CustomStampApplyPressedTextColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampBackButtonNormalBackgroundColor

        /// <summary>
        /// Identifies the <see cref="CustomStampBackButtonNormalBackgroundColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampBackButtonNormalBackgroundColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampBackButtonNormalBackgroundColorProperty =
            BindableProperty.Create(
                nameof(CustomStampBackButtonNormalBackgroundColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#00000000"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampBackButtonPressedBackgroundColor

        /// <summary>
        /// Identifies the <see cref="CustomStampBackButtonPressedBackgroundColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampBackButtonPressedBackgroundColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampBackButtonPressedBackgroundColorProperty =
            BindableProperty.Create(
                nameof(CustomStampBackButtonPressedBackgroundColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#1FCAC4D0"),
                BindingMode.TwoWay
                );
        #endregion

        #region CustomStampBackButtonPressedTextColor

        /// <summary>
        /// Identifies the <see cref="CustomStampBackButtonPressedTextColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="CustomStampBackButtonPressedTextColor"/> property.
        /// </value>
        static readonly BindableProperty CustomStampBackButtonPressedTextColorProperty =
            BindableProperty.Create(
                nameof(CustomStampBackButtonPressedTextColor),
                typeof(Color),
                typeof(CustomStampDialogMobile),
                Color.FromArgb("#49454F"),
                BindingMode.TwoWay
                );
        #endregion

        #endregion

        #region Property wrapper

        /// <summary>
        /// Gets or sets the background color for the custom stamp dialog.
        /// </summary>
        internal Color CustomStampDialogBackgroundColor
        {
            // Read by BuildTopBar once. Setting it after construction changes only the property,
            // not the already-built top bar.
            get { return (Color)GetValue(CustomStampDialogBackgroundColorProperty); }
            set { SetValue(CustomStampDialogBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for the stamp button.
        /// </summary>
        internal Color CustomStampApplyButtonTextColor
        {
            get { return (Color)GetValue(CustomStampApplyButtonTextColorProperty); }
            set { SetValue(CustomStampApplyButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for back button.
        /// </summary>
        internal Color CustomStampBackButtonTextColor
        {
            get { return (Color)GetValue(CustomStampBackButtonTextColorProperty); }
            set { SetValue(CustomStampBackButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color of the custom entry.
        /// </summary>
        internal Color CustomStampDialogLayoutCustomEntryTextColor
        {
            get { return (Color)GetValue(CustomStampDialogLayoutCustomEntryTextColorProperty); }
            set { SetValue(CustomStampDialogLayoutCustomEntryTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the highlight color for the selected color button in the dialog layout.
        /// </summary>
        internal Color CustomStampDialogLayoutSelectedColorButtonHighlightColor
        {
            get { return (Color)GetValue(CustomStampDialogLayoutSelectedColorButtonHighlightColorProperty); }
            set { SetValue(CustomStampDialogLayoutSelectedColorButtonHighlightColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the normal background color for the stamp button.
        /// </summary>
        internal Color CustomStampApplyButtonNormalBackgroundColor
        {
            get { return (Color)GetValue(CustomStampApplyButtonNormalBackgroundColorProperty); }
            set { SetValue(CustomStampApplyButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color of the apply button when pressed.
        /// </summary>
        internal Color CustomStampApplyButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CustomStampApplyButtonPressedBackgroundColorProperty); }
            set { SetValue(CustomStampApplyButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for the stamp button when it is pressed.
        /// </summary>
        internal Color CustomStampApplyPressedTextColor
        {
            get { return (Color)GetValue(CustomStampApplyPressedTextColorProperty); }
            set { SetValue(CustomStampApplyPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the normal back button background color for the custom stamp dialog.
        /// </summary>
        internal Color CustomStampBackButtonNormalBackgroundColor
        {
            get { return (Color)GetValue(CustomStampBackButtonNormalBackgroundColorProperty); }
            set { SetValue(CustomStampBackButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color of the back button when it is pressed.
        /// </summary>
        internal Color CustomStampBackButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CustomStampBackButtonPressedBackgroundColorProperty); }
            set { SetValue(CustomStampBackButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for the back button when it is pressed.
        /// </summary>
        internal Color CustomStampBackButtonPressedTextColor
        {
            get { return (Color)GetValue(CustomStampBackButtonPressedTextColorProperty); }
            set { SetValue(CustomStampBackButtonPressedTextColorProperty, value); }
        }

        #endregion Property wrapper

        #region Methods

        /// <summary>
        /// Uses the resource dictionary key "SfPdfViewerTheme" and is called first in the
        /// constructor.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }
        #endregion

        #region IThemeElement

        /// <summary>
        /// Called when the control theme gets changed.
        /// </summary>
        /// <param name="oldTheme">The old theme value.</param>
        /// <param name="newTheme">The new theme value.</param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Each property follows its resource key from here on. The top bar buttons, however,
            // hold the colours copied when they were built. The key strings must match entries in
            // the theme dictionary.
            this.SetDynamicResource(CustomStampDialogBackgroundColorProperty, "SfPdfViewerCustomStampDialogBackgroundColor");
            this.SetDynamicResource(CustomStampBackButtonTextColorProperty, "SfPdfViewerCustomStampBackButtonTextColor");
            this.SetDynamicResource(CustomStampApplyButtonTextColorProperty, "SfPdfViewerCustomStampApplyButtonTextColor");
            this.SetDynamicResource(CustomStampDialogLayoutCustomEntryTextColorProperty, "SfPdfViewerCustomStampDialogTextColor");
            this.SetDynamicResource(CustomStampDialogLayoutSelectedColorButtonHighlightColorProperty, "SfPdfViewerCustomStampSelectedColorButtonHighlightColor");
            this.SetDynamicResource(CustomStampApplyButtonNormalBackgroundColorProperty, "SfPdfViewerCustomStampApplyButtonNormalBackgroundColor");
            this.SetDynamicResource(CustomStampApplyButtonPressedBackgroundColorProperty, "SfPdfViewerCustomStampApplyButtonPressedBackgroundColor");
            this.SetDynamicResource(CustomStampApplyPressedTextColorProperty, "SfPdfViewerCustomStampApplyPressedTextColor");
            this.SetDynamicResource(CustomStampBackButtonNormalBackgroundColorProperty, "SfPdfViewerCustomStampBackButtonNormalBackgroundColor");
            this.SetDynamicResource(CustomStampBackButtonPressedBackgroundColorProperty, "SfPdfViewerCustomStampBackButtonPressedBackgroundColor");
            this.SetDynamicResource(CustomStampBackButtonPressedTextColorProperty, "SfPdfViewerCustomStampBackButtonPressedTextColor");
        }


        /// <summary>
        /// Creates an automation id for the given view name by combining the control name and the view name.
        /// </summary>
        /// <param name="viewName">The name of the view to create an automation id for.</param>
        /// <returns>The automation id as a string.</returns>
        string CreateAutomationId(string viewName)
        {
            // Spaces are removed so the ids stay single tokens. For example, "CustomStampDialog"
            // plus "Back Button" gives "CustomStampDialogBackButton".
            return (this.name + viewName).Replace(" ", "");
        }


        /// <summary>
        /// Called when the common theme gets changed.
        /// </summary>
        /// <param name="oldTheme">The old theme value.</param>
        /// <param name="newTheme">The new theme value.</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion

        #endregion
    }
}
