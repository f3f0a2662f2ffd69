/*
 * Statistics page code-behind that only loads its XAML layout and sets no binding context in code.
 */
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.SkiaSharpView;
using Microsoft.Extensions.Logging;
using Obvolix.Models;
using Obvolix.ViewModels;
using System.Reflection.PortableExecutable;
using UraniumUI.Material.Controls;

namespace Obvolix.Views;

public partial class StatsPage : ContentPage
{
    public StatsPage()
    {
        InitializeComponent();
    }
}
