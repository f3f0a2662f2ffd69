/*
 * Builds and runs a modal dialog where the user types a stamp caption of up to 24 characters and
 * picks one of 14 palette colors, with a live preview of the stamp drawn as a label inside a
 * rounded border. The constructor connects theme resources, builds the visual tree once and wraps
 * it in the semi-transparent backdrop. After that, every handler changes the same preview label,
 * preview border and swatch ellipses in place. Apply hands the preview pair to CustomStampCreated
 * subscribers. Close or Cancel clears the viewer's annotation mode, notifies the viewer and hides
 * the dialog. Hiding resets the preview through InitializeDialog, and showing focuses the entry
 * after a short delay.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Themes;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Core;
using Color = Microsoft.Maui.Graphics.Color;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Full-screen dialog layer that also takes part in theme switching through IThemeElement. Its
    /// colors live in bindable properties on this view, and the styling passes copy those colors
    /// onto the child controls.
    /// </summary>
    internal class CustomStampDialog : SemiTransparentBackgroundView, IThemeElement
    {
        #region Fields

        /// <summary>
        /// Owning viewer. Close writes its AnnotationMode and reports the dialog closing to it.
        /// </summary>
        private SfPdfViewer pdfViewer;
        /// <summary>
        /// Ring ellipse placed in the swatch grid cell of the chosen color. It is created on the
        /// first tap only and removed from the grid again when the dialog resets.
        /// </summary>
        private Ellipse selectedColorButtonHighlight;
        /// <summary>
        /// Swatch tapped most recently. It is kept so its shrunken 32-pixel size can be grown back
        /// to 40 pixels when another swatch is chosen or the dialog resets.
        /// </summary>
        private Ellipse preButton;
        /// <summary>
        /// Prefix that CreateAutomationId puts in front of each child's automation identifier.
        /// </summary>
        private string name;
        /// <summary>
        /// Shared button style with a translucent resting look and a tinted background while
        /// pressed. The close and apply buttons both use it.
        /// </summary>
        private Style buttonIconStyle;

        /// <summary>
        /// Outer rounded frame of the dialog, fixed at 376 by 462 and centered. The constructor
        /// sets it as this view's content.
        /// </summary>
        private CustomBorder border;
        /// <summary>
        /// Single-column layout with five auto-height rows, from top to bottom: header, preview,
        /// text entry, color palette, action buttons.
        /// </summary>
        private Grid grid;
        /// <summary>
        /// Header row: the title label in an auto-width column and the close icon right-aligned in
        /// a star column.
        /// </summary>
        private Grid createStampGrid;
        private Label createStampLabel;
        private MaterialIconButton closeButton;
        /// <summary>
        /// Fixed 328 by 134 frame that centers the stamp preview.
        /// </summary>
        private Border stackLayoutBorder;
        private StackLayout stackLayout;
        /// <summary>
        /// Preview stamp frame. Its stroke and background follow the chosen swatch color, and its
        /// width follows the measured caption.
        /// </summary>
        private Border labelBorder;
        /// <summary>
        /// Preview caption. It shows "Error" whenever the entry holds no visible text, and its text
        /// color follows the chosen swatch.
        /// </summary>
        private Label label;
        private SfTextInputLayout inputLayout;
        /// <summary>
        /// Text entry that feeds the preview caption. MaxLength caps the caption at 24 characters.
        /// </summary>
        private CustomizedEntry customEntry;
        /// <summary>
        /// Two rows of seven equal star columns that hold the 14 swatch ellipses.
        /// </summary>
        private Grid stampColorGrid;
        /// <summary>
        /// Horizontal row holding the action buttons. In liquid glass style the cancel button is
        /// inserted at index 0, to the left of apply.
        /// </summary>
        private HorizontalStackLayout createButtonGrid;
        private MaterialTextButton createButton;
        /// <summary>
        /// Created lazily by AddCancelButton, and only once the liquid glass style has been
        /// applied. Until then it stays null, which is why both styling passes check it for null.
        /// </summary>
        private MaterialIconButton cancelButton;

        #endregion

        #region Property
        internal bool IsAddedInView { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised by Apply with the live preview border and label. The dialog does not hide itself
        /// here, so subscribers decide what happens next.
        /// </summary>
        internal event EventHandler<CustomStampEventArgs>? CustomStampCreated;
        #endregion
        #region Constructor
        /// <summary>
        /// Order matters here: the automation prefix and theme resources must be ready before the
        /// visual tree is built, and the content can only be assigned once the tree exists.
        /// </summary>
        internal CustomStampDialog(SfPdfViewer pdfviewer)
        {
            // Set before InitializeComponent because CreateAutomationId reads it for every child's
            // automation identifier.
            name = "CustomStampDialog";
            // Runs before InitializeComponent because the build copies the current values of the
            // color properties into child controls and visual state setters.
            ApplyDynamicStyles();
            pdfViewer = pdfviewer;
            InitializeComponent();
            // The frame only exists once InitializeComponent has run, so this assignment must come
            // after that call.
            this.Content = border;
            // Subscribed last, so the build itself cannot trigger the focus-or-reset handler.
            this.PropertyChanged += StampDialogPropertyChanged;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Builds the whole visual tree in one pass. Swatches are placed by walking the 14-entry
        /// color list, moving one column to the right and wrapping to the next row at column 7: the
        /// eighth color, at index 7, lands at row 1, column 0. Each swatch is 40 pixels with a
        /// 4-pixel margin and gets a tap recognizer for ColorHighlightButton_Clicked. The entry's
        /// focused and normal visual states take the theme colors at build time as fixed values.
        /// Finally ApplyDialogStyle sets the default look before the grid is placed into the frame.
        /// </summary>
        internal void InitializeComponent()
        {
            buttonIconStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent },
                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 },
                    new Setter { Property = Button.PaddingProperty, Value = new Thickness(4) },
                    new Setter { Property = Button.BorderWidthProperty, Value = 0 }
                },
                Triggers =
                {
                    new Trigger(typeof(Button))
                    {
                        Property = Button.IsPressedProperty,
                        Value = true,
                        Setters =
                        {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromArgb("#14000000") }
                        }
                    }
                },
            };
            border = new CustomBorder()
            {
                Stroke = Color.FromArgb("#33000000"),
                StrokeThickness = 1,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 20,
                },
            };
            border.HorizontalOptions = LayoutOptions.Center;
            border.VerticalOptions = LayoutOptions.Center;
            border.HeightRequest = 462;
            border.WidthRequest = 376;

            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            createStampGrid = new Grid { Margin = new Thickness(20, 20, 20, 15) };
            createStampGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            createStampGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            createStampLabel = new Label { Text = SfPdfViewerResources.GetLocalizedString("CreateStamps"), HeightRequest = 32, FontAutoScalingEnabled = false, HorizontalOptions = LayoutOptions.Start, FontSize = 24, WidthRequest = 294, LineBreakMode = LineBreakMode.CharacterWrap, };
            closeButton = new MaterialIconButton { Text = "\uE70B", FontAutoScalingEnabled = false, FontFamily = "MauiMaterialAssets", Padding = new Thickness(4), Style = buttonIconStyle, HorizontalOptions = LayoutOptions.End };
            closeButton.AutomationId = CreateAutomationId("CloseButtonIcon");
            closeButton.Clicked += OnCloseClicked;

            Microsoft.Maui.Controls.Grid.SetColumn(createStampLabel, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(closeButton, 1);

            createStampGrid.Children.Add(createStampLabel);
            createStampGrid.Children.Add(closeButton);

            stackLayoutBorder = new Border { WidthRequest = 328, HeightRequest = 134, Stroke = CustomStampStackLayoutBorderColor, StrokeShape = new RoundRectangle { CornerRadius = 8 }, StrokeThickness = 1 };
            stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            labelBorder = new Border { Stroke = Color.FromArgb("#A007A3"), BackgroundColor = Color.FromArgb("#FADFFB"), HeightRequest = 50, WidthRequest = 80, StrokeShape = new RoundRectangle { CornerRadius = 4 }, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, StrokeThickness = 1 };
            label = new Label()
            {
                Text = "Error",
                CharacterSpacing = 0.1,
                FontSize = 28,
                FontAutoScalingEnabled = false,
                TextColor = Color.FromArgb("#A007A3"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };
            labelBorder.Content = label;
            stackLayout.Children.Add(labelBorder);

            stackLayoutBorder.Content = stackLayout;
            inputLayout = new SfTextInputLayout
            {
                ContainerBackground = Colors.Transparent,
                HeightRequest = 40,
                WidthRequest = 328,
                ShowHint = false,
                Margin = new Thickness(0, 16, 0, 0),
                InputViewPadding = new Thickness(0, 0, 0, 0),
                ReserveSpaceForAssistiveLabels = false,
            };

            VisualStateGroup commonStateGroup = new VisualStateGroup
            {
                Name = "CommonStates"
            };

            VisualState normalState = new VisualState
            {
                Name = "Normal"
            };
            normalState.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = CustomStampInputLayoutBorderNormalStateColor });

            VisualState focusedState = new VisualState
            {
                Name = "Focused"
            };
            focusedState.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = CustomStampInputLayoutBorderFocusedStateColor });

            commonStateGroup.States.Add(normalState);
            commonStateGroup.States.Add(focusedState);

            VisualStateManager.SetVisualStateGroups(inputLayout, new VisualStateGroupList { commonStateGroup });

            customEntry = new CustomizedEntry
            {
                Background = Colors.Transparent,
                TextColor = CustomStampDialogTextColor,
                Placeholder = SfPdfViewerResources.GetLocalizedString("Enter"),
                FontAutoScalingEnabled = false,
                VerticalTextAlignment = TextAlignment.Center,
                ClearButtonVisibility = ClearButtonVisibility.Never,
                MaxLength = 24
            };
            customEntry.AutomationId = CreateAutomationId("Entry");
            customEntry.TextChanged += OnEntryTextChanged;
            customEntry.Focused += CustomEntry_Focused;
            inputLayout.Content = customEntry;

            stampColorGrid = new Grid { Margin = new Thickness(16, 12, 15, 0) };
            for (int i = 0; i < 2; i++)
            {
                stampColorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int i = 0; i < 7; i++)
            {
                stampColorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            int row = 0, column = 0;
            string[] colors = ["#C10000", "#089405", "#A29C06", "#A007A3", "#07549A", "#2E01B0", "#986504", "#15686A", "#3D3D3D", "#6C0B6E", "#800404", "#546B08", "#613E09", "#33076C"];
            foreach (var color in colors)
            {
                var colorButton = new Ellipse
                {
                    Fill = Color.FromArgb(color),
                    Margin = new Thickness(4),
                    HeightRequest = 32 + 8,
                    WidthRequest = 32 + 8
                };
                colorButton.AutomationId = CreateAutomationId("Color" + color);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                colorButton.GestureRecognizers.Add(tapGestureRecognizer);
                tapGestureRecognizer.Tapped += ColorHighlightButton_Clicked;
                Microsoft.Maui.Controls.Grid.SetRow(colorButton, row);
                Microsoft.Maui.Controls.Grid.SetColumn(colorButton, column);
                stampColorGrid.Children.Add(colorButton);
                column++;
                if (column == 7)
                {
                    column = 0;
                    row++;
                }
            }
            createButtonGrid = new HorizontalStackLayout { Margin = new Thickness(24, 20, 24, 0), HorizontalOptions = LayoutOptions.End, Spacing = 16 };
            createButton = new MaterialTextButton { Text = SfPdfViewerResources.GetLocalizedString("Apply"), FontAutoScalingEnabled = false, Opacity = 4, Style = buttonIconStyle, IsEnabled = true, LineBreakMode = LineBreakMode.CharacterWrap };
            createButton.AutomationId = CreateAutomationId("ApplyButton");
            createButton.Clicked += OnApplyClicked;
            createButtonGrid.Children.Add(createButton);

            grid.Add(createStampGrid, 0, 0);
            grid.Add(stackLayoutBorder, 0, 1);
            grid.Add(inputLayout, 0, 2);
            grid.Add(stampColorGrid, 0, 3);
            grid.Add(createButtonGrid, 0, 4);
            ApplyDialogStyle();
            border.Content = grid;
        }

        /// <summary>
        /// Default look. It copies the current theme colors onto the frame, header and both
        /// buttons, shows the close icon and hides the cancel button if one exists. The cancel
        /// button is only hidden and stays in the button row, so switching back to liquid glass
        /// does not insert it a second time. Colors are copied rather than bound, so a later theme
        /// change reaches these controls only when this method runs again.
        /// </summary>
        internal void ApplyDialogStyle()
        {
            if (border != null)
            {
                // The frame gets a fresh 20-radius shape because the liquid glass pass replaces it
                // with a 34-radius shape.
                border.BackgroundColor = CustomStampDialogBackgroundColor;
                border.StrokeShape = new RoundRectangle { CornerRadius = 20 };
            }
            if (grid != null)
            {
                grid.BackgroundColor = CustomStampDialogBackgroundColor;
            }
            if (createStampGrid != null)
            {
                createStampGrid.BackgroundColor = CustomStampDialogCreateStampGridBackgroundColor;
            }
            if (createStampLabel != null)
            {
                createStampLabel.TextColor = CustomStampDialogCreateStampLabelTextColor;
            }
            if (createButton != null)
            {
                createButton.TextColor = CustomStampApplyButtonTextColor;
                createButton.NormalTextColor = CustomStampApplyButtonTextColor;
                createButton.NormalBackgroundColor = CustomStampDialogApplyButtonNormalBackgroundColor;
                createButton.NormalBorderColor = CustomStampDialogApplyButtonNormalBorderColor;
                createButton.HoverBackgroundColor = CustomStampDialogApplyButtonHoverBackgroundColor;
                createButton.HoverBorderColor = CustomStampDialogApplyButtonHoverBorderColor;
                createButton.HoverTextColor = CustomStampDialogApplyButtonHoverTextColor;
                createButton.PressedTextColor = CustomStampDialogApplyButtonPressedTextColor;
                createButton.PressedBackgroundColor = CustomStampDialogApplyButtonPressedBackgroundColor;
                createButton.PressedBorderColor = CustomStampDialogApplyButtonPressedBorderColor;
                createButton.DisabledBackgroundColor = CustomStampDialogApplyButtonDisabledBackgroundColor;
                createButton.DisabledBorderColor = CustomStampDialogApplyButtonDisabledBorderColor;
                createButton.DisabledTextColor = CustomStampDialogApplyButtonDisabledTextColor;
                // The font size is set here rather than in the build step, so switching back from
                // liquid glass restores 14 after that pass set its own size.
                createButton.NormalFontSize = 14;
                createButton.HorizontalOptions = LayoutOptions.End;
                createButton.VerticalOptions = LayoutOptions.End;
                createButton.CornerRadius = 20;
                // Liquid glass widens this button to 156 and sets its height to 40. Only the width
                // is set back here.
                createButton.WidthRequest = 84;
            }
            if (closeButton != null)
            {
                closeButton.NormalTextColor = CustomStampDialogCloseButtonTextColor;
                closeButton.NormalBackgroundColor = CustomStampDialogCloseButtonNormalBackgroundColor;
                closeButton.NormalBorderColor = CustomStampDialogCloseButtonNormalBorderColor;
                closeButton.HoverTextColor = CustomStampDialogCloseButtonHoverTextColor;
                closeButton.HoverBackgroundColor = CustomStampDialogCloseButtonHoverBackgroundColor;
                closeButton.HoverBorderColor = CustomStampDialogCloseButtonHoverBorderColor;
                closeButton.PressedBackgroundColor = CustomStampDialogCloseButtonPressedBackgroundColor;
                closeButton.PressedBorderColor = CustomStampDialogCloseButtonPressedBorderColor;
                closeButton.PressedTextColor = CustomStampDialogCloseButtonPressedTextColor;
                closeButton.DisabledBackgroundColor = CustomStampDialogCloseButtonDisabledBackgroundColor;
                closeButton.DisabledTextColor = CustomStampDialogCloseButtonDisabledTextColor;
                closeButton.DisabledBorderColor = CustomStampDialogCloseButtonDisabledBorderColor;
                closeButton.NormalFontSize = 24;
                // Made visible explicitly because the liquid glass pass hides the close icon, and
                // this pass may follow it.
                closeButton.IsVisible = true;
            }

            if (cancelButton != null)
            {
                cancelButton.IsVisible = false;
            }
            if (customEntry != null)
            {
                customEntry.PlaceholderColor = CustomStampDialogPlaceholderColor;
            }
            if (createButtonGrid != null)
            {
                // Right-aligns the single apply button. The liquid glass pass centers the row
                // because it then holds two buttons.
                createButtonGrid.HorizontalOptions = LayoutOptions.End;
            }
        }

        /// <summary>
        /// Alternative look. It clears the frame and header backgrounds and rounds the frame to 34,
        /// switches the apply button to the shared liquid glass palette, and replaces the header
        /// close icon with a wide cancel button placed beside apply. It can be called repeatedly:
        /// the cancel button is created once and inserted only while it is absent from the row.
        /// </summary>
        internal void ApplyLiquidGlassStyle()
        {
            if (border != null)
            {
                // The frame background is cleared so whatever is drawn behind the dialog shows
                // through. The grids below are cleared for the same reason.
                border.BackgroundColor = Colors.Transparent;
                border.StrokeShape = new RoundRectangle
                {
                    CornerRadius = 34,
                };
            }
            if (grid != null)
            {
                grid.BackgroundColor = Colors.Transparent;
            }
            if (createStampGrid != null)
            {
                createStampGrid.BackgroundColor = Colors.Transparent;
            }
            if (createStampLabel != null)
            {
                // The title keeps the theme text color in both looks. Only the surfaces and
                // buttons change.
                createStampLabel.TextColor = CustomStampDialogCreateStampLabelTextColor;
            }
            if (createButton != null)
            {
                createButton.TextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                createButton.NormalTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                createButton.HoverTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                createButton.PressedTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                createButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                createButton.NormalBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                createButton.HoverBackgroundColor = LiquidGlassConstants.PrimaryButtonHoverColor;
                createButton.HoverBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                createButton.PressedBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                createButton.PressedBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                createButton.DisabledBackgroundColor = LiquidGlassConstants.SecondaryFlatButtonBackgroundColor;
                createButton.DisabledBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                createButton.DisabledTextColor = LiquidGlassConstants.SecondaryFlatButtonTextColor;
                createButton.HorizontalOptions = LayoutOptions.End;
                createButton.VerticalOptions = LayoutOptions.End;
                createButton.WidthRequest = 156;
                createButton.NormalFontSize = LiquidGlassConstants.ButtonFontSize;
                createButton.HeightRequest = 40;
            }
            if (closeButton != null)
            {
                // Hidden instead of removed, so ApplyDialogStyle can show it again without
                // rebuilding the header.
                closeButton.IsVisible = false;
            }
            // Must run before the insertion below. Otherwise cancelButton may still be null and a
            // null child would be inserted.
            AddCancelButton();
            if (createButtonGrid != null)
            {
                if (!createButtonGrid.Children.Contains(cancelButton))
                {
                    // Index 0 puts cancel to the left of apply. The Contains check keeps repeated
                    // calls from adding a duplicate child.
                    createButtonGrid.Children.Insert(0, cancelButton);
                }
                createButtonGrid.HorizontalOptions = LayoutOptions.Center;
            }
            if (cancelButton != null)
            {
                cancelButton.IsVisible = true;

            }
        }

        /// <summary>
        /// Creates the cancel button on first use only, styled as a flat liquid glass button of 156
        /// by 40. It reuses OnCloseClicked, so cancel and close behave the same: the annotation
        /// mode is cleared, the viewer is notified and the dialog hides.
        /// </summary>
        private void AddCancelButton()
        {
            if (cancelButton == null)
            {
                cancelButton = new MaterialIconButton
                {
                    Text = SfPdfViewerResources.GetLocalizedString("Cancel"),
                    FontAutoScalingEnabled = false,
                    FontFamily = "MauiMaterialAssets",
                    NormalFontSize = 16,
                    Opacity = 4,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    CornerRadius = 20,
                    WidthRequest = 156,
                    HeightRequest = 40,
                    IsEnabled = true,
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    TextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor,
                    HoverTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor,
                    PressedTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor,
                    NormalTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor,
                    NormalBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor,
                    BackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor,
                    HoverBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonHoverColor,
                    PressedBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor,
                    DisabledBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor,
                };
                cancelButton.Clicked += OnCloseClicked;
            }
        }

        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {

        }

        /// <summary>
        /// Reacts to visibility and reparenting. When the dialog is shown, it waits 250 ms and then
        /// focuses the entry, so the user can type at once. When IsVisible turns false, it resets
        /// the dialog for its next showing. A Parent change while hidden does nothing.
        /// </summary>
        private async void StampDialogPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" || e.PropertyName == "Parent")
            {
                if (this.IsVisible)
                {
                    // The delay lets the view finish appearing before focus is requested.
                    await Task.Delay(250);

                    // Checked again because the dialog may have been hidden during the 250 ms
                    // wait. In that case the entry is not focused.
                    if (this.IsVisible)
                    {
                        this.customEntry?.Focus();
                    }
                }
                else if (e.PropertyName == "IsVisible" && !this.IsVisible)
                {
                    InitializeDialog();
                }
            }
        }

        /// <summary>
        /// Returns the dialog to its first-shown state: no swatch ring, the previously chosen
        /// swatch back at 40 pixels, and the default preview. Removing the ring leaves its Parent
        /// null, so the next swatch tap adds it to the grid again.
        /// </summary>
        internal void InitializeDialog()
        {
            // Removing a ring that is null or not in the grid leaves the children unchanged, so
            // this is fine before any swatch has ever been tapped.
            stampColorGrid?.Children.Remove(selectedColorButtonHighlight);
            // The preview restore runs only when the caption no longer contains "Error", meaning
            // text was typed. It puts back the same look the build step gives the label and frame.
            if (labelBorder != null && label != null && customEntry != null && !label.Text.Contains("Error"))
            {
                label.Text = "Error";
                label.FontSize = 28;
                label.FontAutoScalingEnabled = false;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.HorizontalOptions = LayoutOptions.Fill;
                label.VerticalOptions = LayoutOptions.Fill;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.FontAttributes = FontAttributes.Bold;
                label.TextColor = Color.FromArgb("#A007A3");
                label.CharacterSpacing = 0.1;
                labelBorder.Stroke = Color.FromArgb("#A007A3");
                labelBorder.BackgroundColor = Color.FromArgb("#FADFFB");
                labelBorder.WidthRequest = 80;
                labelBorder.HeightRequest = 50;
                labelBorder.StrokeShape = new RoundRectangle { CornerRadius = 4 };
                labelBorder.HorizontalOptions = LayoutOptions.Fill;
                labelBorder.VerticalOptions = LayoutOptions.Fill;
                labelBorder.StrokeThickness = 1;
                // Clearing the entry raises OnEntryTextChanged with empty text. That handler sets
                // the caption back to "Error" and measures the preview width again.
                customEntry.Text = "";
            }
            if (preButton != null)
            {
                // 32 + 8 is the full swatch size. A chosen swatch is shrunk to 32 so the 40-pixel
                // ring can surround it.
                preButton.HeightRequest = 32 + 8;
                preButton.WidthRequest = 32 + 8;
            }
        }

        /// <summary>
        /// Joins the dialog prefix and a view name and strips spaces. For example, "Color" +
        /// "#C10000" gives "CustomStampDialogColor#C10000", so each swatch gets a distinct
        /// identifier from its color string.
        /// </summary>
        private string CreateAutomationId(string viewName)
        {
            return (name + viewName).Replace(" ", "");
        }
        #endregion

        #region Support for Software Keyboard

        /// <summary>
        /// Forwards the entry's focus gains to ShowKeyboard and its focus losses to HideKeyboard.
        /// </summary>
        private void CustomEntry_Focused(object? sender, FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                ShowKeyboard();
            }
            else
            {
                HideKeyboard();
            }
        }

        public void ShowKeyboard()
        {
        }
        public void HideKeyboard()
        {
        }

        #endregion

        #region Event handlers & Methods

        /// <summary>
        /// Method to handle the text change event.
        /// </summary>
        private void OnEntryTextChanged(object? sender, TextChangedEventArgs e)
        {
            // Mirrors the typed text into the preview caption and sizes the preview to fit it. It
            // does nothing if any of the three preview views is missing.
            if (label != null && labelBorder != null && stackLayout != null)
            {
                // Empty or whitespace-only text, including the clear done by InitializeDialog,
                // falls back to "Error", so the preview never collapses to an empty box.
                if (string.IsNullOrWhiteSpace(e?.NewTextValue))
                {
                    label.Text = "Error";
                }
                else
                {
                    label.Text = e!.NewTextValue;
                }
                // The measured caption width plus 30 pixels of padding becomes the width of both
                // the preview frame and its stack. For example, a caption measuring 120 pixels
                // gives 150 for both.
                double width = MeasureTextWidth(label.Text, label.FontSize) + 30;
                labelBorder.WidthRequest = width;
                stackLayout.WidthRequest = width;
            }
        }

        /// <summary>
        /// Measures the text by writing it and the font size into the live caption and asking for
        /// its desired size with unlimited room. The result is the width of one unwrapped line. If
        /// there is no label, it returns 0, which leaves a 30-pixel preview.
        /// </summary>
        private double MeasureTextWidth(string text, double fontSize)
        {
            if (label != null)
            {
                // This writes into the visible preview label itself, so callers must pass the
                // caption's own text and font size to leave the preview unchanged.
                label.Text = text;
                label.FontSize = fontSize;
                return label.Measure(double.PositiveInfinity, double.PositiveInfinity).Width;
            }
            return 0;
        }

        /// <summary>
        /// Shared by the header close icon and the liquid glass cancel button.
        /// </summary>
        private void OnCloseClicked(object? sender, EventArgs e)
        {
            // Leaves any annotation mode on the viewer, so closing the dialog does not leave the
            // viewer in a mode that was waiting for this stamp.
            pdfViewer.AnnotationMode = AnnotationMode.None;
            // Unfocuses the entry before hiding, so the focus handler runs and the entry is not
            // left focused on a hidden dialog.
            customEntry?.Unfocus();
            pdfViewer?.OnCustomStampModalViewDisappearing(EventArgs.Empty);
            // Hiding raises the visibility handler, which calls InitializeDialog. Every close path
            // therefore also resets the preview.
            IsVisible = false;
        }

        /// <summary>
        /// Passes the live preview border and label rather than copies, so subscribers see exactly
        /// what is shown. The next reset changes these same objects.
        /// </summary>
        private void OnApplyClicked(object? sender, EventArgs e)
        {
            customEntry?.Unfocus();
            CustomStampEventArgs args = new CustomStampEventArgs(labelBorder, label);
            CustomStampCreated?.Invoke(this, args);
        }

        /// <summary>
        /// To select different color stamp
        /// </summary>
        /// <param name="sender">Button clicked</param>
        /// <param name="e">Event value</param>
        private void ColorHighlightButton_Clicked(object? sender, EventArgs e)
        {
            // Grows the previously chosen swatch back to full size before recording the new one.
            if (preButton != null)
            {
                preButton.HeightRequest = 32 + 8;
                preButton.WidthRequest = 32 + 8;
            }
            // A sender that is not an Ellipse records null, so no swatch is grown back on the next
            // tap.
            preButton = sender as Ellipse;
            // The ring is created only once and then moved between cells. Its 40-pixel size
            // matches an unselected swatch, and its stroke is 2 pixels.
            if (selectedColorButtonHighlight == null)
            {
                selectedColorButtonHighlight = new Ellipse();
                selectedColorButtonHighlight.WidthRequest = 32 + 8;
                selectedColorButtonHighlight.HeightRequest = 32 + 8;
                selectedColorButtonHighlight.VerticalOptions = LayoutOptions.Center;
                selectedColorButtonHighlight.HorizontalOptions = LayoutOptions.Center;
                selectedColorButtonHighlight.Stroke = CustomStampSelectedColorButtonHighlightColor;
                selectedColorButtonHighlight.StrokeThickness = 2;
            }
            if (sender is Ellipse colorButton && labelBorder != null && label != null)
            {
                // Shrinking the chosen swatch to 32 and centering it inside its 40-pixel cell slot
                // leaves a 4-pixel gap on each side for the ring drawn around it.
                colorButton.HeightRequest = 32;
                colorButton.WidthRequest = 32;
                colorButton.HorizontalOptions = LayoutOptions.Center;
                colorButton.VerticalOptions = LayoutOptions.Center;
                int column = Microsoft.Maui.Controls.Grid.GetColumn(colorButton);
                int row = Microsoft.Maui.Controls.Grid.GetRow(colorButton);
                // The ring takes the chosen swatch's cell. For example, tapping the ninth color,
                // at index 8, moves the ring to row 1, column 1.
                Microsoft.Maui.Controls.Grid.SetColumn(selectedColorButtonHighlight, column);
                Microsoft.Maui.Controls.Grid.SetRow(selectedColorButtonHighlight, row);
                // The frame stroke reuses the swatch's own brush.
                labelBorder.Stroke = colorButton?.Fill;
                // Only a solid color brush yields a color. Other brushes leave the preview
                // background and text color unchanged.
                Color? borderColor = (colorButton?.Fill as SolidColorBrush)?.Color;
                if (borderColor != null)
                {
                    // Lightens the swatch color 85% of the way toward white for the preview
                    // background, so the caption drawn in the full swatch color stays readable on
                    // it.
                    labelBorder.BackgroundColor = GetLightenColor(borderColor, 0.85f);
                    label.TextColor = borderColor;
                }
            }
            // Added only when the ring has no parent: the first time, or after InitializeDialog
            // removed it. Later taps just move it, because it is already a child of the grid.
            if (selectedColorButtonHighlight?.Parent == null && stampColorGrid != null)
            {
                stampColorGrid.Children.Add(selectedColorButtonHighlight);
            }
        }
        /// <summary>
        /// Moves each RGB channel toward white for a positive factor or toward black for a negative
        /// one, and keeps alpha unchanged. Factors outside the range -1 to 1 are first clamped to
        /// it.
        /// </summary>
        internal Color GetLightenColor(Color color, float lighteningFactor)
        {
            float red = (float)color.Red;
            float green = (float)color.Green;
            float blue = (float)color.Blue;
            if (lighteningFactor < -1)
            {
                // After clamping, -1 turns into a 0 multiplier below, which gives black, and 1
                // gives white.
                lighteningFactor = -1;
            }
            else if (lighteningFactor > 1)
            {
                lighteningFactor = 1;
            }
            if (lighteningFactor < 0)
            {
                // A negative factor becomes a scale. For example, -0.25 becomes 0.75, and a red of
                // 0.8 turns into 0.6.
                lighteningFactor = 1 + lighteningFactor;
                red *= lighteningFactor;
                green *= lighteningFactor;
                blue *= lighteningFactor;
            }
            else
            {
                // Each channel moves the given share of its distance to 1. For example, with 0.85
                // a channel of 0.2 becomes 0.8 * 0.85 + 0.2 = 0.88.
                red = (1 - red) * lighteningFactor + red;
                green = (1 - green) * lighteningFactor + green;
                blue = (1 - blue) * lighteningFactor + blue;
            }
            return Color.FromRgba(red, green, blue, color.Alpha);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Background of the dialog frame and body grid in the default look. Like every color
        /// property here, its value is copied onto controls by ApplyDialogStyle instead of being
        /// bound.
        /// </summary>
        internal Color CustomStampDialogBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogBackgroundColorProperty); }
            set { SetValue(CustomStampDialogBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Registered as a static two-way bindable property of this dialog type, with a built-in
        /// default that applies until OnControlThemeChanged connects it to a theme resource key.
        /// </summary>
        private static readonly BindableProperty CustomStampDialogBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#EEE8F4"), BindingMode.TwoWay);

        internal Color CustomStampDialogCreateStampGridBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogCreateStampGridBackgroundColorProperty); }
            set { SetValue(CustomStampDialogCreateStampGridBackgroundColorProperty, value); }
        }

        /// <summary>
        /// OnControlThemeChanged connects this to the same theme key as the dialog background, so
        /// the header matches the body unless it is set directly.
        /// </summary>
        private static readonly BindableProperty CustomStampDialogCreateStampGridBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCreateStampGridBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#EEE8F4"), BindingMode.TwoWay);

        /// <summary>
        /// Text color of the caption entry, applied once while the entry is built.
        /// </summary>
        internal Color CustomStampDialogTextColor
        {
            get { return (Color)GetValue(CustomStampDialogTextColorProperty); }
            set { SetValue(CustomStampDialogTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);

        /// <summary>
        /// Entry placeholder color, written by ApplyDialogStyle only. The liquid glass pass leaves
        /// whatever value was last set.
        /// </summary>
        internal Color CustomStampDialogPlaceholderColor
        {
            get { return (Color)GetValue(CustomStampDialogPlaceholderColorProperty); }
            set { SetValue(CustomStampDialogPlaceholderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogPlaceholderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogPlaceholderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);

        /// <summary>
        /// Stroke of the fixed frame around the preview, read once at build time.
        /// </summary>
        internal Color CustomStampStackLayoutBorderColor
        {
            get { return (Color)GetValue(CustomStampStackLayoutBorderColorProperty); }
            set { SetValue(CustomStampStackLayoutBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampStackLayoutBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampStackLayoutBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#CAC4D0"), BindingMode.TwoWay);

        /// <summary>
        /// Title color. It is the only text color that both styling passes apply.
        /// </summary>
        internal Color CustomStampDialogCreateStampLabelTextColor
        {
            get { return (Color)GetValue(CustomStampDialogCreateStampLabelTextColorProperty); }
            set { SetValue(CustomStampDialogCreateStampLabelTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCreateStampLabelTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCreateStampLabelTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonTextColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonTextColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);

        /// <summary>
        /// Apply button text color in the default look. ApplyDialogStyle writes it both as the text
        /// color and as the normal-state text color.
        /// </summary>
        internal Color CustomStampApplyButtonTextColor
        {
            get { return (Color)GetValue(CustomStampApplyButtonTextColorProperty); }
            set { SetValue(CustomStampApplyButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Registered under a literal name instead of nameof. Renaming the property wrapper
        /// therefore leaves this registration name unchanged.
        /// </summary>
        private static readonly BindableProperty CustomStampApplyButtonTextColorProperty =
            BindableProperty.Create("CustomStampDialogApplyButtonTextColor", typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);

        /// <summary>
        /// Stroke of the ring around the chosen swatch. It is read when the ring is first created,
        /// so changes after the first tap do not reach an existing ring.
        /// </summary>
        internal Color CustomStampSelectedColorButtonHighlightColor
        {
            get { return (Color)GetValue(CustomStampSelectedColorButtonHighlightColorProperty); }
            set { SetValue(CustomStampSelectedColorButtonHighlightColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampSelectedColorButtonHighlightColorProperty =
            BindableProperty.Create(nameof(CustomStampSelectedColorButtonHighlightColor), typeof(Color), typeof(CustomStampDialog), Colors.Black, BindingMode.TwoWay);

        /// <summary>
        /// The normal and focused entry frame colors are stored as fixed setter values in the
        /// entry's visual states when the dialog is built. Changing these properties later does not
        /// update those states.
        /// </summary>
        internal Color CustomStampInputLayoutBorderNormalStateColor
        {
            get { return (Color)GetValue(CustomStampInputLayoutBorderNormalStateColorProperty); }
            set { SetValue(CustomStampInputLayoutBorderNormalStateColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampInputLayoutBorderNormalStateColorProperty =
            BindableProperty.Create(nameof(CustomStampInputLayoutBorderNormalStateColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#79747E"), BindingMode.TwoWay);

        internal Color CustomStampInputLayoutBorderFocusedStateColor
        {
            get { return (Color)GetValue(CustomStampInputLayoutBorderFocusedStateColorProperty); }
            set { SetValue(CustomStampInputLayoutBorderFocusedStateColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampInputLayoutBorderFocusedStateColorProperty =
            BindableProperty.Create(nameof(CustomStampInputLayoutBorderFocusedStateColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);

        /// <summary>
        /// The eleven apply button colors below cover the normal, hover, pressed and disabled
        /// states. ApplyDialogStyle copies them onto the button, and the liquid glass pass replaces
        /// them with its own shared palette.
        /// </summary>
        internal Color CustomStampDialogApplyButtonNormalBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonNormalBackgroundColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonNormalBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonNormalBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonNormalBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonNormalBorderColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonNormalBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonNormalBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonHoverBackgroundColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonHoverBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonHoverBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonHoverTextColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonHoverTextColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonHoverTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonHoverTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonHoverBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonHoverBorderColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonHoverBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonHoverBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonPressedBackgroundColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonPressedBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonPressedBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonPressedTextColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonPressedTextColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonPressedTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonPressedTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonPressedBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonPressedBorderColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonPressedBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonPressedBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonDisabledBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonDisabledBackgroundColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonDisabledBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonDisabledBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonDisabledTextColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonDisabledTextColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonDisabledTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonDisabledTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);

        internal Color CustomStampDialogApplyButtonDisabledBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogApplyButtonDisabledBorderColorProperty); }
            set { SetValue(CustomStampDialogApplyButtonDisabledBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogApplyButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogApplyButtonDisabledBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        /// <summary>
        /// The eleven close button colors below cover the same four states for the header icon.
        /// They are applied only in the default look, because the liquid glass pass hides that
        /// icon.
        /// </summary>
        internal Color CustomStampDialogCloseButtonNormalBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonNormalBackgroundColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonNormalBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonNormalBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonNormalBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonNormalBorderColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonNormalBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonNormalBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonHoverBackgroundColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonHoverBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonHoverBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonHoverTextColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonHoverTextColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonHoverTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonHoverTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonHoverBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonHoverBorderColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonHoverBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonHoverBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonPressedBackgroundColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonPressedBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonPressedBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonPressedTextColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonPressedTextColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonPressedTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonPressedTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonPressedBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonPressedBorderColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonPressedBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonPressedBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonDisabledBackgroundColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonDisabledBackgroundColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonDisabledBackgroundColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonDisabledBackgroundColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonDisabledTextColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonDisabledTextColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonDisabledTextColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonDisabledTextColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);

        internal Color CustomStampDialogCloseButtonDisabledBorderColor
        {
            get { return (Color)GetValue(CustomStampDialogCloseButtonDisabledBorderColorProperty); }
            set { SetValue(CustomStampDialogCloseButtonDisabledBorderColorProperty, value); }
        }

        private static readonly BindableProperty CustomStampDialogCloseButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(CustomStampDialogCloseButtonDisabledBorderColor), typeof(Color), typeof(CustomStampDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);

        /// <summary>
        /// Registers this view for theme resource lookup under the viewer's theme key. The
        /// constructor calls it before the visual tree reads any color property.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Connects each of the 33 color properties to its theme resource key, so a theme switch
        /// updates the property values. Child controls pick up the new values only when a styling
        /// pass copies them again.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // The dialog background and header background share one key, which keeps the two
            // surfaces identical under every theme.
            this.SetDynamicResource(CustomStampDialogBackgroundColorProperty, "SfPdfViewerCustomStampDialogBackgroundColor");

            this.SetDynamicResource(CustomStampDialogCreateStampGridBackgroundColorProperty, "SfPdfViewerCustomStampDialogBackgroundColor");
            this.SetDynamicResource(CustomStampDialogTextColorProperty, "SfPdfViewerCustomStampDialogTextColor");
            this.SetDynamicResource(CustomStampApplyButtonTextColorProperty, "SfPdfViewerCustomStampDialogApplyButtonTextColor");
            this.SetDynamicResource(CustomStampDialogCreateStampLabelTextColorProperty, "SfPdfViewerCustomStampDialogCreateStampLabelTextColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonTextColorProperty, "SfPdfViewerCustomStampDialogCloseButtonTextColor");
            this.SetDynamicResource(CustomStampStackLayoutBorderColorProperty, "SfPdfViewerCustomStampStackLayoutBorderColor");
            this.SetDynamicResource(CustomStampSelectedColorButtonHighlightColorProperty, "SfPdfViewerCustomStampSelectedColorButtonHighlightColor");
            this.SetDynamicResource(CustomStampInputLayoutBorderNormalStateColorProperty, "SfPdfViewerCustomStampInputLayoutBorderNormalStateColor");
            this.SetDynamicResource(CustomStampInputLayoutBorderFocusedStateColorProperty, "SfPdfViewerCustomStampInputLayoutBorderFocusedStateColor");
            this.SetDynamicResource(CustomStampDialogPlaceholderColorProperty, "SfPdfViewerCustomStampDialogPlaceholderColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonNormalBackgroundColorProperty, "SfPdfViewerCustomStampDialogApplyButtonNormalBackgroundColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonNormalBorderColorProperty, "SfPdfViewerCustomStampDialogApplyButtonNormalBorderColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonHoverBackgroundColorProperty, "SfPdfViewerCustomStampDialogApplyButtonHoverBackgroundColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonHoverTextColorProperty, "SfPdfViewerCustomStampDialogApplyButtonHoverTextColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonHoverBorderColorProperty, "SfPdfViewerCustomStampDialogApplyButtonHoverBorderColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonPressedBackgroundColorProperty, "SfPdfViewerCustomStampDialogApplyButtonPressedBackgroundColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonPressedTextColorProperty, "SfPdfViewerCustomStampDialogApplyButtonPressedTextColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonPressedBorderColorProperty, "SfPdfViewerCustomStampDialogApplyButtonPressedBorderColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonDisabledBackgroundColorProperty, "SfPdfViewerCustomStampDialogApplyButtonDisabledBackgroundColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonDisabledTextColorProperty, "SfPdfViewerCustomStampDialogApplyButtonDisabledTextColor");
            this.SetDynamicResource(CustomStampDialogApplyButtonDisabledBorderColorProperty, "SfPdfViewerCustomStampDialogApplyButtonDisabledBorderColor");

            // The close button's normal text color is connected earlier, together with the other
            // text colors. The lines from here cover its background and border states and its
            // hover, pressed and disabled text.
            this.SetDynamicResource(CustomStampDialogCloseButtonNormalBackgroundColorProperty, "SfPdfViewerCustomStampDialogCloseButtonNormalBackgroundColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonNormalBorderColorProperty, "SfPdfViewerCustomStampDialogCloseButtonNormalBorderColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonHoverBackgroundColorProperty, "SfPdfViewerCustomStampDialogCloseButtonHoverBackgroundColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonHoverTextColorProperty, "SfPdfViewerCustomStampDialogCloseButtonHoverTextColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonHoverBorderColorProperty, "SfPdfViewerCustomStampDialogCloseButtonHoverBorderColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonPressedBackgroundColorProperty, "SfPdfViewerCustomStampDialogCloseButtonPressedBackgroundColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonPressedTextColorProperty, "SfPdfViewerCustomStampDialogCloseButtonPressedTextColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonPressedBorderColorProperty, "SfPdfViewerCustomStampDialogCloseButtonPressedBorderColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonDisabledBackgroundColorProperty, "SfPdfViewerCustomStampDialogCloseButtonDisabledBackgroundColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonDisabledTextColorProperty, "SfPdfViewerCustomStampDialogCloseButtonDisabledTextColor");
            this.SetDynamicResource(CustomStampDialogCloseButtonDisabledBorderColorProperty, "SfPdfViewerCustomStampDialogCloseButtonDisabledBorderColor");
        }

        /// <summary>
        /// Common theme changes need no handling here. Only the control's own theme resources drive
        /// this dialog's colors.
        /// </summary>
        public void OnCommonThemeChanged(string oldTheme, string newTheme) { }

        #endregion
    }
}
