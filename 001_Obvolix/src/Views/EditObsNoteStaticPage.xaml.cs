/*
 * MAUI content page whose constructor only loads its XAML-declared layout.
 */
using Microsoft.Maui.Controls;

#nullable enable

namespace Obvolix.Views
{
    public partial class EditObsNoteStaticPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public EditObsNoteStaticPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
