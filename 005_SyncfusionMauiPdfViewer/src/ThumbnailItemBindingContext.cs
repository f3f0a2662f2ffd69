/*
 * Per-page state for one thumbnail cell: page number, rendered image, current-page flag, and two
 * pairs of display sizes, one for desktop and one for mobile. Every change raises PropertyChanged,
 * so bindings refresh. Setting PageNumber also raises FormattedPageNumber and rewrites
 * AutomationId. Setting ThumbnailImage also raises HasThumbnailImage. ThumbnailManager calls
 * UpdateThumbnailImageSize with a page's size, which fits that size inside the limits from
 * ThumbnailConstants, and then assigns the image. Every size passes through NormalizeDimension, so
 * stored sizes are always whole numbers of at least 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a thumbnail item binding context that supports dynamic image updates.
    /// </summary>
    internal class ThumbnailItemBindingContext : INotifyPropertyChanged
    {
        #region Public events

        /// <summary>
        /// Event that is raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region Private fields
        private int m_pageNumber;
        private ImageSource? m_thumbnailImage;
        private bool m_isCurrentPage;
        private string m_automationId = string.Empty;
        /// <summary>
        /// These defaults hold until UpdateThumbnailImageSize runs. The mobile pair also starts
        /// from the card constants, not from the mobile ones.
        /// </summary>
        private double m_thumbnailImageWidth = ThumbnailConstants.ThumbnailCardWidth;
        private double m_thumbnailImageHeight = ThumbnailConstants.ThumbnailCardHeight;
        private double  m_mobileThumbnailImageWidth = ThumbnailConstants.ThumbnailCardWidth;
        private double  m_mobileThumbnailImageHeight = ThumbnailConstants.ThumbnailCardHeight;
        #endregion

        #region Public properties
        
        /// <summary>
        /// Gets or sets the page number displayed in the thumbnail.
        /// </summary>
        public int PageNumber
        {
            get => m_pageNumber;
            set
            {
                // Returning early on an equal value avoids raising three notifications and
                // rewriting AutomationId for no change.
                if (m_pageNumber == value)
                {
                    return;
                }

                m_pageNumber = value;
                RaisePropertyChanged(nameof(PageNumber));
                // FormattedPageNumber has no backing field of its own and is computed from
                // m_pageNumber, so its change has to be raised here by hand.
                RaisePropertyChanged(nameof(FormattedPageNumber));
                // For example, page 7 gives "ThumbnailItem_7". The AutomationId setter raises its
                // own notification through SetProperty.
                AutomationId = $"ThumbnailItem_{value}";
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail image source.
        /// </summary>
        public ImageSource? ThumbnailImage
        {
            get => m_thumbnailImage;
            set
            {
                // SetProperty returns false when the new value equals the current one, so
                // HasThumbnailImage is raised only when the image actually changes.
                if (!SetProperty(ref m_thumbnailImage, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(HasThumbnailImage));
            }
        }

        /// <summary>
        /// Gets a value indicating whether a thumbnail image is available for the page.
        /// </summary>
        public bool HasThumbnailImage => m_thumbnailImage is not null;

        /// <summary>
        /// Gets or sets a value indicating whether this thumbnail belongs to the current page.
        /// </summary>
        public bool IsCurrentPage
        {
            get => m_isCurrentPage;
            set => SetProperty(ref m_isCurrentPage, value);
        }

        public string AutomationId
        {
            get => m_automationId;
            set => SetProperty(ref m_automationId, value);
        }

        public double ThumbnailImageWidth
        {
            get => m_thumbnailImageWidth;
            // The value is normalised before it is compared. For example, 99.6 is stored as 100,
            // and 0 or NaN is stored as 1.
            set => SetProperty(ref m_thumbnailImageWidth, NormalizeDimension(value));
        }

        public double ThumbnailImageHeight
        {
            get => m_thumbnailImageHeight;
            set => SetProperty(ref m_thumbnailImageHeight, NormalizeDimension(value));
        }

        public double MobileThumbnailImageWidth
        {
            get => m_mobileThumbnailImageWidth;
            set => SetProperty(ref m_mobileThumbnailImageWidth, NormalizeDimension(value));
        }

        public double MobileThumbnailImageHeight
        {
            get => m_mobileThumbnailImageHeight;
            set => SetProperty(ref m_mobileThumbnailImageHeight, NormalizeDimension(value));
        }

        /// <summary>
        /// The "00" format pads to at least two digits: 3 gives "03", 12 gives "12" and 120 gives
        /// "120".
        /// </summary>
        public string FormattedPageNumber => m_pageNumber.ToString("00");

        /// <summary>
        /// Both target sizes are computed before anything is assigned. Each Update call then raises
        /// notifications only for the dimensions that really changed.
        /// </summary>
        internal void UpdateThumbnailImageSize(double imageWidth, double imageHeight)
        {
            CalculateDesktopThumbnailImageSize(imageWidth, imageHeight, out double desktopWidth, out double desktopHeight);
            CalculateMobileThumbnailImageSize(imageWidth, imageHeight, out double mobileWidth, out double mobileHeight);
            UpdateDesktopDimensions(desktopWidth, desktopHeight);
            UpdateMobileDimensions(mobileWidth, mobileHeight);
        }

        #region Private methods
        /// <summary>
        /// Example: a 612 x 792 portrait page has a width scale of 100/612 ≈ 0.163 and a height
        /// scale of 132/792 ≈ 0.167. The smaller scale, 0.163, wins, giving 100 x 129. A 792 x 612
        /// landscape page uses the 160 limit: the scales are 0.202 and 0.216, which gives 160 x
        /// 124.
        /// </summary>
        private static void CalculateDesktopThumbnailImageSize(double imageWidth, double imageHeight, out double calculatedWidth, out double calculatedHeight)
        {
            if (!HasValidDimensions(imageWidth, imageHeight))
            {
                calculatedWidth = ThumbnailConstants.ThumbnailCardWidth;
                calculatedHeight = ThumbnailConstants.ThumbnailCardHeight;
                return;
            }

            double maximumWidth = imageWidth > imageHeight
                ? ThumbnailConstants.ThumbnailImageMaxLandscapeWidth
                : ThumbnailConstants.ThumbnailImageMaxPortraitWidth;

            double maximumHeight = ThumbnailConstants.ThumbnailImageMaxHeight;
            CalculateAspectFitSize(imageWidth, imageHeight, maximumWidth, maximumHeight, out calculatedWidth, out calculatedHeight);
        }

        /// <summary>
        /// This is the same as the desktop fit except for the 132 landscape limit. For example, 792
        /// x 612 gives a scale of min(132/792, 132/612) ≈ 0.167, which yields 132 x 102.
        /// </summary>
        private static void CalculateMobileThumbnailImageSize(double imageWidth, double imageHeight, out double calculatedWidth, out double calculatedHeight)
        {
            if (!HasValidDimensions(imageWidth, imageHeight))
            {
                calculatedWidth = ThumbnailConstants.ThumbnailCardWidth;
                calculatedHeight = ThumbnailConstants.ThumbnailCardHeight;
                return;
            }

            double maximumWidth = imageWidth > imageHeight
                ? ThumbnailConstants.MobileThumbnailImageMaxLandscapeWidth
                : ThumbnailConstants.MobileThumbnailImageMaxPortraitWidth;

            CalculateAspectFitSize(imageWidth, imageHeight, maximumWidth, ThumbnailConstants.MobileThumbnailImageMaxHeight, out calculatedWidth, out calculatedHeight);
        }

        /// <summary>
        /// Taking the smaller of the two scales keeps the aspect ratio while fitting both limits.
        /// When the inputs are invalid, the result is the whole limit box, raised to at least 1.
        /// </summary>
        private static void CalculateAspectFitSize(double sourceWidth, double sourceHeight, double maximumWidth, double maximumHeight, out double calculatedWidth, out double calculatedHeight)
        {
            if (!HasValidDimensions(sourceWidth, sourceHeight) || !HasValidDimensions(maximumWidth, maximumHeight))
            {
                calculatedWidth = Math.Max(1d, NormalizeDimension(maximumWidth));
                calculatedHeight = Math.Max(1d, NormalizeDimension(maximumHeight));
                return;
            }

            double widthScale = maximumWidth / sourceWidth;
            double heightScale = maximumHeight / sourceHeight;
            double scale = Math.Min(widthScale, heightScale);

            // This catches a scale that is still not finite or positive after the division, for
            // example when a very small source dimension overflows the quotient.
            if (!double.IsFinite(scale) || scale <= 0)
            {
                calculatedWidth = Math.Max(1d, NormalizeDimension(maximumWidth));
                calculatedHeight = Math.Max(1d, NormalizeDimension(maximumHeight));
                return;
            }

            // Each side is rounded on its own, so the aspect ratio can shift by up to a pixel.
            // Clamping keeps the result between 1 and the limit even after rounding.
            calculatedWidth = Math.Clamp(Math.Round(sourceWidth * scale), 1d, maximumWidth);
            calculatedHeight = Math.Clamp(Math.Round(sourceHeight * scale), 1d, maximumHeight);
        }

        /// <summary>
        /// Both fields are written before either notification is raised, so a handler reacting to
        /// the width change already sees the new height.
        /// </summary>
        private void UpdateDesktopDimensions(double width, double height)
        {
            width = NormalizeDimension(width);
            height = NormalizeDimension(height);
            bool widthChanged = !AreEqual(m_thumbnailImageWidth, width);
            bool heightChanged = !AreEqual(m_thumbnailImageHeight, height);
            if (!widthChanged && !heightChanged)
            {
                return;
            }

            m_thumbnailImageWidth = width;
            m_thumbnailImageHeight = height;

            if (widthChanged)
            {
                RaisePropertyChanged(nameof(ThumbnailImageWidth));
            }

            if (heightChanged)
            {
                RaisePropertyChanged(nameof(ThumbnailImageHeight));
            }
        }

        /// <summary>
        /// This mirrors UpdateDesktopDimensions for the mobile pair, with the same order of writing
        /// both fields before raising.
        /// </summary>
        private void UpdateMobileDimensions(double width, double height)
        {
            width = NormalizeDimension(width);
            height = NormalizeDimension(height);
            bool widthChanged = !AreEqual(m_mobileThumbnailImageWidth, width);
            bool heightChanged = !AreEqual(m_mobileThumbnailImageHeight, height);
            if (!widthChanged && !heightChanged)
            {
                return;
            }

            m_mobileThumbnailImageWidth = width;
            m_mobileThumbnailImageHeight = height;

            if (widthChanged)
            {
                RaisePropertyChanged(nameof(MobileThumbnailImageWidth));
            }

            if (heightChanged)
            {
                RaisePropertyChanged(nameof(MobileThumbnailImageHeight));
            }
        }

        private static bool HasValidDimensions(double width, double height)
        {
            // The IsFinite checks reject NaN and infinity, which would otherwise pass or fail the
            // > 0 tests unpredictably.
            return double.IsFinite(width) && double.IsFinite(height) && width > 0 && height > 0;
        }

        private static double NormalizeDimension(double value)
        {
            // Any NaN, infinite, zero or negative value becomes 1.
            if (!double.IsFinite(value) || value <= 0)
            {
                return 1d;
            }

            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            // Values below 0.5 round to 0, and Math.Max then raises them to 1.
            return Math.Max(1d, Math.Round(value));
        }

        private static bool AreEqual(double first, double second)
        {
            // Both inputs are normalised to whole numbers before this comparison, so the 0.01
            // tolerance acts as an exact equality test.
            return Math.Abs(first - second) < 0.01d;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. The return value tells the caller
        /// whether the field changed, so it can raise related properties only on a real change.
        /// </summary>
        private bool SetProperty<T>(ref T backingField, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
            {
                return false;
            }

            backingField = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers this does nothing. The event is raised on the thread that made
            // the change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }
}
