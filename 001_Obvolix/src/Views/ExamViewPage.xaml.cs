/*
 * MAUI page code-behind whose constructor only builds its XAML-declared controls.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class ExamViewPage : ContentPage
{
    public ExamViewPage()
    {
        InitializeComponent();
    }
}
