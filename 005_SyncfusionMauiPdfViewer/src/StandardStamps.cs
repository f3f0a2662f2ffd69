/*
 * Holds the settings a standard stamp is drawn with: an image stream, label text, border size and
 * colours, and the selection outline's brush and stroke width. Each property setter stores the new
 * value and raises PropertyChanged only when it differs from the stored one, so bound listeners
 * react only to real changes. GetStampType turns an upper-case stamp caption into a StampType
 * value, falling back to Departmental when nothing matches.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.ComponentModel;
using System.IO;

namespace Syncfusion.Maui.PdfViewer
{
    internal class StandardStamps : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The three Color fields have no initializer, so they are null until a setter assigns
        /// them.
        /// </summary>
        private Color borderColor;

        private Color borderBackground;

        private Color labelTextColor;

        /// <summary>
        /// Only the selection brush gets a starting value; the Color is converted implicitly to a
        /// brush.
        /// </summary>
        private Brush selectionBorderColor = Colors.Transparent;

        /// <summary>
        /// Null height and width mean no size has been assigned yet.
        /// </summary>
        private double? borderHeight;

        private double? borderWidth;

        private string labelText = string.Empty;

        /// <summary>
        /// Starts at 0 rather than null, so assigning null raises a change because null != 0 for a
        /// nullable double.
        /// </summary>
        private double? selectionStrokeWidth = 0;

        /// <summary>
        /// The class keeps only a reference to the stream and never opens, reads or disposes it.
        /// </summary>
        private Stream stampImageStream;

        public Stream StampImageStream 
        { 
            get 
            { 
                return stampImageStream; 
            }
            set 
            {
                // Streams are compared by reference, so assigning the same stream object again
                // raises nothing, even if its contents have changed.
                if (stampImageStream != value)
                {
                    stampImageStream = value;
                    // The event fires after the field is updated, so a handler that reads the
                    // property gets the new value.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StampImageStream)));
                }
            }
        }
        public string LabelText
        {
            get
            {
                return labelText;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing, while assigning null over the initial empty string does raise a change.
                if (labelText != value)
                {
                    labelText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LabelText)));
                }
            }
        }

        public double? BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                // Lifted comparison on double?: going from null to 10 raises the event, assigning
                // 10 again does not, and going from 10 back to null raises it.
                if (borderWidth != value)
                {
                    borderWidth = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderWidth)));
                }
            }
        }

        public double? BorderHeight
        {
            get
            {
                return borderHeight;
            }
            set
            {
                if (borderHeight != value)
                {
                    borderHeight = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderHeight)));
                }
            }
        }

        public Color LabelTextColor
        {
            get
            {
                return labelTextColor;
            }
            set
            {
                if (labelTextColor != value)
                {
                    labelTextColor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LabelTextColor)));
                }
            }
        }

        public Color BorderBackground
        {
            get
            {
                return borderBackground;
            }
            set
            {
                if (borderBackground != value)
                {
                    borderBackground = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderBackground)));
                }
            }
        }

        public Brush SelectionBorderColor
        {
            get
            {
                return selectionBorderColor;
            }
            set
            {
                if (selectionBorderColor != value)
                {
                    selectionBorderColor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectionBorderColor)));
                }
            }
        }
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderColor)));
                }
            }
        }

        public double? SelectionStrokeWidth
        {
            get 
            {
                return selectionStrokeWidth; 
            }
            set
            {
                if (selectionStrokeWidth != value)
                {
                    selectionStrokeWidth = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectionStrokeWidth)));
                }
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, with no trimming: "APPROVED" gives Approved, but
        /// "Approved" or "APPROVED " falls through to the default. A null argument matches no
        /// literal, so it also returns Departmental.
        /// </summary>
        internal StampType GetStampType(string stampType)
        {
            if (stampType == "APPROVED")
                return StampType.Approved;

            if (stampType == "AS IS")
                return StampType.AsIs;

            if (stampType == "COMPLETED")
                return StampType.Completed;

            if (stampType == "CONFIDENTIAL")
                return StampType.Confidential;

            if (stampType == "DEPARTMENTAL")
                return StampType.Departmental;

            if (stampType == "DRAFT")
                return StampType.Draft;

            if (stampType == "EXPERIMENTAL")
                return StampType.Experimental;

            if (stampType == "EXPIRED")
                return StampType.Expired;

            if (stampType == "FINAL")
                return StampType.Final;

            if (stampType == "FOR COMMENT")
                return StampType.ForComment;

            if (stampType == "FOR PUBLIC RELEASE")
                return StampType.ForPublicRelease;

            if (stampType == "INFORMATION ONLY")
                return StampType.InformationOnly;

            if (stampType == "NOT APPROVED")
                return StampType.NotApproved;

            if (stampType == "NOT FOR PUBLIC RELEASE")
                return StampType.NotForPublicRelease;

            if (stampType == "VOID")
                return StampType.Void;

            if (stampType == "PRELIMINARY RESULTS")
                return StampType.PreliminaryResults;

            // Any caption not listed above, including lower-case or mixed-case forms of the listed
            // ones, is reported as Departmental rather than raising an error.
            return StampType.Departmental;
        }
    }
}
