/*
 * Wraps a loaded PDF text box field for editing, copying its text, default value, alignment, font
 * size and input options, and building a widget per item or one from the field's own bounds. Text
 * and IntermediateText are kept equal by the Text setter, but Save writes IntermediateText, which
 * can also be set on its own. UpdateImportedValue and Reset change the value only through the Text
 * setter, so read-only fields keep their text.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System;
using System.Threading;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>    
    /// Represents a text box form field in a PDF document that allows users to input text.
    /// </summary>
    public class TextFormField : FormField
    {
        #region Fields

        private string text;

        /// <summary>
        /// Null or empty defaults are stored as an empty string, so Reset never assigns null.
        /// </summary>
        private string defaultValue;

        #endregion
        #region Public properties

        /// <summary>
        /// Gets or sets the text content of the TextFormField.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                // Equal values and read-only fields are ignored, with no notification.
                if (this.text != value && !this.ReadOnly)
                {
                    var oldValue = this.text;
                    this.text = value;
                    // Every accepted Text change also overwrites IntermediateText, discarding any
                    // value set there separately.
                    this.IntermediateText = value;
                    this.OnPropertyChanged("Text", oldValue, this.text);
                }
            }
        }

        #endregion

        #region Internal properties

        internal PdfTextAlignment TextAlignment { get; }

        internal bool IsMultiLine { get; }

        internal int MaxLength { get; }

        internal bool IsPassword { get; }

        internal float FontSize { get; }

        internal bool IsScrollable { get; }

        #endregion

        #region Internal constructor

        internal TextFormField(PdfLoadedTextBoxField loadedTextBoxField, int pageIndex, double pageSizeMultiplier, CancellationToken cancellationToken) : base(loadedTextBoxField, pageIndex, pageSizeMultiplier)
        {

            this.TextAlignment = loadedTextBoxField.TextAlignment;
            this.text = loadedTextBoxField.Text;
            // The constructor sets both values directly, so loading raises no change notification.
            this.IntermediateText = loadedTextBoxField.Text;
            this.defaultValue = string.IsNullOrEmpty(loadedTextBoxField.DefaultValue) ? string.Empty : loadedTextBoxField.DefaultValue;
            this.FontSize = loadedTextBoxField.Font.Size;
            this.IsMultiLine = loadedTextBoxField.Multiline;
            this.IsPassword = loadedTextBoxField.Password;
            this.MaxLength = loadedTextBoxField.MaxLength;
            this.IsScrollable = loadedTextBoxField.Scrollable;
            this.SetHidden(!(loadedTextBoxField.Visibility != PdfFormFieldVisibility.Hidden && loadedTextBoxField.Visible));
            // Without items, the widget uses the field bounds and the page index passed in; with
            // items, each widget uses its item's bounds and page index.
            if (loadedTextBoxField.Items.Count == 0)
            {
                RectF rectF = new RectF(loadedTextBoxField.Bounds.X, loadedTextBoxField.Bounds.Y, loadedTextBoxField.Bounds.Width, loadedTextBoxField.Bounds.Height);// check if rotated
                rectF = (RectF)ConversionUtil.AdjustForRotation(loadedTextBoxField.Page.Size.Width, loadedTextBoxField.Page.Size.Height, loadedTextBoxField.Page.Rotation, rectF);
                Widget widget = new Widget(this, rectF, pageIndex);
                widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.BorderColor.R, loadedTextBoxField.BorderColor.G, loadedTextBoxField.BorderColor.B, loadedTextBoxField.BorderColor.A));
                widget.SetBorderWidth(loadedTextBoxField.BorderWidth);
                widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.BackColor.R, loadedTextBoxField.BackColor.G, loadedTextBoxField.BackColor.B, loadedTextBoxField.BackColor.A));
                widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.ForeColor.R, loadedTextBoxField.ForeColor.G, loadedTextBoxField.ForeColor.B, loadedTextBoxField.ForeColor.A));
                this.Widgets.Add(widget);
            }
            else
            {
                foreach (PdfLoadedTextBoxItem item in loadedTextBoxField.Items)
                {
                    // Cancelling returns with only the widgets built so far.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Convert RectangleF to Rect
                    RectF rectF = new RectF(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height);// check if rotated
                    rectF = (RectF)ConversionUtil.AdjustForRotation(item.Page.Size.Width, item.Page.Size.Height, item.Page.Rotation, rectF);
                    Widget widget = new Widget(this, rectF, item.PageIndex);
                    // Border, background and foreground colours and border width come from the
                    // field, not the item, so every widget starts with the same styling.
                    widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.BorderColor.R, loadedTextBoxField.BorderColor.G, loadedTextBoxField.BorderColor.B, loadedTextBoxField.BorderColor.A));
                    widget.SetBorderWidth(loadedTextBoxField.BorderWidth);
                    widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.BackColor.R, loadedTextBoxField.BackColor.G, loadedTextBoxField.BackColor.B, loadedTextBoxField.BackColor.A));
                    widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedTextBoxField.ForeColor.R, loadedTextBoxField.ForeColor.G, loadedTextBoxField.ForeColor.B, loadedTextBoxField.ForeColor.A));
                    this.Widgets.Add(widget);
                }
            }
        }
        #endregion

        #region Internal methods

        internal override void UpdateImportedValue()
        {
            base.UpdateImportedValue();
            if (this.LoadedField is PdfLoadedTextBoxField textBox)
            {
                // Goes through the setter, so a read-only field ignores imported text.
                this.Text = textBox.Text;
            }
        }

        internal override void Reset()
        {
            base.Reset();
            // Restores the loaded default value, or empty when the PDF had none.
            this.Text = this.defaultValue;
        }

        internal override void Save()
        {
            base.Save();
            if (this.LoadedField is PdfLoadedTextBoxField textBox)
            {
                // Writes IntermediateText, not Text; the two differ only when IntermediateText was
                // set after the last Text change.
                textBox.Text = this.IntermediateText;
                textBox.Visibility = this.IsHidden ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;
                // Each widget overwrites the same field-level properties, so the values from the
                // last widget are the ones kept.
                foreach (Widget widget in this.Widgets)
                {
                    textBox.BorderWidth = widget.BorderWidth;
                    // A fully transparent background leaves the field's existing back colour
                    // untouched.
                    if (widget.BackgroundColor.Alpha != 0)
                    {
                        textBox.BackColor = new PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue);
                    }

                    textBox.ForeColor = new PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);
                    // The border colour is written only when it is visible, which means non-zero
                    // alpha and a positive border width.
                    if (widget.BorderColor != null && widget.BorderColor.Alpha > 0 && widget.BorderWidth > 0)
                    {
                        textBox.BorderColor = new PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }
                }
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Holds the text that Save writes to the PDF. The Text setter keeps it equal to Text, but
        /// it is writable on its own.
        /// </summary>
        internal string IntermediateText { get; set; }

        #endregion
    }
}
