/*
 * Animates each view added to the grid: it starts invisible at half size, then fades in and
 * springs to full size over 500 ms.
 */
namespace Obvolix.Views;

public partial class ListNotePage : ContentPage
{
    public ListNotePage()
    {
        InitializeComponent();
    }

    private void gridEleves_ChildAdded(object sender, ElementEventArgs e)
    {
        if (e.Element is View view)
        {
            view.Opacity = 0;
            view.Scale = 0.5;

            view.FadeTo(1, 500, Easing.Linear);
            view.ScaleTo(1, 500, Easing.SpringOut);
        }
    }
}
