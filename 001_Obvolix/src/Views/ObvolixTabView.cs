/*
 * Tab view that calls OnAppearing on the view model of the shown tab. It does this for the
 * initially selected tab when the control loads, and again for each newly selected tab. Tabs whose
 * content is not a ContentView bound to a BaseViewModel are skipped.
 */
using Obvolix.Effects;
using Obvolix.ViewModels;
using Syncfusion.Maui.TabView;

namespace Obvolix.Views;

public class ObvolixTabView : SfTabView
{
    public ObvolixTabView()
    {
        SelectionChanged += ObvolixTabView_SelectionChanged;
        Loaded += ObvolixTabView_Loaded;
    }

    private void ObvolixTabView_Loaded(object? sender, EventArgs e)
    {
        if(Items[(int)SelectedIndex] is not SfTabItem tabItem)
        {
            return;
        }

        if((tabItem.Content as ContentView)?.BindingContext is not BaseViewModel vm)
        {
            return;
        }
        vm.OnAppearing();
    }

    private void ObvolixTabView_SelectionChanged(object? sender, Syncfusion.Maui.TabView.TabSelectionChangedEventArgs e)
    {
        SfTabItem item = Items[(int)e.NewIndex];
        if ((item.Content as ContentView)?.BindingContext is not BaseViewModel vm)
        {
            return;
        }
        vm.OnAppearing();
    }
}
