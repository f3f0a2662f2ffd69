using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Icon button that turns Enter into toolbar navigation based on its button text, and turns a
    /// long press into the overlay toolbar's tooltip.
    /// </summary>
    internal class ToolbarIconButton : Syncfusion.Maui.Core.SfIconButton, IKeyboardListener, ILongPressGestureListener
    {
        private string buttonText;

        private IToolbarView toolbar;

        internal ToolbarIconButton(Microsoft.Maui.Controls.View child, string buttonText, IToolbarView toolbar, bool showTouchEffect = true, bool isSquareSelection = true, bool isHoveringOnReleased = true) : base(child, showTouchEffect, isSquareSelection, isHoveringOnReleased)
        {
            this.buttonText = buttonText;
            this.toolbar = toolbar;
            // The button text is also the automation id and the screen-reader description. The
            // Enter handler matches it exactly, so renaming a key such as "MoreItems" stops its
            // Enter handling.
            this.AutomationId = this.buttonText;
            Microsoft.Maui.Controls.SemanticProperties.SetDescription(this, this.buttonText);
            this.AddKeyboardListener(this);
            this.AddGestureListener(this);
        }

        void IKeyboardListener.OnKeyDown(KeyEventArgs args)
        {
            // Enter on a text that matches no key does nothing. The overlay branch runs only when
            // ToolbarView is null.
            if (args.Key == KeyboardKey.Enter && this.toolbar.ToolbarView != null)
            {
                if (this.buttonText == "MoreItems")
                {
                    this.toolbar.ToolbarView.MoreButtonOnEnterClick();
                    return;
                }
                else if (this.buttonText == "BackwardButton")
                {
                    this.toolbar.ToolbarView.BackwardButtonOnEnterClick();
                    return;
                }
                else if (this.buttonText == "ForwardButton")
                {
                    this.toolbar.ToolbarView.ForwardButtonOnEnterClick();
                    return;
                }
                else if (this.buttonText == "ExtendedItems")
                {
                    this.toolbar.ToolbarView.ExtendedButtonOnEnterClick();
                    return;
                }
            }
            else if (args.Key == KeyboardKey.Enter && this.buttonText == "OverlayButton")
            {
                this.toolbar.OverlayButtonOnEnterClick();
                return;
            }
        }

        void IKeyboardListener.OnKeyUp(KeyEventArgs args)
        {
        }

        void ILongPressGestureListener.OnLongPress(LongPressEventArgs e)
        {
            // A long press has an effect only when the owner is an SfOverlayToolbar.
            var overlayToolbar = toolbar as SfOverlayToolbar;
            if (overlayToolbar != null)
            {
                // This opens the tooltip only once and never for a hidden toolbar.
                if (!overlayToolbar.IsTooltipOpen && overlayToolbar.IsVisible)
                {
                    overlayToolbar.UpdatePopup(true);
                }
            }
        }

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            if (this.Handler != null && this.Handler.PlatformView != null)
            {
                // On WinUI, making the button a tab stop lets keyboard focus land on it, so it can
                // receive Enter.
#if WINDOWS
                if ((this.Handler.PlatformView) is Microsoft.UI.Xaml.UIElement platformView)
                {
                    platformView.IsTabStop = true;
                    platformView.UseSystemFocusVisuals = true;
                }
#endif
            }
        }
    }
}
