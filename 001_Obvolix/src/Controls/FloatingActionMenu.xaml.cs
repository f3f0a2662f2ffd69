/*
 * Runs a floating action button that opens and closes a set of rows, each with a label and an icon
 * button. BuildMenu recreates one row per FloatingMenuItem in MenuItemsContainer when the
 * MenuItems property is replaced and when the collection held at construction changes. New rows
 * copy the current open or closed state. Clicking the main button toggles isOpened and animates
 * every row and the main button together. A row's button runs its item's command and closes the
 * menu if it is open.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.ObjectModel;

namespace Obvolix.Controls;

public partial class FloatingActionMenu : ContentView
{
    /// <summary>
    /// This is the state shared by BuildMenu and ToggleMenu: new rows are created to match it, and
    /// every toggle flips it.
    /// </summary>
    private bool isOpened = false;

    /// <summary>
    /// Every menu that doesn't set its own collection gets a separate default instance.
    /// </summary>
    public static readonly BindableProperty MenuItemsProperty =
        BindableProperty.Create(nameof(MenuItems), typeof(ObservableCollection<FloatingMenuItem>), typeof(FloatingActionMenu), null, BindingMode.OneWay, propertyChanged: OnMenuItemsChanged, defaultValueCreator: _ => new ObservableCollection<FloatingMenuItem>());
    
    public ObservableCollection<FloatingMenuItem> MenuItems
    {
        get => (ObservableCollection<FloatingMenuItem>)GetValue(MenuItemsProperty);
        set => SetValue(MenuItemsProperty, value);
    }

    public static readonly BindableProperty MainButtonTextProperty =
        BindableProperty.Create(nameof(MainButtonText), typeof(string), typeof(FloatingActionMenu), "+");

    public string MainButtonText
    {
        get => (string)GetValue(MainButtonTextProperty);
        set => SetValue(MainButtonTextProperty, value);
    }

    public static readonly BindableProperty MainButtonColorProperty =
        BindableProperty.Create(nameof(MainButtonColor), typeof(Color), typeof(FloatingActionMenu), Color.FromArgb("#EC4899"));
        
    public Color MainButtonColor
    {
        get => (Color)GetValue(MainButtonColorProperty);
        set => SetValue(MainButtonColorProperty, value);
    }

    public FloatingActionMenu()
    {
        InitializeComponent();
        
        // The handler is attached to the collection MenuItems holds at this point; a collection
        // assigned later causes one rebuild through OnMenuItemsChanged.
        MenuItems.CollectionChanged += (s, e) => BuildMenu();
    }

    private static void OnMenuItemsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FloatingActionMenu fab)
        {
            fab.BuildMenu();
        }
    }

    private void BuildMenu()
    {
        // Every change rebuilds all rows from scratch, so no row is ever updated in place.
        MenuItemsContainer.Children.Clear();
        foreach (var item in MenuItems)
        {
            var stacklayout = new HorizontalStackLayout()
            {
                Opacity = isOpened ? 1 : 0,
                Scale = isOpened ? 1 : 0,
                IsVisible = isOpened,
                Children =
                {
                    new Border()
                    {
                        Content = new Label()
                        {
                            Text  = item.Label,
                            TextColor = Colors.White
                        }
                    },
                    new ImageButton()
                    {
                        Source = new FontImageSource()
                        {
                            FontFamily = item.FontFamily , 
                            Glyph =item.Glyph,
                            Color = Colors.White
                        },
                        Command =item.Command,
                        CommandParameter = item.CommandParameter
                    }
                }
            };
            // Children[1] is the ImageButton created just above, after the label's Border; its
            // Clicked handler closes the menu alongside the item's command.
            if (stacklayout.Children[1] is ImageButton imgButton)
            {
                imgButton.Clicked+= (object? s, EventArgs e) => {
                   OnMenuItemClicked();
                };
            }
            MenuItemsContainer.Children.Add(stacklayout);
        }
    }

    private void OnMainButtonClicked(object sender, EventArgs e)
    {
        ToggleMenu();
    }

    private void OnMenuItemClicked()
    {
        if (isOpened)
        {
            ToggleMenu();
        }
    }

    private void ToggleMenu()
    {
        isOpened = !isOpened;
        // The main button's text and color are applied from the bindable properties here on every
        // toggle.
        MainFabButton.Text = MainButtonText;
        MainFabButton.BackgroundColor = MainButtonColor;
        // The animations are not awaited, so the fade, the scale and the rotation all run at once.
        // IsVisible changes immediately, so on closing the rows disappear at once rather than
        // after the 200 ms fade.
        foreach (var item in MenuItemsContainer.Children.Cast<View>())
        {
            item.FadeTo(isOpened ? 1 : 0, 200, Easing.CubicInOut);
            item.ScaleTo(isOpened ? 1 : 0, 200, Easing.CubicInOut);
            item.IsVisible = isOpened;
        }
        
        // The main button turns 45 degrees when the menu opens and back to 0 when it closes, over
        // 250 ms.
        MainFabButton.RotateTo(isOpened ? 45 : 0, 250);
    }
}
