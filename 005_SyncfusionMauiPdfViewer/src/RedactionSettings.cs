namespace Syncfusion.Maui.PdfViewer
{

    using Microsoft.Maui.Graphics;
    /// <summary>
    /// Represents the redaction settings in a PDF viewer.
    /// </summary>
    /// <example>
    /// The following example shows how to configure redaction settings:
    /// <code><![CDATA[
    /// RedactionSettings settings = new RedactionSettings
    /// {
    ///     FillColor = Colors.Black,
    ///     OverlayText = "CONFIDENTIAL",
    ///     FontFamily = "Helvetica",
    ///     FontSize = 14,
    ///     IsRepeat = true,
    ///     FontColor = Colors.White,
    ///     MarkerBorderColor = Colors.Red,
    ///     MarkerFillColor = Colors.Transparent,
    ///     MarkerOpacity = 0.8f
    /// };
    /// ]]></code>
    /// </example>
    public class RedactionSettings
    {
        /// <summary>
        /// False by default to match the empty default OverlayText. It is switched only by the
        /// OverlayText setter or by IsOverlay itself.
        /// </summary>
        private bool m_isOverlay;
        private bool m_isRepeat;

        /// <summary>
        /// Gets or sets the fill color of the redaction.
        /// </summary>
        /// <remarks>
        /// Can be set to any <see cref="Color"/>. Default is <see cref="Colors.Black"/>.
        /// </remarks>
        public Color FillColor
        {
            get
            {
                return m_fillColor;
            }
            set
            {
                if (value != m_fillColor)
                {
                    m_fillColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the overlay text to be displayed inside the redaction after the redaction process (optional).
        /// If not specified, a black mark is placed in the redacted area.
        /// </summary>
        /// <remarks>
        /// Can be set to any valid string value. Default is empty string.
        /// </remarks>
        public string OverlayText
        {
            get
            {
                return m_overlayText;
            }
            set
            {
                if (value != m_overlayText)
                {
                    m_overlayText = value;
                    // IsOverlay follows the text: null or empty turns it off, and anything else
                    // turns it on.
                    if (string.IsNullOrEmpty(m_overlayText))
                    {
                        m_isOverlay = false;
                    }
                    else
                    {
                        m_isOverlay = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font family of the overlay text inside the <see cref="RedactionMark"/>.
        /// </summary>
        /// <remarks>
        /// Can be set to one of Helvetica (default), Courier, Times New Roman, Symbol. Other names fall back to "Helvetica".
        /// </remarks>
        public string FontFamily
        {
            get
            {
                return m_fontFamily;
            }
            set
            {
                // The comparison runs before normalization, so an unsupported name is stored as
                // "Helvetica" even when that is already the value.
                if (value != m_fontFamily)
                {
                    m_fontFamily = value;
                    // Only Courier, Times New Roman, Symbol and Helvetica survive, so FontFamily
                    // always holds one of these four names.
                    m_fontFamily = this.GetValidFontFamilyText(m_fontFamily);
                }
            }
        }
        internal bool IsOverlay
        {
            get => m_isOverlay;
            set
            {
                if (value != m_isOverlay)
                {
                    m_isOverlay = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size of the overlay text inside the <see cref="RedactionMark"/> (optional).
        /// </summary>
        /// <remarks>
        /// Can be set to any positive value. Default is 12.
        /// </remarks>
        public double FontSize
        {
            get
            {
                return m_fontSize;
            }
            set
            {
                // Any value is stored, including zero or negative values.
                if (value != m_fontSize)
                {
                    m_fontSize = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the overlay text should be repeated across the redaction mark.
        /// </summary>
        /// <remarks>
        /// Can be set to true or false. Default is false.
        /// </remarks>
        public bool IsRepeat
        {
            get
            {
                return m_isRepeat;
            }
            set
            {
                if (value != m_isRepeat)
                {
                    m_isRepeat = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the font color of the overlay text inside the <see cref="RedactionMark"/>.
        /// </summary>
        /// <remarks>
        /// Can be set to any <see cref="Color"/>. Default is <see cref="Colors.Red"/>.
        /// </remarks>
        public Color FontColor
        {
            get
            {
                return m_fontColor;
            }
            set
            {
                if (value != m_fontColor)
                {
                    m_fontColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color of the redaction mark.
        /// </summary>
        /// <remarks>
        /// Can be set to any <see cref="Color"/>. Default is <see cref="Colors.Red"/>.
        /// </remarks>
        public Color MarkerBorderColor
        {
            get
            {
                return m_markerBorderColor;
            }
            set
            {
                if (value != m_markerBorderColor)
                {
                    m_markerBorderColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the fill color of the redaction mark.
        /// </summary>
        /// <remarks>
        /// Can be set to any <see cref="Color"/>. Default is <see cref="Colors.Transparent"/>.
        /// </remarks>
        public Color MarkerFillColor
        {
            get
            {
                return m_markerFillColor;
            }
            set
            {
                if (value != m_markerFillColor)
                {
                    m_markerFillColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the redaction mark fill.
        /// </summary>
        /// <remarks>
        /// Can be set to any float value between 0 and 1; values outside this range are set to 1. Default is 1.
        /// </remarks>
        public float MarkerOpacity
        {
            get
            {
                return m_markerOpacity;
            }
            set
            {
                if (value != m_markerOpacity)
                {
                    // Out-of-range values become 1, not the nearer edge. For example, -0.5 stores
                    // 1.
                    if (value < 0 || value > 1)
                    {
                        m_markerOpacity = 1f;
                    }
                    else
                    {
                        m_markerOpacity = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same exact, case-sensitive list as RedactionMark.GetValidFontFamilyText. Null or any
        /// other name becomes "Helvetica".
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

        /// <summary>
        /// Read-only, with no setter, so it is always 1.5.
        /// </summary>
        internal float StrokeThickness
        {
            get
            {
                return m_strokeThickness;
            }
        }

        /// <summary>
        /// These initial values differ from those of a new RedactionMark, which starts with a
        /// transparent fill and font colour, an empty font name, font size -1 and opacity -1.
        /// </summary>
        private Color m_fillColor = Colors.Black;

        private string m_overlayText = string.Empty;
        private string m_fontFamily = "Helvetica";
        private double m_fontSize = 12;
        private Color m_fontColor = Colors.Red;
        private Color m_markerBorderColor = Colors.Red;
        private Color m_markerFillColor = Colors.Transparent;
        private float m_markerOpacity = 1;
        private float m_strokeThickness = 1.5f;
    }
}
