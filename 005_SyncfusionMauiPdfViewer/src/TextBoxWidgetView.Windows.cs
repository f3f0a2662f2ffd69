using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf.Graphics;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Windows view for a text form field. It hosts an editable entry inside a borderless input
    /// layout, writes the typed text back to the field when focus leaves, and forwards single taps
    /// to the annotation container.
    /// </summary>
    internal class TextBoxWidgetView : FormWidgetView
    {
        #region Fields    

        /// <summary>
        /// Holds the edit permission until the entry exists. Initialize combines it with the
        /// field's read-only flag.
        /// </summary>
        private bool allowEdit = true;

        private InputView? textInputView;

        private SfTextInputLayout? layout;

        /// <summary>
        /// Set once the pointer handlers are attached, so later layout passes do not attach them
        /// again.
        /// </summary>
        private bool tapForwarderWired;

        #endregion

        #region Constructor

        internal TextBoxWidgetView(Widget fieldItem) : base(fieldItem)
        {
            // Keeps the view background in step with the widget. Dispose detaches this handler.
            this.Widget.PropertyChanged += Widget_PropertyChanged;
        }

        #endregion

        #region Private methods


        private void Widget_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Copies the background colour on every widget property change, whichever property
            // changed.
            this.BackgroundColor = this.Widget.BackgroundColor;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Padding keeps the entry inside the field border and scales with the page. For
            // example, a border width of 1 at multiplier 1.5 gives padding 1.5 on each side.
            this.Padding = this.Widget.BorderWidth * this.Widget.Field.PageSizeMultiplier;
            if (this.textInputView is null)
                Initialize();
            else
                this.textInputView.HeightRequest = this.Height;

            // Runs after Initialize so that textInputView is set. The method returns early when it
            // is not set.
            WireTapForwarder();
        }

        /// <summary>
        /// Attaches pointer handlers to the native text box that tell a quick single click from a
        /// double click. Only single clicks are forwarded to the page; double clicks stay with the
        /// text box.
        /// </summary>
        private void WireTapForwarder()
        {
#if WINDOWS
            // Native listener implementation
            void WireWindowsHandlers(Microsoft.UI.Xaml.Controls.TextBox native)
            {
                // These locals are shared by both handlers and persist between pointer events.
                bool pointerDown = false;
                DateTime downTime = DateTime.MinValue;
                Windows.Foundation.Point downPos = new Windows.Foundation.Point();
                Microsoft.UI.Xaml.DispatcherTimer? singleTapTimer = null;
                Windows.Foundation.Point pendingTapPos = new Windows.Foundation.Point();
                DateTime pendingTapTime = DateTime.MinValue;

                // Pointer pressed and released handlers
                Microsoft.UI.Xaml.Input.PointerEventHandler pressed = (s, e) =>
                {
                    pointerDown = true;
                    downTime = DateTime.UtcNow;
                    // The position is taken relative to the native text box, so forwarded
                    // coordinates are local to this view.
                    var pt = e.GetCurrentPoint(native).Position;
                    downPos = new Windows.Foundation.Point(pt.X, pt.Y);
                };

                Microsoft.UI.Xaml.Input.PointerEventHandler released = (s, e) =>
                {
                    // A release with no press seen here is ignored, for example when the press
                    // began outside the box.
                    if (!pointerDown)
                        return;

                    pointerDown = false;
                    var pt = e.GetCurrentPoint(native).Position;
                    var up = new Windows.Foundation.Point(pt.X, pt.Y);
                    double ms = (DateTime.UtcNow - downTime).TotalMilliseconds;
                    double dx = up.X - downPos.X;
                    double dy = up.Y - downPos.Y;
                    double dist = Math.Sqrt(dx * dx + dy * dy);

                    // A tap is a press held at most 250 ms that moves at most 8 units. For
                    // example, a move of (6, 6) covers about 8.49 units and is dropped.
                    const double tapMaxMs = 250;
                    const double tapMaxDist = 8.0;

                    // if press was too long or moved too far, treat as not a single tap
                    if (ms > tapMaxMs) return;
                    if (dist > tapMaxDist) return;

                    // If this second pointerup occurred quickly after the previous one, treat it as a double-click
                    if (singleTapTimer != null && singleTapTimer.IsEnabled)
                    {
                        double dtPending = (DateTime.UtcNow - pendingTapTime).TotalMilliseconds;
                        double dxPending = up.X - pendingTapPos.X;
                        double dyPending = up.Y - pendingTapPos.Y;
                        double distPending = Math.Sqrt(dxPending * dxPending + dyPending * dyPending);

                        // A second tap within 500 ms and 16 units of the pending one counts as a
                        // double click. The pending single click is dropped, and nothing is
                        // forwarded for either tap.
                        const double dblMs = 500;
                        const double dblDist = 16.0;
                        if (dtPending < dblMs && distPending <= dblDist)
                        {
                            // confirmed double-click — cancel pending single forward
                            singleTapTimer.Stop();
                            // Cleared so the next tap creates a new timer with its own Tick
                            // handler.
                            singleTapTimer = null;
                            return;
                        }
                    }

                    // record pending tap and start timer to confirm a single click
                    pendingTapPos = up;
                    pendingTapTime = DateTime.UtcNow;
                    // Tick is attached only when a new timer is created.
                    if (singleTapTimer == null)
                    {
                        singleTapTimer = new Microsoft.UI.Xaml.DispatcherTimer();
                        singleTapTimer.Interval = TimeSpan.FromMilliseconds(500); // double-click window
                        // Desktop tick handler
                        singleTapTimer.Tick += (sender2, args2) =>
                        {
                            // stop timer
                            singleTapTimer.Stop();
                            // DispatcherTimer ticks on the UI thread. Clearing the reference lets
                            // the next tap open a new window.
                            singleTapTimer = null;
                            // forward pending tap as single click
                            ForwardTapToContainer((float)pendingTapPos.X, (float)pendingTapPos.Y);
                        };
                    }
                    else
                    {
                        // Reached when a second tap fell outside the double-click limits. The
                        // earlier pending tap is replaced, so only the latest one is forwarded
                        // after a full 500 ms.
                        singleTapTimer.Stop();
                    }
                    singleTapTimer.Start();
                };

                // Passing true for handledEventsToo lets these handlers run even after the text
                // box has marked the pointer events handled.
                native.AddHandler(Microsoft.UI.Xaml.UIElement.PointerPressedEvent, pressed, true);
                native.AddHandler(Microsoft.UI.Xaml.UIElement.PointerReleasedEvent, released, true);
            }

            if (tapForwarderWired || textInputView == null)
                return;

            var platformEntry = textInputView.Handler as Microsoft.Maui.Handlers.EntryHandler;
            if (platformEntry is not null)
            {
                WireWindowsHandlers(platformEntry.PlatformView);
            }

            // Set whether or not an EntryHandler was found, so no later attempt is made.
            tapForwarderWired = true;
#endif
        }

        /// <summary>
        /// Converts text-box coordinates to container space by adding this view's bounds offset.
        /// For example, a tap at (10, 4) in a view placed at (200, 300) becomes (210, 304). The tap
        /// is sent only when the parent is an AnnotationContainerExt.
        /// </summary>
        private void ForwardTapToContainer(float localX, float localY)
        {
            // Map local tap coordinates to container space
            double containerX = this.Bounds.X + localX;
            double containerY = this.Bounds.Y + localY;

            if (this.Parent is AnnotationContainerExt parent)
            {
                TapEventArgs args = new TapEventArgs(new Microsoft.Maui.Graphics.Point(containerX, containerY), 1);
                parent.OnTextFormFieldTapped(args);
            }
        }

        /// <summary>
        /// Mirrors field changes into the entry through the view's dispatcher. Changes that arrive
        /// before the entry exists are ignored here.
        /// </summary>
        internal override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            if (textInputView is not null && this.Widget.Field is TextFormField textField)
            {
                switch (propertyName)
                {
                    case "Text":
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            textInputView.Text = textField.Text;
                        });
                        break;

                    case "ReadOnly":
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            textInputView.IsReadOnly = textField.ReadOnly;
                        });
                        break;

                    case "IsHidden":
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            textInputView.IsVisible = !textField.IsHidden;
                        });
                        break;
                }
            }
        }

        internal void RemoveFocus()
        {
            textInputView?.Unfocus();
        }

        /// <summary>
        /// When the entry exists, the value applies at once, combined with the field's read-only
        /// flag. Otherwise it is stored for Initialize to use.
        /// </summary>
        internal void UpdateInteractionEnabled(bool allowEdit)
        {
            if (textInputView is not null && Widget.Field is TextFormField textField)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    textInputView.IsReadOnly = textField.ReadOnly || !allowEdit;
                });
            }
            else
            {
                this.allowEdit = allowEdit;
            }
        }

        /// <summary>
        /// Builds the entry and wraps it in an input layout with no stroke, corner radius,
        /// assistive-label space or background, so only the entry's text shows over the page.
        /// </summary>
        private void Initialize()
        {
            this.textInputView = new TextInputView(this.Widget);

            if (this.textInputView is not null)
            {
                this.textInputView.IsReadOnly = this.Widget.Field.ReadOnly || !allowEdit;
                this.textInputView.Unfocused += TextInputView_Unfocused;
                this.textInputView.Focused += TextInputView_Focused;
                this.textInputView.SizeChanged += TextInputView_SizeChanged;
                // Small minimum sizes let the entry shrink to fit very small fields.
                this.textInputView.MinimumHeightRequest = 1;
                this.textInputView.MinimumWidthRequest = 0.1;
                this.textInputView.HeightRequest = this.Height;

                this.layout = new SfTextInputLayout
                {
                    ReserveSpaceForAssistiveLabels = false,
                    OutlineCornerRadius = 0,
                    ContainerType = Syncfusion.Maui.Core.ContainerType.Filled,
                    ContainerBackground = new SolidColorBrush(Colors.Transparent),
                    InputViewPadding = new Thickness(2, 0, 2, 0),
                    Padding = new Thickness(0, -4, 0, 0),
                    FocusedStrokeThickness = 0,
                    UnfocusedStrokeThickness = 0,
                    Content = textInputView
                };

                Children.Add(layout);
            }
        }

        /// <summary>
        /// Keeps the entry's requested size equal to this view's size. A request below zero means
        /// unset in MAUI and is left alone.
        /// </summary>
        private void TextInputView_SizeChanged(object? sender, EventArgs e)
        {
            if (this.textInputView is not null && this.textInputView.HeightRequest >= 0 && this.textInputView.HeightRequest != this.Height)
            {
                this.textInputView.HeightRequest = this.Height;
            }
            if (this.textInputView is not null && textInputView.Parent is SfTextInputLayout textInputLayout && this.textInputView.WidthRequest >= 0)
            {
                // Add left and right margins to avoid UI update issues when border is present
                if ((int)(textInputView.WidthRequest + textInputView.Margin.Left + textInputView.Margin.Right) != (int)textInputLayout.Bounds.Width)
                {
                    // The integer comparison above ignores sub-unit differences. For example, a
                    // width request of 120.4 against a layout width of 120.9 compares 120 with
                    // 120, so nothing is reset.
                    this.textInputView.WidthRequest = this.Width;
                }
            }
        }

        /// <summary>
        /// Any alignment other than Left, Right or Center falls back to Start.
        /// </summary>
        internal static Microsoft.Maui.TextAlignment GetTextAlignment(PdfTextAlignment pdfTextAlignment)
        {
            switch (pdfTextAlignment)
            {
                case PdfTextAlignment.Left:
                    return Microsoft.Maui.TextAlignment.Start;

                case PdfTextAlignment.Right:
                    return Microsoft.Maui.TextAlignment.End;

                case PdfTextAlignment.Center:
                    return Microsoft.Maui.TextAlignment.Center;

                default:
                    return Microsoft.Maui.TextAlignment.Start;
            }
        }

        private void TextInputView_Focused(object? sender, FocusEventArgs e)
        {
            this.Widget.Field.OnFocusChanged(true);
        }

        /// <summary>
        /// Text is written back before the field is told that focus changed, so focus-change
        /// handling sees the edited text. While typing, only IntermediateText changes.
        /// </summary>
        private void TextInputView_Unfocused(object? sender, FocusEventArgs e)
        {
            if (this.textInputView is not null && this.Widget.Field is TextFormField textField)
            {
                textField.Text = this.textInputView.Text;
            }
            this.Widget.Field.OnFocusChanged(false);
        }

        #endregion

        /// <summary>
        /// Detaches this view's handlers, disposes the entry children, clears the children and
        /// disconnects the platform handler.
        /// </summary>
        internal void Dispose()
        {
            if (this.textInputView is not null)
            {
                this.textInputView.Unfocused -= TextInputView_Unfocused;
                this.textInputView.Focused -= TextInputView_Focused;
                this.textInputView.SizeChanged -= TextInputView_SizeChanged;
            }

            if (this.Widget is not null)
            {
                this.Widget.PropertyChanged -= Widget_PropertyChanged;
            }
            if (this.layout is not null)
            {
                this.layout = null;
            }
            base.Dispose();
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is TextInputView textInput)
                {
                    this.Children.Remove(textInput);
                    textInput.Dispose();
                }
            }
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is UISingleLineTextInputView inputview)
                {
                    this.Children.Remove(inputview);
                    inputview.Dispose();
                }
            }
            this.textInputView = null;
            this.Children.Clear();
            this.Clear();
            this.Handler?.DisconnectHandler();
        }
    }
}
