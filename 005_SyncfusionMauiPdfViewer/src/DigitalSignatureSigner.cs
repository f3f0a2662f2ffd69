/*
 * Signs one named, still-unsigned signature field of a loaded PDF and writes the whole document to
 * a caller-supplied stream, returning whether any bytes were written. SignAsync runs a chain of
 * guards (null arguments, cancellation, name match, field lookup), then builds a PdfSignature
 * either from an X509 certificate or around an external signing provider. When appearance settings
 * are given, it paints a visible appearance before saving. If metadata lines exist, the field is
 * split into a signature half and a metadata half, and each text block is sized by
 * binary-searching the largest Helvetica size whose wrapped lines fit. Drawn strokes and images
 * are scaled uniformly and centred, and only appearance failures are reported through
 * SigningFailed, while other rejections just return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using SizeF = Syncfusion.Drawing.SizeF;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Its only instance state is the SigningFailed subscriber list; the layout and drawing helpers
    /// are static and take everything they need through parameters.
    /// </summary>
    internal sealed class DigitalSignatureSigner
    {
        /// <summary>
        /// Raised only with InvalidAppearance, when ValidateAppearance finds a missing input or
        /// ApplyAppearance returns false; every other rejection in SignAsync returns false without
        /// raising it.
        /// </summary>
        internal event EventHandler<SigningFailedEventArgs> SigningFailed;

        /// <summary>
        /// Signs the given signature field of the loaded PDF document, either with the supplied
        /// certificate or through the external signing provider, and saves the result to the output stream.
        /// </summary>
        public async Task<bool> SignAsync(PdfLoadedDocument document, SignatureFormField field, SigningOptions options, X509Certificate2 certificate, ISignatureProvider signingProvider, Stream outputStream, CancellationToken cancellationToken = default)
        {
            // Any missing required argument yields false before anything is touched; certificate
            // and signingProvider are checked later because only one of them is needed.
            if (document == null || field == null || options == null || outputStream == null)
            {
                return false;
            }

            // Cancellation is polled between stages and each check returns false; outputStream
            // stays untouched until just before the save, so an early cancel leaves its old
            // contents intact.
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // An already signed field is refused here, and the same test is repeated on the
            // document's own field object below.
            if (field.IsSigned)
            {
                return false;
            }

            // The name from options drives both the match against field and the lookup in the
            // document, so a blank name cannot proceed.
            if (string.IsNullOrWhiteSpace(options.SignatureField.Name))
            {
                return false;
            }

            // Ordinal comparison, so names that differ only by case are treated as different
            // fields and the request is rejected.
            if (!string.Equals(field.Name, options.SignatureField.Name, StringComparison.Ordinal))
            {
                return false;
            }

            // Resolves the document's own signature field by name; the signature is later attached
            // to this object, not to the field passed in.
            PdfLoadedSignatureField loadedField = GetLoadedSignatureField(document, options.SignatureField.Name);
            if (loadedField == null || loadedField.IsSigned)
            {
                return false;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // Appearance is optional; when it is null no custom drawing happens and
            // ApplyAppearance is skipped.
            SignatureAppearanceSettings appearance = options.Appearance;
            if (appearance != null)
            {
                // Validation runs before any signature object exists, so an incomplete Draw or
                // Image request fails without modifying the document.
                string validationError = ValidateAppearance(appearance);
                if (validationError != null)
                {
                    RaiseSigningFailed(SigningErrorType.InvalidAppearance, validationError, options);
                    return false;
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            PdfSignature signature;
            // A non-null provider takes precedence, and the certificate argument is then ignored
            // even if it was supplied.
            if (signingProvider is not null)
            {
                signature = CreateExternalSignature(document, loadedField, options);
                // Maps the digest setting to the name string handed to the adapter; any value
                // other than SHA384 or SHA512 becomes SHA256.
                string hashAlgorithmString = options.DigestAlgorithm switch
                {
                    DigestAlgorithm.SHA384 => "SHA384",
                    DigestAlgorithm.SHA512 => "SHA512",
                    _ => "SHA256",
                };
                // The adapter receives the same cancellation token as this method.
                var signer = new ExternalSignerAdapter(signingProvider, hashAlgorithmString, cancellationToken);
                // The provider's certificates are passed as a list alongside the adapter; the last
                // argument is left null.
                signature.AddExternalSigner(signer, signingProvider.Certificates.ToList(), null);
            }
            else
            {
                // Without a provider a certificate is required, and its absence returns false
                // without raising the event.
                if (certificate == null)
                {
                    return false;
                }

                var pdfCertificate = new PdfCertificate(certificate);
                signature = CreateSignature(document, loadedField, pdfCertificate, options);
            }
            if (signature == null)
            {
                return false;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // The appearance is drawn only after the signature exists because it paints into
            // signature.Appearance.Normal.Graphics; a false result is reported as
            // InvalidAppearance.
            if (appearance != null && !ApplyAppearance(signature, loadedField, options))
            {
                RaiseSigningFailed(SigningErrorType.InvalidAppearance, "Signature appearance could not be applied.", options);
                return false;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // The signature is attached only after every check has passed, so a rejection earlier
            // leaves the field unsigned.
            loadedField.Signature = signature;
            // Truncating and rewinding first means leftover bytes from longer earlier content
            // cannot trail the newly saved PDF.
            outputStream.SetLength(0);
            outputStream.Position = 0;
            document.Save(outputStream);
            // The flush takes the token, so a cancel at this point may surface as an
            // OperationCanceledException rather than a false return.
            await outputStream.FlushAsync(cancellationToken);

            // Success means the save produced a non-empty stream.
            return outputStream.Length > 0;
        }

        /// <summary>
        /// Provider path: the signature is created with a null PdfCertificate, and unlike
        /// CreateSignature it copies Reason, LocationInfo and ContactInfo even when they are blank
        /// or null.
        /// </summary>
        private static PdfSignature CreateExternalSignature(PdfLoadedDocument document, PdfLoadedSignatureField loadedField, SigningOptions options)
        {
            PdfSignature signature = new PdfSignature(document, loadedField.Page, (PdfCertificate)null, options.SignatureField.Name, loadedField, null)
            {
                SignedName = options.SignerName,
                Reason = options.Reason,
                LocationInfo = options.LocationInfo,
                ContactInfo = options.ContactInfo,
                Settings =
                {
                    DigestAlgorithm = options.DigestAlgorithm,
                    CryptographicStandard = options.CryptographicStandard,
                }
            };
            return signature;
        }

        /// <summary>
        /// Returns an error message for the first missing input of the chosen mode, or null when
        /// drawing may proceed; Text, None and any other mode pass here, because text content is
        /// checked later when drawing.
        /// </summary>
        private static string ValidateAppearance(SignatureAppearanceSettings appearance)
        {
            switch (appearance.Mode)
            {
                case SignatureAppearanceMode.Draw:
                    if (appearance.SignaturePoints == null || appearance.SignaturePoints.Count == 0)
                    {
                        return "Draw mode requires SignaturePoints to be provided.";
                    }
                    break;

                case SignatureAppearanceMode.Image:
                    if (appearance.ImageBytes == null || appearance.ImageBytes.Length == 0)
                    {
                        return "Image mode requires ImageBytes to be provided.";
                    }
                    break;

                case SignatureAppearanceMode.Text:
                default:
                    // No upfront validation required for text mode
                    break;
            }

            return null;
        }

        /// <summary>
        /// Certificate path: SignedName is always set, while Reason, LocationInfo and ContactInfo
        /// are assigned only when non-blank, otherwise the signature keeps whatever values it
        /// already has.
        /// </summary>
        private static PdfSignature CreateSignature(PdfLoadedDocument document, PdfLoadedSignatureField loadedField, PdfCertificate certificate, SigningOptions options)
        {
            PdfSignature signature = new PdfSignature(document, loadedField.Page, certificate, options.SignatureField.Name, loadedField, null);

            signature.SignedName = options.SignerName;

            if (!string.IsNullOrWhiteSpace(options.Reason))
            {
                signature.Reason = options.Reason;
            }

            if (!string.IsNullOrWhiteSpace(options.LocationInfo))
            {
                signature.LocationInfo = options.LocationInfo;
            }

            if (!string.IsNullOrWhiteSpace(options.ContactInfo))
            {
                signature.ContactInfo = options.ContactInfo;
            }

            signature.Settings.DigestAlgorithm = options.DigestAlgorithm;
            signature.Settings.CryptographicStandard = options.CryptographicStandard;

            return signature;
        }

        /// <summary>
        /// Paints the visible appearance at the field's size and returns false when the field has
        /// no area or any drawer fails, which SignAsync reports as InvalidAppearance.
        /// </summary>
        private static bool ApplyAppearance(PdfSignature signature, PdfLoadedSignatureField loadedField, SigningOptions options)
        {
            if (options.Appearance == null)
            {
                return false;
            }

            float width = loadedField.Bounds.Width;
            float height = loadedField.Bounds.Height;

            if (width <= 0 || height <= 0)
            {
                return false;
            }

            PdfGraphics graphics = signature.Appearance.Normal.Graphics;
            // Insets 2 on each side: a 100 x 40 field gives a rectangle at (2,2) sized 96 x 36,
            // and Math.Max keeps both sides at least 1 for tiny fields.
            RectangleF bounds = new RectangleF(2, 2, Math.Max(1, width - 4), Math.Max(1, height - 4));
            // Metadata lines are built once and shared by the None path and the split layout, so
            // the date text is computed only once per signing.
            List<string> metadataLines = BuildMetadataLines(options);
            bool hasMetadata = metadataLines.Count > 0;

            // None mode draws only metadata over the whole area; with no enabled lines
            // DrawMetadata returns true and the field is left blank.
            if (options.Appearance.Mode == SignatureAppearanceMode.None)
            {
                return DrawMetadata(graphics, options, bounds, metadataLines);
            }

            // Without metadata the chosen drawing gets the full inset rectangle; an unrecognised
            // mode draws nothing and counts as success.
            if (!hasMetadata)
            {
                bool renderedWithoutMetadata = options.Appearance.Mode switch
                {
                    SignatureAppearanceMode.Text => DrawTextAppearance(graphics, options, bounds),
                    SignatureAppearanceMode.Draw => DrawDrawAppearance(graphics, options.Appearance, bounds),
                    SignatureAppearanceMode.Image => DrawImageAppearance(graphics, options.Appearance, bounds),
                    _ => true,
                };

                return renderedWithoutMetadata;
            }

            // With metadata the left half holds the signature and the right half the text,
            // metadataWidth taking the remainder; for a 96-wide rectangle each half is 48 and the
            // metadata half starts at x = 50.
            float halfWidth = bounds.Width * 0.5f;
            float metadataWidth = bounds.Width - halfWidth;
            RectangleF signatureBounds = new RectangleF(bounds.X, bounds.Y, halfWidth, bounds.Height);
            RectangleF metadataBounds = new RectangleF(bounds.X + halfWidth, bounds.Y, metadataWidth, bounds.Height);

            bool renderedWithMetadata = options.Appearance.Mode switch
            {
                SignatureAppearanceMode.Text => DrawTextAppearance(graphics, options, signatureBounds),
                SignatureAppearanceMode.Draw => DrawDrawAppearance(graphics, options.Appearance, signatureBounds),
                SignatureAppearanceMode.Image => DrawImageAppearance(graphics, options.Appearance, signatureBounds),
                _ => true,
            };

            // Metadata is drawn only after the signature half has succeeded.
            if (!renderedWithMetadata)
            {
                return false;
            }

            return DrawMetadata(graphics, options, metadataBounds, metadataLines);
        }

        /// <summary>
        /// Draws SignerName centred at the largest size that fits; a blank name fails because Text
        /// mode has no other content to show, and the parameter named appearance is the whole
        /// SigningOptions.
        /// </summary>
        private static bool DrawTextAppearance(PdfGraphics graphics, SigningOptions appearance, RectangleF bounds)
        {
            string text = appearance.SignerName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // A further 2-unit margin on each side inside the bounds passed in, which already sit
            // 2 inside the field.
            float usableWidth = Math.Max(1, bounds.Width - 4);
            float usableHeight = Math.Max(1, bounds.Height - 4);
            const float maxFontSize = 200f;
            const float minFontSize = 2f;
            // Font size is searched between 2 and 200; a null layout means even the smallest size
            // tried would not fit.
            TextLayout layout = FindBestTextLayout(text, usableWidth, usableHeight, maxFontSize, minFontSize);
            if (layout == null || layout.FontSize <= 0)
            {
                return false;
            }

            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, layout.FontSize);
            // Lines are stacked from the top with no extra spacing and each is re-measured at the
            // chosen size; a line overflowing the width or the bottom (within 0.1) returns false,
            // after earlier lines have already been drawn.
            float currentY = bounds.Y + 2;
            foreach (string line in layout.Lines)
            {
                SizeF size = font.MeasureString(line);
                if (size.Width > usableWidth + 0.1f || currentY + size.Height > bounds.Y + bounds.Height - 2 + 0.1f)
                {
                    return false;
                }

                RectangleF lineBounds = new RectangleF(bounds.X + 2, currentY, usableWidth, size.Height);
                // Lines are already wrapped by FindBestTextLayout, so each is drawn as a single
                // centred line with renderer wrapping turned off.
                PdfStringFormat format = new PdfStringFormat
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Top,
                    WordWrap = PdfWordWrapType.None
                };

                graphics.DrawString(line, font, PdfBrushes.Black, lineBounds, format);
                currentY += size.Height;
            }

            return true;
        }

        /// <summary>
        /// Binary search for the largest font size at which the wrapped text fits. A fitting mid is
        /// kept as best and raises low, otherwise high drops; with 2 and 200 the first try is 101,
        /// then 51.5 if that fails, then 76.25 if 51.5 fits. It returns null when no size tried
        /// ever fits.
        /// </summary>
        private static TextLayout FindBestTextLayout(string text, float availableWidth, float availableHeight, float maximumFontSize, float minimumFontSize)
        {
            if (string.IsNullOrWhiteSpace(text) || availableWidth <= 0 || availableHeight <= 0)
            {
                return null;
            }

            // The chosen size must be the largest at which every wrapped line still fits the
            // available width AND the total wrapped height fits the available height.
            float low = minimumFontSize;
            float high = maximumFontSize;
            TextLayout best = null;

            // Thirty halvings shrink the 198-wide range to under a millionth of a point, so the
            // kept size sits effectively at the fit boundary.
            for (int i = 0; i < 30; i++)
            {
                float mid = (low + high) / 2f;
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, mid);
                List<string> wrapped = WrapTextToWidth(text, font, availableWidth);

                float totalHeight = 0f;
                bool allLinesFitWidth = true;
                foreach (string line in wrapped)
                {
                    SizeF size = font.MeasureString(line);
                    if (size.Width > availableWidth + 0.1f)
                    {
                        allLinesFitWidth = false;
                        break;
                    }

                    totalHeight += size.Height;
                }

                // The 0.1 tolerance absorbs float rounding in measurement, so a size that exactly
                // fills the box is accepted.
                bool fits = allLinesFitWidth && totalHeight <= availableHeight + 0.1f;
                if (fits)
                {
                    best = new TextLayout(mid, wrapped);
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }

            return best;
        }

        /// <summary>
        /// Greedy word wrap: words split on spaces, tabs and line breaks are joined while the line
        /// still fits, otherwise the current line is flushed. Original line breaks act only as
        /// separators, and empty input yields an empty list.
        /// </summary>
        private static List<string> WrapTextToWidth(string text, PdfFont font, float availableWidth)
        {
            List<string> lines = new List<string>();
            string[] words = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string current = string.Empty;

            foreach (string word in words)
            {
                string candidate = string.IsNullOrEmpty(current) ? word : current + " " + word;
                if (font.MeasureString(candidate).Width <= availableWidth)
                {
                    current = candidate;
                    continue;
                }

                if (!string.IsNullOrEmpty(current))
                {
                    lines.Add(current);
                    current = string.Empty;
                }

                // The pieces produced here are never joined with the following word, because
                // current stays empty and the next word starts a fresh line.
                if (font.MeasureString(word).Width > availableWidth)
                {
                    // A single word is too wide even on its own; break it character-aligned
                    // so no entry ever exceeds the available width.
                    foreach (string piece in BreakLongWord(word, font, availableWidth))
                    {
                        lines.Add(piece);
                    }
                }
                else
                {
                    current = word;
                }
            }

            if (!string.IsNullOrEmpty(current))
            {
                lines.Add(current);
            }

            return lines;
        }

        /// <summary>
        /// Collects enabled metadata in a fixed order: signer, location, reason, then date. Enabled
        /// text items that are blank are skipped, while the date is added whenever ShowDate is set,
        /// and ShowLabels prefixes each item with its label.
        /// </summary>
        private static List<string> BuildMetadataLines(SigningOptions appearance)
        {
            List<string> lines = new List<string>();
            if (appearance.Appearance == null)
            {
                return lines;
            }

            bool showLabels = appearance.Appearance.ShowLabels;

            if (appearance.Appearance.ShowSignerName && !string.IsNullOrWhiteSpace(appearance.SignerName))
            {
                lines.Add(showLabels ? "Digitally signed by " + appearance.SignerName : appearance.SignerName);
            }

            if (appearance.Appearance.ShowLocation && !string.IsNullOrWhiteSpace(appearance.LocationInfo))
            {
                lines.Add(showLabels ? "Location: " + appearance.LocationInfo : appearance.LocationInfo);
            }

            if (appearance.Appearance.ShowReason && !string.IsNullOrWhiteSpace(appearance.Reason))
            {
                lines.Add(showLabels ? "Reason: " + appearance.Reason : appearance.Reason);
            }

            if (appearance.Appearance.ShowDate)
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Combines the current culture's short date and short time patterns with a space
                // and applies them to local time at the moment of drawing.
                string dateFormat = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern;
                string displayDate = DateTime.Now.ToString(dateFormat, culture);
                lines.Add(showLabels ? "Date: " + displayDate : displayDate);
            }

            return lines;
        }

        /// <summary>
        /// Draws the metadata left-aligned at the largest size that fits. A null list is rebuilt
        /// from options, and an empty list counts as success with nothing drawn. Like
        /// DrawTextAppearance, it returns false partway through if a line overflows, after earlier
        /// lines have been drawn.
        /// </summary>
        private static bool DrawMetadata(PdfGraphics graphics, SigningOptions appearance, RectangleF bounds, List<string> metadataLines = null)
        {
            metadataLines ??= BuildMetadataLines(appearance);
            if (metadataLines.Count == 0)
            {
                return true;
            }

            float availableWidth = Math.Max(1, bounds.Width - 4);
            float availableHeight = Math.Max(1, bounds.Height - 4);
            const float maxFontSize = 200f;
            const float minFontSize = 2f;
            MetadataLayout wrappedLayout = FindBestMetadataLayout(metadataLines, availableWidth, availableHeight, maxFontSize, minFontSize);
            if (wrappedLayout == null || wrappedLayout.FontSize <= 0)
            {
                return false;
            }

            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, wrappedLayout.FontSize);
            float currentY = bounds.Y + 2;
            foreach (string line in wrappedLayout.Lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                SizeF size = font.MeasureString(line);
                if (size.Width > availableWidth + 0.1f || currentY + size.Height > bounds.Y + bounds.Height - 2 + 0.1f)
                {
                    return false;
                }

                RectangleF lineBounds = new RectangleF(bounds.X + 2, currentY, availableWidth, size.Height);
                PdfStringFormat format = new PdfStringFormat
                {
                    Alignment = PdfTextAlignment.Left,
                    LineAlignment = PdfVerticalAlignment.Top,
                    WordWrap = PdfWordWrapType.None
                };

                graphics.DrawString(line, font, PdfBrushes.Black, lineBounds, format);
                currentY += size.Height;
            }

            return true;
        }

        /// <summary>
        /// Runs the same 30-step size search as FindBestTextLayout, but wraps each metadata item
        /// separately so every item starts on a new line, and records the summed height with the
        /// layout.
        /// </summary>
        private static MetadataLayout FindBestMetadataLayout(List<string> sourceLines, float availableWidth, float availableHeight, float maximumFontSize, float minimumFontSize)
        {
            if (sourceLines == null || sourceLines.Count == 0 || availableWidth <= 0 || availableHeight <= 0)
            {
                return null;
            }

            float low = minimumFontSize;
            float high = maximumFontSize;
            MetadataLayout best = null;

            for (int i = 0; i < 30; i++)
            {
                float mid = (low + high) / 2f;
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, mid);
                List<string> wrappedLines = WrapMetadataLines(sourceLines, font, availableWidth);

                float totalHeight = 0f;
                bool allLinesFitWidth = true;

                foreach (string line in wrappedLines)
                {
                    SizeF size = font.MeasureString(line);
                    if (size.Width > availableWidth + 0.1f)
                    {
                        allLinesFitWidth = false;
                        break;
                    }

                    totalHeight += size.Height;
                }

                bool fits = allLinesFitWidth && totalHeight <= availableHeight + 0.1f;
                if (fits)
                {
                    best = new MetadataLayout(mid, wrappedLines, totalHeight);
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }

            return best;
        }

        /// <summary>
        /// Wraps each source line independently with the same greedy rule as WrapTextToWidth,
        /// splitting only on spaces and tabs; blank source lines are dropped and produce no entry.
        /// </summary>
        private static List<string> WrapMetadataLines(List<string> sourceLines, PdfFont font, float availableWidth)
        {
            List<string> wrapped = new List<string>();

            foreach (string sourceLine in sourceLines)
            {
                if (string.IsNullOrWhiteSpace(sourceLine))
                {
                    continue;
                }

                string[] words = sourceLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string current = string.Empty;
                foreach (string word in words)
                {
                    string candidate = string.IsNullOrEmpty(current) ? word : current + " " + word;
                    if (font.MeasureString(candidate).Width <= availableWidth)
                    {
                        current = candidate;
                        continue;
                    }

                    if (!string.IsNullOrEmpty(current))
                    {
                        wrapped.Add(current);
                        current = string.Empty;
                    }

                    if (font.MeasureString(word).Width > availableWidth)
                    {
                        foreach (string piece in BreakLongWord(word, font, availableWidth))
                        {
                            wrapped.Add(piece);
                        }
                        // Skipping ahead keeps current empty after the pieces, so the next word
                        // starts a fresh line instead of joining the last piece.
                        continue;
                    }

                    current = word;
                }

                if (!string.IsNullOrEmpty(current))
                {
                    wrapped.Add(current);
                }
            }

            return wrapped;
        }

        /// <summary>
        /// Splits a word greedily by character, flushing the piece when one more character would
        /// exceed the width. A lone character is always kept even if it is wider than the width, so
        /// every piece is non-empty and the loop always advances. Such a piece then fails the width
        /// check in the size search, which pushes the size down.
        /// </summary>
        private static List<string> BreakLongWord(string word, PdfFont font, float availableWidth)
        {
            List<string> pieces = new List<string>();
            string current = string.Empty;
            foreach (char ch in word)
            {
                string candidate = current + ch;
                if (!string.IsNullOrEmpty(current) && font.MeasureString(candidate).Width > availableWidth)
                {
                    pieces.Add(current);
                    current = ch.ToString();
                }
                else
                {
                    current = candidate;
                }
            }

            if (!string.IsNullOrEmpty(current))
            {
                pieces.Add(current);
            }

            return pieces;
        }

        /// <summary>
        /// Draws freehand strokes scaled uniformly into the bounds and centred; each stroke is a
        /// flat list of alternating x and y values, and consecutive points are joined by straight
        /// segments.
        /// </summary>
        private static bool DrawDrawAppearance(PdfGraphics graphics, SignatureAppearanceSettings appearance, RectangleF bounds)
        {
            List<List<float>> strokes = appearance.SignaturePoints;
            if (strokes == null || strokes.Count == 0)
            {
                return false;
            }

            // Fails when the finite points span zero width or zero height, so a perfectly
            // horizontal or vertical stroke set is rejected.
            if (!TryGetSignatureBounds(strokes, out float minX, out float minY, out float maxX, out float maxY))
            {
                return false;
            }

            // Spans below 1 are raised to 1, which caps the scale for very small drawings.
            float sourceWidth = Math.Max(1f, maxX - minX);
            float sourceHeight = Math.Max(1f, maxY - minY);
            float availableWidth = Math.Max(1f, bounds.Width - 4);
            float availableHeight = Math.Max(1f, bounds.Height - 4);

            // Uniform scale taken from the tighter axis: strokes spanning 200 x 50 drawn into a 48
            // x 40 bounds (44 x 36 usable) give min(0.22, 0.72) = 0.22, so the result is 44 x 11,
            // placed at X + 2 and Y + 14.5.
            float scale = Math.Min(availableWidth / sourceWidth, availableHeight / sourceHeight);
            float scaledWidth = sourceWidth * scale;
            float scaledHeight = sourceHeight * scale;
            float offsetX = bounds.X + (bounds.Width - scaledWidth) / 2f;
            float offsetY = bounds.Y + (bounds.Height - scaledHeight) / 2f;

            // Pen width follows the scale but is clamped to the range 0.75 to 1.5, so a scale of
            // 0.22 gives a 0.75 pen.
            PdfPen pen = new PdfPen(PdfBrushes.Black, Math.Max(0.75f, Math.Min(1.5f, scale)));

            foreach (List<float> stroke in strokes)
            {
                // A stroke needs at least two points (four values) to form a segment; a trailing
                // odd value is ignored by the loop bound.
                if (stroke == null || stroke.Count < 4)
                {
                    continue;
                }

                // Steps by two through the values, drawing from each point to the next; a NaN or
                // infinite coordinate skips only the segments that touch that point.
                for (int i = 0; i + 3 < stroke.Count; i += 2)
                {
                    float currentX = stroke[i];
                    float currentY = stroke[i + 1];
                    float nextX = stroke[i + 2];
                    float nextY = stroke[i + 3];

                    if (float.IsNaN(currentX) || float.IsNaN(currentY) || float.IsNaN(nextX) || float.IsNaN(nextY) ||
                        float.IsInfinity(currentX) || float.IsInfinity(currentY) || float.IsInfinity(nextX) || float.IsInfinity(nextY))
                    {
                        continue;
                    }

                    // Shifts so the bounding-box minimum lands at the centring offset, then
                    // scales.
                    float drawX1 = offsetX + (currentX - minX) * scale;
                    float drawY1 = offsetY + (currentY - minY) * scale;
                    float drawX2 = offsetX + (nextX - minX) * scale;
                    float drawY2 = offsetY + (nextY - minY) * scale;

                    graphics.DrawLine(pen, drawX1, drawY1, drawX2, drawY2);
                }
            }

            return true;
        }

        /// <summary>
        /// If no finite point exists, the out values stay at the MaxValue and MinValue starting
        /// points, so callers may use them only when this returns true.
        /// </summary>
        private static bool TryGetSignatureBounds(List<List<float>> strokes, out float minX, out float minY, out float maxX, out float maxY)
        {
            minX = float.MaxValue;
            minY = float.MaxValue;
            maxX = float.MinValue;
            maxY = float.MinValue;
            bool hasPoint = false;

            foreach (List<float> stroke in strokes)
            {
                if (stroke == null)
                {
                    continue;
                }

                // An odd trailing value is ignored; a single-point stroke still widens the bounds
                // even though it draws nothing.
                for (int i = 0; i + 1 < stroke.Count; i += 2)
                {
                    float x = stroke[i];
                    float y = stroke[i + 1];

                    if (float.IsNaN(x) || float.IsNaN(y) || float.IsInfinity(x) || float.IsInfinity(y))
                    {
                        continue;
                    }

                    minX = Math.Min(minX, x);
                    minY = Math.Min(minY, y);
                    maxX = Math.Max(maxX, x);
                    maxY = Math.Max(maxY, y);
                    hasPoint = true;
                }
            }

            return hasPoint && maxX > minX && maxY > minY;
        }

        /// <summary>
        /// Decodes the bytes as a bitmap and draws it scaled uniformly and centred with the same
        /// math as the strokes, using the bitmap's Width and Height as the source size.
        /// </summary>
        private static bool DrawImageAppearance(PdfGraphics graphics, SignatureAppearanceSettings appearance, RectangleF bounds)
        {
            byte[] bytes = appearance.ImageBytes;
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }

            using MemoryStream ms = new MemoryStream(bytes, writable: false);
            // The stream wraps the caller's array without copying it and is disposed when the
            // method returns.
            PdfBitmap pdfImage = new PdfBitmap(ms);

            float sourceWidth = pdfImage.Width;
            float sourceHeight = pdfImage.Height;

            if (sourceWidth <= 0 || sourceHeight <= 0)
            {
                return false;
            }

            float availableWidth = Math.Max(1, bounds.Width - 4);
            float availableHeight = Math.Max(1, bounds.Height - 4);

            // A 300 x 100 image in a 44 x 36 usable area gives min(0.147, 0.36), about 0.147, so
            // the image is drawn at about 44 x 14.7.
            float scale = Math.Min(availableWidth / sourceWidth, availableHeight / sourceHeight);
            float scaledWidth = sourceWidth * scale;
            float scaledHeight = sourceHeight * scale;
            float offsetX = bounds.X + (bounds.Width - scaledWidth) / 2f;
            float offsetY = bounds.Y + (bounds.Height - scaledHeight) / 2f;

            graphics.DrawImage(pdfImage, offsetX, offsetY, scaledWidth, scaledHeight);
            return true;
        }

        /// <summary>
        /// Invokes subscribers synchronously with the error type, message, options and an optional
        /// exception; with no subscribers it does nothing.
        /// </summary>
        private void RaiseSigningFailed(SigningErrorType errorType, string message, SigningOptions options, Exception exception = null)
        {
            this.SigningFailed?.Invoke(this, new SigningFailedEventArgs(errorType, message, options, exception));
        }

        /// <summary>
        /// Scans the form's fields in order for a signature field whose name matches ordinally, and
        /// the first match wins; a document without form fields returns null.
        /// </summary>
        private static PdfLoadedSignatureField GetLoadedSignatureField(PdfLoadedDocument document, string fieldName)
        {
            if (document == null || string.IsNullOrWhiteSpace(fieldName) || document.Form?.Fields == null)
            {
                return null;
            }

            foreach (PdfLoadedField field in document.Form.Fields)
            {
                if (field is PdfLoadedSignatureField loadedSignatureField &&
                    string.Equals(loadedSignatureField.Name, fieldName, StringComparison.Ordinal))
                {
                    return loadedSignatureField;
                }
            }

            return null;
        }

        /// <summary>
        /// Result of FindBestTextLayout: the chosen font size and the lines wrapped at that size,
        /// drawn top to bottom.
        /// </summary>
        private sealed class TextLayout
        {
            internal TextLayout(float fontSize, List<string> lines)
            {
                this.FontSize = fontSize;
                this.Lines = lines;
            }

            internal float FontSize { get; }

            internal List<string> Lines { get; }
        }

        /// <summary>
        /// Result of FindBestMetadataLayout; TotalHeight is the summed measured height of the
        /// wrapped lines at FontSize.
        /// </summary>
        private sealed class MetadataLayout
        {
            internal MetadataLayout(float fontSize, List<string> lines, float totalHeight)
            {
                this.FontSize = fontSize;
                this.Lines = lines;
                this.TotalHeight = totalHeight;
            }

            internal float FontSize { get; }

            internal List<string> Lines { get; }

            internal float TotalHeight { get; }
        }
    }
}
