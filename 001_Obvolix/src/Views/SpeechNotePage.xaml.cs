/*
 * Page bound to a SpeechNoteViewModel that pulses MicPulseRing while the view model's IsLestening
 * is true. The page listens to PropertyChanged only between Appearing and OnDisappearing, so the
 * animation follows listening state only while shown.
 */
using LiveChartsCore.SkiaSharpView.VisualElements;
using Mopups.Services;
using Obvolix.Models;
using Obvolix.ViewModels;
using System.ComponentModel;
using UraniumUI.Material.Controls;

namespace Obvolix.Views;

public partial class SpeechNotePage : ContentPage
{
    SpeechNoteViewModel? _viewmodel;
    /// <summary>
    /// Set while a pulse loop runs so a second loop cannot start; StopMicAnimation clears it to end
    /// the loop.
    /// </summary>
    private bool _isAnimating;

    public SpeechNotePage(SpeechNoteViewModel viewmodel)
    {
        InitializeComponent();

        _viewmodel = viewmodel;
        BindingContext = _viewmodel;
    }


    /// <summary>
    /// The subscription made here is removed in OnDisappearing, keeping one handler per visible
    /// period.
    /// </summary>
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        _viewmodel?.OnAppearing();
        if (_viewmodel != null)
            _viewmodel.PropertyChanged += ViewModel_PropertyChanged;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        if (_viewmodel != null)
            _viewmodel.PropertyChanged -= ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SpeechNoteViewModel.IsLestening))
        {
            if (_viewmodel!.IsLestening)
                StartMicAnimation();
            else
                StopMicAnimation();
        }

    }

    private async void StartMicAnimation()
    {
        if (_isAnimating)
            return;

        _isAnimating = true;
        MicPulseRing.Opacity = 1;

        // Each pass grows the ring from scale 1 to 1.6 while fading from 0.6 to 0 over 1200 ms,
        // then waits 200 ms, so one pulse lasts about 1.4 s.
        while (_isAnimating && _viewmodel!.IsLestening)
        {
            MicPulseRing.Scale = 1;
            MicPulseRing.Opacity = 0.6;

            await Task.WhenAll(
                MicPulseRing.ScaleTo(1.6, 1200, Easing.CubicOut),
                MicPulseRing.FadeTo(0, 1200, Easing.CubicOut)
            );

            await Task.Delay(200);
        }
    }

    private void StopMicAnimation()
    {
        _isAnimating = false;
        // Cancelling lets the awaiting loop resume, where it sees _isAnimating false and exits.
        MicPulseRing.CancelAnimations();
        MicPulseRing.Scale = 1;
        MicPulseRing.Opacity = 0;
    }
}
