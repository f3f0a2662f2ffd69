/*
 * Code-behind for a page that only builds its XAML-defined content, with no state or logic of its
 * own.
 */
using Indiko.Maui.Controls.Markdown;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Mopups.Pages;
using Mopups.Services;
using Obvolix.Models;
using Obvolix.ViewModels;

namespace Obvolix.Views
{
    public partial class ObsNoteStaticPage : ContentPage
    {
        public ObsNoteStaticPage()
        {
            InitializeComponent();
            
        }
    }
}
