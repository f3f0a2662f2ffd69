namespace Syncfusion.Maui.PdfViewer
{
    using System.ComponentModel;
    using Microsoft.Maui.Graphics;
    using Syncfusion.Pdf.Graphics;

    /// <summary>
    /// Represents a redaction mark within a PDF document.
    /// </summary>
    /// <example>
    /// This example demonstrates how to add a Redaction to the PDF document programmatic:
    /// <code><![CDATA[
    /// RedactionMark redaction = new RedactionMark(new RectF(0, 0, 200, 20), 0);
    /// redaction.FillColor = Colors.Blue;
    /// pdfViewer.Annotations.Add(redaction);
    /// ]]></code>
    /// </example>
    ///  <remarks>
    /// <para>
    /// In the code block above, <b>RedactionMark</b> creates a redaction mark, and
    /// the <b>Colors</b> class assigns a fill color. The <b>Annotations.Add</b> method
    /// inserts the mark into the document so it appears on the page when rendered.
    /// </para>
    /// </remarks>
    /// <seealso cref="SignatureAnnotation"/>
    /// <seealso cref="RectangleAnnotation"/>
    public class RedactionMark : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Starts transparent, unlike the black default in RedactionSettings, so a mark built
        /// directly shows no fill until FillColor is set.
        /// </summary>
        private Color m_fillColor = Colors.Transparent;

        private string m_overlayText = string.Empty;
        private bool m_isOverlay;
        /// <summary>
        /// Left empty rather than normalized: the setter is never run here, and PdfFontFamily maps
        /// an empty name to Helvetica.
        /// </summary>
        private string m_fontFamily = "";
        /// <summary>
        /// The setter stores any value as given, so -1 stays until FontSize is assigned.
        /// </summary>
        private double m_fontSize = -1;
        private bool m_isRepeat;
        private float m_strokeThickness = 1.5f;
        private Color m_fontColor = Colors.Transparent;
        private Color m_markerBorderColor = Colors.Transparent;
        private Color m_markerFillColor = Colors.Transparent;
        /// <summary>
        /// -1 lies outside the 0 to 1 range that the MarkerOpacity setter allows, so only this
        /// initializer can produce it.
        /// </summary>
        private float m_markerOpacity = -1;
        private RectF m_bounds = Rect.Zero;
        private int m_pageNumber;

        /// <summary>
        /// Empty for marks made with the public constructor; the view then treats the mark as a
        /// single area instead of a set of text lines.
        /// </summary>
        private List<RectF> m_lineBounds = new List<RectF>();

        #endregion

        /// <summary>
        /// -1 until assigned elsewhere; the view reports it as its OriginalZIndex.
        /// </summary>
        internal int ZOrder { get; set; } = -1;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionMark" /> class.
        /// </summary>
        /// <param name="bounds">Bounds of the redaction mark.</param>
        /// <param name="pageNumber">Page number where the redaction mark should be added.</param>
        /// <example>
        /// This example demonstrates how to create an redactionMark using the RedactionMark constructor:
        /// <code><![CDATA[
        /// PdfViewer viewer = new PdfViewer();
        /// RedactionMark redaction = new RedactionMark(new RectF(0, 0, 100, 20), 1);
        /// viewer.Annotations.Add(redaction);
        /// ]]></code>
        /// </example>
        public RedactionMark(RectF bounds, int pageNumber)
        {
            m_bounds = bounds;
            m_pageNumber = pageNumber;
        }

        internal RedactionMark(List<RectF> lineBounds, int pageNumber)
        {
            // The caller's list instance is kept, not copied, so later changes to that list show
            // through TextBoundsCollection but leave Bounds as computed here.
            m_lineBounds = lineBounds;
            // Bounds is the box around all line rectangles. For example, lines (10,10,50,12) and
            // (10,24,80,12) give (10,10,80,26).
            m_bounds = ConversionUtil.GetBoundingBox(lineBounds);
            m_pageNumber = pageNumber;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the fill color of the redaction mark.
        /// </summary>
        /// <value>
        /// The fill color of the redaction mark.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the fill color:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.FillColor = Colors.Blue;
        /// ]]></code>
        /// </example>
        public Color FillColor
        {
            get
            {
                return m_fillColor;
            }
            set
            {
                if (m_fillColor != value)
                {
                    Color oldvalue = m_fillColor;
                    m_fillColor = value;
                    this.OnPropertyChanged(nameof(this.FillColor), oldvalue, m_fillColor);
                }
            }
        }

        internal bool IsOverlay
        {
            // Changed only through OverlayText without an event, or through this setter, which
            // raises its own.
            get => m_isOverlay;
            set
            {
                if (m_isOverlay != value)
                {
                    bool oldvalue = m_isOverlay;

                    m_isOverlay = value;
                    this.OnPropertyChanged(nameof(this.IsOverlay), oldvalue, m_isOverlay);
                }
            }
        }

        /// <summary>
        /// No PropertyChanged is raised here, so an open view is not redrawn when this changes.
        /// </summary>
        internal float StrokeThickness
        {
            get => m_strokeThickness;
            set => m_strokeThickness = value;
        }

        /// <summary>
        /// Gets or sets the overlay text to be displayed inside the <see cref="RedactionMark"/> after the redaction process.
        /// If not specified, a black mark is placed in the redacted area.
        /// </summary>
        /// <value>
        /// Text to overlay the redaction mark. Default value: Empty string.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the overlay text:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.OverlayText = "Classified";
        /// ]]></code>
        /// </example>
        public string OverlayText
        {
            get => m_overlayText;
            set
            {
                // The comparison uses the raw value, so assigning the current text raises no event
                // and leaves IsOverlay as it is.
                if (m_overlayText != value)
                {
                    string oldvalue = m_overlayText;
                    m_overlayText = value;
                    // IsOverlay is written through the field, so no IsOverlay event fires;
                    // listeners must watch OverlayText to notice the overlay turning on or off.
                    // Null and empty both switch it off.
                    if (string.IsNullOrEmpty(m_overlayText))
                    {
                        m_isOverlay = false;
                    }
                    else
                    {
                        m_isOverlay = true;
                    }

                    this.OnPropertyChanged(nameof(this.OverlayText), oldvalue, m_overlayText);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font family of the overlay text inside the <see cref="RedactionMark"/>.
        /// </summary>
        /// <value>
        /// Font family of the overlay text. Unsupported names fall back to <c>Helvetica</c>.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the font family for overlay text:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.FontFamily = "Helvetica";
        /// ]]></code>
        /// </example>
        public string FontFamily
        {
            get
            {
                return m_fontFamily;
            }
            set
            {
                // The comparison runs before normalization, so assigning "Arial" to a mark holding
                // "Helvetica" still raises an event.
                if (m_fontFamily != value)
                {
                    string oldValue = m_fontFamily;
                    m_fontFamily = value;
                    // Normalization means the stored value and the event's new value can differ
                    // from what was assigned. For example, "Arial" becomes "Helvetica".
                    m_fontFamily = this.GetValidFontFamilyText(m_fontFamily);
                    this.OnPropertyChanged(nameof(this.FontFamily), oldValue, m_fontFamily);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size of the overlay text inside the <see cref="RedactionMark"/>.
        /// </summary>
        /// <value>
        /// Font size of the overlay text.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the font size for overlay text:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.FontSize = 14f;
        /// ]]></code>
        /// </example>
        public double FontSize
        {
            get
            {
                return m_fontSize;
            }
            set
            {
                if (m_fontSize != value)
                {
                    double oldValue = m_fontSize;
                    m_fontSize = value;
                    this.OnPropertyChanged(nameof(this.FontSize), oldValue, m_fontSize);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the overlay text should be repeated across the redaction mark.
        /// </summary>
        /// <value>
        /// <c>True</c> if the overlay text should be repeated; otherwise, <c>false</c>.
        /// </value>
        /// <example>
        /// This example demonstrates how to repeat overlay text:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.IsRepeat = true;
        /// ]]></code>
        /// </example>
        public bool IsRepeat
        {
            get
            {
                return m_isRepeat;
            }
            set
            {
                if (m_isRepeat != value)
                {
                    bool oldvalue = m_isRepeat;
                    m_isRepeat = value;
                    this.OnPropertyChanged(nameof(this.IsRepeat), oldvalue, m_isRepeat);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font color of the overlay text inside the <see cref="RedactionMark"/>.
        /// </summary>
        /// <value>
        /// Font color of the overlay text.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the font color for overlay text:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.FontColor = Colors.Blue;
        /// ]]></code>
        /// </example>
        public Color FontColor
        {
            get
            {
                return m_fontColor;
            }
            set
            {
                if (m_fontColor != value)
                {
                    Color oldvalue = m_fontColor;
                    m_fontColor = value;
                    this.OnPropertyChanged(nameof(this.FontColor), oldvalue, m_fontColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color of the <see cref="RedactionMark"/> marker.
        /// </summary>
        /// <value>
        /// Border color of the marker.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the border color for the redaction marker:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.MarkerBorderColor = Colors.Red;
        /// ]]></code>
        /// </example>
        public Color MarkerBorderColor
        {
            get
            {
                return m_markerBorderColor;
            }
            set
            {
                if (m_markerBorderColor != value)
                {
                    Color oldvalue = m_markerBorderColor;
                    m_markerBorderColor = value;
                    this.OnPropertyChanged(nameof(this.MarkerBorderColor), oldvalue, m_markerBorderColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fill color of the <see cref="RedactionMark"/> marker.
        /// </summary>
        /// <value>
        /// Fill color of the marker.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the fill color for the redaction marker:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.MarkerFillColor = Colors.Transparent;
        /// ]]></code>
        /// </example>
        public Color MarkerFillColor
        {
            get
            {
                return m_markerFillColor;
            }
            set
            {
                if (m_markerFillColor != value)
                {
                    Color oldvalue = m_markerFillColor;
                    m_markerFillColor = value;
                    this.OnPropertyChanged(nameof(this.MarkerFillColor), oldvalue, m_markerFillColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the <see cref="RedactionMark"/> marker fill.
        /// </summary>
        /// <value>
        /// The marker opacity. Minimum: 0.0f. Maximum: 1.0f. Values outside this range are set to 1f.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the opacity for the redaction marker:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 0);
        /// mark.MarkerOpacity = 0.8f;
        /// ]]></code>
        /// </example>
        public float MarkerOpacity
        {
            get
            {
                return m_markerOpacity;
            }
            set
            {
                // The check uses the raw input, while the stored value may be clamped.
                if (m_markerOpacity != value)
                {
                    float oldvalue = m_markerOpacity;

                    // Out-of-range values become 1 rather than being clamped to the nearer edge.
                    // For example, -0.2 and 1.5 both store 1.
                    if (value < 0 || value > 1)
                    {
                        m_markerOpacity = 1f;
                    }
                    else
                    {
                        m_markerOpacity = value;
                    }

                    this.OnPropertyChanged(nameof(this.MarkerOpacity), oldvalue, m_markerOpacity);
                }
            }
        }

        /// <summary>
        /// Gets the bounds of the <see cref="RedactionMark"/>.
        /// </summary>
        /// <value>
        /// The bounds of the redaction mark. When defining bounds, zoom factor must not be applied. The viewer performs zoom handling internally.
        /// </value>
        /// <example>
        /// This example demonstrates how to set the bounds of a redaction mark:
        /// <code><![CDATA[
        /// this.pdfViewer.Annotations.Add(new RedactionMark(new RectF(0, 0, 200, 20), 0));
        /// ]]></code>
        /// </example>
        public RectF Bounds
        {
            get
            {
                return m_bounds;
            }
        }

        /// <summary>
        /// Gets the page number of the <see cref="RedactionMark"/>.
        /// </summary>
        /// <value>
        /// Page number on which the redaction mark is placed (expected to be a positive integer).
        /// </value>
        /// <example>
        /// This example demonstrates how to get the page number of a redaction mark:
        /// <code><![CDATA[
        /// RedactionMark mark = new RedactionMark(new RectF(0, 0, 200, 20), 1);
        /// int pageNumber = mark.PageNumber;
        /// ]]></code>
        /// </example>
        public int PageNumber
        {
            get
            {
                return m_pageNumber;
            }
        }

        internal List<RectF> TextBoundsCollection
        {
            get
            {
                return this.m_lineBounds;
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        internal void OnPropertyChanged(string propertyName, object? oldValue = null, object? newValue = null)
        {
            RedactionPropertyChangedEventArgs args = new RedactionPropertyChangedEventArgs(propertyName, oldValue, newValue);
            PropertyChanged?.Invoke(this, args);
        }

        #endregion

        /// <summary>
        /// Matching is exact and case-sensitive. Any other name, including an empty one, maps to
        /// Helvetica, the same list GetValidFontFamilyText uses.
        /// </summary>
        internal PdfFontFamily PdfFontFamily
        {
            get
            {
                switch (m_fontFamily)
                {
                    case "Courier":
                        return PdfFontFamily.Courier;
                    case "Times New Roman":
                        return PdfFontFamily.TimesRoman;
                    case "Symbol":
                        return PdfFontFamily.Symbol;
                    default:
                        return PdfFontFamily.Helvetica;
                }
            }
        }

        /// <summary>
        /// Returns one of four fixed names. "courier", "Arial" or null all fall to the default and
        /// become "Helvetica".
        /// </summary>
        internal string GetValidFontFamilyText(string font)
        {
            switch (font)
            {
                case "Courier":
                    return "Courier";
                case "Times New Roman":
                    return "Times New Roman";
                case "Symbol":
                    return "Symbol";
                default:
                    return "Helvetica";
            }
        }

        #region Events

        /// <summary>
        /// Occurs when a property value gets changed.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion
    }
}
