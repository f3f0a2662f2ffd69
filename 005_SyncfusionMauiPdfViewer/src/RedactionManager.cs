/*
 * Keeps the pending redaction marks and the current redaction mode, and passes mark add, remove,
 * select and deselect notifications on to subscribers. It also burns every pending mark into the
 * loaded PDF. AttachDocumentManager must be called before ApplyRedactionAsync; without it,
 * applying does nothing. Applying flattens signed signature fields, then queues redaction areas on
 * each page, optionally with overlay text. It then calls Redact once for the whole document and
 * raises RedactionApplied with the results.
 */
using System.Collections.ObjectModel;
using System.Threading;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Redaction;
using Syncfusion.Pdf.Interactive;
using RectangleF = Syncfusion.Drawing.RectangleF;

namespace Syncfusion.Maui.PdfViewer
{
    internal class RedactionManager
    {
        /// <summary>
        /// Marks are added only through OnRedactionMarkAdded, which skips duplicates; nothing in
        /// this class removes entries.
        /// </summary>
        internal ObservableCollection<RedactionMark> RedactionMarks { get; set; } = new ObservableCollection<RedactionMark>();

        internal event EventHandler? RedactionModeChanged;

        internal event EventHandler<RedactionEventArgs>? RedactionMarkAdded;

        internal event EventHandler<RedactionEventArgs>? RedactionMarkRemoved;

        internal event EventHandler<RedactionEventArgs>? RedactionMarkSelected;

        internal event EventHandler<RedactionEventArgs>? RedactionMarkDeselected;

        internal event EventHandler<RedactionAppliedEventArgs>? RedactionApplied;

        private RedactionMode redactionMode;

        internal RedactionSettings RedactionSettings = new RedactionSettings();
        internal PdfDocumentManager? m_documentManager;

