/*
 * Builds and runs a swipe-up stamp picker for the PDF viewer: a tab view with one tab showing a
 * two-column grid of standard stamps and one showing a two-column grid of custom stamps under a
 * floating round button. Both grids bind to the StampsData instance that the constructor sets as
 * binding context. Tapping a standard stamp records its StampType, and tapping a custom stamp
 * records it in CustomStampData and sets CustomStamp; either choice hides the dialog so the next
 * tap on the page can place the stamp. A long press on a custom stamp marks it as EditableStamp
 * and turns the button into a delete action; without a mark, the button hides this dialog and
 * opens the viewer's custom stamp creation dialog. Custom stamp widths are clamped to half the
 * viewer width on resize, and DisposeItem takes the whole tree apart so the instance cannot be
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Themes;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;


namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Swipe-up dialog holding the stamp tabs; IThemeElement lets the theme system call
    /// OnControlThemeChanged so the color properties below follow the active theme.
    /// </summary>
    internal class StampViewDialog : SwipeUpView, IThemeElement
    {
        #region BindableProperty
        /// <summary>
        /// Each color property has a fixed default that applies until OnControlThemeChanged links
        /// it to a theme resource key.
        /// </summary>
        private static readonly BindableProperty StampViewDialogBackgroundColorProperty = BindableProperty.Create(nameof(StampViewDialogBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#EEE8F4"));

        private static readonly BindableProperty StampViewDialogTextColorProperty = BindableProperty.Create(nameof(StampViewDialogTextColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#49454F"));

        /// <summary>
        /// Read once while the tab item style is built, as the text color of the Selected visual
        /// state.
        /// </summary>
        private static readonly BindableProperty StampViewTabViewSelectedTabTextColorProperty = BindableProperty.Create(nameof(StampViewTabViewSelectedTabTextColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#6750A4"));

        /// <summary>
        /// Read once while the tab item style is built, as the text color of the Normal visual
        /// state.
        /// </summary>
        private static readonly BindableProperty StampViewTabViewNormalTabTextColorProperty = BindableProperty.Create(nameof(StampViewTabViewNormalTabTextColorProperty), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#49454F"));

        /// <summary>
        /// Background of the round button while it is in create mode; the taps and clicks that
        /// clear a long-press mark restore it.
        /// </summary>
        private static readonly BindableProperty CreateStampButtonBackgroundColorProperty = BindableProperty.Create(nameof(CreateStampButtonBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#6750A4"));

        private static readonly BindableProperty CreateStampButtonTextColorProperty = BindableProperty.Create(nameof(CreateStampButtonTextColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#FFFFFF"));

        private static readonly BindableProperty StampListViewSelectedItemBackgroundColorProperty = BindableProperty.Create(nameof(StampListViewSelectedItemBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#1C1B1F1F"));

        /// <summary>
        /// Background the button takes while a custom stamp is marked by a long press, signalling
        /// that the next click deletes.
        /// </summary>
        private static readonly BindableProperty CreateStampButtonLongPressedBackgroundColorProperty = BindableProperty.Create(nameof(CreateStampButtonLongPressedBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#B3261E"));

        /// <summary>
        /// Stroke color put on the outer selection border of the custom stamp marked by a long
        /// press.
        /// </summary>
        private static readonly BindableProperty StampViewEditableStampSelectionBorderColorProperty = BindableProperty.Create(nameof(StampViewEditableStampSelectionBorderColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#1C1B1F"));
        #endregion
        #region constructor
        /// <summary>
        /// Holds both tabs; DisposeItem sets it to null, so every later use checks for null first.
        /// </summary>
        private SfTabView? tabView;
        /// <summary>
        /// Prefix for automation ids; it must be set before CreateStampViewDialog runs, because the
        /// builder calls CreateAutomationId.
        /// </summary>
        private string name;
        internal SfListView StandardStampListView { get; set; }
        internal SfListView CustomStampListView { get; set; }
        internal StampsData StampsData { get; set; }
        /// <summary>
        /// Custom stamp marked by a long press. While it is non-null the button acts as delete, and
        /// tapping the custom tab or any custom stamp only clears the mark.
        /// </summary>
        internal StandardStamps EditableStamp { get; set; }
        private MaterialButton createStampButton;
        /// <summary>
        /// Add-once flag, the same kind Button_Clicked checks on the custom stamp dialogs: false
        /// means the dialog has not yet been added to the viewer's children.
        /// </summary>
        internal bool IsAddedInView { get; set; }
        /// <summary>
        /// Set from the label text of the last tapped standard stamp through
        /// StandardStamps.GetStampType.
        /// </summary>
        internal StampType StampType { get; set; }
        /// <summary>
        /// Outer selection borders made by the custom item template, kept so the custom tab's
        /// SizeChanged handler can clamp every one of them; ItemDisappearing drops the entry whose
        /// BindingContext matches the disappearing item.
        /// </summary>
        private List<Border> customStampBorders = new List<Border>();
        /// <summary>
        /// Custom stamp chosen by the last plain tap; CustomStamp is set to true at the same moment
        /// and nothing in this file sets it back.
        /// </summary>
        internal StandardStamps CustomStampData { get; set; }
        internal bool CustomStamp { get; set; }
        /// <summary>
        /// Localized tab headers, falling back to English text when the lookup returns null.
        /// </summary>
        private string standardStampText = SfPdfViewerResources.GetLocalizedString("StandardStamps") ?? "Standard Stamps";
        private string customStampText = SfPdfViewerResources.GetLocalizedString("CustomStamps") ?? "Custom Stamps";
        SfPdfViewer? pdfViewer;
        /// <summary>
        /// Built in CreateStampViewDialog and given back to the tabs when the liquid glass effect
        /// is turned off.
        /// </summary>
        Style? tabItemStyle;
        /// <summary>
        /// Built on the first enable of the liquid glass effect, then cached and reused.
        /// </summary>
        Style? liquidGlasstabItemStyle;
        /// <summary>
        /// Order matters: theme resources are set up first, because the builder copies the current
        /// color property values into controls once instead of binding them. The binding context is
        /// assigned before the build so the list ItemsSource bindings resolve against StampsData.
        /// </summary>
        internal StampViewDialog(SfPdfViewer pdfviewer)
        {
            ApplyDynamicStyles();
            this.StampsData = new StampsData();
            this.BindingContext = StampsData;
            this.pdfViewer = pdfviewer;
            name = "StampDialog";
            CreateStampViewDialog();
            // Subscribed after the build so that visibility changes made during construction do
            // not touch the viewer's scroll indicators.
            this.PropertyChanged += StampViewDialog_PropertyChanged;
        }

        /// <summary>
        /// Hides the viewer's two scrollable indicators while this dialog is visible, and shows
        /// them again when it is hidden, so they do not sit on top of the dialog.
        /// </summary>
        private void StampViewDialog_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsVisible))
            {
                if (IsVisible)
                {
                    // Both indicators must exist; if either one is null, neither is changed.
                    if (pdfViewer?.ScrollableIndicatorStart != null && pdfViewer?.ScrollableIndicatorEnd != null)
                    {
                        pdfViewer.ScrollableIndicatorStart.IsVisible = false;
                        pdfViewer.ScrollableIndicatorEnd.IsVisible = false;
                    }
                }
                else
                {
                    if (pdfViewer?.ScrollableIndicatorStart != null && pdfViewer.ScrollableIndicatorEnd != null)
                    {
                        if (pdfViewer.ScrollableIndicatorStart.IsVisible || !pdfViewer.ScrollableIndicatorEnd.IsVisible)
                        {
                            pdfViewer.ScrollableIndicatorStart.IsVisible = true;
                            pdfViewer.ScrollableIndicatorEnd.IsVisible = true;
                        }
                    }
                }
            }
        }

        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
        }

        /// <summary>
        /// Switches the button colors, the tab indicator and every tab item style between the
        /// LiquidGlassConstants values and the theme values. When enabled, the tab background also
        /// becomes transparent.
        /// </summary>
        private void ApplyLiquidGlassEffect(bool isEffectEnable)
        {
            if (isEffectEnable)
            {
                if (createStampButton != null)
                {
                    createStampButton.NormalTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                    createStampButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                }
                if (tabView != null)
                {
                    this.tabView.BackgroundColor = Colors.Transparent;
                    tabView.IndicatorBackground = LiquidGlassConstants.TabViewSelectionColor;
                }

                // Built only once; later calls reuse the cached style.
                if (liquidGlasstabItemStyle == null)
                    liquidGlasstabItemStyle = GetLiquidGlassTabStyle();

                if (tabView != null && tabView.Items != null)
                {
                    foreach (SfTabItem tabItem in tabView.Items)
                    {
                        // The same Style instance is shared by every tab item.
                        tabItem.Style = liquidGlasstabItemStyle!;
                    }
                }
            }
            else
            {
                if (createStampButton != null)
                {
                    // Restores the theme-driven property values rather than the values captured at
                    // build time, so theme changes made since the build show up here.
                    createStampButton.NormalTextColor = CreateStampButtonTextColor;
                    createStampButton.NormalBackgroundColor = CreateStampButtonBackgroundColor;
                }

                if (tabView != null)
                    tabView.IndicatorBackground = new SolidColorBrush(Color.FromArgb("#6750A4"));

                if (tabView != null && tabView.Items != null)
                {
                    foreach (SfTabItem tabItem in tabView.Items)
                    {
                        tabItem.Style = tabItemStyle!;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a style with one visual state group of four states. Normal and NormalFilled use
        /// the glass normal color at size 14, and Selected and SelectedFilled use the glass
        /// selection color at size 16, so the selected tab's text is both recolored and enlarged.
        /// </summary>
        private Style GetLiquidGlassTabStyle()
        {
            // A new Style is made on each call; ApplyLiquidGlassEffect caches the result, so
            // normally this runs once.
            Style style = new Style(typeof(SfTabItem));

            IList<Setter> Normalsetter = style.Setters;

            // A Style carries visual states through one setter on VisualStateGroupsProperty whose
            // value is the complete group list.
            Setter setter = new Setter()
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
            };

            VisualStateGroupList visualStateGroupList = new VisualStateGroupList()
            {
                new VisualStateGroup()
                {
                    States =
                    {
                        new VisualState()
                        {
                            // The state names must match the names the tab item moves to, or its
                            // setters never apply.
                            Name = "Normal",
                            Setters =
                            {
                                new Setter()
                                {
                                    Property = SfTabItem.TextColorProperty,
                                    Value = LiquidGlassConstants.TabViewNormalColor
                                },
                                new Setter()
                                {
                                    Property = SfTabItem.FontSizeProperty,
                                    Value = 14
                                }
                            }
                        },
                        new VisualState()
                        {
                            Name = "Selected",
                            Setters =
                            {
                                new Setter()
                                {
                                    Property = SfTabItem.TextColorProperty,
                                    Value = LiquidGlassConstants.TabViewSelectionColor
                                },
                                new Setter()
                                {
                                    Property = SfTabItem.FontSizeProperty,
                                    Value = 16
                                }
                            }
                        },

                        new VisualState()
                        {
                            Name = "NormalFilled",
                            Setters =
                            {
                                new Setter()
                                {
                                    Property = SfTabItem.TextColorProperty,
                                    Value = LiquidGlassConstants.TabViewNormalColor
                                },
                                new Setter()
                                {
                                    Property = SfTabItem.FontSizeProperty,
                                    Value = 14
                                }
                            }
                        },
                        new VisualState()
                        {
                            Name = "SelectedFilled",
                            Setters =
                            {
                                new Setter()
                                {
                                    Property = SfTabItem.TextColorProperty,
                                    Value = LiquidGlassConstants.TabViewSelectionColor
                                },
                                new Setter()
                                {
                                    Property = SfTabItem.FontSizeProperty,
                                    Value = 16
                                }
                            }
                        },
                    }
                }
            };
            // Group list attached to the setter only after it is fully built, then the setter is
            // added to the style.
            setter.Value = visualStateGroupList;
            Normalsetter.Add(setter);

            return style;
        }
        /// <summary>
        /// Builds the whole visual tree: the tab view, the shared tab item style, the standard
        /// grid, the custom grid with its floating button, and the resize handlers. Run once from
        /// the constructor.
        /// </summary>
        private void CreateStampViewDialog()
        {
            tabView = new SfTabView();
            tabView.BackgroundColor = StampViewDialogBackgroundColor;
            // Tab bar height comes from the shared toolbar constants so it stays in line with the
            // rest of the viewer's UI.
            tabView.TabBarSize = ToolbarConstants.StampTabBarHeight;
            // Swiping between tabs is turned off, so tabs change only by tapping a header.
            tabView.EnableSwiping = false;

            // Define the style for the tabitem.
            tabItemStyle = new Style(typeof(SfTabItem));
            // The tab item style has only Selected and Normal text colors. Their values are copied
            // from the properties now, so a later theme change does not update this style.
            VisualState selectedState = new VisualState
            {
                Name = "Selected"
            };
            selectedState.Setters.Add(new Setter
            {
                Property = SfTabItem.TextColorProperty,
                Value = StampViewTabViewSelectedTabTextColor
            });
            VisualState normalState = new VisualState
            {
                Name = "Normal"
            };
            normalState.Setters.Add(new Setter
            {
                Property = SfTabItem.TextColorProperty,
                Value = StampViewTabViewNormalTabTextColor
            });
            VisualStateGroup commonStateGroup = new VisualStateGroup();
            commonStateGroup.States.Add(selectedState);
            commonStateGroup.States.Add(normalState);

            IList<Setter> setter = tabItemStyle.Setters;

            Setter newSetter = new Setter()
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
            };

            // The common group is wrapped in a group list and set through
            // VisualStateGroupsProperty, just as in GetLiquidGlassTabStyle.
            VisualStateGroupList visualStateGroupList = new VisualStateGroupList()
            {
                commonStateGroup
            };
            newSetter.Value = visualStateGroupList;
            setter.Add(newSetter);

            // Define the StandardStamps tabitem.
            SfTabItem StandardStampsTabItem = new SfTabItem
            {
                Header = standardStampText,
                AutomationId = CreateAutomationId("StandardStampsTabItem"),
            };
            // ItemSize 40 sets the row height in the two-column grid set below.
            SfListView standardstampListView = new SfListView
            {
                ItemSize = 40,
            };
            // Fixed height for the grid area; the custom tab uses the same value.
            standardstampListView.HeightRequest = 295;
            this.StandardStampListView = standardstampListView;
            // Bound to a List, which raises no collection change notifications, unlike the
            // ObservableCollection behind the custom stamps.
            StandardStampListView.SetBinding(SfListView.ItemsSourceProperty, BindingHelper.CreateBinding<StampsData, List<StandardStamps>>(nameof(StampsData.StandardStampItems), param => param.StandardStampItems));
            StandardStampListView.ItemTapped += StandardStampsListView_ItemTapped;
            StandardStampListView.ItemsLayout = new Syncfusion.Maui.ListView.GridLayout
            {
                SpanCount = 2
            };
            // Each standard item is a bordered label whose stroke, size, background, text and text
            // color all bind to the StandardStamps item. It sits in a left-aligned stack with 19
            // units of side padding.
            StandardStampListView.ItemTemplate = new DataTemplate(() =>
            {
                Border StandardStampListBorder = new Border
                {
                    StrokeThickness = 2
                };
                StandardStampListBorder.SetBinding(Border.StrokeProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.BorderColor), param => param.BorderColor));
                StandardStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, BindingHelper.CreateBinding<StandardStamps, double?>(nameof(StandardStamps.BorderHeight), param => param.BorderHeight));
                StandardStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, BindingHelper.CreateBinding<StandardStamps, double?>(nameof(StandardStamps.BorderWidth), param => param.BorderWidth));
                StandardStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.BackgroundProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.BorderBackground), param => param.BorderBackground));

                // Bold, centered text in the icon font, with font auto-scaling off so system text
                // size does not overflow the fixed border size.
                Label StandardStampListLabel = new Label
                {
                    CharacterSpacing = 0.1,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "MauiMaterialAssets",
                    FontAutoScalingEnabled = false
                };
                StandardStampListLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<StandardStamps, string>(nameof(StandardStamps.LabelText), param => param.LabelText));
                StandardStampListLabel.SetBinding(Label.TextColorProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.LabelTextColor), param => param.LabelTextColor));

                StandardStampListBorder.Content = StandardStampListLabel;
                StandardStampListView.SelectedItem = StampListViewSelectedItemBackgroundColor;

                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(19, 4, 19, 0),
                    Spacing = 0
                    
                };
                
                stackLayout.Children.Add(StandardStampListBorder);
                return stackLayout;
            });
            // The list view is the tab's whole content; the custom tab instead wraps its list in a
            // grid so the button can overlay it.
            StandardStampsTabItem.Content = StandardStampListView;
            StandardStampsTabItem.Style = tabItemStyle;

            // Define the CustomStamps tabitem.
            SfTabItem CustomStamps = new SfTabItem
            {
                Header = customStampText,
                AutomationId = CreateAutomationId("CustomStampsTabItem"),
            };
            CustomStamps.Style = tabItemStyle;

            // Tapping the custom tab item clears any long-press mark; see
            // TapGestureRecognizer_Tapped.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            CustomStamps.GestureRecognizers.Add(tapGestureRecognizer);

            // Grid cell shared by the list and the button, so the button floats over the list's
            // bottom-right corner.
            Grid customstampGrid = new Grid();
            customstampGrid.Padding = new Thickness(0, 4, 0, 0);

            SfListView customstampListView = new SfListView
            {
                ItemSize = 40,
            };
            customstampListView.HeightRequest = 295;
            this.CustomStampListView = customstampListView;
            // Bound to an ObservableCollection, so removing an item in Button_Clicked updates the
            // grid without rebinding.
            CustomStampListView.SetBinding(SfListView.ItemsSourceProperty, BindingHelper.CreateBinding<StampsData, ObservableCollection<StandardStamps>>(nameof(StampsData.CustomStampItems), param => param.CustomStampItems));
            this.CustomStampListView.ItemTapped += CustomStampListView_ItemTapped;
            // A long press marks a stamp for deletion; a plain tap either selects a stamp or
            // cancels the mark.
            this.CustomStampListView.ItemLongPress += CustomStampListView_ItemLongPress;
            CustomStampListView.ItemsLayout = new Syncfusion.Maui.ListView.GridLayout
            {
                SpanCount = 2
            };
            // Each custom item is the bound stamp border inside an outer selectionBorder. The
            // outer stroke color and thickness bind to SelectionBorderColor and
            // SelectionStrokeWidth, which the long-press handler sets on the marked item.
            CustomStampListView.ItemTemplate = new DataTemplate(() =>
            {
                Border CustomStampListBorder = new Border
                {
                    StrokeThickness = 2,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 4, 0, 4)
                };
                CustomStampListBorder.SetBinding(Border.StrokeProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.BorderColor), param => param.BorderColor));
                CustomStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, BindingHelper.CreateBinding<StandardStamps, double?>(nameof(StandardStamps.BorderHeight), param => param.BorderHeight));
                CustomStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, BindingHelper.CreateBinding<StandardStamps, double?>(nameof(StandardStamps.BorderWidth), param => param.BorderWidth));
                CustomStampListBorder.SetBinding(Microsoft.Maui.Controls.VisualElement.BackgroundProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.BorderBackground), param => param.BorderBackground));

                // Unlike the standard label it fills the border and truncates at the tail, so long
                // custom text is cut once AdjustCustomStampSize narrows the border.
                Label CustomStampListLabel = new Label
                {
                    CharacterSpacing = 0.1,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontFamily = "MauiMaterialAssets",
                    LineBreakMode = Microsoft.Maui.LineBreakMode.TailTruncation,
                };
                CustomStampListLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<StandardStamps, string>(nameof(StandardStamps.LabelText), param => param.LabelText));
                CustomStampListLabel.SetBinding(Label.TextColorProperty, BindingHelper.CreateBinding<StandardStamps, Color>(nameof(StandardStamps.LabelTextColor), param => param.LabelTextColor));

                CustomStampListBorder.Content = CustomStampListLabel;

                // The horizontal padding of 5 on each side matches tapGestureMargin in
                // AdjustCustomStampSize, which subtracts 5 * 2 from the available width.
                Border selectionBorder = new Border
                {
                    HorizontalOptions= LayoutOptions.Fill,
                    Stroke = Colors.Transparent,
                    StrokeThickness = 0,
                    Padding = new Thickness(5, 4, 5, 4),
                    Content = CustomStampListBorder
                };

                // Every item view the template creates is recorded for the tab-level resize pass.
                customStampBorders.Add(selectionBorder);

                // Re-clamps this item each time its inner border changes size, such as after its
                // first measure.
                CustomStampListBorder.SizeChanged += (s, e) =>
                {
                    AdjustCustomStampSize(selectionBorder);
                };


                selectionBorder.SetBinding(Border.StrokeProperty, BindingHelper.CreateBinding<StandardStamps, Microsoft.Maui.Controls.Brush>(nameof(StandardStamps.SelectionBorderColor), param => param.SelectionBorderColor));
                selectionBorder.SetBinding(Border.StrokeThicknessProperty, BindingHelper.CreateBinding<StandardStamps, double?>(nameof(StandardStamps.SelectionStrokeWidth), param => param.SelectionStrokeWidth));

                return selectionBorder;
            });

            // Keeps customStampBorders from holding views for items no longer shown, matching by
            // binding context; only the first match is removed.
            this.CustomStampListView.ItemDisappearing += (s, e) =>
            {
                if (e.DataItem is StandardStamps deletedStamp)
                {
                    var toRemove = this.customStampBorders.FirstOrDefault(border => border.BindingContext == deletedStamp);

                    if (toRemove != null)
                    {

                        this.customStampBorders.Remove(toRemove);
                    }
                }

            };
            

            // The button starts in create mode with this glyph. A long press switches it to
            // another glyph and background, and clearing the mark restores this one.
            createStampButton = new MaterialButton()
            {
                Text = "\ue70d",
                NormalTextColor = CreateStampButtonTextColor,
                Margin = new Thickness(0, 0, 16, 16),
                FontFamily = "MauiMaterialAssets",
                HeightRequest = 56,
                WidthRequest = 56,
                NormalFontSize = 24,
                FontAutoScalingEnabled = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                CornerRadius = DeviceInfo.Platform == DevicePlatform.iOS ? 28 : 100,
                AutomationId = CreateAutomationId("CustomStampCreateButton"),
                NormalBackgroundColor = CreateStampButtonBackgroundColor
            };
            createStampButton.Clicked += Button_Clicked;
            // The list is added before the button, so the button is drawn on top of the list.
            customstampGrid.Children.Add(CustomStampListView);
            customstampGrid.Children.Add(createStampButton);
            CustomStamps.Content = customstampGrid;

            tabView.Items.Add(StandardStampsTabItem);
            tabView.Items.Add(CustomStamps);

            // When the custom tab resizes, for example on rotation, every recorded item is clamped
            // again against the new viewer width; null entries are skipped.
            CustomStamps.SizeChanged += (s, e) =>
            {
                foreach (var border in customStampBorders)
                {
                    if (border != null)
                    {
                        var customStampBorder = border;
                        AdjustCustomStampSize(customStampBorder);

                    }
                }
            };

            // The tab view goes into the swipe-up container only after both tabs are filled.
            AddContent(tabView, this);
        }

        /// <summary>
        /// Clamps a custom stamp to half the viewer width. For example, with a viewer 400 wide the
        /// limit is 200 and the available width is 200 - 10 = 190; an inner border measured at 250
        /// gets WidthRequest 190, and its label gets 190 - 2 * 2 = 186. Borders at or under the
        /// limit are left as they are, and nothing is ever widened again.
        /// </summary>
        internal void AdjustCustomStampSize(Border selectionBorder, bool isTestMode = false)
        {
            // With no viewer the limit is 0.
            double ViewDialogWidth = pdfViewer?.Width / 2 ?? 0;

            double tapGestureMargin = 5;

            double adjustAvaialableWidth = ViewDialogWidth - (tapGestureMargin * 2);

            // Works only on the shape the custom template builds: an outer Border whose content is
            // a Border holding a Label.
            if (selectionBorder?.Content is Border customStampBorder)
            {
                if (customStampBorder.Width > ViewDialogWidth)
                {
                    if (customStampBorder.Content is Label customStampLabel)
                    {
                        // The label is narrowed by the stroke on both sides so its text fits
                        // inside the border's stroke.
                        customStampLabel.WidthRequest = adjustAvaialableWidth - (customStampBorder.StrokeThickness * 2);
                        customStampBorder.WidthRequest = adjustAvaialableWidth;
                    }
                }
            }

        }

        /// <summary>
        /// Tapping the custom tab item cancels a long-press mark: the outline is hidden, the mark
        /// is cleared, and the button goes back to its create glyph and color. It does nothing when
        /// no stamp is marked.
        /// </summary>
        void TapGestureRecognizer_Tapped(object? sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            if (EditableStamp != null && createStampButton != null)
            {
                this.EditableStamp.SelectionBorderColor = Colors.Transparent;
                this.EditableStamp.SelectionStrokeWidth = 0;
                this.EditableStamp = null!;
                createStampButton.Text = "\ue70d";
                createStampButton.BackgroundColor = CreateStampButtonBackgroundColor;
            }
        }

        /// <summary>
        /// Marks the pressed custom stamp for deletion. Any earlier mark is cleared first, so at
        /// most one stamp is outlined at a time, and the button then switches to its delete glyph
        /// and long-press background.
        /// </summary>
        private void CustomStampListView_ItemLongPress(object? sender, ItemLongPressEventArgs e)
        {
            if (EditableStamp != null)
            {
                this.EditableStamp.SelectionBorderColor = Colors.Transparent;
                this.EditableStamp.SelectionStrokeWidth = 0;
                this.EditableStamp = null!;
            }

            // Continues only when the event carries a data item.
            if (e?.DataItem?.GetType() != null)
            {
                if (createStampButton != null)
                {
                    // Looks up the pressed item by reference in the bound collection, so the item
                    // that gets marked is the same object Button_Clicked later removes.
                    this.EditableStamp = StampsData?.CustomStampItems?.FirstOrDefault(i => i == (e.DataItem as StandardStamps));

                    if(EditableStamp != null)
                    {
                        this.EditableStamp.SelectionBorderColor = StampViewEditableStampSelectionBorderColor;
                        // Setting these on the item updates the outer selection border through the
                        // template's bindings.
                        this.EditableStamp.SelectionStrokeWidth = 2;
                    }

                    createStampButton.Text = "\ue70f";
                    createStampButton.BackgroundColor = CreateStampButtonLongPressedBackgroundColor;
                }
            }
        }
        /// <summary>
        /// Has two modes. With a marked stamp, it removes that stamp from CustomStampItems and
        /// resets the button. Without one, it hides this dialog and raises the viewer's custom
        /// stamp appearing event: if a handler cancels it, annotation mode is reset; otherwise the
        /// creation dialog that fits the device is added or toggled.
        /// </summary>
        private void Button_Clicked(object? sender, EventArgs e)
        {
            if (pdfViewer == null)
                return;
            if (EditableStamp != null && createStampButton != null)
            {
                // Removing from the ObservableCollection takes the item out of the bound grid at
                // once.
                this.StampsData?.CustomStampItems?.Remove(this.EditableStamp);
                EditableStamp = null!;
                createStampButton.Text = "\ue70d";
                createStampButton.TextColor = CreateStampButtonTextColor;
                createStampButton.BackgroundColor = CreateStampButtonBackgroundColor;
            }
            else
            {
                // Hidden before the event is raised, so the dialog stays hidden whether or not a
                // handler cancels.
                this.IsVisible = false;
                // No annotation is passed, since the creation dialog is about to make a new custom
                // stamp rather than edit an existing one.
                AnnotationModalViewAppearingEventArgs args = new AnnotationModalViewAppearingEventArgs(null);
                pdfViewer.OnCustomStampModalViewAppearing(args);
                if (!args.Cancel)
                {
                    // Tablets use CustomStampViewDialog; other idioms, or a tablet with no such
                    // dialog, use the mobile dialog.
                    if (pdfViewer.CustomStampViewDialog != null && DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
                    {
                        // On the first open the dialog is added to the viewer's children once and
                        // shown; later clicks only toggle its visibility.
                        if (!pdfViewer.CustomStampViewDialog.IsAddedInView)
                        {
                            pdfViewer.CustomStampViewDialog.IsAddedInView = true;
                            pdfViewer.Children.Add(pdfViewer.CustomStampViewDialog);
                            pdfViewer.CustomStampViewDialog.IsVisible = true;
                        }
                        else
                        {
                            pdfViewer.CustomStampViewDialog.IsVisible = !pdfViewer.CustomStampViewDialog.IsVisible;

                        }
                        // The liquid glass state is applied only when the dialog ends up visible.
                        if (pdfViewer.CustomStampViewDialog.IsVisible)
                            pdfViewer.CustomStampViewDialog.SetLiquidGlassEffect(pdfViewer.EnableLiquidGlassEffect);
                    }
                    else
                    {
                        if (pdfViewer.CustomStampViewDialogMobile != null)
                        {
                            if (!pdfViewer.CustomStampViewDialogMobile.IsAddedInView)
                            {
                                pdfViewer.CustomStampViewDialogMobile.IsAddedInView = true;
                                pdfViewer.Children.Add(pdfViewer.CustomStampViewDialogMobile);
                                // Focus moves to the text entry only on the first mobile open;
                                // later toggles leave focus where it is.
                                pdfViewer.CustomStampViewDialogMobile?.customStampDialogLayout?.CustomEntry?.Focus();
                            }
                            else
                            {
                                pdfViewer.CustomStampViewDialogMobile.IsVisible = !pdfViewer.CustomStampViewDialogMobile.IsVisible;
                            }
                        }
                    }
                }
                else if (pdfViewer != null)
                {
                    // A cancelled request leaves annotation mode, so no stamp stays pending.
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                }
            }
        }
        /// <summary>
        /// Chooses a standard stamp: the list's selection highlight is cleared, StampType is set
        /// from the item's label text, and a toast asks the user to tap the page. The dialog is
        /// hidden even when the item or its label is missing.
        /// </summary>
        private void StandardStampsListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (sender is SfListView listView)
            {
                listView.SelectionBackground = Colors.Transparent;
            }
            var standardStamp = e.DataItem as StandardStamps;
            if(standardStamp != null)
            {
                if(standardStamp.LabelText != null)
                {
                    this.StampType = standardStamp.GetStampType(standardStamp.LabelText);
                    pdfViewer?.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage") ?? "Tap to add the Stamp", LayoutOptions.Center);
                }
            }
            this.IsVisible = false;
        }

        /// <summary>
        /// A tap while a stamp is marked only cancels the mark and keeps the dialog open. Otherwise
        /// the tapped item becomes CustomStampData, CustomStamp is set, a toast is shown and the
        /// dialog hides.
        /// </summary>
        private void CustomStampListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (sender is SfListView listView)
            {
                listView.SelectionBackground = Colors.Transparent;
            }

            if (EditableStamp != null && createStampButton != null)
            {
                this.EditableStamp.SelectionBorderColor = Colors.Transparent;
                this.EditableStamp.SelectionStrokeWidth = 0;
                this.EditableStamp = null!;
                createStampButton.Text = "\ue70d";
                createStampButton.TextColor = CreateStampButtonTextColor;
                createStampButton.BackgroundColor = CreateStampButtonBackgroundColor;
            }
            else
            {
                // Direct cast, so the tapped data item must be a StandardStamps.
                this.CustomStampData = (StandardStamps)e.DataItem;
                this.CustomStamp = true;
                pdfViewer?.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage") ?? "Tap to add the Stamp", LayoutOptions.Center);
                this.IsVisible = false;
            }

        }

        /// <summary>
        /// Creates the automation id for stamp view dialog.
        /// To avoid multiple same identifiers in the PDF Viewer the element name has been added as a prefix.
        /// </summary>
        /// <param name="viewName">view name which will be added by default to differential other element from the pdfviewer</param>
        /// <returns>return unique name</returns>
        private string CreateAutomationId(string viewName)
        {
            // Example: "StampDialog" + "CustomStampCreateButton" gives
            // "StampDialogCustomStampCreateButton"; spaces are removed from the joined text.
            return (name + viewName).Replace(" ", "");
        }
        #endregion

        /// <summary>
        /// Breaks down the dialog: it empties the tab view and both lists, detaches their handlers,
        /// drops the data, the marked and chosen stamps, the button and the viewer reference, then
        /// removes every child. Afterwards the nulled members make the instance unusable, and
        /// CreateStampViewDialog is not run again.
        /// </summary>
        internal void DisposeItem()
        {
            if (tabView != null)
            {
                tabView.Items.Clear();
                tabView.ItemsSource?.Clear();
                tabView.ItemsSource = null;
                // Setting Handler to null separates the control from its platform view.
                tabView.Handler = null!;
                tabView = null;
            }
            if (this.StandardStampListView != null)
            {
                this.StandardStampListView.Clear();
                this.StandardStampListView.Handler = null!;
                this.StandardStampListView = null!;
            }
            if (this.CustomStampListView != null)
            {
                this.CustomStampListView.Clear();
                this.CustomStampListView.Handler = null!;
                this.CustomStampListView = null!;
            }
            if (StampsData != null)
            {
                // The source collections are cleared before StampsData itself is released.
                StampsData.StandardStampItems = null!;
                StampsData.CustomStampItems = null!;
                StampsData = null!;
            }
            EditableStamp = null!;
            createStampButton = null!;
            pdfViewer = null!;
            CustomStampData = null!;

            // Removing from the end keeps the remaining indices valid as the collection shrinks.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                this.Children.RemoveAt(i);
            }

        }

        #region BindableProperties

        /// <summary>
        /// Backing property for the tab view background, copied into the tab view once during the
        /// build.
        /// </summary>
        internal Color StampViewDialogBackgroundColor
        {
            get
            {
                return (Color)GetValue(StampViewDialogBackgroundColorProperty);
            }
            set
            {
                SetValue(StampViewDialogBackgroundColorProperty, value);
            }
        }

        internal Color StampViewDialogTextColor
        {
            get
            {
                return (Color)GetValue(StampViewDialogTextColorProperty);
            }
            set
            {
                SetValue(StampViewDialogTextColorProperty, value);
            }
        }

        /// <summary>
        /// Read during the build, when the liquid glass effect is turned off, and whenever a
        /// long-press mark is cleared.
        /// </summary>
        internal Color CreateStampButtonBackgroundColor
        {
            get
            {
                return (Color)GetValue(CreateStampButtonBackgroundColorProperty);
            }
            set
            {
                SetValue(CreateStampButtonBackgroundColorProperty, value);
            }
        }

        internal Color CreateStampButtonTextColor
        {
            get
            {
                return (Color)GetValue(CreateStampButtonTextColorProperty);
            }
            set
            {
                SetValue(CreateStampButtonTextColorProperty, value);
            }
        }

        /// <summary>
        /// Read only when a long press switches the button into delete mode.
        /// </summary>
        internal Color CreateStampButtonLongPressedBackgroundColor
        {
            get
            {
                return (Color)GetValue(CreateStampButtonLongPressedBackgroundColorProperty);
            }
            set
            {
                SetValue(CreateStampButtonLongPressedBackgroundColorProperty, value);
            }
        }

        internal Color StampListViewSelectedItemBackgroundColor
        {
            get
            {
                return (Color)GetValue(StampListViewSelectedItemBackgroundColorProperty);
            }
            set
            {
                SetValue(StampListViewSelectedItemBackgroundColorProperty, value);
            }
        }

        internal Color StampViewTabViewSelectedTabTextColor
        {
            get
            {
                return (Color)GetValue(StampViewTabViewSelectedTabTextColorProperty);
            }
            set
            {
                SetValue(StampViewTabViewSelectedTabTextColorProperty, value);
            }
        }

        internal Color StampViewTabViewNormalTabTextColor
        {
            get
            {
                return (Color)GetValue(StampViewTabViewNormalTabTextColorProperty);
            }
            set
            {
                SetValue(StampViewTabViewNormalTabTextColorProperty, value);
            }
        }

        /// <summary>
        /// Read at the moment a custom stamp is marked; an already outlined stamp keeps its color
        /// after a theme change.
        /// </summary>
        internal Color StampViewEditableStampSelectionBorderColor
        {
            get
            {
                return (Color)GetValue(StampViewEditableStampSelectionBorderColorProperty);
            }
            set
            {
                SetValue(StampViewEditableStampSelectionBorderColorProperty, value);
            }
        }
        #endregion
        #region ApplyDynamicStyles

        /// <summary>
        /// Registers this element with the "SfPdfViewerTheme" resources before anything reads the
        /// color properties.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }
        #endregion

        /// <summary>
        /// Links each color property to its theme resource key through SetDynamicResource, so the
        /// property values follow theme changes. Controls that were given copied values during the
        /// build keep those values until code reads the properties again.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            this.SetDynamicResource(StampViewDialogBackgroundColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampListViewBackgroundColor));
            this.SetDynamicResource(StampViewDialogTextColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampListViewTextColor));
            this.SetDynamicResource(CreateStampButtonBackgroundColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerCreateStampButtonBackgroundColor));
            this.SetDynamicResource(CreateStampButtonTextColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerCreateStampButtonTextColor));
            this.SetDynamicResource(CreateStampButtonLongPressedBackgroundColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerCreateStampButtonLongPressedBackgroundColor));
            this.SetDynamicResource(StampListViewSelectedItemBackgroundColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampListViewSelectedItemBackgroundColor));
            this.SetDynamicResource(StampViewTabViewNormalTabTextColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampViewTabViewNormalTabTextColor));
            this.SetDynamicResource(StampViewTabViewSelectedTabTextColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampViewTabViewSelectedTabTextColor));
            this.SetDynamicResource(StampViewEditableStampSelectionBorderColorProperty, nameof(SfPdfViewerThemeResource.SfPdfViewerStampViewEditableStampSelectionBorderColor));
        }

        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }
    }
}
