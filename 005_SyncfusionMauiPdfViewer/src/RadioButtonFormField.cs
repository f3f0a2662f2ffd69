/*
 * Wraps a loaded PDF radio button list as one field whose string value is the chosen item's value.
 * The constructor builds one RadioButtonWidget and one entry in Items per loaded item, in the same
 * order. Save later relies on that order when it turns SelectedItem back into a SelectedIndex.
 * UpdateImportedValue, Reset and Save extend the base versions, and the first two change the
 * selection only through the SelectedItem setter.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System.Collections.Generic;
using System.Threading;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>    
    /// Represents a form field that allows users to select a single option from a group of radio buttons in a PDF form.
    /// </summary>
    public class RadioButtonFormField : FormField
    {
        #region Fields

        /// <summary>
        /// Starts as empty rather than null, so a list with no selected item reports an empty
        /// SelectedItem.
        /// </summary>
        private string selectedItem = string.Empty;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the currently selected item in the Radio Button form field.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // Equal values are ignored and read-only fields refuse every change, so no change
                // notification is raised in either case.
                if (this.selectedItem != value && !this.ReadOnly)
                {
                    var oldValue = this.selectedItem;
                    this.selectedItem = value;
                    this.OnPropertyChanged("SelectedItem", oldValue, this.selectedItem);
                }
            }
        }

        /// <summary>
        /// Gets the list of items contained within the Radio Button form field.
        /// </summary>
        public List<string> Items { get; internal set; } = new List<string>();

        #endregion

        #region Internal constructor

        internal RadioButtonFormField(PdfLoadedRadioButtonListField loadedRadioButton, int pageIndex, double pageSizeMultiplier, CancellationToken cancellationToken) : base(loadedRadioButton, pageIndex, pageSizeMultiplier)
        {
            // The field counts as hidden when its visibility is Hidden or its Visible flag is
            // false; it shows only when both allow it.
            this.SetHidden(!(loadedRadioButton.Visibility != PdfFormFieldVisibility.Hidden && loadedRadioButton.Visible));
            for (int i = 0; i < loadedRadioButton.Items.Count; i++)
            {
                // On cancellation the constructor returns early, leaving Widgets and Items holding
                // only the items read so far.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                PdfLoadedRadioButtonItem loadedRadioButtonItem = loadedRadioButton.Items[i];

                // Convert RectangleF to Rect
                RectF rectF = new RectF(loadedRadioButtonItem.Bounds.X, loadedRadioButtonItem.Bounds.Y, loadedRadioButtonItem.Bounds.Width, loadedRadioButtonItem.Bounds.Height);// check if rotated
                // Each item is converted with its own page's size and rotation, because items of
                // one group can sit on different pages.
                rectF = (RectF)ConversionUtil.AdjustForRotation(loadedRadioButtonItem.Page.Size.Width, loadedRadioButtonItem.Page.Size.Height, loadedRadioButtonItem.Page.Rotation, rectF);
                RadioButtonWidget radioButtonWidget = new RadioButtonWidget(this, loadedRadioButtonItem.Value, rectF, loadedRadioButtonItem.PageIndex);
                if (loadedRadioButtonItem.BackBrush is PdfSolidBrush backBrush)
                {
                    // PDF colour channels are bytes, so each is divided by 255 into the 0 to 1
                    // float range, e.g. 255 becomes 1.0 and 51 becomes 0.2.
                    radioButtonWidget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color((float)(backBrush.Color.R / 255.0), (float)(backBrush.Color.G / 255.0), (float)(backBrush.Color.B / 255.0), (float)(backBrush.Color.A / 255.0)));
                }

                radioButtonWidget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedRadioButtonItem.BorderColor.R, loadedRadioButtonItem.BorderColor.G, loadedRadioButtonItem.BorderColor.B, loadedRadioButtonItem.BorderColor.A));
                radioButtonWidget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedRadioButtonItem.ForeColor.R, loadedRadioButtonItem.ForeColor.G, loadedRadioButtonItem.ForeColor.B, loadedRadioButtonItem.ForeColor.A));
                radioButtonWidget.SetBorderWidth(loadedRadioButtonItem.BorderWidth);
                // Widgets and Items are added in the same iteration, so Items[i] is the value of
                // Widgets[i].
                this.Widgets.Add(radioButtonWidget);
                this.Items.Add(loadedRadioButtonItem.Value);
                if (loadedRadioButtonItem.Selected)
                {
                    // The field is written directly, bypassing ReadOnly and notification; if
                    // several items report Selected, the last one wins.
                    this.selectedItem = loadedRadioButtonItem.Value;
                }
            }
        }

        #endregion

        #region Internal methods

        internal override void UpdateImportedValue()
        {
            base.UpdateImportedValue();
            // Out-of-range indexes, including negative ones, leave the selection unchanged, and
            // the setter still ignores read-only fields.
            if (this.LoadedField is PdfLoadedRadioButtonListField radioButtonList && radioButtonList.SelectedIndex >= 0 && radioButtonList.SelectedIndex < radioButtonList.Items.Count)
            {
                this.SelectedItem = radioButtonList.Items[radioButtonList.SelectedIndex].Value;
            }
        }

        internal override void Reset()
        {
            base.Reset();
            // Reset selects the first item rather than clearing the field, e.g. Items ["Yes",
            // "No"] gives "Yes"; only an empty list gives an empty string.
            this.SelectedItem = this.Items.Count > 0 ? this.Items[0] : string.Empty;
        }

        internal override void Save()
        {
            base.Save();
            // Nothing is written when SelectedItem is not among Items, for example an empty
            // selection. With duplicate values, IndexOf returns the first match.
            if (this.LoadedField is PdfLoadedRadioButtonListField radioButtonList && this.Items.IndexOf(this.SelectedItem) >= 0)
            {
                radioButtonList.SelectedIndex = this.Items.IndexOf(this.SelectedItem);
                radioButtonList.Visibility = this.IsHidden ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;
                // Every pass overwrites the same list-level properties, so the values written last
                // come from the last widget.
                for (int i = 0; i < this.Widgets.Count; i++)
                {
                    Widget widget = this.Widgets[i];
                    radioButtonList.BorderWidth = widget.BorderWidth;
                    if (widget.BorderColor != null && widget.BorderColor.Alpha > 0 && widget.BorderWidth > 0)
                    {
                        radioButtonList.BorderColor = new PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }

                    // A colour whose four channels are all zero leaves the existing back brush
                    // untouched.
                    if (widget.BackgroundColor.Red != 0 || widget.BackgroundColor.Green != 0 || widget.BackgroundColor.Blue != 0 || widget.BackgroundColor.Alpha != 0)
                    {
                        radioButtonList.BackBrush = new PdfSolidBrush(new PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue));
                    }

                    radioButtonList.ForeColor = new PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);
                }
            }
        }

        #endregion
    }
}