        internal RedactionMode RedactionMode
        {
            get
            {
                return redactionMode;
            }
            set
            {
                // RedactionModeChanged fires only when the value actually changes, so setting the
                // same mode again raises nothing.
                if (value == redactionMode)
                {
                    return;
                }

                redactionMode = value;
                RedactionModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void OnRedactionMarkAdded(RedactionEventArgs e)
        {
            if (RedactionMarks == null || e.RedactionMark == null)
            {
                return;
            }

            // A mark counts as already present if another mark has the same page number and equal
            // bounds, or if it is the same instance. Adding a page-2 mark with bounds (10, 10, 50,
            // 20) twice stores one entry.
            bool found = false;
            for (int i = 0; i < RedactionMarks.Count; i++)
            {
                if ((RedactionMarks[i].PageNumber == e.RedactionMark.PageNumber && RedactionMarks[i].Bounds == e.RedactionMark.Bounds) || ReferenceEquals(RedactionMarks[i], e.RedactionMark))
                {
                    found = true;
                }
            }

            if (!found)
            {
                RedactionMarks.Add(e.RedactionMark);
            }

            // Raised even when the mark was a duplicate and was not stored.
            RedactionMarkAdded?.Invoke(this, e);
        }

        internal void OnRedactionMarkRemoved(RedactionEventArgs e)
        {
            if (RedactionMarks == null || e.RedactionMark == null)
            {
                return;
            }

            // Only the event is raised; the mark is not taken out of RedactionMarks here.
            RedactionMarkRemoved?.Invoke(this, e);
        }

        internal void OnRedactionMarkDeselected(RedactionEventArgs e)
        {
            RedactionMarkDeselected?.Invoke(this, e);
        }

        internal void OnRedactionMarkSelected(RedactionEventArgs e)
        {
            RedactionMarkSelected?.Invoke(this, e);
        }

        internal void AttachDocumentManager(PdfDocumentManager manager)
        {
            // Supplies the loaded document that ApplyRedactionAsync reads.
            this.m_documentManager = manager;
        }

        /// <summary>
        /// Draws repeated overlay text to fill a given area using the overlay font/brush.
        /// Honors the horizontal gap between repetitions.
        /// </summary>
        private void DrawRepeatedOverlayText(
            PdfGraphics graphics,
            string? text,
            PdfFont? font,
            PdfBrush? brush,
            float areaWidth,
            float areaHeight,
            float horizontalGap = 6f)
        {
            // Nothing is drawn if the text is null or empty, or if any drawing object is missing.
            if (string.IsNullOrEmpty(text) || graphics == null || font == null || brush == null)
            {
                return;
            }

            // Measure a single instance of the text.
            var size = font.MeasureString(text!);
            float textWidth = (float)size.Width;
            float textHeight = (float)size.Height;

            // Compute cell sizes including gaps to get a grid that fits the area.
            float cellWidth = textWidth + horizontalGap;
            // Rows have no vertical gap, so each row is exactly one text height tall.
            float cellHeight = textHeight;

            // Draw tiled text
            for (float y = 0; y < areaHeight; y += cellHeight)
            {
                // Example: text 40 wide with the default gap of 6 gives cells 46 wide, and text 12
                // high gives rows 12 high. In a 100 × 30 area, copies start at x = 0, 46 and 92 on
                // rows y = 0, 12 and 24. The last copy in each row extends past the area edge.
                for (float x = 0; x < areaWidth; x += cellWidth)
                {
                    graphics.DrawString(text!, font!, brush!, new Syncfusion.Drawing.PointF(x, y));
                }
            }
        }

        internal void ApplyRedactionAsync(CancellationToken cancellationToken)
        {
            // Returns without changes when there are no marks or no loaded document.
            if (this.RedactionMarks.Count == 0 || this.m_documentManager == null || this.m_documentManager?.LoadedDocument == null)
            {
                return;
            }

            PdfLoadedDocument loadedDocument = this.m_documentManager.LoadedDocument;

            if (loadedDocument.Form != null)
            {
                foreach (var field in loadedDocument.Form.Fields)
                {
                    // Signed signature fields are flattened before any redaction is added.
                    if (field is PdfLoadedSignatureField signatureField && signatureField.IsSigned)
                    {
                        signatureField.Flatten = true;
                    }
                }
            }

            foreach (RedactionMark redactionMark in RedactionMarks)
            {
                // Cancellation is checked once per mark. Stopping here returns before Redact is
                // called, so RedactionApplied is not raised, but redactions already added to pages
                // stay queued.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Page numbers start at 1; page index starts at 0, so page 3 maps to index 2.
                int pageIndex = redactionMark.PageNumber - 1;

                PdfLoadedPage? page = loadedDocument.Pages[pageIndex] as PdfLoadedPage;
                if (page != null)
                {
                    PdfRedaction redaction;
                    PdfFont? font = null;
                    PdfBrush? brush = null;
                    // The font and brush are created once per mark and shared by every rectangle
                    // of that mark. They exist only when overlay is on and the overlay text is
                    // non-empty.
                    if (redactionMark.IsOverlay && !string.IsNullOrEmpty(redactionMark.OverlayText))
                    {
                        brush = new PdfSolidBrush(ConversionUtil.ToSfColor(redactionMark.FontColor, 1.0d)!);
                        font = new PdfStandardFont(redactionMark.PdfFontFamily, (float)redactionMark.FontSize);
                    }

                    // Text bounds, when present, replace the mark's own Bounds; empty entries
                    // among them are skipped.
                    if (redactionMark.TextBoundsCollection != null && redactionMark.TextBoundsCollection.Count > 0)
                    {
                        foreach (var bounds in redactionMark.TextBoundsCollection)
                        {
                            if (!bounds.IsEmpty)
                            {
                                RectangleF rect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

                                redaction = new PdfRedaction(rect)
                                {
                                    FillColor = ConversionUtil.ToSfColor(redactionMark.FillColor, 1.0d),
                                };

                                if (redactionMark.IsOverlay && font != null && brush != null && !string.IsNullOrEmpty(redactionMark.OverlayText))
                                {
                                    if (redactionMark.IsRepeat)
                                    {
                                        DrawRepeatedOverlayText(
                                            redaction.Appearance.Graphics,
                                            redactionMark.OverlayText,
                                            font,
                                            brush,
                                            rect.Width,
                                            rect.Height,
                                            6f);
                                    }
                                    else
                                    {
                                        // Without repeat, the text is drawn once from the top-left
                                        // corner at a point, with no layout rectangle.
                                        redaction.Appearance.Graphics!.DrawString(redactionMark.OverlayText, font, brush, new Syncfusion.Drawing.PointF(0, 0));
                                    }
                                }

                                // Queued only; the page content is removed later by
                                // loadedDocument.Redact.
                                page.AddRedaction(redaction);
                            }
                        }
                    }
                    else
                    {
                        // Mark without text bounds: one redaction covers the mark's whole Bounds.
                        RectangleF rect = new RectangleF(redactionMark.Bounds.X, redactionMark.Bounds.Y, redactionMark.Bounds.Width, redactionMark.Bounds.Height);

                        redaction = new PdfRedaction(rect)
                        {
                            FillColor = ConversionUtil.ToSfColor(redactionMark.FillColor, 1.0d),
                        };

                        if (redactionMark.IsOverlay && font != null && brush != null && !string.IsNullOrEmpty(redactionMark.OverlayText))
                        {
                            if (redactionMark.IsRepeat)
                            {
                                DrawRepeatedOverlayText(
                                    redaction.Appearance.Graphics!,
                                    redactionMark.OverlayText,
                                    font,
                                    brush,
                                    rect.Width,
                                    rect.Height,
                                    6f);
                            }
                            else
                            {
                                // Here the text is laid out inside a rectangle the size of the
                                // redaction area.
                                redaction.Appearance.Graphics!.DrawString(redactionMark.OverlayText, font, brush, new Syncfusion.Drawing.RectangleF(0, 0, rect.Width, rect.Height));
                            }
                        }

                        page.AddRedaction(redaction);
                    }
                }
            }

            // Redact processes every redaction queued on any page in one pass.
            List<PdfRedactionResult>? pdfRedactionResults = loadedDocument.Redact();

            // Subscribers get the result list returned by Redact.
            RedactionApplied?.Invoke(this, new RedactionAppliedEventArgs(pdfRedactionResults));
        }
    }
}
