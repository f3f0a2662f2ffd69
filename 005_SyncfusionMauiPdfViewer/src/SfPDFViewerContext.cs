using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

#nullable enable
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The DigitalSignatureSettings class holds configurations and options for handling digital 
    /// signatures within a PDF viewer application.
    /// </summary>
    public sealed class DigitalSignatureSettings
    {
        /// <summary>
        /// An event is raised when the signature panel visibility is changed.
        /// </summary>
        internal Action<bool>? SignaturePanelVisibilityChanged;

        /// <summary>
        /// Specifies whether the signature panel should be visible.
        /// </summary>
        private bool isSignaturePanelVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignatureSettings"></see> class.
        /// </summary>
        internal DigitalSignatureSettings()
        {
            // All options start off and the tap action starts as Auto, so a host that sets nothing
            // gets no validation, no signing and no banner.
            this.EnableValidation = false;
            this.EnableSigning = false;
            // The backing field is assigned rather than the property, so construction never raises
            // SignaturePanelVisibilityChanged.
            this.isSignaturePanelVisible = false;
            this.IsValidationBannerVisible = false;
            this.SignatureFieldTapAction = SignatureFieldTapAction.Auto;
            // Both objects are created once here and exposed get-only, so callers add certificates
            // to this same list instead of replacing it.
            this.SignaturePanelSettings = new SignaturePanelSettings();
            this.TrustedCertificates = new List<System.Security.Cryptography.X509Certificates.X509Certificate2>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document signatures should be validated when the document is loaded.
        /// </summary>
        /// <remarks>When it is  <b>True</b>, SfPDF viewer validates the signatures of the document.</remarks>
        /// <c>True</c>, SfPDF viewer validates the signatures of the document; Otherwise <c>False</c>. The default value is <c>False</c>.
        public bool EnableValidation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether signing is enabled or disabled.
        /// </summary>
        /// <remarks> When it is <b>True</b>, the signing functionality is enabled.</remarks>
        /// <c>True</c>, signing is enabled; Otherwise, it is <c>False</c>. The default value is <c>False</c>.
        public bool EnableSigning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the signature panel is visible.
        /// </summary>
        /// <remarks>When it is <b>true</b>, the signature panel is displayed on the right or bottom, based on the orientation.</remarks>
        /// The default value is <c>False</c>.
        public bool IsSignaturePanelVisible
        {
            get
            {
                return this.isSignaturePanelVisible;
            }

            set
            {
                // Assigning the current value returns early, so subscribers hear only about real
                // changes and never twice for the same state.
                if (this.isSignaturePanelVisible == value)
                {
                    return;
                }

                // The field is updated before the callback runs, so a subscriber that reads
                // IsSignaturePanelVisible sees the new value. With no subscriber the change is
                // only stored.
                this.isSignaturePanelVisible = value;
                this.SignaturePanelVisibilityChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the validation banner is visible.
        /// </summary>
        /// <remarks>When it is <b>True</b>, the validation banner is displayed at the bottom of the PDF Viewer.</remarks>
        /// The default value is <c>False</c>.
        public bool IsValidationBannerVisible { get; set; }

        /// <summary>
        /// Gets or sets the action that should occur when tapping on the signature field.
        /// </summary>
        /// <remarks>
        /// <b>Use SignatureFieldTapAction.Auto. </b> Automatically identifies whether a document is signed or unsigned and invokes 
        /// <see cref="SignaturePanelSettings.ValidateSignatureRequested"/> or  <see cref="SignaturePanelSettings.SignatureRequested"/>.
        /// </remarks>
        /// <remarks>
        /// <b>Use SignatureFieldTapAction.Sign</b> Signs the document regardless of whether it is signed or unsigned, invoking the 
        /// <see cref="SignaturePanelSettings.SignatureRequested"/>.
        /// </remarks>
        /// <remarks>
        /// <b>Use SignatureFieldTapAction.Validate</b> Validates the document to validate signatures regardless of whether the 
        /// document is signed or unsigned, invoking the <see cref="SignaturePanelSettings.ValidateSignatureRequested"/>.
        /// </remarks>
        /// The default value is <see cref="SignatureFieldTapAction.Auto"/>.
        public SignatureFieldTapAction SignatureFieldTapAction { get; set; }

        /// <summary>
        /// Gets the collection of trusted certificates, which is used to validate the digital signatures.
        /// </summary>
        /// <remarks>These certificates are included in the validation result, indicating the signature's reliability.</remarks>
        public IList<System.Security.Cryptography.X509Certificates.X509Certificate2> TrustedCertificates { get; }

        /// <summary>
        /// Gets the signature panel settings, which defines the appearance and behavior of the signature panel.
        /// It includes options to switch between different tabs for signature creation, such as typing, drawing, or uploading an image.
        /// </summary>
        /// <summary>
        /// It includes options to switch between different tabs for signature creation, such as typing, drawing, or uploading an image.
        /// The user can also define which tabs (Type, Image and Draw) should be enabled on the signature panel.
        /// </summary>
        public SignaturePanelSettings SignaturePanelSettings { get; }

        /// <summary>
        /// Gets or sets the signature provider to be used when opening or saving the document.
        /// </summary>
        public ISignatureProvider? SigningProvider { get; set; }
    }

    /// <summary>
    /// Provides information about an event that occurs before an annotation's modal view appears.
    /// </summary>
    public class AnnotationModalViewAppearingEventArgs : ModalViewAppearingEventArgs
    {
        /// <summary>
        /// Gets the annotation associated with the modal view that is about to appear.
        /// </summary>
        public Annotation Annotation { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationModalViewAppearingEventArgs"/> class with the specified annotation.
        /// </summary>
        /// <param name="annotation">The annotation associated with the modal view.</param>
        internal AnnotationModalViewAppearingEventArgs(Annotation annotation)
        {
            this.Annotation = annotation;
        }
    }

    /// <summary>
    /// Provides data for the SfPdfViewer modal view appearing event.
    /// </summary>
    public sealed class DigitalSignatureModalViewAppearingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the signature form field for which the digital signature will be applied.
        /// </summary>
        public SignatureFormField SignatureField { get; }

        /// <summary>
        /// Gets or sets the signing options for the digital signature.
        /// </summary>
        public SigningOptions? Options { get; set; }

        /// <summary>
        /// Gets or sets the signature provider responsible for signing the document.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.AllowNull]
        public ISignatureProvider Provider { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the document signing operation should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignatureModalViewAppearingEventArgs"/> class 
        /// with the specified signature field, signing options, and associated provider.
        /// </summary>
        /// <param name="signatureField">The signature form field associated with the event.</param>
        /// <param name="options">The signing options specifying how the document should be signed.</param>
        /// <param name="provider">The signature provider responsible for handling the signing process.</param>
        internal DigitalSignatureModalViewAppearingEventArgs(SignatureFormField signatureField, SigningOptions options, ISignatureProvider provider)
        {
            // Cancel is not set here and starts as false, so signing goes ahead unless a handler
            // sets it. Options and Provider stay settable so a handler can replace them first.
            this.SignatureField = signatureField;
            this.Options = options;
            // Provider accepts null through AllowNull even though its getter is declared non-null,
            // so readers must still check it.
            this.Provider = provider;
        }
    }

    /// <summary>
    /// Provides data for the document signed event.
    /// </summary>
    public sealed class DocumentSignedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the signature form field object that was used to sign the document.
        /// </summary>
        public SignatureFormField SignatureField { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentSignedEventArgs"/> class with the specified signature form field.
        /// </summary>
        /// <param name="signatureFormField">The signature form field object that was used to sign the document.</param>
        internal DocumentSignedEventArgs(SignatureFormField signatureFormField)
        {
            // The field is fixed at construction, so handlers can read it but not replace it.
            SignatureField = signatureFormField;
        }
    }

    /// <summary>
    /// Contains data related to the PDF document load failure event.
    /// </summary>
    public class DocumentLoadFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="Exception"/> that caused the load failure. Returns null if no exception occurred.
        /// </summary>
        public Exception? Exception { get; private set; }

        /// <summary>
        /// Gets an error message describing the failure.
        /// </summary>
        public string? Message { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the load failure is handled.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Sets event data.
        /// </summary>
        /// <param name="exception">The exception that caused the failure.</param>
        /// <param name="errorMessage">The message describing the failure.</param>
        /// <param name="documentStream">The stream of the document that failed to load.</param>
        /// <param name="documentBytes">The bytes of the document that failed to load.</param>
        internal void SetData(Exception? exception, string? errorMessage, Stream? documentStream = null, byte[]? documentBytes = null)
        {
            // Only the exception and message are stored, and either may be null. Handled is left
            // as it was, so filling the same instance again keeps the earlier handler's choice
            // until it is set anew.
            this.Exception = exception;
            this.Message = errorMessage;
        }
    }

    /// <summary>
    /// Provides data for the document loaded event.
    /// </summary>
    internal class DocumentLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the height of pdf document.
        /// </summary>
        internal double DocumentHeight { get; private set; }

        /// <summary>
        /// Gets the width of pdf document.
        /// </summary>
        internal double DocumentWidth { get; private set; }

        /// <summary>
        /// Gets the number of total pages parsed.
        /// </summary>
        internal int TotalPagesParsed { get; private set; }

        internal DocumentLoadedEventArgs(double documentWidth, double documentHeight, int totalPagesParsed)
        {
            // The constructor goes through SetData so a later refill of the same instance assigns
            // the same three values the same way.
            SetData(documentWidth, documentHeight, totalPagesParsed);
        }

        internal void SetData(double documentWidth, double documentHeight, int totalPagesParsed)
        {
            this.DocumentWidth = documentWidth;
            this.DocumentHeight = documentHeight;
            this.TotalPagesParsed = totalPagesParsed;
        }
    }
    /// <summary>
    /// Represents event arguments to provide information when the pages are changed.
    /// </summary>
    internal class PagesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current pages index.
        /// </summary>
        internal List<int>? CurrentPages { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event is handled or not.
        /// </summary>
        internal bool Handled { get; set; }

        /// <summary>
        /// Sets event data.
        /// </summary>
        internal void SetData(List<int>? currentPages = null)
        {
            // The list reference is kept, not copied, so ClearData empties the caller's list as
            // well.
            this.CurrentPages = currentPages;
        }

        /// <summary>
        /// Clears event data.
        /// </summary>
        internal void ClearData()
        {
            // Data is cleared only after a handler set Handled, and an unhandled event keeps its
            // pages. Handled is reset so the next round starts unhandled.
            if (this.Handled)
            {
                // The null-conditional call covers SetData having been given no list.
                this.CurrentPages?.Clear();
                this.Handled = false;
            }
        }
    }

    /// <summary>
    /// Event arguments for various form field events.
    /// </summary>
    internal class FormFieldEventArgs
    {
        internal FormField? FormField
        {
            // This is read through the widget on every access, so it follows the widget's current
            // field and is null when the widget has none.
            get { return this.FieldWidget.Field; }
        }

        internal Widget FieldWidget { get; }

        internal FormFieldEventArgs(Widget fieldItem)
        {
            this.FieldWidget = fieldItem;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="PdfForm.FormFieldFocusChanged"/> event.
    /// </summary>
    public class FormFieldFocusChangedEvenArgs : EventArgs
    {
        /// <summary>
        /// Gets the form field object associated with the event.
        /// For unsupported field types, this property returns null and the event is not triggered.
        /// </summary>
        public FormField FormField { get; }

        /// <summary>
        /// Gets a value indicating whether the specified form field has received focus.
        /// If set to <c>true</c>, the field received focus; otherwise, the focus was removed.
        /// </summary>
        public bool HasFocus { get; }

        internal FormFieldFocusChangedEvenArgs(FormField formField, bool hasFocus)
        {
            // Both values are fixed at construction, so handlers cannot change the reported focus
            // state.
            this.FormField = formField;
            this.HasFocus = hasFocus;
        }
    }

    /// <summary>
    /// Provides information about an event that occurs before a modal view associated with a form field is shown.
    /// </summary>
    /// <remarks>This class provides the form field context for the upcoming modal view. Consumers can examine
    /// the associated FormField property to determine the context. Cancel indicates
    /// whether the modal view is cancelled.</remarks>
    public class FormFieldModalViewAppearingEventArgs : ModalViewAppearingEventArgs
    {
        /// <summary>
        /// Gets the form field associated with the modal view.
        /// Returns <c>null</c> if the field type is not supported.
        /// </summary>
        public FormField FormField { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldModalViewAppearingEventArgs"/> class.
        /// </summary>
        /// <param name="formField">The form field associated with the event.</param>
        internal FormFieldModalViewAppearingEventArgs(FormField formField)
        {
            // Cancel is inherited and starts false, so the modal view appears unless a handler
            // sets it.
            this.FormField = formField;
        }
    }

    /// <summary>
    /// Contains event data for a form field property change notification, including the property name and the property
    /// values before and after the change.
    /// </summary>
    /// <remarks>FormFieldPropertyChangedEventArgs extends PropertyChangedEventArgs by providing both the old
    /// and new values of the changed property. This enables handlers of the PropertyChanged event to access the
    /// previous value as well as the updated value, which can be useful for validation, undo functionality, or detailed
    /// logging scenarios. This class is intended for internal use within the form field subsystem.</remarks>
    internal class FormFieldPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Get the old value of the element's property.
        /// </summary>
        internal object OldValue { get; }

        /// <summary>
        /// Get the new value of the element's property.
        /// </summary>
        internal object NewValue { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldPropertyChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Property Name.</param>
        /// <param name="oldValue">Old value of the element.</param>
        /// <param name="newValue">New value of the element.</param>
        internal FormFieldPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            // Both values are held as object, so value-type properties arrive boxed and handlers
            // must cast to the property's type.
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="PdfForm.FormFieldValueChanged"/> event.
    /// </summary>
    public class FormFieldValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the form field object associated with the event.
        /// For unsupported field types, this property returns null and the event will not be triggered.
        /// </summary>
        public FormField FormField { get; }

        /// <summary>
        /// Gets the old value of the form field.
        /// </summary>
        public object OldValue { get;  }

        /// <summary>
        /// Gets the new value of the form field.
        /// </summary>
        public object NewValue { get; }

        internal FormFieldValueChangedEventArgs(FormField formField, object oldValue, object newValue)
        {
            this.FormField = formField;
            // Old and new values are stored as given. For value types each is boxed separately, so
            // compare them with Equals, not by reference.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }
}
