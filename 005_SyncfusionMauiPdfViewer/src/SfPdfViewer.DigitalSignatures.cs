/*
 * Handles zooming, layout-direction and size changes, and the digital signing and validation of
 * signature form fields for the viewer. Signing saves the current document to memory and reopens
 * it for the signer. It then reloads the signed bytes in the viewer, finds the field again by name
 * and raises DocumentSigned. Validation gathers the signed fields and runs them through
 * DigitalSignatureValidator. It writes each result back to its field, computes an overall document
 * status and refreshes the status indicator. The fields m_isSignatureValidationCompleted,
 * m_documentSignatureStatus and m_lastValidationTrustedCertificateThumbprints carry validation
 * state between these methods, and the thumbprint snapshot decides whether a later revalidation
 * runs at all.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Themes;
using System.Collections.Generic;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf;
using View = Microsoft.Maui.Controls.View;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Primitives;
using System.Linq;
using Microsoft.Maui.Graphics.Text;
using Syncfusion.Maui.Buttons;

namespace Syncfusion.Maui.PdfViewer
{
	/// <summary>
	/// SfPdfViewer is a control designed to load and display PDF documents.
	/// It supports PDF rendering, navigation between pages, and various display configurations including continuous scrolling and single-page view.
	/// Additional features include zooming, form-filling, text selection, and annotation capabilities.
	/// </summary>
	/// <seealso cref="SfView" />
	public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
	{
		/// <summary>
		/// Before a document is loaded the factor is only stored in m_zoomToRequest. Once loaded,
		/// continuous layout zooms the shared scroll view around its current scroll offset, while
		/// single-page layout zooms the page view for PageNumber through the dispatcher.
		/// </summary>
		private void ZoomTo(double zoomFactor)
		{
			if (m_isDocumentLoaded)
			{
				

				if (PageLayoutMode == PageLayoutMode.Continuous)
				{
					ScrollView?.ZoomTo(zoomFactor, new Point(ScrollView.ScrollX, ScrollView.ScrollY));
				}
				else if (SinglePageViewContainer != null)
				{
					var singlePageView = GetCurrentSinglePageView(PageNumber);

					// The zoom is skipped when the page already has this factor, unless ZoomMode
					// is not Default, in which case the same factor is applied again.
					if (singlePageView != null && (singlePageView.ZoomFactor != zoomFactor || ZoomMode != ZoomMode.Default))
						DispatcherUtils.Dispatch(this, () => singlePageView.ZoomTo(zoomFactor, new Point(singlePageView.ScrollX, singlePageView.ScrollY)));
				}
			}
			else
			{
				m_zoomToRequest = zoomFactor;
			}
		}

		/// <summary>
		/// Reacts to two properties only: FlowDirection is pushed to child views, dialogs and
		/// toolbar icons, and AnnotationMode clears redaction state.
		/// </summary>
		private void OnPdfViewerPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{

			if (e.PropertyName == nameof(FlowDirection))
			{
				if (this.ScrollView != null)
				{
					this.ScrollView.FlowDirection = this.FlowDirection;
				}

				if (this.OutlineView != null)
				{
					this.OutlineView.FlowDirection = this.FlowDirection;
				}
				if (SignaturePanelView != null)
				{
					SignaturePanelView.FlowDirection = FlowDirection;
				}

				// Dialogs get both the property and an UpdateFlowDirection call, so their inner
				// layout follows the new direction as well as the dialog itself.
				if (m_signatureValidationDialog != null)
				{
					m_signatureValidationDialog.FlowDirection = FlowDirection;
					m_signatureValidationDialog.UpdateFlowDirection(FlowDirection);
				}
				if (RedactionPageDialog != null)
				{
					RedactionPageDialog.FlowDirection = FlowDirection;
					RedactionPageDialog.UpdateFlowDirection(FlowDirection);
				}
				if (RedactionDialog != null)
				{
					RedactionDialog.FlowDirection = FlowDirection;
					RedactionDialog.UpdateFlowDirection(FlowDirection);
				}
				if (CustomStampViewDialogMobile != null && CustomStampViewDialogMobile.backButton != null)
				{
					
					// A 180 degree rotation mirrors the back arrow for right-to-left layouts and 0
					// restores it, so toggling back and forth leaves no leftover rotation.
					CustomStampViewDialogMobile.backButton.Rotation = FlowDirection == FlowDirection.RightToLeft ? 180 : 0;
				}
				if (this.ShapeAnnotationsToolbarViewMobile != null && this.ShapeAnnotationsToolbarViewMobile.OverlayToolbar != null && this.ShapeAnnotationsToolbarViewMobile.OverlayToolbar.BackIcon != null)
				{
					
					this.ShapeAnnotationsToolbarViewMobile.OverlayToolbar.BackIcon.Rotation = FlowDirection == FlowDirection.RightToLeft ? 180 : 0;
				}
				if (this.TextMarkupToolbarViewMobile != null && this.TextMarkupToolbarViewMobile.OverlayToolbar != null && this.TextMarkupToolbarViewMobile.OverlayToolbar.BackIcon != null)
				{
					
					this.TextMarkupToolbarViewMobile.OverlayToolbar.BackIcon.Rotation = FlowDirection == FlowDirection.RightToLeft ? 180 : 0;
				}

				// Each edit toolbar updates its own back icon; the null-conditional calls skip
				// toolbars that have not been created yet.
				FreeTextEditToolbarViewMobile?.UpdateToolbarBackIcon();
				InkEditToolbarViewMobile?.UpdateToolbarBackIcon();
				EraserEditToolbarViewMobile?.UpdateToolbarBackIcon();
				LineEditToolbarViewMobile?.UpdateToolbarBackIcon();
				ArrowEditToolbarViewMobile?.UpdateToolbarBackIcon();
				RectangleEditToolbarViewMobile?.UpdateToolbarBackIcon();
				CircleEditToolbarViewMobile?.UpdateToolbarBackIcon();
				PolygonEditToolbarViewMobile?.UpdateToolbarBackIcon();
				PolylineEditToolbarViewMobile?.UpdateToolbarBackIcon();
				HighlightEditToolbarViewMobile?.UpdateToolbarBackIcon();
				StrikeOutEditToolbarViewMobile?.UpdateToolbarBackIcon();
				UnderlineEditToolbarViewMobile?.UpdateToolbarBackIcon();
				SquigglyEditToolbarViewMobile?.UpdateToolbarBackIcon();
				StickyNoteEditToolbarViewMobile?.UpdateToolbarBackIcon();
				StampEditToolbarViewMobile?.UpdateToolbarBackIcon();
			}

			if (e.PropertyName == nameof(AnnotationMode))
			{
				// Turning on any annotation mode resets the redaction manager. When redaction mode
				// is None, the desktop area and text mark buttons also lose their highlight by
				// going transparent.
				if (AnnotationMode != Maui.PdfViewer.AnnotationMode.None)
				{
					ResetRedactionManager();
					if (this.RedactionMode == Maui.PdfViewer.RedactionMode.None)
					{
						if (this.RedactionToolbarViewDesktop?.AreaMarkButton != null)
						{
							this.RedactionToolbarViewDesktop.AreaMarkButton.Background = Colors.Transparent;
						}

						if (this.RedactionToolbarViewDesktop?.TextMarkButton != null)
						{
							this.RedactionToolbarViewDesktop.TextMarkButton.Background = Colors.Transparent;
						}
					}
				}
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			if (this.SinglePageViewContainer != null)
			{
				// Use Grid' ActualWidth and ActualHeight for accurate viewport size
				// variables width and height may not update immediately during dock operations
				double viewportWidth = ScrollViewGridDesktop?.Width ?? width;
				double viewportHeight = ScrollViewGridDesktop?.Height ?? height;

				// A zero or negative size, as can occur before layout completes, is not passed to
				// the single-page container.
				if (viewportWidth > 0 && viewportHeight > 0)
				{
					this.SinglePageViewContainer.PdfViewerSizeAllocated(viewportWidth, viewportHeight);
				}
			}

			// Orientation is compared with the value from the previous call. A change only flags
			// the document view to re-render and does not re-render here.
			var currentOrientation =
				DeviceDisplay.Current.MainDisplayInfo.Orientation;

			if (previousDeviceOrientation != currentOrientation
				&& DocumentView != null)
			{
				DocumentView.RerenderRequiredOnOrientaitonChange = true;
			}

			// Stored after the comparison so the next size change compares against this
			// orientation.
			previousDeviceOrientation = currentOrientation;
		}

		internal void ChangeVisibilityForShapeOverlayToolbar(bool isVisible)
		{
			
		}

		internal void ChangeVisibilityFoTextMarkUpOverlayToolbar(bool isVisible)
		{
			
		}
		#region Public API

		/// <summary>
		/// Signs the specified form field using the configured signing provider or <see cref="SigningOptions.CertificateStream"/>.
		/// Prefer this overload when no external cancellation is required; it delegates to <see cref="SignAsync(SigningOptions, System.Threading.CancellationToken)" /> with <see cref="System.Threading.CancellationToken.None" />.
		/// </summary>
		/// <param name="options">The <see cref="SigningOptions"/> containing target field, provider or certificate input, and signature metadata/appearance settings.</param>
		/// <returns>
		/// A task that returns the signed <see cref="SignatureFormField"/> instance from the reloaded document when successful; otherwise, <see langword="null" />.
		/// </returns>
		public Task<SignatureFormField?> SignAsync( SigningOptions options)
		{
			return SignAsync(options, CancellationToken.None);
		}

		/// <summary>
		/// Signs the specified form field using the configured signing provider or <see cref="SigningOptions.CertificateStream"/>, with support for cancellation.
		/// The document is saved to a temporary stream, opened with the engine, and the signature is applied via <see cref="DigitalSignatureSigner.SignAsync"/>.
		/// The signed document is then reloaded in the viewer and the updated field instance is returned and raised on <see cref="DocumentSigned" />.
		/// </summary>
		/// <param name="options">The <see cref="SigningOptions"/> containing target field, provider or certificate input, and signature metadata/appearance settings.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel the signing operation.</param>
		/// <returns>
		/// A task that returns the signed <see cref="SignatureFormField"/> instance from the reloaded document when successful; otherwise, <see langword="null" />.
		/// </returns>
		internal async Task<SignatureFormField?> SignAsync(
			SigningOptions options,
			CancellationToken cancellationToken = default)
		{
			// Null check
			if (options == null)
			{
				return null;
			}

			// Document must be loaded
			if (!m_isDocumentLoaded || m_documentManager?.LoadedDocument == null)
			{
				return null;
			}

			// Digital signature must be enabled
			if (!DigitalSignatureSettings.EnableSigning)
			{
				return null;
			}

			// Unlike the three silent checks above, a token that is already cancelled raises
			// SigningFailed with Cancelled before any certificate or document work starts.
			if (cancellationToken.IsCancellationRequested)
			{
				this.RaiseSigningFailed(SigningErrorType.Cancelled, "The signing operation was cancelled.", options);
				return null;
			}

			if (options.SignatureField == null)
			{
				this.RaiseSigningFailed(SigningErrorType.InvalidTarget, "A signature field is required.", options);
				return null;
			}

			// A field that is already signed is rejected, so the same field is never signed twice
			// through this path.
			if (options.SignatureField.IsSigned)
			{
				this.RaiseSigningFailed(SigningErrorType.FieldAlreadySigned, "The signature field is already signed.", options);
				return null;
			}

			var provider = DigitalSignatureSettings.SigningProvider;

			X509Certificate2? certificate = null;
			// When a certificate stream is given, its certificate is loaded and the provider's
			// certificate count is not checked. The provider, if any, is still passed to the
			// signer alongside the certificate.
			if (options.CertificateStream != null)
			{
				try
				{
					// Rewinding lets a stream that was read earlier be loaded again; a
					// non-seekable stream is read from wherever it currently is.
					if (options.CertificateStream.CanSeek)
						options.CertificateStream.Position = 0;

					byte[] certBytes;
					using (var ms = new MemoryStream())
					{
						// The whole stream is copied into a byte array because the PKCS#12 loader
						// takes bytes, not a stream.
						options.CertificateStream.CopyTo(ms);
						certBytes = ms.ToArray();
					}

					// Use modern API to avoid SYSLIB0057 warning
					certificate = X509CertificateLoader.LoadPkcs12(
							certBytes,
							options.CertificatePassword,
							X509KeyStorageFlags.DefaultKeySet);
				}
				catch (CryptographicException ex)
				{
					// A wrong password or malformed PKCS#12 data surfaces as a
					// CryptographicException; both it and ArgumentException map to
					// InvalidCertificate with different messages, and other exception types are
					// not caught here.
					this.RaiseSigningFailed(
						SigningErrorType.InvalidCertificate,
						"The certificate could not be loaded. Verify the certificate file and password are correct.",
						options,
						ex);
					return null;
				}
				catch (ArgumentException ex)
				{
					this.RaiseSigningFailed(
						SigningErrorType.InvalidCertificate,
						"The certificate data is invalid.",
						options,
						ex);
					return null;
				}

				if(certificate == null)
				{
					this.RaiseSigningFailed(SigningErrorType.MissingCertificateOrProvider, "A certificate or signing provider is required.", options);
					return null;
				}
			}
			else if (provider != null && provider.Certificates.Count == 0)
			{
				// A provider that offers no certificates is rejected up front instead of failing
				// later inside the signer.
				this.RaiseSigningFailed(
					SigningErrorType.InvalidCertificate,
					"The signing provider did not supply any certificates.",
					options);
				return null;
			}

			// The localized message is used when the resource lookup returns text, otherwise the
			// built-in English message is raised.
			if (certificate == null && provider == null)
			{
				string error = SfPdfViewerResources.GetLocalizedString("SigningCertificateRequired") ??
					"A certificate or signing provider is required. Supply one through SigningOptions.CertificateStream or DigitalSignatureSettings.SigningProvider.";
				this.RaiseSigningFailed(SigningErrorType.MissingCertificateOrProvider, error, options);
				return null;
			}

			// Save the current document to a temporary stream
			using (var flushedStream = new MemoryStream())
			{
				// The signer works on the document as SaveDocument writes it now, not on the
				// originally loaded bytes. The stream is rewound so PdfLoadedDocument reads it
				// from the start.
				SaveDocument(flushedStream);
				flushedStream.Position = 0;

				// The copy is reopened with the document manager's password when one is set, so
				// protected documents can be parsed again.
				using (var documentToSign = m_documentManager.Password == null
					? new PdfLoadedDocument(flushedStream)
					: new PdfLoadedDocument(flushedStream, m_documentManager.Password))
				using (var signedOutput = new MemoryStream())
				{
					var signer = new DigitalSignatureSigner();
					// While signing runs, failures the signer reports itself are forwarded to this
					// viewer's SigningFailed event.
					signer.SigningFailed += this.OnDigitalSignatureSignerFailed;

					bool success;
					try
					{
						// ConfigureAwait(true) resumes on the captured context, so the reload and
						// the DocumentSigned event below run there.
						success = await signer.SignAsync(
							documentToSign,
							options.SignatureField!,
							options,
							certificate,
							provider,
							signedOutput,
							cancellationToken).ConfigureAwait(true);
					}
					catch (OperationCanceledException)
					{
						// Cancellation thrown from inside the signer is reported as Cancelled
						// rather than as a provider failure.
						this.RaiseSigningFailed(
							SigningErrorType.Cancelled,
							"The signing operation was cancelled.",
							options);
						return null;
					}

					if (!success)
					{
						signer.SigningFailed -= this.OnDigitalSignatureSignerFailed;
						this.RaiseSigningFailed(
							SigningErrorType.ProviderSigningFailed,
							"The signing operation failed.",
							options);
						return null;
					}

					var signedBytes = signedOutput.ToArray();
					// An empty output stream is treated as a failure even when the signer reported
					// success, since there would be nothing to load.
					if (signedBytes.Length == 0)
					{
						signer.SigningFailed -= this.OnDigitalSignatureSignerFailed;
						this.RaiseSigningFailed(
							SigningErrorType.ProviderSigningFailed,
							"The signed document was empty.",
							options);
						return null;
					}

					// The signing certificate is added to TrustedCertificates, skipping duplicates
					// by thumbprint. Provider certificates are added only when no stream
					// certificate was loaded.
					if (certificate != null)
					{
						this.AddCertificateToTrustedCertificates(certificate);
					}

					if (provider != null && certificate == null)
					{
						this.AddProviderCertificatesToTrustedCertificates(provider);
					}

					// Clearing the snapshot makes HasTrustedCertificatesChangedSinceLastValidation
					// return true, so the next revalidation check runs a full validation.
					this.InvalidateLastValidationTrustedCertificateSnapshot();
					// Reload the signed output in the viewer
					this.LoadDocument(
						signedBytes,
						m_password,
						FlattenOptions.None);

					// The new field is found by an ordinal, case-sensitive name match. For
					// example, a field named "Sig1" matches only "Sig1", not "sig1".
					var signedField = this.FormFields?
						.OfType<SignatureFormField>()
						.FirstOrDefault(item =>
							string.Equals(
								item.Name,
								options.SignatureField!.Name,
								StringComparison.Ordinal));

					// By this point the viewer already shows the signed document, yet a missing or
					// unsigned field is still reported as a failure and null is returned.
					if (signedField == null || !signedField.IsSigned)
					{
						signer.SigningFailed -= this.OnDigitalSignatureSignerFailed;
						this.RaiseSigningFailed(
							SigningErrorType.ProviderSigningFailed,
							"The signed field could not be reloaded.",
							options);
						return null;
					}

					// Preserve metadata that is not written into the PDF signature value,
					// e.g. SignerName and SignedDate. Do not assign Certificate here,
					// because the reloaded certificate can differ from the certificate
					// supplied in SigningOptions, especially for custom providers.
					if (string.IsNullOrWhiteSpace(signedField.SignerName))
					{
						signedField.SignerName = options.SignerName;
					}

					// The date is filled with the current UTC time only when the reloaded field
					// carries none.
					if (!signedField.SignedDate.HasValue)
					{
						signedField.SignedDate = DateTime.UtcNow;
					}

					// The forwarding handler is detached before the success event, so this signer
					// instance no longer reaches SigningFailed.
					signer.SigningFailed -= this.OnDigitalSignatureSignerFailed;
					this.DocumentSigned?.Invoke(this, new DocumentSignedEventArgs(signedField));
					return signedField;
				}
			}
		}
		/// <summary>
		/// Re-raises the signer's event arguments unchanged, with the viewer as sender.
		/// </summary>
		private void OnDigitalSignatureSignerFailed(object? sender, SigningFailedEventArgs e)
		{
			this.SigningFailed?.Invoke(this, e);
		}

		/// <summary>
		/// Wraps the error type, message, options and optional exception into one
		/// SigningFailedEventArgs and raises SigningFailed.
		/// </summary>
		private void RaiseSigningFailed(SigningErrorType errorType, string message, SigningOptions? options, Exception? exception = null)
		{
			this.SigningFailed?.Invoke(
				this,
				new SigningFailedEventArgs(errorType, message, options, exception));
		}

		private void AddCertificateToTrustedCertificates(X509Certificate2? certificate)
		{
			if (certificate == null)
			{
				return;
			}

			this.AddCertificateToTrustedCertificatesInternal(certificate);
		}

		/// <summary>
		/// Null entries in the provider's list are skipped; the rest go through the same thumbprint
		/// de-duplication as a single certificate.
		/// </summary>
		private void AddProviderCertificatesToTrustedCertificates(ISignatureProvider? provider)
		{
			if (provider == null)
			{
				return;
			}

			var providerCertificates = provider.Certificates;
			if (providerCertificates == null || providerCertificates.Count == 0)
			{
				return;
			}

			for (int i = 0; i < providerCertificates.Count; i++)
			{
				var providerCertificate = providerCertificates[i];
				if (providerCertificate == null)
				{
					continue;
				}

				this.AddCertificateToTrustedCertificatesInternal(providerCertificate);
			}
		}

		/// <summary>
		/// Nothing is added when TrustedCertificates is null. Otherwise a linear scan compares
		/// thumbprints case-insensitively, and the certificate is appended only when no existing
		/// entry matches.
		/// </summary>
		private void AddCertificateToTrustedCertificatesInternal(X509Certificate2 certificate)
		{
			if (certificate == null)
			{
				return;
			}

			var trustedCertificates = this.DigitalSignatureSettings.TrustedCertificates;
			if (trustedCertificates == null)
			{
				return;
			}

			var thumbprint = certificate.Thumbprint;
			foreach (var existingCertificate in trustedCertificates)
			{
				if (existingCertificate != null
					&& string.Equals(existingCertificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
			}

			trustedCertificates.Add(certificate);
		}

		/// <summary>
		/// Builds a case-insensitive set of thumbprints, skipping null certificates and empty
		/// thumbprints. A null trusted list gives an empty set.
		/// </summary>
		private HashSet<string> CaptureTrustedCertificateThumbprints()
		{
			var thumbprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			var trustedCertificates = this.DigitalSignatureSettings?.TrustedCertificates;
			if (trustedCertificates == null)
			{
				return thumbprints;
			}

			foreach (var certificate in trustedCertificates)
			{
				if (certificate == null)
				{
					continue;
				}

				var thumbprint = certificate.Thumbprint;
				if (!string.IsNullOrEmpty(thumbprint))
				{
					thumbprints.Add(thumbprint);
				}
			}

			return thumbprints;
		}

		/// <summary>
		/// A null snapshot means no validation has run or the snapshot was invalidated, which
		/// counts as changed. Set equality ignores order and duplicates: {A, B} equals {B, A},
		/// while adding C to the list counts as a change.
		/// </summary>
		private bool HasTrustedCertificatesChangedSinceLastValidation()
		{
			if (m_lastValidationTrustedCertificateThumbprints == null)
			{
				return true;
			}

			var currentThumbprints = this.CaptureTrustedCertificateThumbprints();
			return !m_lastValidationTrustedCertificateThumbprints.SetEquals(currentThumbprints);
		}

		private void UpdateLastValidationTrustedCertificateSnapshot()
		{
			m_lastValidationTrustedCertificateThumbprints = this.CaptureTrustedCertificateThumbprints();
		}

		private void InvalidateLastValidationTrustedCertificateSnapshot()
		{
			m_lastValidationTrustedCertificateThumbprints = null;
		}

		/// <summary>
		/// Runs a full validation only when validation is enabled, a document is loaded, it has
		/// signed fields and the trusted set differs from the last snapshot. Any exception from the
		/// validation is swallowed.
		/// </summary>
		internal async Task RevalidateSignaturesIfTrustedCertificatesChangedAsync()
		{
			if (!this.DigitalSignatureSettings.EnableValidation)
			{
				return;
			}

			if (!m_isDocumentLoaded || m_documentManager?.LoadedDocument == null)
			{
				return;
			}

			var signedFields = this.FormFields?
				.OfType<SignatureFormField>()
				.Where(item => item.IsSigned)
				.ToList() ?? new List<SignatureFormField>();

			if (signedFields.Count == 0)
			{
				return;
			}

			// The thumbprint comparison comes last because it rebuilds the thumbprint set, which
			// the cheaper checks above can avoid.
			if (!this.HasTrustedCertificatesChangedSinceLastValidation())
			{
				return;
			}

			try
			{
				await this.ValidateSignaturesAsync(CancellationToken.None).ConfigureAwait(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Validates all signed signature fields in the loaded document.
		/// Uses the configured trusted certificates and returns the validation results.
		/// Also raises the <see cref="SignatureValidated"/> event for each validated field.
		/// </summary>
		/// <returns>
		/// A task that returns a read-only list of <see cref="PdfSignatureValidationResult"/> objects,
		/// one for each signature that was validated.
		/// </returns>
		public Task<IReadOnlyList<PdfSignatureValidationResult>> ValidateSignaturesAsync()
		{
			return this.ValidateSignaturesAsync(CancellationToken.None);
		}


		/// <summary>
		/// Each early return gives an empty list: no document, validation disabled, token already
		/// cancelled, no signed fields, or no results from the validator.
		/// </summary>
		internal async Task<IReadOnlyList<PdfSignatureValidationResult>> ValidateSignaturesAsync(CancellationToken cancellationToken = default)
		{
			if (!m_isDocumentLoaded || m_documentManager?.LoadedDocument == null)
			{
				return Array.Empty<PdfSignatureValidationResult>();
			}

			if (!DigitalSignatureSettings.EnableValidation)
			{
				return Array.Empty<PdfSignatureValidationResult>();
			}

			if (cancellationToken.IsCancellationRequested)
			{
				return Array.Empty<PdfSignatureValidationResult>();
			}

			var signedFields = FormFields
				?.OfType<SignatureFormField>()
				.Where(field => field.IsSigned)
				.ToList() ?? new List<SignatureFormField>();

			if (signedFields.Count == 0)
			{
				return Array.Empty<PdfSignatureValidationResult>();
			}

			var validator = new DigitalSignatureValidator();
			var validationResults = await validator.ValidateAllSignaturesAsync(
				m_documentManager.LoadedDocument,
				signedFields,
				DigitalSignatureSettings.TrustedCertificates,
				cancellationToken).ConfigureAwait(true);

			if (validationResults == null || validationResults.Count == 0)
			{
				return Array.Empty<PdfSignatureValidationResult>();
			}

			// Each result is paired with its field. The field keeps the result, is marked signed,
			// and SignatureValidated is raised once per field in the validator's order.
			foreach (var (field, validationResult) in validationResults)
			{
				field.IsSigned = true;
				// The first certificate in the result becomes the field's Certificate; this is
				// null when the result has no certificates.
				field.Certificate = validationResult.Certificates?.FirstOrDefault();
				field.ValidationResult = validationResult;

				var args = new SignatureValidatedEventArgs(field, validationResult);
				SignatureValidated?.Invoke(this, args);
			}

			m_documentSignatureStatus = validator.ComputeDocumentStatus(validationResults.Select(item => item.Result));
			// The document counts as modified if any single result says so. For example, three
			// results with one modified give true.
			bool isDocumentModified = validationResults.Any(item => item.Result.IsDocumentModified);
			// Setting the completion flag before the indicator update is what lets
			// UpdateSignatureStatusIndicator show the banner.
			m_isSignatureValidationCompleted = true;
			UpdateSignatureStatusIndicator(isDocumentModified);
			// The snapshot is refreshed last, so an unchanged trusted list skips the next
			// revalidation.
			this.UpdateLastValidationTrustedCertificateSnapshot();

			return validationResults.Select(item => item.Result).ToList().AsReadOnly();
		}

		/// <summary>
		/// Unlike ValidateSignaturesAsync, this does not check m_isDocumentLoaded, takes no
		/// cancellation and does not write certificates or results back to the fields. It also
		/// updates the indicator without a document-modified flag.
		/// </summary>
		internal async Task ValidateSignaturesOnDocumentLoadAsync()
		{
			if (!this.DigitalSignatureSettings.EnableValidation)
			{
				return;
			}

			if (m_documentManager?.LoadedDocument == null)
			{
				return;
			}

			var signedFields = this.FormFields?
				.OfType<SignatureFormField>()
				.Where(field => field.IsSigned)
				.ToList() ?? new List<SignatureFormField>();

			if (signedFields.Count == 0)
			{
				// With no signed fields, the indicator update hides the banner and sets
				// HasSignatures to false.
				this.UpdateSignatureStatusIndicator();
				return;
			}

			var validator = new DigitalSignatureValidator();
			var validationResults = await validator.ValidateAllSignaturesAsync(
				m_documentManager.LoadedDocument,
				signedFields,
				this.DigitalSignatureSettings.TrustedCertificates,
				CancellationToken.None).ConfigureAwait(true);

			// Empty results return without marking validation complete, so the indicator stays
			// hidden.
			if (validationResults.Count == 0)
			{
				return;
			}

			// Update UI and notify listeners on the main thread
			DispatcherUtils.Dispatch(this, () =>
			{
				foreach (var (field, validationResult) in validationResults)
				{
					var args = new SignatureValidatedEventArgs(field, validationResult);
					this.SignatureValidated?.Invoke(this, args);
				}

				this.m_documentSignatureStatus = validator.ComputeDocumentStatus(validationResults.Select(item => item.Result));
				this.m_isSignatureValidationCompleted = true;
				this.UpdateSignatureStatusIndicator();
				this.UpdateLastValidationTrustedCertificateSnapshot();
			});
		}

		/// <summary>
		/// Initializes the signature status indicator when document loads.
		/// Shows initial status based on loaded signature fields.
		/// </summary>
		private void InitializeSignatureStatusAfterDocumentLoad()
		{
			var signatureFields = this.FormFields?
				.OfType<SignatureFormField>()
				.Where(field => field.IsSigned)
				.ToList() ?? new List<SignatureFormField>();

			// Don't set status yet - wait for validation
			this.UpdateSignatureStatusIndicator(isDocumentModified: false);
		}

		/// <summary>
		/// Checks run in order: no indicator does nothing, and a disabled banner hides it. No
		/// signed fields hides it and clears HasSignatures, as does validation not yet completed.
		/// Only when all pass is the status applied and the indicator shown.
		/// </summary>
		internal void UpdateSignatureStatusIndicator(bool isDocumentModified = false)
		{
			if (this.SignatureStatusIndicator == null)
			{
				return;
			}
			if (!DigitalSignatureSettings.IsValidationBannerVisible)
			{
				this.SignatureStatusIndicator.IsVisible = false;
				return;
			}
			var signatureFields = this.FormFields?
				.OfType<SignatureFormField>()
				.Where(field => field.IsSigned)
				.ToList() ?? new List<SignatureFormField>();
			if ((signatureFields.Count) <= 0)
			{
				this.SignatureStatusIndicator.HasSignatures = false;
				this.SignatureStatusIndicator.IsVisible = false;
				return;
			}
			if (!this.m_isSignatureValidationCompleted)
			{
				this.SignatureStatusIndicator.IsVisible = false;
				return;
			}
			this.SignatureStatusIndicator.HasSignatures = true;
			this.SignatureStatusIndicator.UpdateStatus(this.m_documentSignatureStatus, isDocumentModified);
			this.SignatureStatusIndicator.IsVisible = true;
			
		}
		/// <summary>
		/// Clearing the completion flag keeps UpdateSignatureStatusIndicator hiding the banner
		/// until a validation run sets the flag again.
		/// </summary>
		internal void HideSignatureStatusIndicatorForOverlayDialog()
		{
			if (this.SignatureStatusIndicator != null && this.SignatureStatusIndicator.IsVisible)
			{
				this.SignatureStatusIndicator.IsVisible = false;
			}
			this.m_isSignatureValidationCompleted = false;
		}
		

		#endregion
	}
}
