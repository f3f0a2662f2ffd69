using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
#if __ANDROID__ || __IOS__ || WINDOWS || MACCATALYST
using Syncfusion.Maui.PdfViewer.Platform;
#endif
using Syncfusion.Pdf.Parsing;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        public int GetPageNumberFromClientPoint(Point clientPoint)
        {
            if (m_viewportManager is null
                || m_documentManager is null
                || m_viewportManager.CurrentViewportInfo is null
                || m_documentManager.PagesBoundsInfo is null)
            {
                return -1;
            }

           
            double horizontalScrollOffset = HorizontalOffset.HasValue ? HorizontalOffset.Value : 0;
            double verticalScrollOffset = VerticalOffset.HasValue ? VerticalOffset.Value : 0;

            Point pointOnDocument = new Point(clientPoint.X + horizontalScrollOffset, clientPoint.Y + verticalScrollOffset);

            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                int startingPageNumber = m_viewportManager.StartingPageNumber - 1;

                for (int i = startingPageNumber; i < startingPageNumber + m_viewportManager.CurrentViewportInfo.Count; i++)
                {
                    var pageBounds = m_documentManager.PagesBoundsInfo[i];

                    if (ScrollView?.ContentSize is not Size containerBounds)
                        continue;

                    pageBounds.Width *= ZoomFactor;
                    pageBounds.Height *= ZoomFactor;
                    pageBounds.X = (containerBounds.Width - pageBounds.Width) / 2.0;
                    pageBounds.Y *= ZoomFactor;

                    if (pageBounds.Contains(pointOnDocument))
                    {
                        return i + 1;
                    }
                }
            }
            else
            {
                var pageBounds = m_documentManager.PagesBoundsInfo[this.PageNumber - 1];
                pageBounds.Y = 0;

                if (GetCurrentSinglePageView(this.PageNumber)?.ContentSize is not Size containerBounds)
                    return -1;

                pageBounds.Width *= ZoomFactor;
                pageBounds.Height *= ZoomFactor;
                pageBounds.X = (containerBounds.Width - pageBounds.Width) / 2.0;
                pageBounds.Y = (containerBounds.Height - pageBounds.Height) / 2.0;

                if (pageBounds.Contains(pointOnDocument))
                {
                    return this.PageNumber;
                }
            }

            return -1;
        }
       
     

        internal void ShowRedactionDialogMobile()
        {
            if (RedactionDialogMobile == null)
            {
                RedactionDialogMobile = new RedactionDialogMobile(this);
                RedactionDialogMobile.CloseRequested += RedactionDialogMobile_CloseRequested;
                RedactionDialogMobile.CreateRequested += RedactionDialogMobile_CreateRequested;
            }

            if (RedactionDialogMobileLayout == null && RedactionDialogMobile != null)
            {
                RedactionDialogMobileLayout = new MoreOptionToolbarLayout
                {
                    BackgroundColor = PageSizeListViewBackgroundColor,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    IsVisible = false,
                    Padding = new Thickness(0),
                };

                // To access specific content (like buttons) in RedactionDialogMobileLayout, use RedactionDialogMobile
                RedactionDialogMobileLayout.Content = RedactionDialogMobile;

                Grid.SetRowSpan(RedactionDialogMobileLayout, 4);
                Grid.SetColumnSpan(RedactionDialogMobileLayout, 3);
                ToolbarGridView?.Children.Add(RedactionDialogMobileLayout);
            }

            if (RedactionDialogMobileLayout != null && RedactionDialogMobile != null)
            {
                RedactionDialogMobile.SetRedactionSettingsValue();
                RedactionDialogMobileLayout.IsVisible = true;
            }
        }
        void RedactionDialogMobile_CreateRequested(object? sender, EventArgs e)
        {
            //Called when the redaction mobile settings apply
            if (RedactionManager != null && RedactionDialogMobile != null)
            {
                if (SelectedRedactionMark != null)
                {
                    //Called only from properties update
                    SelectedRedactionMark.FillColor = RedactionDialogMobile.SelectedFillColor;
                    SelectedRedactionMark.FontColor = RedactionDialogMobile.SelectedFontColor;
                    SelectedRedactionMark.FontFamily = RedactionDialogMobile.SelectedFontFamily;
                    SelectedRedactionMark.FontSize = (float)RedactionDialogMobile.SelectedFontSize;
                    SelectedRedactionMark.IsOverlay = RedactionDialogMobile.IsUseOverlayChecked;
                    SelectedRedactionMark.OverlayText = RedactionDialogMobile.CustomText;
                    SelectedRedactionMark.IsRepeat = RedactionDialogMobile.IsRepeatChecked;
                    SelectedRedactionMark.MarkerOpacity = (float)RedactionDialogMobile.SelectedOpacity;
                    SelectedRedactionMark.MarkerFillColor = RedactionDialogMobile.SelectedAppearanceFillColor;
                    SelectedRedactionMark.MarkerBorderColor = RedactionDialogMobile.SelectedAppearanceLineColor;
                    return;
                }

                // Called only from default properties update
                RedactionSettings.FillColor = RedactionDialogMobile.SelectedFillColor;
                RedactionSettings.FontColor = RedactionDialogMobile.SelectedFontColor;
                RedactionSettings.FontFamily = RedactionDialogMobile.SelectedFontFamily;
                RedactionSettings.FontSize = (float)RedactionDialogMobile.SelectedFontSize;
                RedactionSettings.IsOverlay = RedactionDialogMobile.IsUseOverlayChecked;
                RedactionSettings.OverlayText = RedactionDialogMobile.CustomText;
                RedactionSettings.IsRepeat = RedactionDialogMobile.IsRepeatChecked;
                RedactionSettings.MarkerOpacity = (float)RedactionDialogMobile.SelectedOpacity;
                RedactionSettings.MarkerFillColor = RedactionDialogMobile.SelectedAppearanceFillColor;
                RedactionSettings.MarkerBorderColor = RedactionDialogMobile.SelectedAppearanceLineColor;
            }
        }

        void RedactionDialogMobile_CloseRequested(object? sender, EventArgs e)
        {
            if (RedactionDialogMobileLayout != null && RedactionDialogMobileLayout.IsVisible)
            {
                RedactionDialogMobileLayout.IsVisible = false;
            }
        }

        internal void ShowRedactionDialog()
        {
            if (RedactionDialog == null)
            {
                RedactionDialog = new RedactionDialog(this);
                RedactionDialog.CloseRequested += HideRedactionDialog;
                RedactionDialog.CreateRequested += HandleRedactionCreate;
            }

            if (RedactionLayout == null || RedactionOverlay == null)
            {
                RedactionOverlay = new Grid
                {
                    BackgroundColor = Colors.Black.WithAlpha(0.2f),
                    IsVisible = false,
                    InputTransparent = false,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    ZIndex = 1,
                    WidthRequest = Bounds.Width,
                    HeightRequest = Bounds.Height
                };

                Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (object? s, TappedEventArgs e) =>
                {
                    RedactionOverlay.IsVisible = true;
                };
                RedactionOverlay.GestureRecognizers.Add(tapGestureRecognizer);

                RedactionLayout = new MoreOptionToolbarLayout
                {
                    BackgroundColor = PageSizeListViewBackgroundColor,
                    WidthRequest = 499,
                    HeightRequest = 560,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                RedactionLayout.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 28 };
                RedactionLayout.Content = RedactionDialog;

                if (RedactionOverlay != null)
                {
                    RedactionOverlay.Children.Add(RedactionLayout);
                    Children.Add(RedactionOverlay);
                }
            }

            //Close the overlay toolbar if opened
            CloseOverlayToolbar(false);

            if (RedactionOverlay != null && RedactionDialog != null)
            {
                RedactionDialog.SetRedactionSettingsValue();
                RedactionOverlay.IsVisible = true;
            }
        }

        private void UpdateRedactionOverlay(double width, double height)
        {
            if (RedactionOverlay != null)
            {
                RedactionOverlay.WidthRequest = width;
                RedactionOverlay.HeightRequest = height;
            }
        }

        private void UpdateRedactionPageDialogOverlay(double width, double height)
        {

            if (RedactionPageDialogOverlay != null)
            {
                RedactionPageDialogOverlay.WidthRequest = width;
                RedactionPageDialogOverlay.HeightRequest = height;
            }
        }

        void HandleRedactionCreate(object? sender, EventArgs e)
        {
            //Called when the redaction settings apply
            if (RedactionDialog != null && RedactionManager != null)
            {
                if (SelectedRedactionMark != null)
                {
                    //Called only from properties update
                    SelectedRedactionMark.FillColor = RedactionDialog.SelectedFillColor;
                    SelectedRedactionMark.FontColor = RedactionDialog.SelectedFontColor;
                    SelectedRedactionMark.FontFamily = RedactionDialog.SelectedFontFamily;
                    SelectedRedactionMark.FontSize = (float)RedactionDialog.SelectedFontSize;
                    SelectedRedactionMark.IsOverlay = RedactionDialog.IsUseOverlayChecked;
                    SelectedRedactionMark.OverlayText = RedactionDialog.CustomText;
                    SelectedRedactionMark.IsRepeat = RedactionDialog.IsRepeatChecked;
                    SelectedRedactionMark.MarkerOpacity = (float)RedactionDialog.SelectedOpacity;
                    SelectedRedactionMark.MarkerFillColor = RedactionDialog.SelectedAppearanceFillColor;
                    SelectedRedactionMark.MarkerBorderColor = RedactionDialog.SelectedAppearanceLineColor;

                }
                else
                {
                    // Called when no redaction mark is selected, to update the default settings
                    RedactionSettings.FillColor = RedactionDialog.SelectedFillColor;
                    RedactionSettings.FontColor = RedactionDialog.SelectedFontColor;
                    RedactionSettings.FontFamily = RedactionDialog.SelectedFontFamily;
                    RedactionSettings.FontSize = (float)RedactionDialog.SelectedFontSize;
                    RedactionSettings.IsOverlay = RedactionDialog.IsUseOverlayChecked;
                    RedactionSettings.OverlayText = RedactionDialog.CustomText;
                    RedactionSettings.IsRepeat = RedactionDialog.IsRepeatChecked;
                    RedactionSettings.MarkerOpacity = (float)RedactionDialog.SelectedOpacity;
                    RedactionSettings.MarkerFillColor = RedactionDialog.SelectedAppearanceFillColor;
                    RedactionSettings.MarkerBorderColor = RedactionDialog.SelectedAppearanceLineColor;
                }
            }

            HideRedactionDialog(sender, e);
        }

        private void HideRedactionDialog(object? sender, EventArgs e)
        {
            if (RedactionOverlay != null)
            {
                RedactionOverlay.IsVisible = false;
            }

            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.PropertiesButton != null)
            {
                this.RedactionToolbarViewDesktop.PropertiesButton.Background = Colors.Transparent;
            }
        }

        internal void ShowRedactionPageDialog()
        {
            if (RedactionPageDialog == null)
            {
                RedactionPageDialog = new RedactionPageDialog(this);
                RedactionPageDialog.CloseRequested += RedactionPageDialog_CloseRequested;
                RedactionPageDialog.SaveRequested += RedactionPageDialog_SaveRequested;
            }

            if (RedactionPageDialogLayout == null || RedactionPageDialogOverlay == null)
            {
                RedactionPageDialogOverlay = new Grid
                {
                    BackgroundColor = Colors.Black.WithAlpha(0.2f),
                    IsVisible = false,
                    InputTransparent = false,
                    ZIndex = 1,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    WidthRequest = Bounds.Width,
                    HeightRequest = Bounds.Height

                };
                TapGestureRecognizer tapGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (object? s, TappedEventArgs e) => RedactionPageDialogOverlay.IsVisible = true;
                RedactionPageDialogOverlay.GestureRecognizers.Add(tapGestureRecognizer);

                RedactionPageDialogLayout = new MoreOptionToolbarLayout
                {
                    BackgroundColor = PageSizeListViewBackgroundColor,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    IsVisible = true,
                };
                RedactionPageDialogLayout.Content = RedactionPageDialog;
                RedactionPageDialogLayout.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 28 };
                RedactionPageDialogLayout.WidthRequest = 300;
                RedactionPageDialogLayout.HeightRequest = 415;

                RedactionPageDialogOverlay.Children.Add(RedactionPageDialogLayout);
                Children.Add(RedactionPageDialogOverlay);
            }

            RedactionPageDialogOverlay.IsVisible = true;
        }

        public void AddRedactionMark(RedactionMark mark)
        {
            TelemetryManager.LogTelemetry("Redaction");
            if (mark == null)
            {
                return;
            }

            CheckRedactionManagerReady();
            SetRedactionMarkDefaultProperties(mark);
            CheckChangeTrackerReady();

            IChangeCommand command = new RedactionAddRemoveCommand(
                mark,
                m => RemoveRedactionMark(m),
                m => AddRedactionWithoutNotification(m));
            changeTracker?.RegisterChange(command);

            AddRedactionWithoutNotification(mark);
        }

        private void AddRedactionWithoutNotification(RedactionMark mark)
        {
            TelemetryManager.LogTelemetry("Redaction");
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.AddRedactionMark(mark);
            }
            else
            {
                this.SinglePageViewContainer?.AddRedactionMark(mark);
            }

            modificationMade = true;
            UpdateUndoRedoButtons();
            UpdateRedactionToolbarIconsOnAdded();
        }

        /// <summary>
        /// Removes the specified redaction mark.
        /// </summary>
        public void RemoveRedactionMark(RedactionMark mark)
        {

            if (mark == null || (RedactionManager != null && ! RedactionManager.RedactionMarks.Contains(mark)))
            {
                 return;
            }

            RemoveRedactionWithoutNotification(mark);
            CheckChangeTrackerReady();

            IChangeCommand command = new RedactionAddRemoveCommand(
                mark,
                m => AddRedactionWithoutNotification(m),
                m => RemoveRedactionMark(m));
            changeTracker?.RegisterChange(command);
            modificationMade = true;
            UpdateUndoRedoButtons();
        }

        private void RemoveRedactionWithoutNotification(RedactionMark mark)
        {
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.RemoveRedactionMark(mark);
            }
            else
            {
                this.SinglePageViewContainer?.RemoveRedactionMark(mark);
            }

            UpdateRedactionToolbarIconsOnRemoved();
        }

        public void AddPageRedactionMarks(List<int> pageNumbers)
        {
            CheckRedactionManagerReady();

            if (pageNumbers.Count > 0)
            {
                List<RedactionMark> marks = [];

                for (int i = 0; i < pageNumbers.Count; i++)
                {
                    if (pageNumbers[i] > 0 && pageNumbers[i] <= PageCount)
                    {
                        var page = this.m_documentManager?.LoadedDocument?.Pages[pageNumbers[i] - 1];
                        if (page is not PdfLoadedPage loadedPage)
                            continue;

                        if (loadedPage.Size.Width <= 0 || loadedPage.Size.Height <= 0)
                            continue;

                        RectF bounds;
                        if (loadedPage.Rotation == PdfPageRotateAngle.RotateAngle90 || loadedPage.Rotation == PdfPageRotateAngle.RotateAngle270)
                        {
                            bounds = new RectF(0, 0, loadedPage.Size.Height, loadedPage.Size.Width); 
                        }
                        else
                        {
                            bounds = new RectF(0, 0, loadedPage.Size.Width, loadedPage.Size.Height); 
                        }
                        RedactionMark redactionPage = new(bounds, pageNumbers[i]);
                        SetRedactionMarkDefaultProperties(redactionPage);
                        marks.Add(redactionPage);
                    }
                }
                if (marks.Count > 0)
                {
                    foreach (RedactionMark mark in marks)
                    {
                        AddRedactionWithoutNotification(mark);
                    }
                    CheckChangeTrackerReady();

                    RedactionAddRemoveCommand command = new(
                        marks,
                        m => RemoveRedactionMarks(m),
                        m => AddRedactionMarks(m));
                    changeTracker?.RegisterChange(command);
                    modificationMade = true;
                    UpdateUndoRedoButtons();
                }
            }
        }

        /// <summary>
        /// Apply the redaction for all available redaction marks asynchronously.
        /// </summary>
        public async Task RedactAsync(CancellationToken cancellationToken = default)
        {
            TelemetryManager.LogTelemetry("Redaction");
            await Task.Run(async () =>
            {
                if (this.RedactionManager == null || RedactionMarks == null || RedactionMarks.Count == 0)
                {
                    return;
                }
                await this.Dispatcher.DispatchAsync(() => RemoveAnnotationsWithinRedactionBounds(cancellationToken));
                RedactionManager.ApplyRedactionAsync(cancellationToken);
            }, cancellationToken);
            
        }

        void RedactionPageDialog_SaveRequested(object? sender, EventArgs e)
        {
            if (RedactionPageDialog != null)
            {
                if (this.RedactionPageDialog.PagesList != null && this.RedactionPageDialog.PagesList.Count > 0)
                {
                    AddPageRedactionMarks(this.RedactionPageDialog.PagesList);
                }
            }
        }

        void RedactionPageDialog_CloseRequested(object? sender, EventArgs e)
        {
            if (RedactionPageDialogOverlay != null && RedactionPageDialogOverlay.IsVisible)
            {
                RedactionPageDialogOverlay.IsVisible = false;
            }

            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.RedactPagesButton != null)
            {
                this.RedactionToolbarViewDesktop.RedactPagesButton.Background = Colors.Transparent;
            }
        }
    }
}
