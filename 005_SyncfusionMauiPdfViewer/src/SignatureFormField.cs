/*
 * Connects a PDF signature field to an ink or stamp annotation that acts as its visible signature.
 * Setting Signature flags the annotation as a form field signature. For ink, it rescales the
 * strokes at once into the first widget's bounds. For a stamp, it waits for the stamp view's
 * SizeChanged event and then fits its SignatureBounds there. Later changes to ReadOnly and
 * IsHidden are copied onto the current annotation through a PropertyChanged handler that the
 * constructor subscribes. Reset clears the signature, and Save writes visibility and border
 * settings back to the loaded field.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>    
    /// Represents a form field that allows users to sign a PDF document with a digital signature.
    /// </summary>
    public class SignatureFormField : FormField
    {
        #region Fields

        /// <summary>
        /// Declared as object, but only InkAnnotation and StampAnnotation values get flags, scaling
        /// or property syncing.
        /// </summary>
        private object signature;

        #endregion
        #region Internal properties

        /// <summary>
        /// Set only when a non-null signature is assigned or SetSignature is called, so clearing
        /// Signature leaves the previous annotation here.
        /// </summary>
        internal object AssociatedSignature { get; private set; }

        #endregion

        #region Public properties

        /// <summary>
        /// Specifies a signature to be applied to a form field in a PDF document.
        /// </summary>
        public object Signature
        {
            get
            {
                return this.signature;
            }

            set
            {
                // Values are compared by reference, and read-only fields reject every assignment,
                // including null.
                if (this.signature != value && !this.ReadOnly)
                {
                    var oldValue = this.signature;
                    if (value == null)
                    {
                        // Clearing releases the previous annotation's form field flag, but its
                        // IsSignature flag is left as it was.
                        if (this.signature is InkAnnotation cachedInkAnnotation)
                        {
                            cachedInkAnnotation.IsFormFieldSignature = false;
                        }
                        else if (this.signature is StampAnnotation cachedStampAnnotation)
                        {
                            cachedStampAnnotation.IsFormFieldSignature = false;
                        }
                    }

                    this.signature = value;
                    if (this.signature != null)
                    {
                        this.AssociatedSignature = value;
                        if (this.signature is InkAnnotation inkAnnotation)
                        {
                            inkAnnotation.IsSignature = true;
                            inkAnnotation.IsFormFieldSignature = true;
                            // This call must come after the field is assigned, because
                            // ScalePointsToFitSignatureField reads the annotation back through
                            // Signature.
                            this.ScalePointsToFitSignatureField();
                        }
                        else if (this.signature is StampAnnotation stampAnnotation)
                        {
                            stampAnnotation.IsSignature = true;
                            stampAnnotation.IsCustomStamp = true;
                            stampAnnotation.IsFormFieldSignature = true;
                            if (stampAnnotation.View != null)
                            {
                                // A stamp cannot be fitted until its view has a size, so fitting
                                // is deferred to the view's SizeChanged event.
                                stampAnnotation.View.SizeChanged += this.StampView_SizeChanged;
                            }
                        }
                    }

                    // Raised for both assigning and clearing, with the previous object as the old
                    // value.
                    this.OnPropertyChanged("Signature", oldValue, this.signature);
                }
            }
        }

        /// <summary>
        /// Fits the stamp only while its bounds location is still empty, so a stamp already placed
        /// is not moved by later size changes.
        /// </summary>
        void StampView_SizeChanged(object sender, System.EventArgs e)
        {
            if (this.signature is StampAnnotation stampAnnotation)
            {
                if (stampAnnotation.Bounds.Location.IsEmpty)
                {
                    this.ScaleStampSignatureToFitSiagntureField();
                }
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Assigns both fields directly, with no ReadOnly check, no flags, no scaling, no stamp
        /// size handler and no change notification.
        /// </summary>
        internal void SetSignature(Annotation signature)
        {
            this.signature = signature;
            this.AssociatedSignature = signature;
        }

        #endregion

        #region Internal constructor

        internal SignatureFormField(PdfLoadedSignatureField loadedSignature, int pageIndex, double pageSizeMultiplier, CancellationToken cancellationToken) : base(loadedSignature, pageIndex, pageSizeMultiplier)
        {
            // Hidden when the visibility is Hidden or Visible is false.
            this.SetHidden(!(loadedSignature.Visibility != PdfFormFieldVisibility.Hidden && loadedSignature.Visible));
            this.IsSigned = loadedSignature.IsSigned;
            // Without items, one widget is built from the field's own bounds on the page index
            // passed in. With items, each widget takes that item's bounds and page index.
            if (loadedSignature.Items.Count == 0)
            {
                RectF rectF = new RectF(loadedSignature.Bounds.X, loadedSignature.Bounds.Y, loadedSignature.Bounds.Width, loadedSignature.Bounds.Height);// check if rotated
                rectF = (RectF)ConversionUtil.AdjustForRotation(loadedSignature.Page.Size.Width, loadedSignature.Page.Size.Height, loadedSignature.Page.Rotation, rectF);
                Widget widget = new Widget(this, rectF, pageIndex);
                widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedSignature.BorderColor.R, loadedSignature.BorderColor.G, loadedSignature.BorderColor.B, loadedSignature.BorderColor.A));
                widget.SetBorderWidth(loadedSignature.BorderWidth);
                // A signed field gets a transparent background so that the existing signature
                // appearance shows through.
                if (this.IsSigned)
                {
                    widget.BackgroundColor = Colors.Transparent;
                }

                this.Widgets.Add(widget);
            }
            else
            {
                foreach (PdfLoadedSignatureItem item in loadedSignature.Items)
                {
                    // Returning here also skips the PropertyChanged subscription at the end of the
                    // constructor, so a cancelled field never syncs ReadOnly or IsHidden to its
                    // annotation.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Convert RectangleF to Rect
                    RectF rectF = new RectF(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height);// check if rotated
                    rectF = (RectF)ConversionUtil.AdjustForRotation(item.Page.Size.Width, item.Page.Size.Height, item.Page.Rotation, rectF);
                    Widget widget = new Widget(this, rectF, item.PageIndex);
                    // The border colour always comes from the field, while the border width comes
                    // from each item.
                    widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedSignature.BorderColor.R, loadedSignature.BorderColor.G, loadedSignature.BorderColor.B, loadedSignature.BorderColor.A));
                    widget.SetBorderWidth(item.BorderWidth);
                    if (this.IsSigned)
                    {
                        widget.BackgroundColor = Colors.Transparent;
                    }

                    this.Widgets.Add(widget);
                }
            }

            // Subscribed only after all widgets are built, so the handler never runs during
            // construction.
            this.PropertyChanged += this.SignatureFormField_PropertyChanged;
        }

        #endregion

        #region Internal properties

        internal string ContactInfo { get; set; }

        internal string LocationInfo { get; set; }

        internal string Reason { get; set; }


        /// <summary>
        /// Gets a value indicating whether the field is signed.
        /// </summary>
        public virtual bool IsSigned { get; internal set; }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        public virtual X509Certificate2 Certificate { get; internal set; }

        /// <summary>
        /// Gets the signer name from the signature.
        /// </summary>
        public virtual string SignerName { get; internal set; }

        /// <summary>
        /// Gets the signed date.
        /// </summary>
        public virtual System.Nullable<System.DateTime> SignedDate { get; internal set; }

        /// <summary>
        /// Gets the validation result of the signature.
        /// </summary>
        public virtual PdfSignatureValidationResult ValidationResult { get; internal set; }

        #endregion

        #region Event handlers

        /// <summary>
        /// Matches property names as literal strings, so the names raised by the base class must
        /// stay "ReadOnly" and "IsHidden".
        /// </summary>
        private void SignatureFormField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ReadOnly")
            {
                if (this.Signature is InkAnnotation inkAnnotation)
                {
                    inkAnnotation.IsOnReadOnlySignatureField = this.ReadOnly;
                }
                else if (this.Signature is StampAnnotation stampAnnotation)
                {
                    stampAnnotation.IsOnReadOnlySignatureField = this.ReadOnly;
                }
            }

            if (e.PropertyName == "IsHidden")
            {
                if (this.Signature is InkAnnotation inkAnnotation)
                {
                    inkAnnotation.Hidden = this.IsHidden;
                }
                else if (this.Signature is StampAnnotation stampAnnotation)
                {
                    stampAnnotation.Hidden = this.IsHidden;
                }
            }
        }

        #endregion
        #region Internal methods

        /// <summary>
        /// Clearing goes through the setter, so a read-only field keeps its signature after Reset.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            this.Signature = null;
        }

        /// <summary>
        /// Writes only visibility and border settings; the annotation itself is not written by this
        /// method.
        /// </summary>
        internal override void Save()
        {
            base.Save();
            if (this.LoadedField is PdfLoadedSignatureField loadedSignature)
            {
                loadedSignature.Visibility = this.IsHidden ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;
                // Each widget overwrites the field-level border width, so the last widget's width
                // is the one kept.
                foreach (Widget widget in this.Widgets)
                {
                    loadedSignature.BorderWidth = widget.BorderWidth;
                    // The border colour is written only when it is visible, which means non-zero
                    // alpha and a positive border width; otherwise the existing colour stays.
                    if (widget.BorderColor != null && widget.BorderColor.Alpha > 0 && widget.BorderWidth > 0)
                    {
                        loadedSignature.BorderColor = new Syncfusion.Pdf.Graphics.PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }
                }
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Scales the points of an ink annotation to fit the size of a signature field, 
        /// ensuring the signature maintains its aspect ratio within the specified bounds.
        /// </summary>
        private void ScalePointsToFitSignatureField()
        {
            // Each stroke is a flat list of x, y pairs, so even indexes hold x and odd indexes
            // hold y. The extremes are taken across all strokes. LINQ Min and Max throw on an
            // empty sequence, so at least one coordinate is required.
            if (this.Signature is InkAnnotation inkAnnot)
            {
                List<List<float>> newPoints = new List<List<float>>();
                float minX = inkAnnot.PointsCollection.SelectMany(list => list.Where((x, index) => index % 2 == 0)).Min();
                float minY = inkAnnot.PointsCollection.SelectMany(list => list.Where((y, index) => index % 2 != 0)).Min();
                float maxX = inkAnnot.PointsCollection.SelectMany(list => list.Where((x, index) => index % 2 == 0)).Max();
                float maxY = inkAnnot.PointsCollection.SelectMany(list => list.Where((y, index) => index % 2 != 0)).Max();

                // Shifts every point in place so the ink's top-left extreme lies at the origin.
                foreach (var point in inkAnnot.PointsCollection)
                {
                    for (int i = 0; i < point.Count; i += 2)
                    {
                        point[i] = point[i] - minX;
                        point[i + 1] = point[i + 1] - minY;
                    }
                }

                float extentX = maxX - minX;
                float extentY = maxY - minY;
                // A zero extent takes the other extent (or 1 for a single dot) and is centred on
                // the ink, so the aspect and scale factors stay finite.
                float sizeX = extentX > 0 ? extentX : (extentY > 0 ? extentY : 1);
                // For a horizontal line with extentX 100 and extentY 0, sizeX and sizeY are both
                // 100, and boundsA becomes (0, -50, 100, 100).
                float sizeY = extentY > 0 ? extentY : sizeX;
                var boundsA = new Rect((extentX - sizeX) / 2, (extentY - sizeY) / 2, sizeX, sizeY);
                // Only the first widget is used as the target, so a field with several widgets
                // fits the ink to that widget alone.
                var boundsB = (Rect)this.Widgets[0].Bounds;
                float aspectRatioB = (float)(boundsB.Width / boundsB.Height);
                float aspectRatioA = (float)(boundsA.Width / boundsA.Height);
                double newX = 0, newY = 0, newWidth = 0, newHeight = 0;
                // Letterboxing: a target wider than the ink keeps the full height and centres
                // horizontally. For example, a 200x50 target with 100x100 ink gives a 50x50 box
                // shifted right by 75.
                if (aspectRatioB > aspectRatioA)
                {
                    newHeight = boundsB.Height;
                    newWidth = boundsB.Height * aspectRatioA;
                    newY = boundsB.Y;
                    newX = boundsB.X + (boundsB.Width - newWidth) / 2;
                }
                else
                {
                    newWidth = boundsB.Width;
                    newHeight = boundsB.Width / aspectRatioA;
                    newX = boundsB.X;
                    newY = boundsB.Y + (boundsB.Height - newHeight) / 2;
                }

                // Create the new rectangle while retaining the new bounds
                Rect newBoundsB = new Rect(newX + 0.5, newY + 0.5, newWidth - 1, newHeight - 1);

                // Scaling factors
                float scaleX = (float)(newBoundsB.Width / boundsA.Width);
                // Both sides lose one unit from the half-unit inset, so the 100x100 ink in a 50x50
                // box gives 49x49 and a scale of 0.49 on both axes.
                float scaleY = (float)(newBoundsB.Height / boundsA.Height);

                // Loop through each 2D list in pointsCollection
                for (int listIndex = 0; listIndex < inkAnnot.PointsCollection.Count; listIndex++)
                {
                    List<float> floatList = inkAnnot.PointsCollection[listIndex];
                    List<float> newList = new List<float>();

                    for (int i = 0; i < floatList.Count; i += 2)
                    {
                        // Subtracting boundsA's origin centres a zero extent. In the
                        // horizontal-line example, y = 0 with boundsA.Y = -50 maps to 50 * 0.49 =
                        // 24.5, the middle of the 49-unit height.
                        float newX1 = (float)((floatList[i] - boundsA.X) * scaleX + newBoundsB.X);
                        float newY1 = (float)((floatList[i + 1] - boundsA.Y) * scaleY + newBoundsB.Y);
                        newList.Add(newX1);
                        newList.Add(newY1);
                    }

                    newPoints.Add(newList);
                }

                // Replaces the collection with new lists; the old lists were already shifted in
                // place above.
                inkAnnot.PointsCollection = newPoints;
            }
        }

        /// <summary>
        /// Scales and positions a stamp signature to fit inside a specified signature field while preserving its aspect ratio.
        /// </summary>
        private void ScaleStampSignatureToFitSiagntureField()
        {
            // Only the stamp's bounding box size is used, placed at the origin, so its position
            // does not affect the fit.
            if (this.Signature is StampAnnotation stampAnnot)
            {
                var boundsA = new Rect(0, 0, stampAnnot.BoundingBox.Width, stampAnnot.BoundingBox.Height);
                var boundsB = (Rect)this.Widgets[0].Bounds;
                float aspectRatioB = (float)(boundsB.Width / boundsB.Height);
                float aspectRatioA = (float)(boundsA.Width / boundsA.Height);
                double newX = 0, newY = 0, newWidth = 0, newHeight = 0;
                // The same letterboxing as for ink: the side that limits the fit fills the widget,
                // and the other side is centred.
                if (aspectRatioB > aspectRatioA)
                {
                    newHeight = boundsB.Height;
                    newWidth = boundsB.Height * aspectRatioA;
                    newY = boundsB.Y;
                    newX = boundsB.X + (boundsB.Width - newWidth) / 2;
                }
                else
                {
                    newWidth = boundsB.Width;
                    newHeight = boundsB.Width / aspectRatioA;
                    newX = boundsB.X;
                    newY = boundsB.Y + (boundsB.Height - newHeight) / 2;
                }

                // A half-unit inset on each side shrinks the box by one unit in each dimension,
                // keeping the stamp just inside the widget's edge.
                stampAnnot.SignatureBounds = new RectF((float)(newX + 0.5), (float)(newY + 0.5), (float)(newWidth - 1), (float)(newHeight - 1));
            }
        }

        #endregion
    }
}
