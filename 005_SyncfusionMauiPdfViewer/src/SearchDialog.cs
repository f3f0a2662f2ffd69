/*
 * Builds and drives the PDF viewer's find-text panel. The panel is a rounded border holding a
 * title and close button, an outlined text box with the entry plus clear, search and
 * busy-indicator controls, previous and next match buttons, a status label, an error label and a
 * match-case check box. Many bindable color properties hold its look: OnControlThemeChanged ties
 * them to theme resource keys, while InitializeComponent and ApplyDialogStyle copy their current
 * values onto the controls. Enter, the search button or a match-case change call SearchText, which
 * starts an asynchronous search through SearchHelper or, when the text is unchanged, steps to the
 * next match. Progress events store the result, refresh the "current / total" label and the
 * navigation commands, and detach once every page has been searched. Reaching the first or last
 * match, or finding none, shows an error and, when a screen reader is on, announces it; Close
 * clears all of this and hides the panel.
 */
using Syncfusion.Maui.Buttons;
using System.ComponentModel;
using Syncfusion.Maui.Accessibility;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Accessibility;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the text search dialog of the PDF viewer.
    /// </summary>
    internal class SearchDialog : ContentView, IThemeElement
    {
        /// <summary>
        /// Stroke properry for SeprateRectangle
        /// </summary>
        internal Color SearchDialogSeparatorRectangleColor
        {
            // InitializeComponent reads this once to fill the separator between the clear and
            // search buttons. ApplyDialogStyle never touches the separator, so a value set after
            // construction does not change its Fill.
            get { return (Color)GetValue(SearchDialogSeparatorRectangleColorProperty); }
            set { SetValue(SearchDialogSeparatorRectangleColorProperty, value); }
        }
        /// <summary>
        /// Color property for Busy Indicator view
        /// </summary>
        internal Color SearchDialogSearchBusyIndicatorColor
        {
            // ApplyDialogStyle copies this to searchBusyIndicator.Color. The indicator is only
            // seen between ShowBusyIndicator and HideBusyIndicator, that is, while Search awaits
            // SearchTextAsync.
            get { return (Color)GetValue(SearchDialogSearchBusyIndicatorColorProperty); }
            set { SetValue(SearchDialogSearchBusyIndicatorColorProperty, value); }
        }
        /// <summary>
        /// Background color property for Busy Indicator view
        /// </summary>
        internal Color SearchDialogSearchBusyIndicatorBackgroundColor
        {
            // ApplyDialogStyle copies this to the busy indicator's BackgroundColor. The indicator
            // shares grid column 2 with the search button, and the two are shown in turn.
            get { return (Color)GetValue(SearchDialogSearchBusyIndicatorBackgroundColorProperty); }
            set { SetValue(SearchDialogSearchBusyIndicatorBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Background color of the dialog
        /// </summary>
        internal Color SearchDialogBackgroundColor
        {
            // ApplyDialogStyle copies this to searchDialogBorder.BackgroundColor.
            // ApplyLiquidGlassStyle later overwrites that background with Colors.Transparent, so
            // whichever of the two style methods runs last decides what is seen.
            get { return (Color)GetValue(SearchDialogBackgroundColorProperty); }
            set { SetValue(SearchDialogBackgroundColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for label
        /// </summary>
        internal Color SearchDialogTitleTextColor
        {
            // InitializeComponent reads this only once, for the title label. No other method
            // reapplies it, so a change after construction leaves the title color as it was.
            get { return (Color)GetValue(SearchDialogTitleTextColorProperty); }
            set { SetValue(SearchDialogTitleTextColorProperty, value); }
        }
        
        /// <summary>
        /// TextColor property for textEntry
        /// </summary>
        internal Color SearchDialogTextEntryTextColor
        {
            // ApplyDialogStyle copies this to TextEntry.TextColor. It is the only color applied to
            // the typed search text.
            get { return (Color)GetValue(SearchDialogTextEntryTextColorProperty); }
            set { SetValue(SearchDialogTextEntryTextColorProperty, value); }
        }

        /// <summary>
        /// Color property for SfTextInputlayout normal State
        /// </summary>
        internal Color SearchDialogTextEntryNormalColor
        {
            // InitializeComponent captures this value in the Setter of the "Normal" visual state
            // of the text box style. A later change to the property does not reach that Setter.
            get { return (Color)GetValue(SearchDialogTextEntryNormalColorProperty); }
            set { SetValue(SearchDialogTextEntryNormalColorProperty, value); }
        }

        /// <summary>
        /// Color proeprty for SfTextInputLayout focused State
        /// </summary>
        internal Color SearchDialogTextEntryFocusedColor
        {
            // InitializeComponent captures this value in the "Focused" visual state Setter. It is
            // therefore fixed at construction, like the normal stroke color.
            get { return (Color)GetValue(SearchDialogTextEntryFocusedColorProperty); }
            set { SetValue(SearchDialogTextEntryFocusedColorProperty, value); }
        }

        /// <summary>
        /// Color property for CheckBox Unchecked State
        /// </summary>
        internal Color SearchDialogCheckboxUncheckedColor
        {
            // ApplyDialogStyle copies this to searchCheckBox.UncheckedColor. The checked color is
            // set only by ApplyLiquidGlassStyle, from LiquidGlassConstants.
            get { return (Color)GetValue(SearchDialogCheckboxUncheckedColorProperty); }
            set { SetValue(SearchDialogCheckboxUncheckedColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for error text
        /// </summary>
        internal Color SearchDialogErrorTextColor
        {
            // ApplyDialogStyle copies this to errorTextLabel. That label becomes visible only
            // through NotifyNoMatchesFound, and most user actions hide it again.
            get { return (Color)GetValue(SearchDialogErrorTextColorProperty); }
            set { SetValue(SearchDialogErrorTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for close button
        /// </summary>
        internal Color SearchDialogCloseButtonTextColor
        {
            // ApplyDialogStyle copies this to closeButton.NormalTextColor. The other states of the
            // close button take their text colors from the hover, pressed and disabled properties
            // below.
            get { return (Color)GetValue(SearchDialogCloseButtonTextColorProperty); }
            set { SetValue(SearchDialogCloseButtonTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for clear button
        /// </summary>
        internal Color SearchDialogClearButtonTextColor
        {
            // ApplyDialogStyle copies this to clearButton.NormalTextColor. The clear button is
            // visible only while the entry holds text.
            get { return (Color)GetValue(SearchDialogClearButtonTextColorProperty); }
            set { SetValue(SearchDialogClearButtonTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for search button
        /// </summary>
        internal Color SearchDialogSearchButtonTextColor
        {
            // ApplyDialogStyle copies this to searchButton.NormalTextColor. The search button is
            // hidden both while the entry is empty and while a search is running.
            get { return (Color)GetValue(SearchDialogSearchButtonTextColorProperty); }
            set { SetValue(SearchDialogSearchButtonTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for previous search button
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonTextColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.NormalTextColor. The button is
            // disabled whenever its command's CanExecute returns false, and then it shows the
            // disabled colors instead.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonTextColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor property for next search button
        /// </summary>
        internal Color SearchDialogNextSearchButtonTextColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.NormalTextColor. The button is
            // enabled under the same rule as the previous button: only while the stored result has
            // more than one match.
            get { return (Color)GetValue(SearchDialogNextSearchButtonTextColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonTextColorProperty, value); }
        }
        
        /// <summary>
        /// TextColor property for disable search button
        /// </summary>
        internal Color SearchDialogSearchButtonDisabledTextColor
        {
            // This color is used in two places: ApplyDialogStyle sets it as
            // searchButton.DisabledTextColor, and CreateButtonIconStyle puts it into the Setter of
            // the IsEnabled=false trigger. Both read it only at the moment they run.
            get { return (Color)GetValue(SearchDialogSearchButtonDisabledTextColorProperty); }
            set { SetValue(SearchDialogSearchButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// TextColor for MatchCase Label
        /// </summary>
        internal Color SearchDialogMatchCaseLabelTextColor
        {
            // InitializeComponent reads this only once, for the "MatchCase" label next to the
            // check box. No later method reapplies it.
            get { return (Color)GetValue(SearchDialogMatchCaseLabelTextColorProperty); }
            set { SetValue(SearchDialogMatchCaseLabelTextColorProperty, value); }
        }
        /// <summary>
        /// TextColor for Status Label
        /// </summary>
        internal Color SearchDialogStatusLabelTextColor
        {
            // ApplyDialogStyle copies this to searchStatusLabel. That label shows the "current /
            // total" text written by UpdateStatus.
            get { return (Color)GetValue(SearchDialogStatusLabelTextColorProperty); }
            set { SetValue(SearchDialogStatusLabelTextColorProperty, value); }
        }

        /// <summary>
        /// Close button normal background color
        /// </summary>
        internal Color SearchDialogCloseButtonNormalBackgroundColor
        {
            // This is the first of the close button's state colors: normal, hover, pressed and
            // disabled, each with background, text and border. The normal text color is kept in
            // SearchDialogCloseButtonTextColor. ApplyDialogStyle copies each value to the
            // MaterialIconButton property for the matching state and part.
            get { return (Color)GetValue(SearchDialogCloseButtonNormalBackgroundColorProperty); }
            set { SetValue(SearchDialogCloseButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Close button normal border color
        /// </summary>
        internal Color SearchDialogCloseButtonNormalBorderColor
        {
            // ApplyDialogStyle copies this to closeButton.NormalBorderColor.
            get { return (Color)GetValue(SearchDialogCloseButtonNormalBorderColorProperty); }
            set { SetValue(SearchDialogCloseButtonNormalBorderColorProperty, value); }
        }

        /// <summary>
        /// Close button hover background color
        /// </summary>
        internal Color SearchDialogCloseButtonHoverBackgroundColor
        {
            // ApplyDialogStyle copies this to closeButton.HoverBackgroundColor. The close button
            // and the clear button read hover colors from separate properties, even where their
            // default values are the same.
            get { return (Color)GetValue(SearchDialogCloseButtonHoverBackgroundColorProperty); }
            set { SetValue(SearchDialogCloseButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Close button hover text color
        /// </summary>
        internal Color SearchDialogCloseButtonHoverTextColor
        {
            // ApplyDialogStyle copies this to closeButton.HoverTextColor.
            get { return (Color)GetValue(SearchDialogCloseButtonHoverTextColorProperty); }
            set { SetValue(SearchDialogCloseButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Close button hover border color
        /// </summary>
        internal Color SearchDialogCloseButtonHoverBorderColor
        {
            // ApplyDialogStyle copies this to closeButton.HoverBorderColor.
            get { return (Color)GetValue(SearchDialogCloseButtonHoverBorderColorProperty); }
            set { SetValue(SearchDialogCloseButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Close button pressed background color
        /// </summary>
        internal Color SearchDialogCloseButtonPressedBackgroundColor
        {
            // ApplyDialogStyle copies this to closeButton.PressedBackgroundColor.
            get { return (Color)GetValue(SearchDialogCloseButtonPressedBackgroundColorProperty); }
            set { SetValue(SearchDialogCloseButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Close button pressed text color
        /// </summary>
        internal Color SearchDialogCloseButtonPressedTextColor
        {
            // ApplyDialogStyle copies this to closeButton.PressedTextColor.
            get { return (Color)GetValue(SearchDialogCloseButtonPressedTextColorProperty); }
            set { SetValue(SearchDialogCloseButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Close button pressed border color
        /// </summary>
        internal Color SearchDialogCloseButtonPressedBorderColor
        {
            // ApplyDialogStyle copies this to closeButton.PressedBorderColor.
            get { return (Color)GetValue(SearchDialogCloseButtonPressedBorderColorProperty); }
            set { SetValue(SearchDialogCloseButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Close button disabled background color
        /// </summary>
        internal Color SearchDialogCloseButtonDisabledBackgroundColor
        {
            // ApplyDialogStyle copies this to closeButton.DisabledBackgroundColor. No shown code
            // disables the close button, so its disabled colors apply only if something outside
            // this class does.
            get { return (Color)GetValue(SearchDialogCloseButtonDisabledBackgroundColorProperty); }
            set { SetValue(SearchDialogCloseButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Close button disabled text color
        /// </summary>
        internal Color SearchDialogCloseButtonDisabledTextColor
        {
            // ApplyDialogStyle copies this to closeButton.DisabledTextColor.
            get { return (Color)GetValue(SearchDialogCloseButtonDisabledTextColorProperty); }
            set { SetValue(SearchDialogCloseButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Close button disabled border color
        /// </summary>
        internal Color SearchDialogCloseButtonDisabledBorderColor
        {
            // ApplyDialogStyle copies this to closeButton.DisabledBorderColor.
            get { return (Color)GetValue(SearchDialogCloseButtonDisabledBorderColorProperty); }
            set { SetValue(SearchDialogCloseButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Clear button normal background color
        /// </summary>
        internal Color SearchDialogClearButtonNormalBackgroundColor
        {
            // The clear button's state colors follow the same pattern as the close button's.
            // ApplyDialogStyle copies each one to the clearButton property of the matching state
            // and part.
            get { return (Color)GetValue(SearchDialogClearButtonNormalBackgroundColorProperty); }
            set { SetValue(SearchDialogClearButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Clear button normal border color
        /// </summary>
        internal Color SearchDialogClearButtonNormalBorderColor
        {
            // ApplyDialogStyle copies this to clearButton.NormalBorderColor.
            get { return (Color)GetValue(SearchDialogClearButtonNormalBorderColorProperty); }
            set { SetValue(SearchDialogClearButtonNormalBorderColorProperty, value); }
        }

        /// <summary>
        /// Clear button hover background color
        /// </summary>
        internal Color SearchDialogClearButtonHoverBackgroundColor
        {
            // ApplyDialogStyle copies this to clearButton.HoverBackgroundColor.
            get { return (Color)GetValue(SearchDialogClearButtonHoverBackgroundColorProperty); }
            set { SetValue(SearchDialogClearButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Clear button hover text color
        /// </summary>
        internal Color SearchDialogClearButtonHoverTextColor
        {
            // ApplyDialogStyle copies this to clearButton.HoverTextColor.
            get { return (Color)GetValue(SearchDialogClearButtonHoverTextColorProperty); }
            set { SetValue(SearchDialogClearButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Clear button hover border color
        /// </summary>
        internal Color SearchDialogClearButtonHoverBorderColor
        {
            // ApplyDialogStyle copies this to clearButton.HoverBorderColor.
            get { return (Color)GetValue(SearchDialogClearButtonHoverBorderColorProperty); }
            set { SetValue(SearchDialogClearButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Clear button pressed background color
        /// </summary>
        internal Color SearchDialogClearButtonPressedBackgroundColor
        {
            // ApplyDialogStyle copies this to clearButton.PressedBackgroundColor.
            get { return (Color)GetValue(SearchDialogClearButtonPressedBackgroundColorProperty); }
            set { SetValue(SearchDialogClearButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Clear button pressed text color
        /// </summary>
        internal Color SearchDialogClearButtonPressedTextColor
        {
            // ApplyDialogStyle copies this to clearButton.PressedTextColor.
            get { return (Color)GetValue(SearchDialogClearButtonPressedTextColorProperty); }
            set { SetValue(SearchDialogClearButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Clear button pressed border color
        /// </summary>
        internal Color SearchDialogClearButtonPressedBorderColor
        {
            // ApplyDialogStyle copies this to clearButton.PressedBorderColor.
            get { return (Color)GetValue(SearchDialogClearButtonPressedBorderColorProperty); }
            set { SetValue(SearchDialogClearButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Clear button disabled background color
        /// </summary>
        internal Color SearchDialogClearButtonDisabledBackgroundColor
        {
            // ApplyDialogStyle copies this to clearButton.DisabledBackgroundColor. The clear
            // button's command, ClearTextCommand, has no CanExecute, so the command alone never
            // disables it.
            get { return (Color)GetValue(SearchDialogClearButtonDisabledBackgroundColorProperty); }
            set { SetValue(SearchDialogClearButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Clear button disabled text color
        /// </summary>
        internal Color SearchDialogClearButtonDisabledTextColor
        {
            // ApplyDialogStyle copies this to clearButton.DisabledTextColor.
            get { return (Color)GetValue(SearchDialogClearButtonDisabledTextColorProperty); }
            set { SetValue(SearchDialogClearButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Clear button disabled border color
        /// </summary>
        internal Color SearchDialogClearButtonDisabledBorderColor
        {
            // ApplyDialogStyle copies this to clearButton.DisabledBorderColor.
            get { return (Color)GetValue(SearchDialogClearButtonDisabledBorderColorProperty); }
            set { SetValue(SearchDialogClearButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Search button normal background color
        /// </summary>
        internal Color SearchDialogSearchButtonNormalBackgroundColor
        {
            // The search button has one property fewer than the close and clear buttons: it has no
            // separate disabled text color here, because ApplyDialogStyle uses
            // SearchDialogSearchButtonDisabledTextColor for that.
            get { return (Color)GetValue(SearchDialogSearchButtonNormalBackgroundColorProperty); }
            set { SetValue(SearchDialogSearchButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Search button normal border color
        /// </summary>
        internal Color SearchDialogSearchButtonNormalBorderColor
        {
            // ApplyDialogStyle copies this to searchButton.NormalBorderColor.
            get { return (Color)GetValue(SearchDialogSearchButtonNormalBorderColorProperty); }
            set { SetValue(SearchDialogSearchButtonNormalBorderColorProperty, value); }
        }

        /// <summary>
        /// Search button hover background color
        /// </summary>
        internal Color SearchDialogSearchButtonHoverBackgroundColor
        {
            // ApplyDialogStyle copies this to searchButton.HoverBackgroundColor.
            get { return (Color)GetValue(SearchDialogSearchButtonHoverBackgroundColorProperty); }
            set { SetValue(SearchDialogSearchButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Search button hover text color
        /// </summary>
        internal Color SearchDialogSearchButtonHoverTextColor
        {
            // ApplyDialogStyle copies this to searchButton.HoverTextColor.
            get { return (Color)GetValue(SearchDialogSearchButtonHoverTextColorProperty); }
            set { SetValue(SearchDialogSearchButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Search button hover border color
        /// </summary>
        internal Color SearchDialogSearchButtonHoverBorderColor
        {
            // ApplyDialogStyle copies this to searchButton.HoverBorderColor.
            get { return (Color)GetValue(SearchDialogSearchButtonHoverBorderColorProperty); }
            set { SetValue(SearchDialogSearchButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Search button pressed background color
        /// </summary>
        internal Color SearchDialogSearchButtonPressedBackgroundColor
        {
            // ApplyDialogStyle copies this to searchButton.PressedBackgroundColor.
            get { return (Color)GetValue(SearchDialogSearchButtonPressedBackgroundColorProperty); }
            set { SetValue(SearchDialogSearchButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Search button pressed text color
        /// </summary>
        internal Color SearchDialogSearchButtonPressedTextColor
        {
            // ApplyDialogStyle copies this to searchButton.PressedTextColor.
            get { return (Color)GetValue(SearchDialogSearchButtonPressedTextColorProperty); }
            set { SetValue(SearchDialogSearchButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Search button pressed border color
        /// </summary>
        internal Color SearchDialogSearchButtonPressedBorderColor
        {
            // ApplyDialogStyle copies this to searchButton.PressedBorderColor.
            get { return (Color)GetValue(SearchDialogSearchButtonPressedBorderColorProperty); }
            set { SetValue(SearchDialogSearchButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Search button disabled background color
        /// </summary>
        internal Color SearchDialogSearchButtonDisabledBackgroundColor
        {
            // ApplyDialogStyle copies this to searchButton.DisabledBackgroundColor. SearchCommand
            // has no CanExecute, so the command alone does not disable the search button.
            get { return (Color)GetValue(SearchDialogSearchButtonDisabledBackgroundColorProperty); }
            set { SetValue(SearchDialogSearchButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Search button disabled border color
        /// </summary>
        internal Color SearchDialogSearchButtonDisabledBorderColor
        {
            // ApplyDialogStyle copies this to searchButton.DisabledBorderColor.
            get { return (Color)GetValue(SearchDialogSearchButtonDisabledBorderColorProperty); }
            set { SetValue(SearchDialogSearchButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Previous search button normal background color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonNormalBackgroundColor
        {
            // These are the previous-match button's state colors. Its disabled state is the one
            // that matters in practice, because GoToPreviousMatchCommand's CanExecute is false
            // until the stored result has at least two matches.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonNormalBackgroundColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Previous search button normal border color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonNormalBorderColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.NormalBorderColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonNormalBorderColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonNormalBorderColorProperty, value); }
        }

        /// <summary>
        /// Previous search button hover background color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonHoverBackgroundColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.HoverBackgroundColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonHoverBackgroundColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Previous search button hover text color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonHoverTextColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.HoverTextColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonHoverTextColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Previous search button hover border color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonHoverBorderColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.HoverBorderColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonHoverBorderColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Previous search button pressed background color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonPressedBackgroundColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.PressedBackgroundColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonPressedBackgroundColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Previous search button pressed text color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonPressedTextColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.PressedTextColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonPressedTextColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Previous search button pressed border color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonPressedBorderColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.PressedBorderColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonPressedBorderColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Previous search button disabled background color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonDisabledBackgroundColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.DisabledBackgroundColor. These
            // colors show, for example, after ClearText or while the entry is empty, when the
            // command's CanExecute evaluates to false.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonDisabledBackgroundColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Previous search button disabled text color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonDisabledTextColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.DisabledTextColor. This is the
            // usual look of the button before a search has found two or more matches.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonDisabledTextColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Previous search button disabled border color
        /// </summary>
        internal Color SearchDialogPreviousSearchButtonDisabledBorderColor
        {
            // ApplyDialogStyle copies this to previousSearchButton.DisabledBorderColor.
            get { return (Color)GetValue(SearchDialogPreviousSearchButtonDisabledBorderColorProperty); }
            set { SetValue(SearchDialogPreviousSearchButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Next search button normal background color
        /// </summary>
        internal Color SearchDialogNextSearchButtonNormalBackgroundColor
        {
            // The next-match button's state colors mirror the previous button's. Its enabled state
            // follows GoToNextMatchCommand, which uses the same CanExecute rules.
            get { return (Color)GetValue(SearchDialogNextSearchButtonNormalBackgroundColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Next search button normal border color
        /// </summary>
        internal Color SearchDialogNextSearchButtonNormalBorderColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.NormalBorderColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonNormalBorderColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonNormalBorderColorProperty, value); }
        }

        /// <summary>
        /// Next search button hover background color
        /// </summary>
        internal Color SearchDialogNextSearchButtonHoverBackgroundColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.HoverBackgroundColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonHoverBackgroundColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Next search button hover text color
        /// </summary>
        internal Color SearchDialogNextSearchButtonHoverTextColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.HoverTextColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonHoverTextColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Next search button hover border color
        /// </summary>
        internal Color SearchDialogNextSearchButtonHoverBorderColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.HoverBorderColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonHoverBorderColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Next search button pressed background color
        /// </summary>
        internal Color SearchDialogNextSearchButtonPressedBackgroundColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.PressedBackgroundColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonPressedBackgroundColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Next search button pressed text color
        /// </summary>
        internal Color SearchDialogNextSearchButtonPressedTextColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.PressedTextColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonPressedTextColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Next search button pressed border color
        /// </summary>
        internal Color SearchDialogNextSearchButtonPressedBorderColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.PressedBorderColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonPressedBorderColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Next search button disabled background color
        /// </summary>
        internal Color SearchDialogNextSearchButtonDisabledBackgroundColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.DisabledBackgroundColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonDisabledBackgroundColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Next search button disabled text color
        /// </summary>
        internal Color SearchDialogNextSearchButtonDisabledTextColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.DisabledTextColor. With a single
            // match, CanExecute (TotalMatchesCount > 1) is false, so the button shows this color.
            get { return (Color)GetValue(SearchDialogNextSearchButtonDisabledTextColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Next search button disabled border color
        /// </summary>
        internal Color SearchDialogNextSearchButtonDisabledBorderColor
        {
            // ApplyDialogStyle copies this to nextSearchButton.DisabledBorderColor.
            get { return (Color)GetValue(SearchDialogNextSearchButtonDisabledBorderColorProperty); }
            set { SetValue(SearchDialogNextSearchButtonDisabledBorderColorProperty, value); }
        }

        //Identifies the SearchDialogBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogBackgroundColorProperty =
         BindableProperty.Create(nameof(SearchDialogBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#EEE8F4"), BindingMode.TwoWay);
        //Identifies the SearchDialogTitleTextColor dependency property.
        static readonly BindableProperty SearchDialogTitleTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogTitleTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogTextEntryNormalColorProperty dependency property.
        static readonly BindableProperty SearchDialogTextEntryNormalColorProperty =
            BindableProperty.Create(nameof(SearchDialogTextEntryNormalColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#79747E"), BindingMode.TwoWay);
        //Identifies the SearchDialogTextEntryFocusedColor dependency property.
        static readonly BindableProperty SearchDialogTextEntryFocusedColorProperty =
            BindableProperty.Create(nameof(SearchDialogTextEntryFocusedColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);
        //Identifies the SearchDialogCheckboxUncheckedColor dependency property.
        static readonly BindableProperty SearchDialogCheckboxUncheckedColorProperty =
            BindableProperty.Create(nameof(SearchDialogCheckboxUncheckedColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogTextEntryTextColor dependency property.
        static readonly BindableProperty SearchDialogTextEntryTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogTextEntryTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogErrorTextColor dependency property.
        static readonly BindableProperty SearchDialogErrorTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogErrorTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#B3261E"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonTextColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonTextColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonTextColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonTextColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonTextColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonDisabledTextColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonDisabledTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F61"), BindingMode.TwoWay);
        //Identifies the SearchDialogMatchCaseLabelTextColor dependency property.
        static readonly BindableProperty SearchDialogMatchCaseLabelTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogMatchCaseLabelTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogStatusLabelTextColor dependency property.
        static readonly BindableProperty SearchDialogStatusLabelTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogStatusLabelTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSeparatorRectangleColor dependency property.
        static readonly BindableProperty SearchDialogSeparatorRectangleColorProperty =
            BindableProperty.Create(nameof(SearchDialogSeparatorRectangleColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#CAC4D0"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchBusyIndicatorColor dependency property.
        static readonly BindableProperty SearchDialogSearchBusyIndicatorColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchBusyIndicatorColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchBusyIndicatorBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogSearchBusyIndicatorBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchBusyIndicatorBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#F3EDF7"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonNormalBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonNormalBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonNormalBorderColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonNormalBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonHoverBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonHoverBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonHoverTextColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonHoverTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonHoverBorderColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonHoverBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonPressedBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonPressedBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonPressedTextColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonPressedTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonPressedBorderColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonPressedBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonDisabledBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonDisabledBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonDisabledTextColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonDisabledTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogCloseButtonDisabledBorderColor dependency property.
        static readonly BindableProperty SearchDialogCloseButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogCloseButtonDisabledBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonNormalBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonNormalBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonNormalBorderColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonNormalBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonHoverBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonHoverBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonHoverTextColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonHoverTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonHoverBorderColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonHoverBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonPressedBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonPressedBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonPressedTextColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonPressedTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonPressedBorderColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonPressedBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonDisabledBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonDisabledBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonDisabledTextColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonDisabledTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogClearButtonDisabledBorderColor dependency property.
        static readonly BindableProperty SearchDialogClearButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogClearButtonDisabledBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonNormalBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonNormalBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonNormalBorderColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonNormalBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonHoverBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonHoverBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonHoverTextColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonHoverTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonHoverBorderColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonHoverBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonPressedBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonPressedBackgroundColorProperty =
            BindableProperty.Create("SearchSearchClearButtonPressedBackgroundColor", typeof(Color), typeof(SearchDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonPressedTextColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonPressedTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonPressedBorderColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonPressedBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonDisabledBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonDisabledBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogSearchButtonDisabledBorderColor dependency property.
        static readonly BindableProperty SearchDialogSearchButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogSearchButtonDisabledBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonNormalBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonNormalBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonNormalBorderColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonNormalBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonHoverBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonHoverBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonHoverTextColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonHoverTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonHoverBorderColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonHoverBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonPressedBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonPressedBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonPressedTextColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonPressedTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonPressedBorderColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonPressedBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonDisabledBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonDisabledBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonDisabledTextColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonDisabledTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogPreviousSearchButtonDisabledBorderColor dependency property.
        static readonly BindableProperty SearchDialogPreviousSearchButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogPreviousSearchButtonDisabledBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonNormalBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonNormalBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonNormalBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonNormalBorderColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonNormalBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonNormalBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonHoverBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonHoverBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonHoverTextColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonHoverTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonHoverBorderColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonHoverBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonPressedBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonPressedBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonPressedTextColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonPressedTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonPressedBorderColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonPressedBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonDisabledBackgroundColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonDisabledBackgroundColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonDisabledTextColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonDisabledTextColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        //Identifies the SearchDialogNextSearchButtonDisabledBorderColor dependency property.
        static readonly BindableProperty SearchDialogNextSearchButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(SearchDialogNextSearchButtonDisabledBorderColor), typeof(Color), typeof(SearchDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);


        /// <summary>
        /// This is the root layout, with three auto-height rows: the header (title and close
        /// button) in row 0, bodyGrid in row 1, and the match-case row in row 2.
        /// InitializeComponent places it inside searchDialogBorder.
        /// </summary>
        Grid? searchGrid;
        /// <summary>
        /// This rounded, shadowed border is the view the constructor assigns as Content. Its
        /// background is the one thing ApplyDialogStyle and ApplyLiquidGlassStyle set in different
        /// ways.
        /// </summary>
        CustomBorder? searchDialogBorder;
        /// <summary>
        /// Close button
        /// </summary>
        MaterialIconButton? closeButton;
        /// <summary>
        /// Clear button
        /// </summary>
        MaterialIconButton? clearButton;
        /// <summary>
        /// Separator between the clear and search buttons
        /// </summary>
        Rectangle? separator;
        /// <summary>
        /// Search Grid
        /// </summary>
        Grid? searchLayoutGrid;
        /// <summary>
        /// Search button
        /// </summary>
        MaterialIconButton? searchButton;
        /// <summary>
        /// Next search button
        /// </summary>
        MaterialIconButton? nextSearchButton;
        /// <summary>
        /// Represents the SearchCheckbox
        /// </summary>
        SfCheckBox? searchCheckBox;
        /// <summary>
        /// MatchCase
        /// </summary>
        private bool isMatchCase = false;

        /// <summary>
        /// Raised from SearchHelperTextSearchProgress only once the last page has been searched
        /// (TotalPagesSearched equals PageCount) and the total match count is zero. It is not
        /// raised when the user later steps past the first or last match.
        /// </summary>
        internal event EventHandler? NoMatchesFound;

        /// <summary>
        /// Represents an error label
        /// </summary>
        Microsoft.Maui.Controls.Label? errorTextLabel;
        /// <summary>
        /// Search template body parent Grid contains search text entry and search indicator
        /// </summary>
        Grid? bodyGrid;

        /// <summary>
        /// Indicates whether the search is in busy state
        /// </summary>
        ActivityIndicator? searchBusyIndicator;
        /// <summary>
        /// Label indicates the searched and searching status
        /// </summary>
        Microsoft.Maui.Controls.Label? searchStatusLabel;

        /// <summary>
        /// Represents the search result
        /// </summary>
        TextSearchResult? SearchResult;
        /// <summary>
        /// Previous search button
        /// </summary>
        MaterialIconButton? previousSearchButton;
        /// <summary>
        /// Display custom entered value in the given entry
        /// </summary>
        public CustomizedEntry? TextEntry { get; set; }
        /// <summary>
        /// Visual container for the <see cref="TextEntry">text entry</see>
        /// </summary>
        public SfTextInputLayout? TextBox { get; private set; }
        /// <summary>
        /// Represent currently searched text
        /// </summary>
        public string? currentSearchText { get; private set; }
        /// <summary>
        /// Helper for <see cref="SearchDialog" /> to call loaded document search logic.<br />
        /// </summary>
        /// <value>
        /// The default value is null.
        /// </value>
        public SfPdfViewer? SearchHelper { get; set; }
        /// <summary>
        /// Represent the stackLayout that hold the buttonLayout and searchLayoutGrid
        /// </summary>
        public HorizontalStackLayout? SearchView { get; set; }
        /// <summary>
        /// Label indicates the searched and searching status
        /// </summary>
        public Microsoft.Maui.Controls.Label? SearchCount { get; set; }
        /// <summary>
        /// Command executed when navigating to next match
        /// </summary>
        public Command? GoToNextMatchCommand { get; set; }
        /// <summary>
        /// Command executed when navigating to Prevoius match
        /// </summary>
        public Command? GoToPreviousMatchCommand { get; set; }
        /// <summary>
        /// Command executed when search is performed
        /// </summary>
        public Command SearchCommand { get; private set; }
        /// <summary>
        /// Command executed when searched is Cleared
        /// </summary>
        public Command ClearTextCommand { get; private set; }
        /// <summary>
        /// Indicate whether the search is need to check the match or not
        /// </summary>
        public bool IsMatchCase
        {
            get
            {
                // The backing field starts false, so until the check box is ticked Search passes
                // TextSearchOptions.None.
                return isMatchCase;
            }
            set
            {
                // Everything inside this block runs only on a real change, so re-setting the same
                // value does not start a new search.
                if (isMatchCase != value)
                {
                    isMatchCase = value;
                    // Emptying currentSearchText makes SearchText see the entry text as new. As a
                    // result it starts a fresh Search with the new case option instead of calling
                    // GoToNextMatch on the old result.
                    currentSearchText = "";
                    // Any message left from the previous option's search is cleared and hidden,
                    // because it no longer applies.
                    if (errorTextLabel != null)
                    {
                        errorTextLabel.Text = "";
                        errorTextLabel.IsVisible = false;
                    }
                    // Searches the text when any value is entered in search entry.
                    if (TextEntry != null)
                        SearchText(TextEntry.Text);
                }
                // The name "IsMatchCase" is filled in through CallerMemberName. The check box
                // binding built in InitializeComponent listens on that name. The notification is
                // raised on every set, including sets that change nothing.
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The lookup falls back to the English text when the localized string is null.
        /// NotifyNoMatchesFound uses this text when the result has no matches or the reader is on a
        /// match that is neither first nor last.
        /// </summary>
        string NoMatchesFoundText = SfPdfViewerResources.GetLocalizedString("NoMatchesWereFoundToastMessage") ?? "No matches were found.";
        /// <summary>
        /// This text is used once matches exist but navigation has reached the first or last one.
        /// It is chosen both for the screen-reader announcement and for the error label.
        /// </summary>
        string NoMoreMatchesFoundText = SfPdfViewerResources.GetLocalizedString("NoMoreMatchesWereFoundToastMessage") ?? "No more matches were found.";
        /// <summary>
        /// This prefix is joined to every AutomationId through CreateAutomationId.
        /// </summary>
        string name;
        /// <summary>
        /// Initializes a new instance of the SearchDialog class.
        /// </summary>
        public SearchDialog()
        {
            // The name must be set before InitializeComponent, because InitializeComponent calls
            // CreateAutomationId. With name still null, "null + "Entry"" would give just "Entry"
            // instead of "SearchDialogEntry".
            name = "SearchDialog";
            // Theme resources are set up before any control exists. InitializeComponent and
            // ApplyDialogStyle copy the current property values into the controls a single time.
            ApplyDynamicStyles();
            // Builds the whole visual tree, fills every control field, and ends by calling
            // ApplyDialogStyle and placing searchGrid inside searchDialogBorder. Every later step
            // of the constructor depends on these fields.
            InitializeComponent();
            CreateButtonIconStyle();
            // ToolbarConstants.SearchDialogWidth is also the border's WidthRequest, so the outer
            // view and its border stay the same width.
            this.WidthRequest = ToolbarConstants.SearchDialogWidth;
            // searchDialogBorder exists only after InitializeComponent, so this assignment must
            // come after it; before that, the field would still be null.
            this.Content = searchDialogBorder;

            if (closeButton != null)
            {
                // Clicking the close button calls Close, which clears the search state, empties
                // the entry and hides the dialog.
                closeButton.Clicked += CloseButton_Clicked;
            }
            // The method group binds to the parameterless SearchText overload, because the string
            // overload cannot take the object argument of Action<object>. Clicking the button
            // therefore reads TextEntry.Text itself.
            SearchCommand = new Command(SearchText);
            // The command parameter is ignored, and ClearText always empties the entry.
            ClearTextCommand = new Command((arg) => ClearText());

            GoToPreviousMatchCommand = new Command(GoToPreviousMatch,
                () =>
                {
                    // On a null result the null-conditional gives null, and null > 1 is false. The
                    // button therefore stays disabled until a result with two or more matches is
                    // stored. For example, with 1 match it is disabled; with 3 matches it is
                    // enabled.
                    return SearchResult?.TotalMatchesCount > 1;
                });

            GoToNextMatchCommand = new Command(GoToNextMatch, () =>
            {
                // This uses the same rule as the previous-match command. Both are re-evaluated
                // through RefreshNavigation or ChangeCanExecute, not on their own.
                return SearchResult?.TotalMatchesCount > 1;
            });

            if (searchButton != null)
            {
                // Once a Command is attached, the button's enabled state follows that command's
                // CanExecute. SearchCommand has no CanExecute, so the search button stays enabled.
                searchButton.Command = SearchCommand;
            }

            if (clearButton != null)
            {
                // The clear button runs ClearText.
                clearButton.Command = ClearTextCommand;
            }

            if (previousSearchButton != null)
            {
                // The button keeps a reference to this command instance. When
                // TextEntry_TextChanged or ClearText replace GoToPreviousMatchCommand, they assign
                // the new instance to the button again.
                previousSearchButton.Command = GoToPreviousMatchCommand;
            }

            if (nextSearchButton != null)
            {
                // Reassigned in the same places as the previous button whenever the command is
                // rebuilt.
                nextSearchButton.Command = GoToNextMatchCommand;
            }
            // Hooks TextChanged and Completed on the entry. This must run after
            // InitializeComponent has created TextEntry, or the null check inside skips the
            // wiring.
            OnInitialized();
            // Subscribed last, so the IsVisible changes made while the dialog is being built do
            // not trigger the delayed focus.
            PropertyChanged += SearchDialog_PropertyChanged;
        }

        private void SearchDialog_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only visibility changes are handled here. Other bindable property changes on the
            // dialog pass through untouched.
            if (e.PropertyName == "IsVisible")
            {
                // Hiding the dialog (Close sets IsVisible to false) causes no focus change; only
                // becoming visible does.
                if (this.IsVisible)
                {
                    // Focus is put off by 100 ms on the dispatcher, so it runs after the current
                    // property-change notification has finished rather than inside it.
                    this.Dispatcher.Dispatch(async () =>
                    {
                        await Task.Delay(100);
                        TextEntry?.Focus();
                    });
                }
            }
        }
        /// <summary>
        /// InitializeComponent
        /// </summary>
        void InitializeComponent()
        {
            searchGrid = new Grid
            {
                Padding = new Thickness(24, 24, 24, 27),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            Grid headerGridContainer = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition()
                    {
                        Width = GridLength.Star,
                    },
                    new ColumnDefinition()
                    {
                        Width = GridLength.Auto,
                    },
                },
                HeightRequest = 32,
            };
            Microsoft.Maui.Controls.Label label = new Microsoft.Maui.Controls.Label()
            {
                Text = SfPdfViewerResources.GetLocalizedString("SearchPlaceholder"),
                WidthRequest = ToolbarConstants.SearchDialogLabelWidthRequest,
                TextColor = SearchDialogTitleTextColor,
                FontAutoScalingEnabled = false,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 24,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            closeButton = new MaterialIconButton()
            {
                Text = IconFontHelper.ResolveMauiIconSymbol("IcClominimize"),
                FontAutoScalingEnabled = false,
                FontSize = 24,
                HeightRequest = 40,
                WidthRequest = 40,
                Padding = 2,
                AutomationId = CreateAutomationId("CloseButtonIcon")
            };
            headerGridContainer.Add(label);
            headerGridContainer.Add(closeButton);
            searchGrid.Add(headerGridContainer, 0, 0);

            bodyGrid = new Grid
            {
                Margin = new Thickness(0, 16, 0, 0),
                RowDefinitions =
                {
                       new RowDefinition { Height = GridLength.Auto },
                       new RowDefinition {Height = 24},
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto},
                        new ColumnDefinition { Width = GridLength.Auto},
                    }
            };

            TextEntry = new CustomizedEntry()
            {
                FontSize = 16,
                FontAutoScalingEnabled = false,
                AutomationId = CreateAutomationId("Entry")
            };

            TextBox = new SfTextInputLayout()
            {
                Content = TextEntry,
                WidthRequest = 297,
                HeightRequest = 40,
                ShowHint = false,
                ContainerType = ContainerType.Outlined,
                ReserveSpaceForAssistiveLabels = false,
                InputViewPadding = new Thickness(15, 0, 0, 0),
            };

            VisualStateGroupList visualStateGroup = new VisualStateGroupList();
            VisualStateGroup commonStates = new VisualStateGroup()
            {
                Name = "CommonStates"
            };

            VisualState normal = new VisualState()
            {
                Name = "Normal"
            };
            Setter normalStroke = new Setter()
            {
                Property = SfTextInputLayout.StrokeProperty,
                Value = SearchDialogTextEntryNormalColor,
            };
            normal.Setters.Add(normalStroke);
            VisualState focused = new VisualState
            {
                Name = "Focused"
            };
            Setter focusedStroke = new Setter()
            {
                Property = SfTextInputLayout.StrokeProperty,
                Value = SearchDialogTextEntryFocusedColor,
            };
            focused.Setters.Add(focusedStroke);
            commonStates.States.Add(normal);
            commonStates.States.Add(focused);
            visualStateGroup.Add(commonStates);

            Setter visualStateGroupSetter = new Setter()
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = visualStateGroup
            };

            Style textInputLayout = new Style(typeof(SfTextInputLayout));
            textInputLayout.Setters.Add(visualStateGroupSetter);

            this.Resources = new ResourceDictionary()
                        {
                            textInputLayout
                        };

            TextBox.Style = textInputLayout;

            clearButton = new MaterialIconButton()
            {
                Margin = new Thickness(0, 0, 4, 3),
                Text = IconFontHelper.ResolveMauiIconSymbol("IcClominimize"),
                FontAutoScalingEnabled = false,
                HeightRequest = 32,
                Padding = 2,
                FontSize = 18,
                AutomationId = CreateAutomationId("ClearButton"),
            };

            separator = new()
            {
                Fill = SearchDialogSeparatorRectangleColor,
                HeightRequest = 24,
                WidthRequest = 2,
            };

            searchLayoutGrid = new Grid()
            {
                WidthRequest = 74,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = GridLength.Auto},
                    new ColumnDefinition{Width = GridLength.Auto},
                    new ColumnDefinition{Width = GridLength.Star},
                },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(4, 0, 0, 0)
            };

            searchButton = new MaterialIconButton()
            {
                Text = IconFontHelper.ResolveMauiIconSymbol("IcSearch"),
                Margin = new Thickness(0, 0, 0, 3),
                FontSize = 18,
                FontAutoScalingEnabled = false,
                HeightRequest = 32,
                Padding = 2,
                AutomationId = CreateAutomationId("SearchButton"),
            };
            searchBusyIndicator = new ActivityIndicator()
            {
                IsVisible = false,
                HeightRequest = 16,
                WidthRequest = 16,
            };
            searchLayoutGrid.Add(clearButton, 0, 0);
            searchLayoutGrid.Add(separator, 1, 0);
            searchLayoutGrid.Add(searchButton, 2, 0);
            searchLayoutGrid.Add(searchBusyIndicator, 2, 0);

            this.TextBox.TrailingView = searchLayoutGrid;

            HorizontalStackLayout aboveButtonLayout = new HorizontalStackLayout()
            {
                Margin = new Thickness(4, 0, 0, 0),
                HeightRequest = 40,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Start,
            };
            previousSearchButton = new MaterialIconButton()
            {
                Text = IconFontHelper.ResolveMauiIconSymbol("IcPreviousArrow"),
                FontAutoScalingEnabled = false,
                HeightRequest = 40,
                FontSize = 24,
                AutomationId = CreateAutomationId("PreviousSearchButton"),
            };
            nextSearchButton = new MaterialIconButton()
            {
                Text = IconFontHelper.ResolveMauiIconSymbol("IcNextArrow"),
                FontAutoScalingEnabled = false,
                HeightRequest = 40,
                FontSize = 24,
                AutomationId = CreateAutomationId("NextSearchButton"),
            };
            aboveButtonLayout.Add(previousSearchButton);
            aboveButtonLayout.Add(nextSearchButton);

            SearchView = aboveButtonLayout;
            searchStatusLabel = new Microsoft.Maui.Controls.Label()
            {
                Text = " ",
                FontSize = 12,
                IsVisible = false,
                FontAutoScalingEnabled = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 4)
            };

            errorTextLabel = new Microsoft.Maui.Controls.Label()
            {
                Padding = new Thickness(15, 4, 0, 0),
                Text = "",
                IsVisible = false,
                FontAutoScalingEnabled = false,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Start,
            };
            bodyGrid.Add(errorTextLabel, 0, 1);
            bodyGrid.Add(this.TextBox, 0, 0);
            bodyGrid.Add(aboveButtonLayout, 1, 0);
            bodyGrid.Add(searchStatusLabel, 0, 1);
            // Adds the body to the search grid
            searchGrid.Add(bodyGrid, 0, 1);

            this.SearchCount = searchStatusLabel;

            searchGrid.Add(new HorizontalStackLayout()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                {
                    (searchCheckBox = new SfCheckBox()
                    {
                        Margin =new Thickness(-9, -5, -2, -5),
                        HorizontalOptions = LayoutOptions.Start,
                        AutomationId = CreateAutomationId("MatchCaseCheckBox"),
                    }),

                    new Microsoft.Maui.Controls.Label()
                    {
                        Text = SfPdfViewerResources.GetLocalizedString("MatchCase"),
                        WidthRequest = 330,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = 16,
                        FontAutoScalingEnabled = false,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        TextColor = SearchDialogMatchCaseLabelTextColor
                    }
                }
            }, 0, 2);
            searchCheckBox?.SetBinding(SfCheckBox.IsCheckedProperty, Core.Internals.BindingHelper.CreateBinding<SearchDialog, bool>(
                             nameof(IsMatchCase),
                             (dialog) => dialog.IsMatchCase,
                             (dialog, value) => dialog.IsMatchCase = value,
                             BindingMode.Default, null, null, this));

            this.searchDialogBorder = new CustomBorder()
            {
                Stroke = Colors.Transparent,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 16 },
                StrokeThickness = 1,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Shadow = new Microsoft.Maui.Controls.Shadow()
                {
                    Brush = Color.FromArgb("#000000"),
                    Offset = new Point(0, 0),
                    Radius = 16,
                    Opacity = .3f,
                },
                HeightRequest = 188,
                WidthRequest = ToolbarConstants.SearchDialogWidth,
            };
            ApplyDialogStyle();
            this.searchDialogBorder.Content = searchGrid;
        }

        /// <summary>
        /// Applies the dialog style
        /// </summary>
        internal void ApplyDialogStyle()
        {
            // Copies the current color-property values onto the controls. The values are read at
            // call time, so a later property change reaches the controls only through another
            // call. Each block is guarded because the fields are nullable, although
            // InitializeComponent creates all of them before calling this.
            if (TextEntry != null)
            {
                //Textentry TextColor
                this.TextEntry.TextColor = SearchDialogTextEntryTextColor;
            }

            // ApplyLiquidGlassStyle sets this same border background to transparent.
            if (searchDialogBorder != null)
            {
                //Dialog BackgroundColor
                this.searchDialogBorder.BackgroundColor = SearchDialogBackgroundColor;
            }

            // The label and the close button were both added to cell (0,0) of the header grid. End
            // alignment places the button at the right of that shared cell, while the label stays
            // at the start.
            if (closeButton != null)
            {
                //Close Button Layouts
                closeButton.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End;

                //Close button 
                closeButton.NormalTextColor = SearchDialogCloseButtonTextColor;
                // The close button's state colors are copied here one by one. A missing line would
                // leave that state at the MaterialIconButton default.
                closeButton.NormalBackgroundColor = SearchDialogCloseButtonNormalBackgroundColor;
                closeButton.NormalBorderColor = SearchDialogCloseButtonNormalBorderColor;
                closeButton.HoverBackgroundColor = SearchDialogCloseButtonHoverBackgroundColor;
                closeButton.HoverTextColor = SearchDialogCloseButtonHoverTextColor;
                closeButton.HoverBorderColor = SearchDialogCloseButtonHoverBorderColor;
                closeButton.PressedBackgroundColor = SearchDialogCloseButtonPressedBackgroundColor;
                closeButton.PressedTextColor = SearchDialogCloseButtonPressedTextColor;
                closeButton.PressedBorderColor = SearchDialogCloseButtonPressedBorderColor;
                closeButton.DisabledBackgroundColor = SearchDialogCloseButtonDisabledBackgroundColor;
                closeButton.DisabledTextColor = SearchDialogCloseButtonDisabledTextColor;
                closeButton.DisabledBorderColor = SearchDialogCloseButtonDisabledBorderColor;
                // This repeats the 40 set in InitializeComponent, so the close button stays square
                // at 40 × 40 even if the method is called again.
                closeButton.WidthRequest = 40;
            }

            // Styles the clear button that sits in column 0 of searchLayoutGrid.
            // TextEntry_TextChanged controls whether it is visible.
            if (clearButton != null)
            {
                //Clear button
                clearButton.NormalTextColor = SearchDialogClearButtonTextColor;
                clearButton.NormalBackgroundColor = SearchDialogClearButtonNormalBackgroundColor;
                clearButton.NormalBorderColor = SearchDialogClearButtonNormalBorderColor;
                clearButton.HoverBackgroundColor = SearchDialogClearButtonHoverBackgroundColor;
                clearButton.HoverTextColor = SearchDialogClearButtonHoverTextColor;
                clearButton.HoverBorderColor = SearchDialogClearButtonHoverBorderColor;
                clearButton.PressedBackgroundColor = SearchDialogClearButtonPressedBackgroundColor;
                clearButton.PressedTextColor = SearchDialogClearButtonPressedTextColor;
                clearButton.PressedBorderColor = SearchDialogClearButtonPressedBorderColor;
                clearButton.DisabledBackgroundColor = SearchDialogClearButtonDisabledBackgroundColor;
                clearButton.DisabledTextColor = SearchDialogClearButtonDisabledTextColor;
                clearButton.DisabledBorderColor = SearchDialogClearButtonDisabledBorderColor;
                // Keeps the clear button vertically centered against the separator and the search
                // button in the trailing grid.
                clearButton.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                // A 32-wide clear button, the 2-wide separator and the search button all fit
                // inside searchLayoutGrid's WidthRequest of 74, together with its 4-unit left
                // margin and its last, star-sized column.
                clearButton.WidthRequest = 32;
            }

            // The search button and the busy indicator occupy the same cell (column 2).
            // ShowBusyIndicator and HideBusyIndicator switch between them, so only one is visible
            // at a time.
            if (searchButton != null)
            {
                //Search button
                searchButton.NormalTextColor = SearchDialogSearchButtonTextColor;
                searchButton.NormalBackgroundColor = SearchDialogSearchButtonNormalBackgroundColor;
                searchButton.NormalBorderColor = SearchDialogSearchButtonNormalBorderColor;
                searchButton.HoverBackgroundColor = SearchDialogSearchButtonHoverBackgroundColor;
                searchButton.HoverTextColor = SearchDialogSearchButtonHoverTextColor;
                searchButton.HoverBorderColor = SearchDialogSearchButtonHoverBorderColor;
                searchButton.PressedBackgroundColor = SearchDialogSearchButtonPressedBackgroundColor;
                searchButton.PressedTextColor = SearchDialogSearchButtonPressedTextColor;
                searchButton.PressedBorderColor = SearchDialogSearchButtonPressedBorderColor;
                searchButton.DisabledBackgroundColor = SearchDialogSearchButtonDisabledBackgroundColor;
                searchButton.DisabledTextColor = SearchDialogSearchButtonDisabledTextColor;
                searchButton.DisabledBorderColor = SearchDialogSearchButtonDisabledBorderColor;
                // Centers the icon vertically inside the 32-high button created in
                // InitializeComponent.
                searchButton.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                // Column 2 is the star column, so End alignment pushes the search button against
                // the right edge of the trailing area.
                searchButton.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End;
                searchButton.WidthRequest = 32;
            }

            if (searchBusyIndicator != null)
            {
                // Both busy-indicator colors are copied even while it is hidden, so it already has
                // the right look when a search shows it.
                searchBusyIndicator.BackgroundColor = this.SearchDialogSearchBusyIndicatorBackgroundColor;
                searchBusyIndicator.Color = this.SearchDialogSearchBusyIndicatorColor;
            }

            // The previous-match button sits in the horizontal stack placed in column 1 of
            // bodyGrid, to the right of the text box.
            if (previousSearchButton != null)
            {
                //Previous Search Button
                previousSearchButton.NormalTextColor = SearchDialogPreviousSearchButtonTextColor;
                // Disabled colors are the common case for this button: its command's CanExecute is
                // false until a result with more than one match exists.
                previousSearchButton.DisabledTextColor = SearchDialogPreviousSearchButtonDisabledTextColor;
                previousSearchButton.NormalBackgroundColor = SearchDialogPreviousSearchButtonNormalBackgroundColor;
                previousSearchButton.NormalBorderColor = SearchDialogPreviousSearchButtonNormalBorderColor;
                previousSearchButton.HoverBackgroundColor = SearchDialogPreviousSearchButtonHoverBackgroundColor;
                previousSearchButton.HoverTextColor = SearchDialogPreviousSearchButtonHoverTextColor;
                previousSearchButton.HoverBorderColor = SearchDialogPreviousSearchButtonHoverBorderColor;
                previousSearchButton.PressedBackgroundColor = SearchDialogPreviousSearchButtonPressedBackgroundColor;
                previousSearchButton.PressedTextColor = SearchDialogPreviousSearchButtonPressedTextColor;
                previousSearchButton.PressedBorderColor = SearchDialogPreviousSearchButtonPressedBorderColor;
                previousSearchButton.DisabledBackgroundColor = SearchDialogPreviousSearchButtonDisabledBackgroundColor;
                previousSearchButton.DisabledBorderColor = SearchDialogPreviousSearchButtonDisabledBorderColor;
                // A 40 × 40 size keeps it equal to the next button and to the close button.
                previousSearchButton.WidthRequest = 40;
            }

            // Styled the same way as the previous-match button. Its enabled state follows
            // GoToNextMatchCommand's CanExecute.
            if (nextSearchButton != null)
            {
                //NextSearch button
                nextSearchButton.NormalTextColor = SearchDialogNextSearchButtonTextColor;
                nextSearchButton.DisabledTextColor = SearchDialogNextSearchButtonDisabledTextColor;
                nextSearchButton.NormalBackgroundColor = SearchDialogNextSearchButtonNormalBackgroundColor;
                nextSearchButton.NormalBorderColor = SearchDialogNextSearchButtonNormalBorderColor;
                nextSearchButton.HoverBackgroundColor = SearchDialogNextSearchButtonHoverBackgroundColor;
                nextSearchButton.HoverTextColor = SearchDialogNextSearchButtonHoverTextColor;
                nextSearchButton.HoverBorderColor = SearchDialogNextSearchButtonHoverBorderColor;
                nextSearchButton.PressedBackgroundColor = SearchDialogNextSearchButtonPressedBackgroundColor;
                nextSearchButton.PressedTextColor = SearchDialogNextSearchButtonPressedTextColor;
                nextSearchButton.PressedBorderColor = SearchDialogNextSearchButtonPressedBorderColor;
                nextSearchButton.DisabledBackgroundColor = SearchDialogNextSearchButtonDisabledBackgroundColor;
                nextSearchButton.DisabledBorderColor = SearchDialogNextSearchButtonDisabledBorderColor;
                // Matches the 40 height set in InitializeComponent.
                nextSearchButton.WidthRequest = 40;
            }

            // The status label shows text such as "2 / 7" from UpdateStatus. It shares row 1 of
            // bodyGrid with the error label, aligned to the end.
            if (searchStatusLabel != null)
            {
                //Search Status LabelTextColor
                searchStatusLabel.TextColor = SearchDialogStatusLabelTextColor;
            }

            // Only NotifyNoMatchesFound makes the error label visible. TextChanged, SearchText,
            // navigation, IsMatchCase changes and Clear all hide it again.
            if (errorTextLabel != null)
            {
                //Error Text LabelTextColor
                errorTextLabel.TextColor = SearchDialogErrorTextColor;
            }

            // Only the unchecked color is set here. The checked color comes from
            // ApplyLiquidGlassStyle when that method runs.
            if (searchCheckBox != null)
            {
                //CheckBox UncheckedColor
                searchCheckBox.UncheckedColor = SearchDialogCheckboxUncheckedColor;
            }

            // These text box values are fixed numbers, not bindable properties.
            // ApplyLiquidGlassStyle overwrites every one of them except the stroke's hex color,
            // which it replaces with transparent.
            if (TextBox != null)
            {
                // The narrow outlined corner here becomes a 24 radius when ApplyLiquidGlassStyle
                // runs after this method.
                TextBox.OutlineCornerRadius = 3.5;
                // This direct stroke assignment sits alongside the Normal and Focused visual-state
                // setters of the text box style.
                TextBox.Stroke = Color.FromRgba("#49454F");
                // A 2-unit stroke when focused and 1 otherwise make the focused state stand out.
                // ApplyLiquidGlassStyle sets both to 0.
                TextBox.FocusedStrokeThickness = 2;
                TextBox.UnfocusedStrokeThickness = 1;
                TextBox.ContainerBackground = Colors.Transparent;
            }
        }
        /// <summary>
        /// Applies the LiquidGlass style
        /// </summary>
        internal void ApplyLiquidGlassStyle()
        {
            // Replaces the visual parts that ApplyDialogStyle sets with the liquid-glass look.
            // Because both methods write the same text box and border members, the one called last
            // wins.
            if(searchDialogBorder != null)
            {
                //Dialog BackgroundColor
                this.searchDialogBorder.BackgroundColor = Colors.Transparent;
            }

            // The root grid's background is cleared as well, so neither layer paints over whatever
            // is behind the dialog.
            if (this.searchGrid != null)
            {
                //Dialog BackgroundColor
                this.searchGrid.BackgroundColor = Colors.Transparent;
            }

            // This is the only place in the class that sets the check box's checked color.
            if (searchCheckBox != null)
            {
                //CheckBox CheckedColor
                this.searchCheckBox.CheckedColor = LiquidGlassConstants.CheckBoxCheckedColor;

            }

            // With a corner radius of 24 and both stroke thicknesses at 0, the input box shows
            // only its filled background from LiquidGlassConstants, with no outline.
            if (TextBox != null)
            {
                // On the 40-high text box, a 24 radius rounds the ends fully.
                TextBox.OutlineCornerRadius = 24;
                TextBox.ContainerBackground = LiquidGlassConstants.InputBoxBackgroundColor;
                TextBox.Stroke = Colors.Transparent;
                // Setting both thicknesses to zero, together with the transparent stroke, keeps
                // focus changes from drawing an outline.
                TextBox.UnfocusedStrokeThickness = 0;
                TextBox.FocusedStrokeThickness = 0;
            }
        }

        /// <summary>
        /// Clear the searched text
        /// </summary>
        private void ClearText()
        {
            // Check whether the previous search button is empty to change the text when entering the search text. 
            GoToPreviousMatchCommand = new Command(
            () =>
            {
                // Finds the first instance to first page when previous search button clicked
                GoToPreviousMatch();
            }, () => { return previousSearchButton == null; });

            // Check whether the next search button is empty to change the text when entering the search text. 
            GoToNextMatchCommand = new Command(
            () =>
            {
                //finds the Next instance to first page when NextSearch button clicked
                GoToNextMatch();
            }, () => { return nextSearchButton == null; });

            // The new commands' CanExecute returns true only when the button field is null. Both
            // buttons are created in InitializeComponent and never set back to null, so the check
            // gives false and the buttons turn disabled.
            if (previousSearchButton != null)
            {
                previousSearchButton.Command = GoToPreviousMatchCommand;
            }
            if (nextSearchButton != null)
            {
                nextSearchButton.Command = GoToNextMatchCommand;
            }
            // The buttons only re-query CanExecute when asked to, so these calls apply the
            // disabled state right away.
            GoToPreviousMatchCommand.ChangeCanExecute();
            GoToNextMatchCommand.ChangeCanExecute();
            // ClearText does not reset currentSearchText or SearchResult. Typing the same text
            // again and pressing Enter therefore steps to the next match of the old result instead
            // of searching again.
            if (this.TextEntry != null)
            {
                // Emptying the text fires TextChanged with an empty value if the text was not
                // already empty. That hides the clear button, separator, search button and status
                // label, and rebuilds the commands once more in their disabled form.
                this.TextEntry.Text = "";
            }
            // Focus returns to the entry after a 100 ms dispatcher delay, so the user can type
            // straight away after clearing.
            this.Dispatcher.Dispatch(async () =>
            {
                await Task.Delay(100);
                TextEntry?.Focus();
            });
            // Hides the search status label
            if (searchStatusLabel != null)
            {
                // Only the status text is emptied here. Its visibility is handled by the
                // TextChanged handler, which the text reset above triggers.
                searchStatusLabel.Text = "";
            }
        }

        /// <summary>
        /// Searches the text when searched button clicked
        /// </summary>
        private void SearchText()
        {
            // Hides the label
            if (this.errorTextLabel != null)
            {
                // A new search or navigation attempt starts with the old "no matches" message
                // hidden.
                this.errorTextLabel.IsVisible = false;
            }

            //To find the text in search entry
            if (this.TextEntry?.Text != null)
            {
                // Delegates to the string overload, which decides between a fresh Search and
                // GoToNextMatch. A null entry text leads to neither.
                SearchText(this.TextEntry.Text);
            }
        }

        /// <summary>
        /// Invokes on handling the event and invokes methods based on conditions
        /// </summary>
        internal async void NotifyNoMatchesFound()
        {
            // If the screen reader is enabled, notify that no matches were found
            if (SystemServicesHelper.IsScreenReaderOn())
            {
                // If 'GoToNextMatch' is invoked and no more matches are available, it indicates that we have either reached the first or last match in GoToPreviousMatch or GoToNextMatch.
                if (SearchResult is not null && (SearchResult.CurrentMatchIndex == 0 || SearchResult.CurrentMatchIndex == SearchResult.TotalMatchesCount - 1))
                {
                    // Reached when a result exists and the current index is the first (0) or the
                    // last (TotalMatchesCount − 1). For example, with 5 matches at index 4 the
                    // reader announces the "no more matches" text.
                    SemanticScreenReader.Default?.Announce(NoMoreMatchesFoundText);
                }
                else
                {
                    // Reached when no result is stored yet or the index is in the middle of the
                    // range, for example index 2 of 5.
                    SemanticScreenReader.Default?.Announce(NoMatchesFoundText);
                }
                // The method is async void. The one-second pause happens only when a screen reader
                // is on, and it holds back the visual error until the announcement has had time to
                // play. Callers continue at once without waiting for it.
                await Task.Delay(1000);
            }

            // The label and text box changes are run through DispatcherUtils.Dispatch, so they are
            // applied by the dispatcher even when this method is called from a progress handler.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (TextBox != null)
                {
                    // Puts SfTextInputLayout into its error state. Nothing shown in this class
                    // sets HasError back to false.
                    TextBox.HasError = true;
                    if (errorTextLabel != null)
                    {
                        // The label text depends on the match count, not the index: any non-zero
                        // count shows "no more matches", and zero matches shows "no matches".
                        if (SearchResult is not null && SearchResult.TotalMatchesCount != 0)
                        {
                            this.errorTextLabel.Text = NoMoreMatchesFoundText;
                        }
                        else
                        {
                            this.errorTextLabel.Text = NoMatchesFoundText;
                        }
                        // The label is shown after its text is set. The next TextChanged, search
                        // or navigation hides it again.
                        this.errorTextLabel.IsVisible = true;
                    }
                    // At the first or last match the status label stays visible, so the user still
                    // sees for example "1 / 5" or "5 / 5". Otherwise it is hidden, which also
                    // covers the case of no result at all.
                    if (SearchResult is null || (SearchResult.CurrentMatchIndex != 0 && SearchResult.CurrentMatchIndex != SearchResult.TotalMatchesCount - 1))
                    {
                        // HideStatus only changes visibility. The last status text stays in the
                        // label for the next ShowStatus.
                        HideStatus();
                    }
                }
                // Focus goes back to the entry so the user can edit the search text right after
                // the message appears.
                this.TextEntry?.Focus();
            });
        }

        /// <summary>
        /// Wired to closeButton.Clicked in the constructor.
        /// </summary>
        private void CloseButton_Clicked(object? sender, EventArgs e)
        {
            // Close is virtual, so a derived dialog's override runs from here too.
            this.Close();
        }

        /// <summary>
        /// Occurs when this search dialog is initialized.
        /// </summary>
        public void OnInitialized()
        {
            // Guarded because TextEntry has a public setter and can be null. Only the entry that
            // exists at this moment gets the handlers; an entry assigned later through the setter
            // is not wired.
            if (this.TextEntry != null)
            {
                // Searches the text when the text is modified.
                this.TextEntry.TextChanged += this.TextEntry_TextChanged;
                // Searches the text when return key clicked.
                this.TextEntry.Completed += this.TextEntry_Completed;
            }
        }

        /// <summary>
        /// Builds automation IDs from the dialog's name prefix and the view's name. Spaces are
        /// removed from the whole joined string.
        /// </summary>
        private string CreateAutomationId(string viewName)
        {
            // For example, name "SearchDialog" and viewName "Close Button" give
            // "SearchDialogCloseButton".
            return (name + viewName).Replace(" ", "");
        }

        /// <summary>
        /// Searches the text when return key clicked.
        /// </summary>
        private void TextEntry_Completed(object? sender, EventArgs e)
        {
            // Hides the label
            if (this.errorTextLabel != null)
            {
                // The stale error message is hidden before the text is searched again.
                this.errorTextLabel.IsVisible = false;
            }
            // The text is read from the sender rather than the TextEntry property, so it is the
            // entry that raised Completed.
            CustomizedEntry? textEntry = sender as CustomizedEntry;
            //To find the text in search Entry
            if (textEntry != null)
            {
                string? text = textEntry.Text;
                // Pressing Enter with unchanged text moves to the next match, because the string
                // SearchText overload compares the text with currentSearchText.
                this.SearchText(text);
            }
        }

        /// <summary>
        /// Seaches the given text.
        /// </summary>
        /// <param name="text"></param>
        private void SearchText(string? text)
        {
            // Null or empty text does nothing. No search runs and no navigation happens.
            if (!string.IsNullOrEmpty(text))
            {
                //Find the next match when the search text is same.
                if (this.currentSearchText != text)
                {
                    // Search is async void and returns at its first await, so the line below
                    // records the text before the search has finished.
                    this.Search(text);
                    this.currentSearchText = text;
                }
                else
                {
                    // For example, searching "pdf" twice in a row: the first call runs Search, and
                    // the second calls GoToNextMatch on the stored result.
                    this.GoToNextMatch();
                }
            }
        }

        /// <summary>
        /// Navigates to next instance of the search result.
        /// </summary>
        private void GoToNextMatch()
        {
            // Hides the error label
            if (this.errorTextLabel != null)
            {
                // Hides any earlier message first, so one only reappears if this step reaches the
                // end again.
                this.errorTextLabel.IsVisible = false;
            }

            // Does nothing while no result is stored. UpdateStatus then also writes nothing,
            // because it too needs a result.
            this.SearchResult?.GoToNextMatch();
            // The label is refreshed after the move, so it shows the new position, for example "3
            // / 5".
            this.UpdateStatus();
            if (SearchResult != null)
            {
                // The notice fires on reaching the last match, not only when stepping past it. For
                // example, with 3 matches, moving onto index 2 shows "No more matches". A result
                // with zero matches also triggers it.
                if (SearchResult.CurrentMatchIndex == SearchResult.TotalMatchesCount - 1 || SearchResult.TotalMatchesCount == 0)
                {
                    // NotifyNoMatchesFound is async void, so this method returns before any
                    // screen-reader delay ends.
                    this.NotifyNoMatchesFound();
                }
            }
        }

        /// <summary>
        /// Navigates to previous instance of the search result.
        /// </summary>
        private void GoToPreviousMatch()
        {
            // Hides the label
            if (this.errorTextLabel != null)
            {
                // Hidden for the same reason as in GoToNextMatch.
                this.errorTextLabel.IsVisible = false;
            }

            // No move happens while no result is stored.
            this.SearchResult?.GoToPreviousMatch();
            this.UpdateStatus();
            // Only reaching index 0 raises the notice. For example, stepping from index 1 to 0 of
            // 4 shows the "no more matches" message, because the count is not zero.
            if (this.SearchResult != null && this.SearchResult.CurrentMatchIndex == 0)
            {
                this.NotifyNoMatchesFound();
            }
        }

        /// <summary>
        /// Prints the searched text by default as 0/0 if no matches found.
        /// </summary>
        private void UpdateStatus()
        {
            // With no stored result the label keeps whatever text it had.
            if (this.SearchResult != null)
            {
                int currentMatch = 0;
                // The label shows positions starting at 1. With no matches it stays at 0, so an
                // empty result shows "0 / 0".
                if (this.SearchResult.TotalMatchesCount > 0)
                {
                    // For example, CurrentMatchIndex 2 with 7 matches gives currentMatch 3, and
                    // the label reads "3 / 7".
                    currentMatch = this.SearchResult.CurrentMatchIndex + 1;
                }

                // Both numbers are read before dispatching, so the label shows the values from the
                // moment of this call even if the result changes before the dispatched action
                // runs.
                int TotalMatches = this.SearchResult.TotalMatchesCount;
                // Runs on the dispatcher because SearchHelperTextSearchProgress also calls this
                // method for each progress event.
                this.Dispatcher.Dispatch(() =>
                {
                    if (searchStatusLabel != null)
                    {
                        searchStatusLabel.Text = currentMatch.ToString() + " / " + TotalMatches.ToString();
                    }
                });
            }

        }

        /// <summary>
        /// Clear the status in case if no matches found for the search result.
        /// </summary>
        private void ClearStatus()
        {
            // Unlike HideStatus, this also resets the text to a single space. It is called from
            // Clear, so a closed dialog keeps no old count.
            if (this.searchStatusLabel != null)
            {
                this.searchStatusLabel.Text = " ";
                this.searchStatusLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Search the given text in the pdf document.
        /// </summary>
        /// <param name="text">Text to be searched.</param>
        private async void Search(string text)
        {
            // Asks the buttons to re-evaluate CanExecute before the new search starts. At this
            // point SearchResult still holds the previous result until the first progress event
            // replaces it.
            this.RefreshNavigation();
            // The entry loses focus, the busy indicator replaces the search button, and the status
            // label becomes visible. All three changes are queued on the dispatcher.
            this.Dispatcher.Dispatch(() =>
            {
                TextBox?.Unfocus();
                this.ShowBusyIndicator();
                this.ShowStatus();
            });
            // Only two options are used: None by default and CaseSensitive when the match-case box
            // is ticked.
            var textSearchOption = TextSearchOptions.None;
            if (IsMatchCase)
            {
                textSearchOption = TextSearchOptions.CaseSensitive;
            }
            // Without a SearchHelper no search runs, and the busy indicator is shown and then
            // hidden again by the dispatched calls.
            if (this.SearchHelper != null)
            {
                // Every call adds one more subscription. The progress handler removes one again on
                // the last page, and Clear removes one. Removal works with a newly built delegate
                // because delegates with the same target and method compare equal.
                this.SearchHelper.TextSearchProgress += new EventHandler<TextSearchProgressEventArgs>(this.SearchHelperTextSearchProgress);
                // The await lets this method return to its caller at once. Progress events arrive
                // in SearchHelperTextSearchProgress while the search runs.
                await this.SearchHelper.SearchTextAsync(text, textSearchOption);
            }
            // Runs after SearchTextAsync has finished, so the busy indicator is replaced by the
            // search button again.
            this.Dispatcher.Dispatch(() =>
            {
                this.HideBusyIndicator();
            });
        }

        /// <summary>
        /// Invoked while finding the search result in another thread and search the text in each page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchHelperTextSearchProgress(object? sender, TextSearchProgressEventArgs e)
        {
            // A null argument is ignored, so no result is stored and the label is not updated.
            if (e == null)
            {
                return;
            }

            // The count is read from the event's own result. The stored SearchResult is only set
            // on the first page, and UpdateStatus reads from that stored reference.
            int matchesCount = e.SearchResult.TotalMatchesCount;
            // The result is stored only from the event for the first searched page. Events for
            // later pages reuse that stored reference for the label and navigation.
            if (e.TotalPagesSearched == 1)
            {
                this.SearchResult = e.SearchResult;
            }

            // When all pages are searched, the progress handler is detached.
            if (this.SearchHelper != null && e.TotalPagesSearched == this.SearchHelper.PageCount)
            {
                // Removes the subscription added in Search, so later searches do not receive
                // duplicate events from this one.
                this.SearchHelper.TextSearchProgress -= new EventHandler<TextSearchProgressEventArgs>(this.SearchHelperTextSearchProgress);
                // NoMatchesFound is raised only after the whole document has been searched, never
                // for a page that is merely empty.
                if (matchesCount == 0)
                {
                    this.NoMatchesFound?.Invoke(this, EventArgs.Empty);
                }
            }
            // Called on every progress event, so the count grows while pages are searched, for
            // example "1 / 2", then "1 / 9".
            this.UpdateStatus();
            // Navigation is refreshed only when more than one match exists, which matches the
            // TotalMatchesCount > 1 rule in the commands' CanExecute. With 0 or 1 match the
            // buttons keep their current state.
            if (matchesCount > 1)
            {
                this.RefreshNavigation();
            }
        }

        /// <summary>
        /// Notifies the searched result button enabled states
        /// </summary>
        private void RefreshNavigation()
        {
            // Dispatched because progress events call this as well. It uses whatever command
            // instances the fields hold at the moment the action runs.
            this.Dispatcher.Dispatch(() =>
            {
                // After TextEntry_TextChanged or ClearText replace the commands, this refreshes
                // the new instances, which are the ones attached to the buttons.
                this.GoToNextMatchCommand.ChangeCanExecute();
                this.GoToPreviousMatchCommand.ChangeCanExecute();
            });
        }

        /// <summary>
        /// When the search is made and instances of text found, this method is invoked to show the result status.
        /// </summary>
        private void ShowStatus()
        {
            // Used by Search; the visible text comes from UpdateStatus.
            if (this.searchStatusLabel != null)
            {
                this.searchStatusLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// Clears the status
        /// </summary>
        public void HideStatus()
        {
            // Public, so outside code can hide the count as well. NotifyNoMatchesFound also calls
            // it when the current match is not at either end.
            if (this.searchStatusLabel != null)
            {
                this.searchStatusLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Reverses ShowBusyIndicator. The search button comes back into the shared grid cell.
        /// </summary>
        private void HideBusyIndicator()
        {
            if (this.searchBusyIndicator != null)
            {
                // The indicator is stopped before it is hidden, so it is not left running while
                // invisible.
                this.searchBusyIndicator.IsRunning = false;
                this.searchBusyIndicator.IsVisible = false;
            }
            if (this.searchButton != null)
            {
                // Shows the search button even if the entry is empty, for example when called from
                // Reset. TextEntry_TextChanged hides it again whenever the text changes to empty.
                this.searchButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Called from Search on the dispatcher. The indicator takes the search button's cell, so
        /// only one of the two is visible.
        /// </summary>
        private void ShowBusyIndicator()
        {
            if (this.searchBusyIndicator != null)
            {
                this.searchBusyIndicator.IsVisible = true;
                this.searchBusyIndicator.IsRunning = true;
            }
            if (this.searchButton != null)
            {
                // Hiding the search button while busy stops a second click from starting another
                // search on the same text.
                this.searchButton.IsVisible = false;
            }
        }

        /// <summary>
        /// Invokes when the entry text is changing
        /// </summary>
        private void TextEntry_TextChanged(object? sender, TextChangedEventArgs e)
        {
            // Any edit hides a visible error message at once.
            if (this.errorTextLabel != null && this.errorTextLabel.IsVisible)
            {
                this.errorTextLabel.IsVisible = false;
            }

            // This handler only changes which controls are visible and rebuilds the navigation
            // commands. Searching starts on Enter, from the search button, or when the match-case
            // box is toggled.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                //Display the hidden elements when the search entry contains text
                if (this.clearButton != null && this.separator != null && this.searchLayoutGrid != null && this.searchButton != null && this.searchStatusLabel != null)
                {
                    // The trailing controls appear as soon as there is text. The busy indicator is
                    // not touched here.
                    this.clearButton.IsVisible = true;
                    this.separator.IsVisible = true;
                    this.searchButton.IsVisible = true;

                    // Check whether the previous search button is not empty to change the text when entering the search text. 
                    this.GoToPreviousMatchCommand = new Command(
                    () =>
                    {
                        // Finds the first instance to first page when previous search button clicked
                        GoToPreviousMatch();
                    },
                    () =>
                    {
                        // Navigation is allowed only while the stored result has at least two
                        // matches. For example, a result of 1 keeps both buttons disabled.
                        return this.SearchResult?.TotalMatchesCount > 1;
                    });

                    // Check whether the next search button is not empty to change the text when entering the search text. 
                    this.GoToNextMatchCommand = new Command(
                    () =>
                    {
                        //finds the Next instance to first page when NextSearch button clicked
                        GoToNextMatch();
                    },
                    () =>
                    {
                        // Uses the same rule for the next-match command.
                        return this.SearchResult?.TotalMatchesCount > 1;
                    });

                    // The new instances must be attached to the buttons, or the buttons would keep
                    // running the replaced commands.
                    if (previousSearchButton != null)
                    {
                        previousSearchButton.Command = GoToPreviousMatchCommand;
                    }

                    if (nextSearchButton != null)
                    {
                        nextSearchButton.Command = GoToNextMatchCommand;
                    }

                    // The buttons are asked to re-query CanExecute now, since this handler has no
                    // other point where they would.
                    GoToPreviousMatchCommand.ChangeCanExecute();

                    GoToNextMatchCommand.ChangeCanExecute();

                    // The status label is shown for any non-empty text, even before a search has
                    // run. It then shows its last text or its initial space.
                    this.searchStatusLabel.IsVisible = true;
                    // Keeps the trailing grid aligned to the end, the same alignment
                    // InitializeComponent sets.
                    searchLayoutGrid.HorizontalOptions = LayoutOptions.End;
                }
            }
            else
            {
                // With empty text everything the non-empty branch showed is reversed, and the
                // navigation commands become ones that always evaluate to disabled.
                if (this.clearButton != null && this.separator != null && this.searchLayoutGrid != null && this.searchButton != null && this.searchStatusLabel != null)
                {
                    //Hide the elements is search entry contains empty text
                    this.clearButton.IsVisible = false;
                    // The separator is hidden with the clear button, so no lone divider is left in
                    // the text box.
                    this.separator.IsVisible = false;
                    // Hiding the search button means an empty entry offers nothing to run.
                    // SearchText also ignores empty text.
                    this.searchButton.IsVisible = false;

                    // Check whether the previous search button is empty to change the text when entering the search text. 
                    this.GoToPreviousMatchCommand = new Command(
                    () =>
                    {
                        // Finds the first instance to first page when previous search button clicked
                        GoToPreviousMatch();
                    },
                    () =>
                    {
                        // Check whether the previous search button is visible to change the text when entering the search text. 
                        return this.previousSearchButton == null;
                    });

                    // Check whether the next search button is empty to change the text when entering the search text. 
                    this.GoToNextMatchCommand = new Command(
                    () =>
                    {
                        //finds the Next instance to first page when NextSearch button clicked
                        GoToNextMatch();
                    },
                    () =>
                    {
                        // Check whether the next search button is visible to change the text when entering the search text.
                        return this.nextSearchButton == null;
                    });

                    // The disabled-form commands must replace the older instances on the buttons
                    // as well.
                    if (previousSearchButton != null)
                    {
                        previousSearchButton.Command = GoToPreviousMatchCommand;
                    }

                    if (nextSearchButton != null)
                    {
                        nextSearchButton.Command = GoToNextMatchCommand;
                    }

                    // The buttons re-query at once, so they turn disabled as soon as the entry is
                    // emptied.
                    GoToPreviousMatchCommand.ChangeCanExecute();

                    GoToNextMatchCommand.ChangeCanExecute();

                    // Hidden because an empty entry has no count to show.
                    this.searchStatusLabel.IsVisible = false;
                    // Alignment is kept the same in both branches.
                    searchLayoutGrid.HorizontalOptions = LayoutOptions.End;
                }
            }
        }

        /// <summary>
        /// Clears the search dialog properties.
        /// </summary>
        private void Clear()
        {
            // Removes a progress subscription left by a search still in progress, so a closed
            // dialog gets no more updates from it.
            if (this.SearchHelper != null)
            {
                this.SearchHelper.TextSearchProgress -= new EventHandler<TextSearchProgressEventArgs>(this.SearchHelperTextSearchProgress);
            }
            // Clears the stored result object; the field keeps its reference.
            this.SearchResult?.Clear();
            // Asks the buttons to re-evaluate CanExecute against the cleared result.
            this.RefreshNavigation();
            // Resets the count text to a space and hides the label.
            this.ClearStatus();
            // An empty currentSearchText makes the next SearchText call with the same text run a
            // new search instead of stepping on the old result.
            this.currentSearchText = "";
            if (this.errorTextLabel != null)
            {
                // Hides any leftover error message so it does not show when the dialog is opened
                // again.
                this.errorTextLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Close the searchbar.
        /// </summary>
        public virtual void Close()
        {
            // Clear runs before Reset: the result and subscription are dropped first, then the
            // entry is emptied, which fires TextChanged and disables the navigation buttons.
            this.TextBox?.Focus();
            this.Clear();
            // Reset hides the busy indicator and empties the entry. An empty entry also hides the
            // search button through TextChanged.
            this.Reset();
            // Making the dialog invisible raises the IsVisible change, but the handler only sets
            // focus when the dialog becomes visible.
            this.IsVisible = false;
            // Hides the elements when the search entry is closed.
            if (this.clearButton != null)
            {
                // Hidden directly as well, which also covers an entry that was already empty,
                // since then TextChanged does not fire.
                this.clearButton.IsVisible = false;
            }
            if (this.separator != null)
            {
                // Hidden together with the clear button.
                this.separator.IsVisible = false;
            }
        }

        #region Mehtods

        /// <summary>
        /// Reset the search dialog.
        /// </summary>
        private void Reset()
        {
            // Also brings the search button back, in case a search was still running when the
            // dialog closed.
            this.HideBusyIndicator();
            if (this.TextEntry != null)
            {
                // Setting the entry to "" fires TextChanged only if it held text. That is why
                // Close also hides the clear button and separator itself.
                this.TextEntry.Text = "";
            }
        }
        /// <summary>
        /// Create a style for search navigation buttons.
        /// </summary>
        /// <returns></returns>
        public Style CreateButtonIconStyle()
        {
            // Builds a style for MaterialIconButton with fixed sizing, the "MauiMaterialAssets"
            // font and a transparent background. Triggers switch the opacity and the text color
            // with IsEnabled.
            Style style = new Style(typeof(MaterialIconButton))
            {
                Setters =
                {
                    new Setter()
                    {
                        // A border width of 0 means no outline is drawn by default.
                        Property = MaterialIconButton.BorderWidthProperty,
                        Value = 0,
                    },
                    new Setter()
                    {
                        Property = MaterialIconButton.FontSizeProperty,
                        Value = 18,
                    },
                    new Setter()
                    {
                        Property = MaterialIconButton.PaddingProperty,
                        Value = 4,
                    },
                    new Setter()
                    {
                        Property = MaterialIconButton.VerticalOptionsProperty,
                        Value = LayoutOptions.Center,
                    },
                    new Setter()
                    {
                        Property = MaterialIconButton.FontFamilyProperty,
                        Value = "MauiMaterialAssets",
                    },
                    new Setter()
                    {
                        Property = MaterialIconButton.BackgroundColorProperty,
                        Value = Colors.Transparent,
                    },
                },
                Triggers =
                {
                    new Trigger(typeof(MaterialIconButton))
                    {
                        // While the button is enabled this trigger keeps a transparent background
                        // and full opacity.
                        Property = MaterialIconButton.IsEnabledProperty,
                        Value = true,
                        Setters =
                        {
                            new Setter()
                            {
                                // Repeats the base background setter. The enabled state keeps that
                                // value even if another setter changes the background.
                                Property = MaterialIconButton.BackgroundColorProperty,
                                Value = Colors.Transparent,
                            },
                            new Setter()
                            {
                                Property = MaterialIconButton.OpacityProperty,
                                Value = 1,
                            },
                        }
                    },
                    new Trigger(typeof(MaterialIconButton))
                    {
                        Property = MaterialIconButton.IsEnabledProperty,
                        Value = false,
                        Setters =
                        {
                            new Setter()
                            {
                                // The disabled text color is copied into this Setter when the
                                // style is built, so later theme changes to the property do not
                                // reach the Setter.
                                Property = MaterialIconButton.TextColorProperty,
                                Value = SearchDialogSearchButtonDisabledTextColor,
                            },
                        }
                    }
                }
            };
            // The caller receives a new Style object on every call; this method stores nothing
            // itself.
            return style;
        }
        #endregion
        /// <summary>
        /// Applies the Liquid Glass Effect on the Search Dialog.
        /// </summary>
        internal void ApplyLiquidGlassEffect(bool isEffectEnable)
        { }
        #region Theming
        // Applies dynamic styles for various UI elements.
        private void ApplyDynamicStyles()
        {
            // Passes this element and the "SfPdfViewerTheme" key to
            // ThemeElement.InitializeThemeResources. The constructor calls it before any control
            // is created.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        // Handles changes to the theme and updates properties accordingly.
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Binds every color property to a theme resource key. Each key is the property name
            // with "SfPdfViewer" added in front, for example SearchDialogBackgroundColor becomes
            // "SfPdfViewerSearchDialogBackgroundColor". Controls show new values only after
            // ApplyDialogStyle copies them.
            SetDynamicResource(SearchDialogBackgroundColorProperty, "SfPdfViewerSearchDialogBackgroundColor");
            // The normal and focused stroke colors were captured in visual-state Setters during
            // InitializeComponent. A resource update changes these properties but not those
            // Setters.
            SetDynamicResource(SearchDialogTextEntryNormalColorProperty, "SfPdfViewerSearchDialogTextEntryNormalColor");
            SetDynamicResource(SearchDialogTextEntryFocusedColorProperty, "SfPdfViewerSearchDialogTextEntryFocusedColor");
            SetDynamicResource(SearchDialogCheckboxUncheckedColorProperty, "SfPdfViewerSearchDialogCheckboxUncheckedColor");
            // The title label read this color once, so a theme update changes the property but not
            // the label.
            SetDynamicResource(SearchDialogTitleTextColorProperty, "SfPdfViewerSearchDialogTitleTextColor");
            SetDynamicResource(SearchDialogTextEntryTextColorProperty, "SfPdfViewerSearchDialogTextEntryTextColor");
            SetDynamicResource(SearchDialogErrorTextColorProperty, "SfPdfViewerSearchDialogErrorTextColor");
            SetDynamicResource(SearchDialogCloseButtonTextColorProperty, "SfPdfViewerSearchDialogCloseButtonTextColor");
            SetDynamicResource(SearchDialogClearButtonTextColorProperty, "SfPdfViewerSearchDialogClearButtonTextColor");
            SetDynamicResource(SearchDialogSearchButtonTextColorProperty, "SfPdfViewerSearchDialogSearchButtonTextColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonTextColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonTextColor");
            SetDynamicResource(SearchDialogNextSearchButtonTextColorProperty, "SfPdfViewerSearchDialogNextSearchButtonTextColor");
            // One key feeds both the search button's disabled text color and
            // CreateButtonIconStyle's disabled trigger, once either of them reads it.
            SetDynamicResource(SearchDialogSearchButtonDisabledTextColorProperty, "SfPdfViewerSearchDialogSearchButtonDisabledTextColor");
            // Like the title, the match-case label copied its color once in InitializeComponent.
            SetDynamicResource(SearchDialogMatchCaseLabelTextColorProperty, "SfPdfViewerSearchDialogMatchCaseLabelTextColor");
            SetDynamicResource(SearchDialogStatusLabelTextColorProperty, "SfPdfViewerSearchDialogStatusLabelTextColor");
            // Only InitializeComponent reads the separator color, into separator.Fill.
            SetDynamicResource(SearchDialogSeparatorRectangleColorProperty, "SfPdfViewerSearchDialogSeparatorRectangleColor");
            // The two busy-indicator colors reach the control through ApplyDialogStyle.
            SetDynamicResource(SearchDialogSearchBusyIndicatorColorProperty, "SfPdfViewerSearchDialogSearchBusyIndicatorColor");
            SetDynamicResource(SearchDialogSearchBusyIndicatorBackgroundColorProperty, "SfPdfViewerSearchDialogSearchBusyIndicatorBackgroundColor");
            // From here on, each group of close, clear, search, previous and next button state
            // colors maps to keys named the same way. Every one of them is consumed by
            // ApplyDialogStyle.
            SetDynamicResource(SearchDialogCloseButtonNormalBackgroundColorProperty, "SfPdfViewerSearchDialogCloseButtonNormalBackgroundColor");
            SetDynamicResource(SearchDialogCloseButtonNormalBorderColorProperty, "SfPdfViewerSearchDialogCloseButtonNormalBorderColor");
            SetDynamicResource(SearchDialogCloseButtonHoverBackgroundColorProperty, "SfPdfViewerSearchDialogCloseButtonHoverBackgroundColor");
            SetDynamicResource(SearchDialogCloseButtonHoverTextColorProperty, "SfPdfViewerSearchDialogCloseButtonHoverTextColor");
            SetDynamicResource(SearchDialogCloseButtonHoverBorderColorProperty, "SfPdfViewerSearchDialogCloseButtonHoverBorderColor");
            SetDynamicResource(SearchDialogCloseButtonPressedBackgroundColorProperty, "SfPdfViewerSearchDialogCloseButtonPressedBackgroundColor");
            SetDynamicResource(SearchDialogCloseButtonPressedTextColorProperty, "SfPdfViewerSearchDialogCloseButtonPressedTextColor");
            SetDynamicResource(SearchDialogCloseButtonPressedBorderColorProperty, "SfPdfViewerSearchDialogCloseButtonPressedBorderColor");
            SetDynamicResource(SearchDialogCloseButtonDisabledBackgroundColorProperty, "SfPdfViewerSearchDialogCloseButtonDisabledBackgroundColor");
            SetDynamicResource(SearchDialogCloseButtonDisabledTextColorProperty, "SfPdfViewerSearchDialogCloseButtonDisabledTextColor");
            SetDynamicResource(SearchDialogCloseButtonDisabledBorderColorProperty, "SfPdfViewerSearchDialogCloseButtonDisabledBorderColor");
            SetDynamicResource(SearchDialogClearButtonNormalBackgroundColorProperty, "SfPdfViewerSearchDialogClearButtonNormalBackgroundColor");
            SetDynamicResource(SearchDialogClearButtonNormalBorderColorProperty, "SfPdfViewerSearchDialogClearButtonNormalBorderColor");
            SetDynamicResource(SearchDialogClearButtonHoverBackgroundColorProperty, "SfPdfViewerSearchDialogClearButtonHoverBackgroundColor");
            SetDynamicResource(SearchDialogClearButtonHoverTextColorProperty, "SfPdfViewerSearchDialogClearButtonHoverTextColor");
            SetDynamicResource(SearchDialogClearButtonHoverBorderColorProperty, "SfPdfViewerSearchDialogClearButtonHoverBorderColor");
            SetDynamicResource(SearchDialogClearButtonPressedBackgroundColorProperty, "SfPdfViewerSearchDialogClearButtonPressedBackgroundColor");
            SetDynamicResource(SearchDialogClearButtonPressedTextColorProperty, "SfPdfViewerSearchDialogClearButtonPressedTextColor");
            SetDynamicResource(SearchDialogClearButtonPressedBorderColorProperty, "SfPdfViewerSearchDialogClearButtonPressedBorderColor");
            SetDynamicResource(SearchDialogClearButtonDisabledBackgroundColorProperty, "SfPdfViewerSearchDialogClearButtonDisabledBackgroundColor");
            SetDynamicResource(SearchDialogClearButtonDisabledTextColorProperty, "SfPdfViewerSearchDialogClearButtonDisabledTextColor");
            SetDynamicResource(SearchDialogClearButtonDisabledBorderColorProperty, "SfPdfViewerSearchDialogClearButtonDisabledBorderColor");
            SetDynamicResource(SearchDialogSearchButtonNormalBackgroundColorProperty, "SfPdfViewerSearchDialogSearchButtonNormalBackgroundColor");
            SetDynamicResource(SearchDialogSearchButtonNormalBorderColorProperty, "SfPdfViewerSearchDialogSearchButtonNormalBorderColor");
            SetDynamicResource(SearchDialogSearchButtonHoverBackgroundColorProperty, "SfPdfViewerSearchDialogSearchButtonHoverBackgroundColor");
            SetDynamicResource(SearchDialogSearchButtonHoverTextColorProperty, "SfPdfViewerSearchDialogSearchButtonHoverTextColor");
            SetDynamicResource(SearchDialogSearchButtonHoverBorderColorProperty, "SfPdfViewerSearchDialogSearchButtonHoverBorderColor");
            // The search button has no disabled text-color key of its own in this group, because
            // that color comes from the key bound a few lines above.
            SetDynamicResource(SearchDialogSearchButtonPressedBackgroundColorProperty, "SfPdfViewerSearchDialogSearchButtonPressedBackgroundColor");
            SetDynamicResource(SearchDialogSearchButtonPressedTextColorProperty, "SfPdfViewerSearchDialogSearchButtonPressedTextColor");
            SetDynamicResource(SearchDialogSearchButtonPressedBorderColorProperty, "SfPdfViewerSearchDialogSearchButtonPressedBorderColor");
            SetDynamicResource(SearchDialogSearchButtonDisabledBackgroundColorProperty, "SfPdfViewerSearchDialogSearchButtonDisabledBackgroundColor");
            SetDynamicResource(SearchDialogSearchButtonDisabledBorderColorProperty, "SfPdfViewerSearchDialogSearchButtonDisabledBorderColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonNormalBackgroundColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonNormalBackgroundColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonNormalBorderColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonNormalBorderColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonHoverBackgroundColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonHoverBackgroundColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonHoverTextColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonHoverTextColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonHoverBorderColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonHoverBorderColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonPressedBackgroundColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonPressedBackgroundColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonPressedTextColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonPressedTextColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonPressedBorderColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonPressedBorderColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonDisabledBackgroundColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonDisabledBackgroundColor");
            // Unlike the search button, the previous and next buttons each have their own disabled
            // text-color key.
            SetDynamicResource(SearchDialogPreviousSearchButtonDisabledTextColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonDisabledTextColor");
            SetDynamicResource(SearchDialogPreviousSearchButtonDisabledBorderColorProperty, "SfPdfViewerSearchDialogPreviousSearchButtonDisabledBorderColor");
            SetDynamicResource(SearchDialogNextSearchButtonNormalBackgroundColorProperty, "SfPdfViewerSearchDialogNextSearchButtonNormalBackgroundColor");
            SetDynamicResource(SearchDialogNextSearchButtonNormalBorderColorProperty, "SfPdfViewerSearchDialogNextSearchButtonNormalBorderColor");
            SetDynamicResource(SearchDialogNextSearchButtonHoverBackgroundColorProperty, "SfPdfViewerSearchDialogNextSearchButtonHoverBackgroundColor");
            SetDynamicResource(SearchDialogNextSearchButtonHoverTextColorProperty, "SfPdfViewerSearchDialogNextSearchButtonHoverTextColor");
            SetDynamicResource(SearchDialogNextSearchButtonHoverBorderColorProperty, "SfPdfViewerSearchDialogNextSearchButtonHoverBorderColor");
            SetDynamicResource(SearchDialogNextSearchButtonPressedBackgroundColorProperty, "SfPdfViewerSearchDialogNextSearchButtonPressedBackgroundColor");
            SetDynamicResource(SearchDialogNextSearchButtonPressedTextColorProperty, "SfPdfViewerSearchDialogNextSearchButtonPressedTextColor");
            SetDynamicResource(SearchDialogNextSearchButtonPressedBorderColorProperty, "SfPdfViewerSearchDialogNextSearchButtonPressedBorderColor");
            SetDynamicResource(SearchDialogNextSearchButtonDisabledBackgroundColorProperty, "SfPdfViewerSearchDialogNextSearchButtonDisabledBackgroundColor");
            SetDynamicResource(SearchDialogNextSearchButtonDisabledTextColorProperty, "SfPdfViewerSearchDialogNextSearchButtonDisabledTextColor");
            // This is the last of the bindings; no ApplyDialogStyle call follows within this
            // method.
            SetDynamicResource(SearchDialogNextSearchButtonDisabledBorderColorProperty, "SfPdfViewerSearchDialogNextSearchButtonDisabledBorderColor");

        }

        /// <summary>
        /// Part of IThemeElement; this class does nothing when the common theme changes.
        /// </summary>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }
        /// <summary>
        /// Sets the LiquidGlassEffect.
        /// </summary>
        /// <param name="isEnableEffect">True to enable liquid glass effect.</param>
        internal void SetLiquidGlassEffect(bool isEnableEffect)
        {
        }
        #endregion
    }
}
