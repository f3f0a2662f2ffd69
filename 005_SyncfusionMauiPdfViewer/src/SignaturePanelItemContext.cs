using Microsoft.Maui.Graphics;
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Only the two expanded flags raise change notices, each together with its icon. The other
    /// setters notify nobody, so values changed after binding are not pushed to the view.
    /// </summary>
    internal class SignaturePanelItemContext : INotifyPropertyChanged
    {
        internal SignatureFormField Field { get; set; }

        public string DisplayText { get; set; } = string.Empty;

        public string FieldNameText { get; set; } = string.Empty;

        public bool ShowFieldName { get; set; }

        public string StatusIcon { get; set; } = "\ue70e";

        public Color StatusColor { get; set; } = Colors.Gray;
        
        public bool HasLastChecked { get; set; }

        public string StatusText { get; set; } = string.Empty;

        public string DocumentStatusText { get; set; } = string.Empty;

        public string SignedByText { get; set; } = string.Empty;

        public string ContactInformationText { get; set; } = string.Empty;

        public string LocationText { get; set; } = string.Empty;

        public string ReasonText { get; set; } = string.Empty;

        public string LastCheckedText { get; set; } = string.Empty;

        public bool ShowCertificateAction { get; set; }

        /// <summary>
        /// Indicates whether this is a group header for unsigned signatures.
        /// </summary>
        public bool IsUnsignedGroupHeader { get; set; }

        /// <summary>
        /// Indicates whether this is an individual unsigned signature child item.
        /// </summary>
        public bool IsUnsignedChild { get; set; }

        /// <summary>
        /// Gets or sets the informational text shown for an unsigned signature.
        /// </summary>
        public string UnsignedSignatureInfoText { get; set; } = string.Empty;

        /// <summary>
        /// Indicates whether this item should display as a regular signed signature item.
        /// </summary>
        public bool IsRegularItem => !IsUnsignedGroupHeader;

        /// <summary>
        /// Indicates whether contact information text is available.
        /// </summary>
        public bool HasContactInfo => !string.IsNullOrWhiteSpace(ContactInformationText);

        /// <summary>
        /// Indicates whether location text is available.
        /// </summary>
        public bool HasLocationInfo => !string.IsNullOrWhiteSpace(LocationText);

        /// <summary>
        /// Indicates whether reason text is available.
        /// </summary>
        public bool HasReason => !string.IsNullOrWhiteSpace(ReasonText);

        /// <summary>
        /// Indicates whether group header or child unsigned signature item is expandable.
        /// </summary>
        public bool IsExpandable { get; set; }
        
        private bool isExpanded;
        
        /// <summary>
        /// Gets or sets whether the unsigned signatures card is expanded or collapsed.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Skipping equal values keeps bindings from receiving notices when nothing
                // changed.
                if (isExpanded != value)
                {
                    // The field is set before notifying so handlers that read IsExpanded or
                    // ExpandIcon see the new state.
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                    // ExpandIcon is computed and has no setter, so its notice must be raised here
                    // or the bound glyph would stay stale.
                    OnPropertyChanged(nameof(ExpandIcon));
                }
            }
        }
        
        /// <summary>
        /// Gets the expand/collapse icon based on the current state.
        /// </summary>
        public string ExpandIcon => IsExpanded ? "\ue705" : "\ue706";

        private bool isSignatureDetailsExpanded;
        
        /// <summary>
        /// Gets or sets whether the signature details card is expanded or collapsed.
        /// </summary>
        public bool IsSignatureDetailsExpanded
        {
            get => isSignatureDetailsExpanded;
            set
            {
                if (isSignatureDetailsExpanded != value)
                {
                    isSignatureDetailsExpanded = value;
                    OnPropertyChanged(nameof(IsSignatureDetailsExpanded));
                    // Same reason as ExpandIcon: the derived icon raises no notice of its own.
                    OnPropertyChanged(nameof(SignatureDetailsExpandIcon));
                }
            }
        }
        
        /// <summary>
        /// Gets the expand/collapse icon for signature details based on the current state.
        /// </summary>
        public string SignatureDetailsExpandIcon => IsSignatureDetailsExpanded ? "\ue705" : "\ue706";

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clears all subscribers of the PropertyChanged event.
        /// </summary>
        internal void ClearPropertyChangedSubscribers()
        {
            // A field-like event is stored in a private instance field of the same name. Nulling
            // it drops every handler at once, including ones this class holds no reference to.
            var field = typeof(SignaturePanelItemContext).GetField("PropertyChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // If the field is not found, nothing is cleared.
            field?.SetValue(this, null);
        }
    }
}
