using System;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
#nullable enable
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides properties for interaction with CheckBoxes in a PDF form. This class is a subclass of <see cref="FormField"/> and as such
    /// inherits its properties and methods.
    /// </summary>
    /// <remarks>
    /// You can create an instance of <see cref="CheckboxFormField"/> using the <see cref="FormFields"/> or <see cref="FormFieldCollection"/> object.
    /// Once created, you can access the <see cref="CheckboxFormField"/> object to interact with the check boxes within a PDF form.
    /// Once you change any properties of a <see cref="CheckboxFormField"/> object (such as checked state or style), the state is stored in the <see cref="FormFieldChange"/>.
    /// </remarks>
    public class CheckboxFormField : FormField
    {
        #region Fields

        /// <summary>
        /// isChecked holds the field-level state. checkedIndex serves mutually exclusive fields,
        /// where -1 means no widget is checked.
        /// </summary>
        private bool isChecked;
        private int checkedIndex;

        #endregion

        #region Properties

        internal CheckBoxStyle Style { get; set; }

        internal bool IsMutuallyExclusive { get; }

        internal int CheckedIndex
        {
            get
            {
                return checkedIndex;
            }
            set
            {
                // Ignored when the value is unchanged or the field is read-only.
                if (checkedIndex != value && !ReadOnly)
                {
                    var oldValue = checkedIndex;
                    checkedIndex = value;
                    // Any index other than -1 sets IsChecked to true, even one that matches no
                    // widget. That notification is raised before the CheckedIndex one.
                    IsChecked = !(checkedIndex == -1);

                    // Indexes count every entry in Widgets, and only the widget at checkedIndex
                    // ends up checked. An index of -1 or one out of range clears them all.
                    for (int i = 0; i < Widgets.Count; i++)
                    {
                        if (Widgets[i] is CheckBoxWidget checkBox)
                        {
                            checkBox.IsChecked = i == checkedIndex;
                        }
                    }

                    OnPropertyChanged(nameof(CheckedIndex), oldValue, checkedIndex);
                }
            }
        }
        #endregion

        #region Constructor

        internal CheckboxFormField(PdfLoadedCheckBoxField loadedCheckBox, int pageIndex, double pageSizeMultiplier, CancellationToken cancellationToken)
            : base(loadedCheckBox, pageIndex, pageSizeMultiplier)
        {
            // Starts at -1 so the assignment at the end of the constructor counts as a change and
            // updates the widgets.
            checkedIndex = -1;
            // The backing field is set directly, so loading raises no change notification and
            // ignores ReadOnly.
            isChecked = loadedCheckBox.Checked;
            Style = (CheckBoxStyle)loadedCheckBox.Style;

            var visibility = loadedCheckBox.Visibility == PdfFormFieldVisibility.Hidden || !loadedCheckBox.Visible;
            this.SetHidden(visibility);

            // A field without child items becomes a single widget and returns early, so it is
            // never mutually exclusive.
            if (loadedCheckBox.Items.Count == 0)
            {
                // bounds of checkbox
                RectF bounds = new RectF(loadedCheckBox.Bounds.X, loadedCheckBox.Bounds.Y, loadedCheckBox.Bounds.Width, loadedCheckBox.Bounds.Height);
                bounds = (RectF)ConversionUtil.AdjustForRotation(loadedCheckBox.Page.Size.Width, loadedCheckBox.Page.Size.Height, loadedCheckBox.Page.Rotation, bounds);
                var widget = new CheckBoxWidget(this, bounds, pageIndex);

                widget.SetBackgroundColor(new Color(loadedCheckBox.BackColor.R, loadedCheckBox.BackColor.G, loadedCheckBox.BackColor.B, loadedCheckBox.BackColor.A));
                widget.SetBorderColor(new Color(loadedCheckBox.BorderColor.R, loadedCheckBox.BorderColor.G, loadedCheckBox.BorderColor.B, loadedCheckBox.BorderColor.A));
                widget.SetForegroundColor(new Color(loadedCheckBox.ForeColor.R, loadedCheckBox.ForeColor.G, loadedCheckBox.ForeColor.B, loadedCheckBox.ForeColor.A));
                widget.SetBorderWidth(loadedCheckBox.BorderWidth);
                widget.IsChecked = loadedCheckBox.Checked;

                Widgets.Add(widget);
                return;
            }

            // The first item's export value is the reference. Items sharing one value act as one
            // check box, and any differing value makes the field mutually exclusive. For example,
            // values A, A are not exclusive, while A, B are.
            var checkItemValue = loadedCheckBox.Items[0].ExportValue;
            foreach (PdfLoadedCheckBoxItem widget in loadedCheckBox.Items)
            {
                // Cancellation returns before the checked index is resolved, so CheckedIndex stays
                // -1 with only some widgets built.
                if (cancellationToken.IsCancellationRequested)
                    return;

                // bounds of widget
                RectF bounds = new RectF(widget.Bounds.X, widget.Bounds.Y, widget.Bounds.Width, widget.Bounds.Height);
                bounds = (RectF)ConversionUtil.AdjustForRotation(widget.Page.Size.Width, widget.Page.Size.Height, widget.Page.Rotation, bounds);
                var checkboxWidget = new CheckBoxWidget(this, bounds, widget.PageIndex);
                
                checkboxWidget.IsChecked = widget.Checked;
                checkboxWidget.SetBackgroundColor(new Color(loadedCheckBox.BackColor.R, loadedCheckBox.BackColor.G, loadedCheckBox.BackColor.B, loadedCheckBox.BackColor.A));
                checkboxWidget.SetBorderColor(new Color(loadedCheckBox.BorderColor.R, loadedCheckBox.BorderColor.G, loadedCheckBox.BorderColor.B, loadedCheckBox.BorderColor.A));
                checkboxWidget.SetForegroundColor(new Color(loadedCheckBox.ForeColor.R, loadedCheckBox.ForeColor.G, loadedCheckBox.ForeColor.B, loadedCheckBox.ForeColor.A));
                checkboxWidget.SetBorderWidth(widget.BorderWidth);

                Widgets.Add(checkboxWidget);
                
                if (widget.ExportValue != checkItemValue)
                    IsMutuallyExclusive = true;
            }

            if (IsMutuallyExclusive)
            {
                // The first checked widget wins, and the setter then unchecks any others and
                // raises a change notification. On a read-only field the setter does nothing, so
                // the index stays -1.
                var widget = Widgets.Where(x => x is CheckBoxWidget && ((CheckBoxWidget)x).IsChecked).FirstOrDefault();
                if (widget is CheckBoxWidget)
                    CheckedIndex = Widgets.IndexOf(widget);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether a widget is checked or not.
        /// </summary>
        /// <remarks>
        /// When the widget is checked, a cross or mark appears in widgets origin; 
        /// otherwise, it does not appear. Once you change any properties of a <see cref="CheckboxFormField"/> object (such 
        /// as checked state or style), the state is stored in the <see cref="FormFieldChange"/>.
        /// </remarks>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value && !ReadOnly)
                {
                    var oldValue = isChecked;
                    isChecked = value;
                    OnPropertyChanged(nameof(IsChecked), oldValue, isChecked);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the check box field value to its default value.
        /// </summary>
        /// <remarks>
        /// Once you change any properties of a <see cref="CheckboxFormField"/> object (such as checked state or style), the state is stored in the <see cref="FormFieldChange"/>.
        /// </remarks>
        internal override void Reset()
        {
            // IsChecked is cleared for every field, and CheckedIndex as well for exclusive ones.
            // Both setters skip read-only fields, which keep their values.
            base.Reset();
            this.IsChecked = false;

            if (IsMutuallyExclusive)
                CheckedIndex = -1;
        }

        internal override void UpdateImportedValue()
        {
            base.UpdateImportedValue();
            if (LoadedField is PdfLoadedCheckBoxField checkBoxField)
            {
                if (IsMutuallyExclusive)
                {
                    // The first checked item sets the index. If no item is checked, the current
                    // index is left as it is.
                    for (int i = 0; i < checkBoxField.Items.Count; i++)
                    {
                        if (checkBoxField.Items[i].Checked)
                        {
                            CheckedIndex = i;
                            return;
                        }
                    }
                }
                else
                    IsChecked = checkBoxField.Checked;
            }
        }

        internal override void Save()
        {
            base.Save();
            if (LoadedField is PdfLoadedCheckBoxField loadedCheckBoxField)
            {
                // For exclusive fields every item is written and only the one at CheckedIndex is
                // checked, so -1 unchecks them all. Otherwise the field-level state is written.
                if (IsMutuallyExclusive)
                {
                    for (int i = 0; i < loadedCheckBoxField.Items.Count; i++)
                    {
                        loadedCheckBoxField.Items[i].Checked = i == CheckedIndex;
                    }
                }
                else
                    loadedCheckBoxField.Checked = IsChecked;

                loadedCheckBoxField.Visibility = this.IsHidden ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;

                // As with buttons, each widget writes field-level values, so the last widget's
                // colors and border width are saved. An all-zero background counts as unset, alpha
                // is dropped, and the border color is written only when visible with a positive
                // width.
                foreach (var widget in Widgets)
                {
                    loadedCheckBoxField.BorderWidth = widget.BorderWidth;

                    if (widget.BackgroundColor.Red != 0 || widget.BackgroundColor.Green != 0 || widget.BackgroundColor.Blue != 0 || widget.BackgroundColor.Alpha != 0)
                    {
                        loadedCheckBoxField.BackColor = new Pdf.Graphics.PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue);
                    }

                    if (widget.ForegroundColor != null)
                    {
                        loadedCheckBoxField.ForeColor = new Pdf.Graphics.PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);
                    }

                    if (widget.BorderColor != null && widget.BorderColor.Alpha > 0 && widget.BorderWidth > 0)
                    {
                        loadedCheckBoxField.BorderColor = new Pdf.Graphics.PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }
                }
            }
        }
        #endregion
    }
}
