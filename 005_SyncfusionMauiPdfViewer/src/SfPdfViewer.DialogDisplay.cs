using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.PdfToImageConverter;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using DialogBase = Syncfusion.Maui.Core.Dialogs.DialogBase;
#if IOS || MACOS || MACCATALYST
using Foundation;
using UIKit;
using Microsoft.Maui.Handlers;
using Syncfusion.Maui.Core.Hosting;
#endif
#if ANDROID
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Views;
#endif
#if WINDOWS
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.System;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a powerful and customizable Pdf viewer control in MAUI that allows users to view and interact with PDF files.
    /// </summary>
    /// 
    /// <remarks>
    /// The <see cref="SfPdfViewer"/> class allows you to display, navigate, and annotate PDF documents in your MAUI applications.
    /// It supports multiple platforms (WinUI, Android, iOS, MacCatalyst) and provides features like zooming, page navigation, form filling (AcroForms),
    /// text markup annotations, and more.
    /// 
    /// <para><b>Key Features:</b></para>
    /// <list type="bullet">
    /// <item><description>View PDF documents from various sources (file paths, streams)</description></item>
    /// <item><description>Single page or continuous scroll view layouts</description></item>
    /// <item><description>Zoom controls with programmatic and gesture support</description></item>
    /// <item><description>Form field interactions for AcroForms</description></item>
    /// <item><description>Annotation support (highlight, underline, strikethrough, squiggly, shapes, ink)</description></item>
    /// <item><description>Digital signature capabilities</description></item>
    /// <item><description>Text search and navigation</description></item>
    /// <item><description>Hyperlink navigation and open link events</description></item>
    /// <item><description>Thumbnail navigation and bookmarks</description></item>
    /// </list>
    /// 
    /// <para><b>Platform Support:</b></para>
    /// <para>Cross-platform: Windows, Android, iOS, MacCatalyst</para>
    /// </remarks>
    /// 
    /// <example>
    /// The following code example demonstrates how to add a <see cref="SfPdfViewer"/> control with basic initialization and configuration in MainPage.xaml:
    /// <code lang="XAML">
    /// &lt;syncfusion:SfPdfViewer 
    ///     x:Name="pdfViewer"&gt;
    /// &lt;/syncfusion:SfPdfViewer&gt;
    /// </code>
    /// 
    /// <para><b>Configuration in MainPage.xaml.cs:</b></para>
    /// <code>
    /// this.pdfViewer.DocumentSource = "Resources/pdf-succinctly.pdf";
    /// </code>
    /// </example>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        /// <summary>
        /// Creates the certificate information dialog.
        /// </summary>
        private void CreateCertificateInformationDialog()
        {
            if (certificateInformationDialog != null)
            {
                return;
            }

            certificateInformationDialog = new CertificateInformationDialog();
            certificateInformationDialog.CertificateSettings = new CertificateInformationDialogThemeSettings();
            certificateInformationDialog.ApplyStyleForButtons();
            certificateInformationDialog.CloseRequested += CertificateInformationDialog_CloseRequested;
        }

        /// <summary>
        /// Handles the close requested event of the certificate information dialog mobile.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void CertificateInformationDialogMobile_CloseRequested(object? sender, EventArgs e)
        {
            CloseDialog(certificateInformationDialogMobile!);
        }

        /// <summary>
        /// Handles the close requested event of the certificate information dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void CertificateInformationDialog_CloseRequested(object? sender, EventArgs e)
        {
            CloseDialog(certificateInformationDialog!);
            if (SignaturePanelView?.overlayContainer != null)
            {
                SignaturePanelView.overlayContainer.IsVisible = true;
            }
        }

        /// <summary>
        /// Displays the certificate information dialog for the specified signature field.
        /// </summary>
        /// <param name="signatureField">The signature form field containing certificate details.</param>
        internal void ShowCertificateInformationDialog(SignatureFormField signatureField)
        {
            if (signatureField == null)
            {
                return;
            }

            CreateCertificateInformationDialog();
            certificateInformationDialog?.SetCertificate(signatureField);
            ShowDialog(certificateInformationDialog!);
        }

        #region Signature Validation Dialog

        /// <summary>
        /// Creates the signature validation dialog.
        /// </summary>
        private void CreateSignatureValidationDialog()
        {
            if (m_signatureValidationDialog != null)
            {
                return;
            }

            m_signatureValidationDialog = new SignatureValidationDialog();
            m_signatureValidationDialog.FlowDirection = FlowDirection;
            m_signatureValidationDialog.UpdateFlowDirection(FlowDirection);
            m_signatureValidationDialog.CloseRequested += SignatureValidationDialog_CloseRequested;
            m_signatureValidationDialog.CertificateInformationRequested += SignatureValidationDialog_CertificateInformationRequested;
        }

        /// <summary>
        /// Handles the close requested event of the signature validation dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SignatureValidationDialog_CloseRequested(object? sender, EventArgs e)
        {
            CloseDialog(m_signatureValidationDialog!);
        }

        /// <summary>
        /// Handles the certificate information requested event of the signature validation dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="signatureField">The signature form field.</param>
        private void SignatureValidationDialog_CertificateInformationRequested(object? sender, SignatureFormField signatureField)
        {
            if (signatureField == null)
            {
                return;
            }

            CreateCertificateInformationDialog();
            certificateInformationDialog?.SetCertificate(signatureField);
            ShowDialog(certificateInformationDialog!);
        }

        /// <summary>
        /// Displays the signature validation dialog for the specified signature field.
        /// </summary>
        /// <param name="signatureField">The signature form field containing validation details.</param>
        internal async void ShowSignatureValidationDialog(SignatureFormField signatureField)
        {
            if (signatureField == null)
            {
                return;
            }

            await RevalidateSignaturesIfTrustedCertificatesChangedAsync();

            CreateSignatureValidationDialog();
            m_signatureValidationDialog?.SetValidationResult(signatureField.ValidationResult, signatureField);
            ShowDialog(m_signatureValidationDialog!);
        }

        /// <summary>
        /// Handles the signed signature field tapped event of the annotations loader.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="field">The signature form field that was tapped.</param>
        private void AnnotationsLoader_SignedSignatureFieldTapped(object? sender, SignatureFormField field)
        {
            if (!DigitalSignatureSettings.EnableValidation)
            {
                return;
            }

            ShowSignatureValidationDialog(field);
        }

        #endregion

        #region Hyperlink Dialog

        /// <summary>
        /// Handles the close requested event of the hyperlink dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void HyperlinkDialog_CloseRequested(object? sender, EventArgs e)
        {
            CloseDialog(hyperlinkDialog!);
        }

        /// <summary>
        /// Shows the message dialog.
        /// </summary>
        private void ShowMessageDialog(string title, string description)
        {
            if (messageDialog == null)
            {
                CreateMessageDialog();
            }

            messageDialog?.SetContent(title, description);
            ShowDialog(messageDialog!);
        }

        /// <summary>
        /// Shows page nagivation error dialog.
        /// </summary>
        /// <param name="title">The title of page navigation error.</param>
        /// <param name="description">The description of page navigation error.</param>
        internal void ShowPageNagivationErrorDialog(string title, string description)
        {
            if (pageNavigationErrorMessage == null)
            {
                CreatePageNavigationErrorDialog();
            }

            pageNavigationErrorMessage?.SetContent(title, description);
            ShowDialog(pageNavigationErrorMessage!);
        }

        /// <summary>
        /// Displays the sticky note.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        /// <param name="isHovered">if set to <c>true</c> [is hovered].</param>
        private void ShowStickyNoteDialog(Annotation annotation, bool isHovered = false, bool isSelected = false)
        {
            if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                if (StickyNoteDialog == null)
                {
                    CreateStickyNoteDialog();
                }

                StickyNoteDialog?.SetAnnotationAndStickyText(stickyNoteAnnotation);

                if (StickyNoteDialog?.StickyNoteEditor != null && StickyNoteDialog.CloseButton != null
                    && StickyNoteDialog.SaveButton != null && StickyNoteDialog.EditButton != null)
                {
                    if (isHovered)
                    {
                        StickyNoteDialog.StickyNoteEditor.IsEnabled = false;
                        StickyNoteDialog.CloseButton.IsVisible = false;
                        StickyNoteDialog.SaveButton.IsVisible = false;
                        StickyNoteDialog.EditButton.IsVisible = false;
                    }
                    else
                    {
                        StickyNoteDialog.StickyNoteEditor.IsEnabled = true;
                        StickyNoteDialog.CloseButton.IsVisible = true;
                        if (AnnotationSettings.CanEdit(annotation) || stickyNoteAnnotation.IsNewlyAdded)
                        {
                            StickyNoteDialog.StickyNoteEditor.IsReadOnly = false;
                            StickyNoteDialog.StickyNoteEditor.IsEnabled = true;
                            StickyNoteDialog.SaveButton.IsVisible = true;
                            StickyNoteDialog.EditButton.IsVisible = false;
                        }
                        else
                        {
                            StickyNoteDialog.SaveButton.IsVisible = false;
                            StickyNoteDialog.EditButton.IsVisible = true;
                            StickyNoteDialog.StickyNoteEditor.IsReadOnly = true;
                            StickyNoteDialog.StickyNoteEditor.IsEnabled = false;
                        }
                    }

                    if (isSelected)
                    {
                        StickyNoteDialog.StickyNoteEditor.IsEnabled = false;
                        StickyNoteDialog.CloseButton.IsVisible = true;
                        StickyNoteDialog.SaveButton.IsVisible = false;
                        StickyNoteDialog.EditButton.IsVisible = true;
                    }
                }

                UpdateStickyNoteDialogPosition(stickyNoteAnnotation);
                ShowDialog(StickyNoteDialog!);
                if (focusedStickyNote == null)
                    focusedStickyNote = stickyNoteAnnotation;
                DialogBase.IsAnyDialogOpen = false;
            }
        }

        /// <summary>
        /// Positions the sticky note relative to the stcky note annotation.
        /// </summary>
        internal void PositionStickyNoteOnZoom()
        {
            if (focusedStickyNote != null)
            {
                UpdateStickyNoteDialogPosition(focusedStickyNote);
            }
        }

        /// <summary>
        /// Updates the sticky note dialog position.
        /// </summary>
        /// <param name="stickyNoteAnnotation">The sticky note annotation.</param>
        private void UpdateStickyNoteDialogPosition(StickyNoteAnnotation stickyNoteAnnotation)
        {
            var location = new Point(stickyNoteAnnotation.Bounds.X, stickyNoteAnnotation.Bounds.Y);
            if (FlowDirection == FlowDirection.RightToLeft && m_viewportManager != null &&
                m_viewportManager.PagesBoundsInfo != null && m_viewportManager.PagesBoundsInfo.ContainsKey(PageNumber - 1) && m_documentManager != null)
            {
                float x = stickyNoteAnnotation.Bounds.X;
                x = (float)(m_viewportManager.PagesBoundsInfo[PageNumber - 1].Width / m_documentManager.PageSizeMultiplier) - x;
                x -= stickyNoteAnnotation.Bounds.Width;
                location = new Point(x, stickyNoteAnnotation.Position.Y);
            }

            SfInteractiveScrollViewExt? scrollView = null;
            if (ScrollView != null)
            {
                scrollView = ScrollView;
            }

            if (PageLayoutMode == PageLayoutMode.Single && SinglePageViewContainer != null)
            {
                scrollView = GetCurrentSinglePageView(PageNumber);
            }

            if (scrollView != null && m_documentManager != null && DocumentView != null && m_viewportManager != null)
            {
                Point pageLocation = (Point)ConversionUtil.ConvertPagePointToClientPoint((PointF)location, stickyNoteAnnotation.PageNumber, scrollView,
                DocumentView.Height, m_viewportManager, m_documentManager.PageSizeMultiplier);
                double width = 254;
                double height = 180;
                double pageMultiplier = m_documentManager.PageSizeMultiplier;
                double x = stickyNoteAnnotation.Bounds.X * pageMultiplier;
                double y = stickyNoteAnnotation.Bounds.Y * pageMultiplier;
                double tempWidth = stickyNoteAnnotation.Bounds.Width * pageMultiplier;
                double tempHeight = stickyNoteAnnotation.Bounds.Height * pageMultiplier;
                var rect = new Rect(x, y, tempWidth, tempHeight);
                double singlePageModeX = ((rect.Width * ZoomFactor) - rect.Width) / 2 - AnnotationConstants.SelectionBorderMargin / 2;
                double singlePageModeY = ((rect.Height * ZoomFactor) - rect.Height) / 2 + AnnotationConstants.SelectionBorderThickness;
                pageLocation = new Point(pageLocation.X + singlePageModeX, pageLocation.Y + rect.Height + singlePageModeY);
                AbsoluteLayout.SetLayoutBounds(StickyNoteDialog!, new Rect(pageLocation, new Size(width, height)));
            }
        }

        /// <summary>
        /// Shows the <see cref="SfPdfViewer"/> free text dialog.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        private void ShowFreeTextDialog(Annotation annotation)
        {
            if (annotation is FreeTextAnnotation freeText && !freeText.IsLocked)
            {
                this.freeText = freeText;
                if (freeTextDialog == null)
                {
                    CreateFreeTextDialog(this.freeText);
                }

                if (freeTextDialog != null && freeTextDialog.FreeTextEditor != null)
                {
                    freeTextDialog.FreeTextEditor.Text = freeText.Text;
                    ShowDialog(freeTextDialog);
                }
            }
        }

        #endregion

        #region ListBox Dialog

        /// <summary>
        /// Shows the ListBox dialog.
        /// </summary>
        /// <param name="listBoxField">The list box field.</param>
        internal void ShowListBoxDialog(ListBoxFormField listBoxField)
        {
            CreateListBoxDialog(listBoxField);
            ShowDialog(listBoxFormFieldListDialog!);
        }

        #endregion

        #region ComboBox Dialog

        /// <summary>
        /// Shows the combo box list dialog.
        /// </summary>
        /// <param name="comboBoxField">The combo box field.</param>
        internal void ShowComboBoxlistDialog(ComboBoxFormField comboBoxField)
        {
            CreateComboBoxListDialog(comboBoxField);
            ShowDialog(comboBoxFormFieldListDialog!);
        }

        #endregion

        /// <summary>
        /// Shows the redaction warning dialog.
        /// </summary>
        internal void ShowRedactionWarningDialog()
        {
            CreateRedactionApplyWarningDialog();
            ShowDialog(RedactionApplyWarningDialog!);
        }

        /// <summary>
        /// Show signature list dialog.
        /// </summary>
        internal void ShowSignatureListDialog()
        {
            CheckSignatureViewOverlayReady();

            if (signatureViewOverlay != null)
            {
                // Ensure the signature overlay is added to the visual tree when needed
                if (signatureViewOverlay.Parent == null)
                {
                    this.Children.Add(signatureViewOverlay);
                }

                signatureViewOverlay.ShowSignatureListDialog();
            }
        }

        

        /// <summary>
        /// Shows the digital signature dialog.
        /// </summary>
        /// <param name="signatureField">The signature form field.</param>
        internal void ShowDigitalSignatureDialog(SignatureFormField? signatureField = null)
        {
            if (signatureField == null)
            {
                return;
            }

            var appearingArgs = new DigitalSignatureModalViewAppearingEventArgs(
                signatureField,
                CreateDefaultSigningOptions(signatureField),
                DigitalSignatureSettings.SigningProvider);

            DigitalSignatureModalViewAppearing?.Invoke(this, appearingArgs);

            if (appearingArgs.Cancel)
            {
                return;
            }

            var signingOptions = appearingArgs.Options ?? CreateDefaultSigningOptions(signatureField);
            var provider = appearingArgs.Provider ?? DigitalSignatureSettings.SigningProvider;

            bool hasCertificateStream = signingOptions.CertificateStream != null && signingOptions.CertificateStream.Length > 0;
            bool hasProvider = provider != null;

            if (!hasCertificateStream && !hasProvider)
            {
                string message = SfPdfViewerResources.GetLocalizedString("SigningCertificateRequired")
                                 ?? "A certificate or signing provider is required. Supply one through SigningOptions.CertificateStream or DigitalSignatureSettings.SigningProvider.";
                RaiseSigningFailed(SigningErrorType.MissingCertificateOrProvider, message, signingOptions, null);
                return;
            }

            if (digitalSignatureDialog == null)
            {
                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                {
                    digitalSignatureDialog = new DigitalSignaturePadDialogMobile();
                }
                else
                {
                    digitalSignatureDialog = new DigitalSignaturePadDialogDesktop();
                }
                digitalSignatureDialog.IsRightToLeft = FlowDirection == FlowDirection.RightToLeft;
                digitalSignatureDialog.ApplyFlowDirection();
                digitalSignatureDialog.SetSigningOptions(appearingArgs.Options, appearingArgs.Provider);
                this.Children.Add(digitalSignatureDialog);
                digitalSignatureDialog.SignatureCreated += DigitalSignatureDialog_SignatureCreated;
                digitalSignatureDialog.CloseRequested += DigitalSignatureDialog_CloseRequested;
            }
            else
            {
                digitalSignatureDialog.SetSigningOptions(appearingArgs.Options, appearingArgs.Provider);
                digitalSignatureDialog.IsRightToLeft = FlowDirection == FlowDirection.RightToLeft;
                digitalSignatureDialog.ApplyFlowDirection();

                if (!Children.Contains(digitalSignatureDialog))
                {
                    Children.Add(digitalSignatureDialog);
                }

                digitalSignatureDialog.IsVisible = true;
            }

            digitalSignatureDialog.SetSignatureField(signatureField);
        }

        /// <summary>
        /// Handles the close requested event of the digital signature dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void DigitalSignatureDialog_CloseRequested(object? sender, EventArgs e)
        {
            if (digitalSignatureDialog != null)
            {
                digitalSignatureDialog.IsVisible = false;
            }

            DigitalSignatureModalViewDisappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the signature created event of the digital signature dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data containing signing options and signature field.</param>
        private async void DigitalSignatureDialog_SignatureCreated(object? sender, DigitalSignatureCreatedEventArgs e)
        {
            if (e == null || e.SignatureField == null || e.SigningOptions == null)
            {
                CloseDigitalSignatureDialog();
                return;
            }

            if (m_documentManager?.LoadedDocument == null)
            {
                CloseDigitalSignatureDialog();
                return;
            }

            var options = e.SigningOptions;

            if (string.IsNullOrWhiteSpace(options.SignatureField.Name))
            {
                options.SignatureField = e.SignatureField; // Ensure field is set
            }

            X509Certificate2? certificate = null;
            if (options.CertificateStream != null)
            {
                try
                {
                    if (options.CertificateStream.CanSeek)
                    {
                        options.CertificateStream.Position = 0;
                    }

                    byte[] certificateBytes;
                    using (MemoryStream certMemoryStream = new MemoryStream())
                    {
                        options.CertificateStream.CopyTo(certMemoryStream);
                        certificateBytes = certMemoryStream.ToArray();
                    }

                    certificate = X509CertificateLoader.LoadPkcs12(
                        certificateBytes,
                        options.CertificatePassword,
                        X509KeyStorageFlags.DefaultKeySet,
                        null);
                }
                catch (System.Security.Cryptography.CryptographicException cryptoEx)
                {
                    RaiseSigningFailed(SigningErrorType.InvalidCertificate, "The certificate could not be loaded. Verify the certificate file and password are correct.", options, cryptoEx);
                    CloseDigitalSignatureDialog();
                    return;
                }
                catch (ArgumentException argEx)
                {
                    RaiseSigningFailed(SigningErrorType.InvalidCertificate, "The certificate data is invalid.", options, argEx);
                    CloseDigitalSignatureDialog();
                    return;
                }
            }

            ISignatureProvider? signingProvider = certificate == null ? (e.SignatureProvider ?? DigitalSignatureSettings.SigningProvider) : null;

            if (certificate == null && signingProvider == null)
            {
                string message = SfPdfViewerResources.GetLocalizedString("SigningCertificateRequired")
                                 ?? "A certificate or signing provider is required. Supply one through SigningOptions.CertificateStream or DigitalSignatureSettings.SigningProvider.";
                RaiseSigningFailed(SigningErrorType.MissingCertificateOrProvider, message, options, null);
                CloseDigitalSignatureDialog();
                return;
            }

            using (MemoryStream flushedStream = new MemoryStream())
            {
                SaveDocument(flushedStream);
                flushedStream.Position = 0;

                using PdfLoadedDocument documentToSign = m_documentManager.Password == null
                    ? new PdfLoadedDocument(flushedStream)
                    : new PdfLoadedDocument(flushedStream, m_documentManager.Password);

                using MemoryStream signedOutput = new MemoryStream();
                var signer = new DigitalSignatureSigner();
                bool signingSucceeded;
                try
                {
                    // Attach the SigningFailed handler only for the duration of the signing call.
                    signer.SigningFailed += OnDigitalSignatureSignerFailed;
                    signingSucceeded = await signer.SignAsync(
                        documentToSign,
                        e.SignatureField,
                        options,
                        certificate,
                        signingProvider,
                        signedOutput);
                }
                finally
                {
                    signer.SigningFailed -= OnDigitalSignatureSignerFailed;
                }

                if (!signingSucceeded)
                {
                    RaiseSigningFailed(SigningErrorType.ProviderSigningFailed, "The signing operation failed.", options, null);
                    CloseDigitalSignatureDialog();
                    return;
                }

                var signedBytes = signedOutput.ToArray();

                if (signedBytes.Length == 0)
                {
                    RaiseSigningFailed(SigningErrorType.ProviderSigningFailed, "The signed document is empty.", options, null);
                    CloseDigitalSignatureDialog();
                    return;
                }

                // Automatically add the signing certificate to TrustedCertificates
                if (certificate != null)
                {
                    // User provided certificate via stream - add it to TrustedCertificates
                    AddCertificateToTrustedCertificates(certificate);
                }

                // Otherwise add certificates from the provider
                if (signingProvider != null && certificate == null)
                {
                    AddProviderCertificatesToTrustedCertificates(signingProvider);
                }

                InvalidateLastValidationTrustedCertificateSnapshot();

                LoadDocument(signedBytes, m_password, FlattenOptions.None);

                var signedField = FormFields?
                    .OfType<SignatureFormField>()
                    .FirstOrDefault(field => string.Equals(field.Name, options.SignatureField.Name, StringComparison.Ordinal));

                if (signedField == null)
                {
                    RaiseSigningFailed(SigningErrorType.InvalidTarget, "Unable to locate the signed signature field after signing the document.", options, null);
                    CloseDigitalSignatureDialog();
                    return;
                }

                if (!signedField.IsSigned)
                {
                    RaiseSigningFailed(SigningErrorType.ProviderSigningFailed, "The signature field was not signed successfully.", options, null);
                    CloseDigitalSignatureDialog();
                    return;
                }

                if (string.IsNullOrWhiteSpace(signedField.SignerName))
                {
                    signedField.SignerName = options.SignerName;
                }

                if (!signedField.SignedDate.HasValue)
                {
                    signedField.SignedDate = DateTime.UtcNow;
                }

                CloseDigitalSignatureDialog();
                DocumentSigned?.Invoke(this, new DocumentSignedEventArgs(signedField));
            }
        }

        /// <summary>
        /// Closes the digital signature dialog and raises the disappearing event.
        /// </summary>
        private void CloseDigitalSignatureDialog()
        {
            if (digitalSignatureDialog != null)
            {
                digitalSignatureDialog.IsVisible = false;
                digitalSignatureDialog.ResetDialogState();
                DigitalSignatureModalViewDisappearing?.Invoke(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Shows the signature dialog.
        /// </summary>
        internal void ShowSignatureDialog(SignatureFormField? signatureField = null)
        {
            CheckSignatureViewOverlayReady();

            if (signatureViewOverlay != null)
            {
                signatureViewOverlay.SetSignatureFieldToSign(signatureField);

                if (!signatureViewOverlay.ShowSignaturePad())
                {
                    if (signatureViewOverlay.Parent == null)
                    {
                        this.Children.Add(signatureViewOverlay);
                    }
                }
                else
                {
                    this.AnnotationMode = AnnotationMode.None;
                }
            }
        }

        /// <summary>
        /// Handles the signature dialog modal view appearning event of the signature view overlay.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SignatureViewOverlay_SignatureDialogModalViewAppearning(object? sender, FormFieldModalViewAppearingEventArgs e)
        {
            OnSignatureModalViewAppearing(e);
        }

        /// <summary>
        /// Sets the signature list dialog margin.
        /// </summary>
        /// <param name="marginLeftValue">The left margin value.</param>
        internal void SetSignatureListDialogMargin(double marginLeftValue)
        {
            signatureViewOverlay?.SetSignatureListDialogMargin(marginLeftValue);
        }

        /// <summary>
        /// Handles the signature created event of the signature view overlay.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The signature creation completed event data.</param>
        private void SignatureViewOverlay_SignatureCreated(object? sender, SignatureCreationCompletedEventArgs e)
        {
            this.SignatureCreated?.Invoke(this, new Syncfusion.Maui.PdfViewer.SignatureCreatedEventArgs(e.Signature));
            if (e.CanShowToast)
                this.ShowToast(SfPdfViewerResources.GetLocalizedString("AddSignatureToastMessage") ?? "Tap to add the signature", LayoutOptions.Center);
        }

        /// <summary>
        /// Handles the close requested event of the signature view overlay.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SignatureViewOverlay_CloseRequested(object? sender, EventArgs e)
        {
            if (this.AnnotationMode == AnnotationMode.Signature)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            OnSignatureModalViewDisappearing(EventArgs.Empty);
            CloseSignatureDialog();
        }

        /// <summary>
        /// Closes the signature dialog.
        /// </summary>
        internal void CloseSignatureDialog()
        {
            signatureViewOverlay?.Hide();
        }

        #region Password Dialog

        /// <summary>
        /// Shows the password dialog.
        /// </summary>
        private void ShowPasswordDialog()
        {
            if (passwordDialog == null)
            {
                CreatePasswordDialog();
            }

            ShowDialog(passwordDialog!);
        }

        /// <summary>
        /// Shows the hyperlink dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="uri">The URI.</param>
        private void ShowHyperlinkDialog(string title, string uri)
        {
            string navigationWarning = "\n" + uri + "?";

            if (hyperlinkDialog == null)
            {
                CreateHyperlinkDialog();
            }

            if (hyperlinkDialog != null)
            {
                hyperlinkDialog.Uri = uri;
            }

            hyperlinkDialog?.SetContent(title, navigationWarning);
            ShowDialog(hyperlinkDialog!);
        }

        /// <summary>
        /// Closes the open password dialog.
        /// </summary>
        private void ClosePasswordDialog()
        {
            CloseDialog(passwordDialog!);

            UnloadPasswordEventArgs();
        }

        /// <summary>
        /// Adds the loading indicator.
        /// </summary>
        private void AddLoadingIndicator()
        {
            LoadingIndicator = new BusyIndicator();
            Children.Add(LoadingIndicator);
        }

        /// <summary>
        /// Adds the scroll view.
        /// </summary>
        private void AddScrollView()
        {
            ScrollView = CreateScrollView();
            ScrollView.Loaded += OnScrollViewLoaded;
            ScrollView.SizeChanged += OnScrollViewSizeChanged;
            if (ScrollView.PresentedContent != null)
            {
                ScrollView.PresentedContent.Tapped += OnScrollViewTapped;
            }

            ScrollView.ZoomChangingCompleted += OnZoomChangingCompleted;
            ScrollView.PropertyChanged += OnScrollViewPropertyChanged;
            if (ScrollView.m_panZoomListener != null)
                ScrollView.m_panZoomListener.OnTouch += M_panZoomListener_OnTouch;
        }

        #endregion
    }
}
