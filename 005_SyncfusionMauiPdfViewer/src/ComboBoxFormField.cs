/*
 * Wraps a loaded PDF combo box field for the viewer. The constructor builds the field's widgets,
 * copies the option texts into Items and seeds the selection. SelectedItem reports changes through
 * the base class's PropertyChanged event. UpdateImportedValue and Reset change the selection
 * through that setter. Save writes the selection, visibility, border width and colours back to the
 * loaded field.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a combo box field used to fill in a PDF document forms.
    /// </summary>
    public class ComboBoxFormField : FormField
    {
        /// <summary>
        /// Specifies the combox items collection.
        /// </summary>
        public List<string> Items { get; }

        /// <summary>
        /// The constructor writes this backing field directly, so loading raises no
        /// PropertyChanged. It starts empty and stays empty when neither the selected index nor the
        /// selected value picks an item.
        /// </summary>
        private string selectedItem = string.Empty;

        /// <summary>
        /// Specifies the selected item in a combo box form field.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                // An equal value or a read-only field is ignored without an event. Because Reset
                // and UpdateImportedValue go through this setter, they also leave a read-only
                // field unchanged.
                if (selectedItem != value && !ReadOnly)
                {
                    var old = this.selectedItem;
                    this.selectedItem = value;
                    this.OnPropertyChanged(nameof(SelectedItem), old, this.selectedItem);
                }
            }
        }

        internal ComboBoxFormField(PdfLoadedComboBoxField loadedComboBox, int pageIndex, double pageSizeMultiplier, System.Threading.CancellationToken cancellationToken) : base(loadedComboBox, pageIndex, pageSizeMultiplier)
        {
            Items = new List<string>();
            // With no items, one widget is built from the field's own bounds, colours and border
            // width, placed on the page index passed in.
            if (loadedComboBox.Items.Count == 0)
            {
                var bounds = new Microsoft.Maui.Graphics.RectF((float)loadedComboBox.Bounds.X, (float)loadedComboBox.Bounds.Y, (float)loadedComboBox.Bounds.Width, (float)loadedComboBox.Bounds.Height);
                bounds = (Microsoft.Maui.Graphics.RectF)ConversionUtil.AdjustForRotation(loadedComboBox.Page.Size.Width, loadedComboBox.Page.Size.Height, loadedComboBox.Page.Rotation, bounds);
                var widget = new Widget(this, bounds, pageIndex);
                widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.BackColor.R, loadedComboBox.BackColor.G, loadedComboBox.BackColor.B, loadedComboBox.BackColor.A));
                widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.BorderColor.R, loadedComboBox.BorderColor.G, loadedComboBox.BorderColor.B, loadedComboBox.BorderColor.A));
                widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.ForeColor.R, loadedComboBox.ForeColor.G, loadedComboBox.ForeColor.B, loadedComboBox.ForeColor.A));
                widget.SetBorderWidth(loadedComboBox.BorderWidth);
                Widgets.Add(widget);
            }
            else
            {
                // Each item gets its own widget on the item's own page, with the item's border
                // width but the field's colours.
                foreach (PdfLoadedComboBoxItem item in loadedComboBox.Items)
                {
                    // Cancelling returns in the middle of the loop. The object keeps only the
                    // widgets made so far, with empty Items, an empty selection and the hidden
                    // state left unset.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    var bounds = new Microsoft.Maui.Graphics.RectF((float)item.Bounds.X, (float)item.Bounds.Y, (float)item.Bounds.Width, (float)item.Bounds.Height);
                    // The page's width, height and rotation are used to move the bounds into the
                    // rotated page's frame.
                    bounds = (Microsoft.Maui.Graphics.RectF)ConversionUtil.AdjustForRotation(item.Page.Size.Width, item.Page.Size.Height, item.Page.Rotation, bounds);
                    var widget = new Widget(this, bounds, item.PageIndex);
                    widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.BackColor.R, loadedComboBox.BackColor.G, loadedComboBox.BackColor.B, loadedComboBox.BackColor.A));
                    widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.BorderColor.R, loadedComboBox.BorderColor.G, loadedComboBox.BorderColor.B, loadedComboBox.BorderColor.A));
                    widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedComboBox.ForeColor.R, loadedComboBox.ForeColor.G, loadedComboBox.ForeColor.B, loadedComboBox.ForeColor.A));
                    widget.SetBorderWidth(item.BorderWidth);
                    Widgets.Add(widget);
                }
            }

            // The field counts as hidden if either its visibility is Hidden or its Visible flag is
            // false.
            var hidden = loadedComboBox.Visibility == Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Hidden || !loadedComboBox.Visible ? true : false;
            SetHidden(hidden);
            for (int i = 0; i < loadedComboBox.Values.Count; i++)
            {
                Items.Add(loadedComboBox.Values[i].Text);
            }

            // A non-negative SelectedIndex wins. For example, index 1 with values "A" and "B"
            // selects "B". Otherwise SelectedValue is used only when it exactly matches an item.
            if (loadedComboBox.SelectedIndex >= 0)
            {
                selectedItem = loadedComboBox.Values[loadedComboBox.SelectedIndex].Text;
            }
            else
            {
                if (this.Items.Contains(loadedComboBox.SelectedValue))
                {
                    selectedItem = loadedComboBox.SelectedValue;
                }
            }
        }

        internal override void UpdateImportedValue()
        {
            base.UpdateImportedValue();
            // Only a non-negative index replaces the selection; otherwise the current selection is
            // kept.
            if (LoadedField is PdfLoadedComboBoxField loadedComboBox && loadedComboBox.SelectedIndex >= 0)
            {
                SelectedItem = loadedComboBox.Values[loadedComboBox.SelectedIndex].Text;
            }
        }

        internal override void Reset()
        {
            base.Reset();
            // Resets to the first item, or to an empty selection when there are no items.
            this.SelectedItem = Items.Count > 0 ? Items[0] : string.Empty;
        }

        internal override void Save()
        {
            base.Save();
            if (LoadedField is PdfLoadedComboBoxField loadedComboBox)
            {
                // An empty selection is not written, so the field keeps its previous value, for
                // example after Reset on a field with no items.
                if (!string.IsNullOrEmpty(SelectedItem))
                {
                    loadedComboBox.SelectedValue = SelectedItem;
                }

                loadedComboBox.Visibility = IsHidden ? Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Hidden : Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Visible;
                // Every widget writes to the same field-level properties, so with several widgets
                // the last one's border width and colours are what get saved.
                foreach (var widget in Widgets)
                {
                    loadedComboBox.BorderWidth = widget.BorderWidth;
                    // The document's back colour is written only when its alpha is non-zero;
                    // otherwise it keeps its loaded value.
                    if (widget.BackgroundColor.Alpha != 0f)
                    {
                        loadedComboBox.BackColor = new PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue);
                    }

                    loadedComboBox.ForeColor = new PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);
                    // The border colour is written only when it exists, has alpha above zero and
                    // the border width is positive. A zero-width border keeps the loaded colour.
                    if (widget.BorderColor is not null && widget.BorderColor.Alpha > 0f && widget.BorderWidth > 0)
                    {
                        loadedComboBox.BorderColor = new PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }
                }
            }
        }
    }
}
