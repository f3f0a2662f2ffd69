using System.ComponentModel;
using System.Net.Mail;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

#if WINDOWS
using Match = System.Text.RegularExpressions.Match;
#endif

#if MACIOS
using Microsoft.Maui.Graphics.Platform;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents an interactive field on a PDF document form.
    /// </summary>
    public class FormField : INotifyPropertyChanged
    {
        private string customData;

        /// <summary>
        /// Gets or sets the custom data to associate with a custom form field.
        /// </summary>
        public string CustomData 
        {
            get
            {
                return this.customData;
            }

            set
            {
                if (this.customData != value)
                {
                    this.customData = value;
                }
            }
        }

        /// <summary>
        /// Specifies the name of form field element.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Specifies the page number of the PDF document where the field will be present.
        /// </summary>
        public int PageNumber { get; }

        private bool readOnly;

        /// <summary>
        /// Specifies whether the field can be changed in the PDF document form.
        /// </summary>
        public bool ReadOnly 
        {
            get
            {
                return readOnly;
            }

            set
            {
                if (readOnly != value)
                {
                    var old = this.readOnly;
                    this.readOnly = value;
                    this.OnPropertyChanged(nameof(ReadOnly), old, this.readOnly);
                }
            }
        }

        /// <summary>
        /// Specifies the hiding of the form field in the PDF document.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return hidden;
            }

            set
            {
                if (hidden != value)
                {
                    var old = this.hidden;
                    this.hidden = value;
                    this.OnPropertyChanged(nameof(IsHidden), old, this.hidden);
                }
            }
        }

        /// <summary>
        /// Specifies whether to remove the form field in the PDF document and leave the field appearance as static content or not.
        /// </summary>
        public bool FlattenOnSave { get; set; }

        internal bool IsRequired { get; set; }

        private bool hidden;

        internal bool IsVisible { get; set; }

        /// <summary>
        /// Specifies a representation of the widget annotation of a form field.
        /// </summary>
        public List<Widget> Widgets { get; }

        internal PdfLoadedField LoadedField { get; set; }

        internal double PageSizeMultiplier { get; set; } = 1.0;

        /// <summary>
        /// Occur when the property of the form field changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        internal event EventHandler<FormFieldFocusChangedEvenArgs> FormFieldFocusChanged;

        internal FormField(PdfLoadedField loadedField, int pageIndex, double pageSizeMultiplier)
        {
            Name = loadedField.Name;
            PageNumber = pageIndex + 1;
            this.IsRequired = loadedField.Required;
            this.readOnly = loadedField.ReadOnly;
            LoadedField = loadedField;
            Widgets = new List<Widget>();
            PageSizeMultiplier = pageSizeMultiplier;
        }

        internal virtual void Reset()
        {
        }

        internal virtual void UpdateImportedValue()
        {
            if (LoadedField.Dictionary.ContainsKey("CustomData"))
            {
                this.CustomData = LoadedField.GetValue("CustomData");
            }
        }

        internal void SetHidden(bool hidden)
        {
            this.hidden = hidden;
        }

        internal virtual void Save()
        {
            LoadedField.ReadOnly = ReadOnly;
            LoadedField.SetValue("CustomData", CustomData);
        }

        /// <summary>
        /// Triggers the PropertyChanged event with event arguments
        /// </summary>
        /// <param name="propertyName">Name of the property that changed</param>
        /// <param name="oldValue">Oldvalue</param>
        /// <param name="newValue">Newvalue</param>
        internal void OnPropertyChanged(string propertyName, object oldValue = null, object newValue = null)
        {
            var args = new FormFieldPropertyChangedEventArgs(propertyName, oldValue, newValue);
            PropertyChanged?.Invoke(this, args);
        }

        internal void OnFocusChanged(bool hasFocus)
        {
            FormFieldFocusChanged?.Invoke(this, new FormFieldFocusChangedEvenArgs(this, hasFocus));
        }
    }
}
