namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using Syncfusion.Maui.Core.Annotations;
    using Syncfusion.Pdf;

    /// <summary>
    /// Represents Pdf annotation.
    /// </summary>
    public class Annotation : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds value of the bounding box of an annotation.
        /// </summary>
        private Microsoft.Maui.Graphics.RectF boundingBox;

        /// <summary>
        /// Holds value of the intermediate bounds of an annotation.
        /// This field is used to store temporary boundary information
        /// while the annotation is being drawn at runtime.
        /// </summary>
        private Microsoft.Maui.Graphics.RectF intermediateBounds = Microsoft.Maui.Graphics.RectF.Zero;        
        
        /// <summary>
        /// Holds the name of annotation.
        /// </summary>
        private string name;

        /// <summary>
        /// Holds text of an annotation.
        /// </summary>
        private string text;

        /// <summary>
        /// Holds a value indicating whether text of an annotation is locked or not.
        /// </summary>
        private bool isLocked;

        /// <summary>
        /// Holds and value of modified date for an annotation.
        /// </summary>
        private DateTime modifiedDate = System.DateTime.Now;

        /// <summary>
        /// Holds value of created date of an annotation.
        /// </summary>
        private string dateTime = string.Empty;

        /// <summary>
        /// Holds value of color of an annotation.
        /// </summary>
        private Microsoft.Maui.Graphics.Color color = Microsoft.Maui.Graphics.Colors.Transparent;

        /// <summary>
        /// Holds value of fill color of an annotation.
        /// </summary>
        private Microsoft.Maui.Graphics.Color fillColor = Microsoft.Maui.Graphics.Colors.Transparent;

        /// <summary>
        /// Holds value of opacity of an annotation.
        /// </summary>
        private float opacity = -1;

        /// <summary>
        /// Holds an instance of ObservableCollection of comments
        /// </summary>
        private ObservableCollection<Comment> comments = new ObservableCollection<Comment>();

        /// <summary>
        /// Holds a value that indicates whether the view is dirty and needs to be updated.
        /// </summary>
        private bool markAnnotationViewDirty;

        /// <summary>
        /// Holds a stream of a free text annotation.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Holds an instance of View
        /// </summary>
        private Microsoft.Maui.Controls.View view;

        /// <summary>
        /// Holds custom data that to be saved with annotation.
        /// </summary>
        private string customData;

        /// <summary>
        /// Flag to check if the modified date is explicitly set.
        /// </summary>
        internal bool isModifiedDateExplicitlySet = false;

        /// <summary>
        /// Holds a value indicating whether an annotation is hidden or not.
        /// </summary>
        private bool hidden;

        /// <summary>
        /// Gets or sets the Z-order (stacking order) of the annotation.
        /// </summary>
        internal int ZOrder { get; set; } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="Annotation"/> class.
        /// </summary>
        internal Annotation() 
        {
            this.comments.CollectionChanged += this.OnCommentsCollectionChanged;
        }

        /// <summary>
        /// Occurs when a property value is changed in this instance.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// This event occurs when a property is about to change and allows for cancellation of the change.
        /// </summary>
        internal event EventHandler<AnnotationPropertyChangingEventArgs>? PropertyChanging;

        /// <summary>
        /// Gets or Sets custom data that to be saved with annotation
        /// </summary>
        public string? CustomData
        {
            get
            {
                return this.customData;
            }

            set
            {
                if (this.customData != value)
                {
                    this.customData = value;
                }
            }
        }

        /// <summary>
        /// Gets or Sets date and time of an annotation.
        /// </summary>
        internal string DateTime
        {
            get
            {
                return this.dateTime;
            }

            set
            {
                if (this.dateTime != value && !this.OnPropertyChanging(nameof(this.DateTime)))
                {
                    string oldValue = this.dateTime;
                    this.dateTime = value;
                    this.OnPropertyChanged(nameof(this.DateTime), oldValue, this.dateTime);
                }
            }
        }

        /// <summary>
        /// Gets or Sets rectangle that specifies the bounding box of an annotation.
        /// </summary>
        internal Microsoft.Maui.Graphics.RectF BoundingBox
        {
            get
            {
                return this.boundingBox;
            }

            set
            {
                if (this.boundingBox != value && !this.OnPropertyChanging(nameof(this.BoundingBox)))
                {
                    Microsoft.Maui.Graphics.RectF oldValue = this.boundingBox;
                    this.boundingBox = value;
                    this.OnPropertyChanged(nameof(this.BoundingBox), oldValue, this.boundingBox);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the bounds of the annotation on its page, in page points from the page's top left.
        /// Setting them moves or resizes the annotation: the bounding box changes (refused while the
        /// annotation cannot be edited) and the change is reported as "Bounds" with the old and new bounds.
        /// </summary>
        public virtual Microsoft.Maui.Graphics.RectF Bounds
        {
            get
            {
                return this.BoundingBox;
            }

            set
            {
                Microsoft.Maui.Graphics.RectF oldValue = this.boundingBox;
                this.BoundingBox = value;
                if (this.boundingBox != oldValue)
                {
                    this.OnPropertyChanged(nameof(this.Bounds), oldValue, this.boundingBox);
                }
            }
        }

        /// <summary>
        /// Gets or Sets the intermediate bounds of a Pdf page annotation.
        /// </summary>
        internal Microsoft.Maui.Graphics.RectF IntermediateBounds
        {
            get
            {
                if (intermediateBounds == Microsoft.Maui.Graphics.RectF.Zero)
                    intermediateBounds = boundingBox;
                return this.intermediateBounds;
            }

            set
            {
                if (intermediateBounds != value && !this.OnPropertyChanging(nameof(this.IntermediateBounds)))
                {
                    this.intermediateBounds = value;
                    this.OnPropertyChanged(nameof(this.IntermediateBounds));
                }
            }
        }        
        
        /// <summary>
        /// Gets or Sets text of an annotation
        /// </summary>
        public string? Text
        {
            get
            {
                return this.text;
            }

            set
            {
                if (this.text != value && !this.OnPropertyChanging(nameof(this.Text)))
                {
                    var oldValue = this.text;
                    this.text = value;
                    this.OnPropertyChanged(nameof(this.Text), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or Sets modified date of an annotation.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                return modifiedDate;
            }

            set
            {
                if (this.modifiedDate != value && !this.OnPropertyChanging(nameof(this.ModifiedDate)))
                {
                    DateTime oldValue = this.ModifiedDate;
                    this.modifiedDate = value;
                    this.isModifiedDateExplicitlySet = true;
                    this.OnPropertyChanged(nameof(this.ModifiedDate), oldValue, this.modifiedDate);
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of comments associated with this instance.
        /// </summary>
        /// <remarks>You can add, remove, or modify comments in the collection as needed.
        /// Changes to the collection may affect how comments are displayed or processed elsewhere. The collection
        /// supports observable operations, allowing you to respond to changes made to the comments.</remarks>
        public ObservableCollection<Comment> Comments
        {
            get
            {
                return this.comments;
            }

            set
            {
                if (!object.Equals(comments, value) && !this.OnPropertyChanging(nameof(this.Comments)))
                {
                    if (this.comments != null)
                    {
                        this.comments.CollectionChanged -= this.OnCommentsCollectionChanged;

                        foreach (Comment comment in this.comments)
                        {
                            comment.PropertyChanged -= this.OnCommentPropertyChanged;
                        }
                    }

                    this.comments = value;

                    if (this.comments != null)
                    {
                        this.comments.CollectionChanged += this.OnCommentsCollectionChanged;

                        foreach (Comment comment in this.comments)
                        {
                            comment.PropertyChanged += this.OnCommentPropertyChanged;
                        }
                    }

                    this.OnPropertyChanged(nameof(this.Comments));
                }
            }
        }
        
        /// <summary>
        /// Gets or Sets name of an annotation.
        /// </summary>
        public string? Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value && !this.OnPropertyChanging(nameof(this.Name)))
                {
                    this.name = value;
                    this.OnPropertyChanged(nameof(this.Name));
                }
            }
        }

        /// <summary>
        /// Gets or Sets whether annotations are rasterized when PdfViewer.SaveDocument method is called.
        /// Note that the annotations passed for the event is not flatten.
        /// </summary>
        public bool FlattenOnSave
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the view is marked for update.
        /// </summary>
        internal bool MarkAnnotationViewDirty
        {
            get
            {
                return this.markAnnotationViewDirty;
            }

            set
            {
                if (this.markAnnotationViewDirty != value)
                {
                    this.markAnnotationViewDirty = value;
                    this.OnPropertyChanged(nameof(this.MarkAnnotationViewDirty));
                }
            }
        }

        /// <summary>
        /// Gets or Sets a stream of a free text annotation.
        /// </summary>
        internal Stream? Stream
        {
            get
            {
                return this.stream;
            }

            set
            {
                if (this.stream != value)
                {
                    this.stream = value;
                }
            }
        }

        /// <summary>
        /// Gets or Sets view of an annotation.
        /// </summary>
        internal Microsoft.Maui.Controls.View View
        {
            get
            {
                return view;
            }

            set
            {
                if (this.view != value)
                {
                    this.view = value;
                    this.OnPropertyChanged(nameof(this.View));
                }
            }
        }

        internal void SetMarkAnnotationViewDirty(bool value)
        {
            this.markAnnotationViewDirty = value;
        }
        
        /// <summary>
        /// Gets or Sets a value indicating whether an annotation is selected or not.
        /// </summary>
        internal bool IsSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Used to set bounds of an annotation.
        /// </summary>
        /// <param name="bounds">Bounds of an annotation.</param>
        internal void SetBounds(Microsoft.Maui.Graphics.RectF bounds)
        {
            this.boundingBox = bounds;
        }
        
        /// <summary>
        /// Used to set name of an annotation.
        /// </summary>
        /// <param name="name">Name of an annotation.</param>
        internal void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Used to set color of an annotation.
        /// </summary>
        /// <param name="color">Color of an annotation.</param>
        internal void SetColor(Microsoft.Maui.Graphics.Color color)
        {
            this.color = color;
        }

        /// <summary>
        /// Used to set fill color of an annotation.
        /// </summary>
        /// <param name="fillColor">Fill color of an annotation.</param>
        internal void SetFillColor(Microsoft.Maui.Graphics.Color fillColor)
        {
            this.fillColor = fillColor;
        }

        /// <summary>
        /// Used to set opacity of an annotation.
        /// </summary>
        /// <param name="opacity">Opacity of an annotation.</param>
        internal void SetOpacity(float opacity)
        {
            this.opacity = opacity;
        }

        /// <summary>
        /// Used to set whether an annotation is locked or not.
        /// </summary>
        /// <param name="value">Whether a field is locked or not.</param>
        internal void SetIsLocked(bool value)
        {
            this.isLocked = value;
        }

        /// <summary>
        /// Used to set modified date of an annotation.
        /// </summary>
        /// <param name="value">Modified date of an annotation.</param>
        internal void SetModifiedDate(DateTime value)
        {
            this.modifiedDate = value;
            isModifiedDateExplicitlySet = true;
        }

        /// <summary>
        /// Used to sets text of an annotation.
        /// </summary>
        /// <param name="value">Text of an annotation.</param>
        internal void SetPdfText(string value)
        {
            this.text = value;
        }
        
        /// <summary>
        /// Gets page number of an annotation.
        /// </summary>
        public int PageNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets author of an annotation.
        /// </summary>
        public string? Author
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets subject of an annotation.
        /// </summary>
        public string? Subject
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets color of an annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                if (this.color != value && !this.OnPropertyChanging(nameof(this.Color)))
                {
                    var oldValue = this.color;
                    this.color = value;
                    this.OnPropertyChanged(nameof(this.Color), oldValue, this.color);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets fill color of an annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Color FillColor
        {
            get
            {
                return this.fillColor;
            }

            set
            {
                if (this.fillColor != value && !this.OnPropertyChanging(nameof(this.FillColor)))
                {
                    var oldValue = this.fillColor;
                    this.fillColor = value;
                    this.OnPropertyChanged(nameof(this.FillColor), oldValue, this.fillColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets opacity of an annotation.
        /// </summary>
        public float Opacity
        {
            get
            {
                return this.opacity;
            }

            set
            {
                if (this.opacity != value && !this.OnPropertyChanging(nameof(this.Opacity)))
                {
                    float oldValue = this.opacity;
                    this.opacity = value;
                    this.OnPropertyChanged(nameof(this.Opacity), oldValue, this.opacity);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets whether an annotation is locked or not.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }

            set
            {
                if (this.isLocked != value)
                {
                    bool oldValue = this.isLocked;
                    this.isLocked = value;
                    this.OnPropertyChanged(nameof(this.IsLocked), oldValue, this.isLocked);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hide an annotation or not.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return this.hidden;
            }

            set
            {
                if (this.hidden != value && !this.OnPropertyChanging(nameof(this.Hidden)))
                {
                    bool oldValue = this.hidden;
                    this.hidden = value;
                    this.OnPropertyChanged(nameof(this.Hidden), oldValue, this.hidden);
                }
            }
        }
        #region Method

        /// <summary>
        /// Handles changes to the comments collection, attaching and detaching property changed event handlers as needed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A NotifyCollectionChangedEventArgs instance containing information about the changes made to the comments
        /// collection.</param>
        private void OnCommentsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Comment newItem in e.NewItems)
                {
                    newItem.PropertyChanged += this.OnCommentPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Comment oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= this.OnCommentPropertyChanged;
                }
            }

            this.OnPropertyChanged(nameof(this.Comments));
        }

        /// <summary>
        /// Handles property changes of a comment by notifying a change of the comments.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnCommentPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.Comments));
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">Old value of a property.</param>
        /// <param name="newValue">New value of a property.</param>
        internal void OnPropertyChanged(string propertyName, object? oldValue = null, object? newValue = null)
        {
            AnnotationPropertyChangedEventArgs eventArgs = new AnnotationPropertyChangedEventArgs(propertyName, oldValue, newValue);
            this.PropertyChanged?.Invoke(this, eventArgs);
        }
        
        /// <summary>
        /// Called when [property changing].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Returns whether the change of the property is canceled.</returns>
        internal bool OnPropertyChanging(string propertyName)
        {
            AnnotationPropertyChangingEventArgs eventArgs = new AnnotationPropertyChangingEventArgs(propertyName);
            this.PropertyChanging?.Invoke(this, eventArgs);

            return eventArgs.CancelChange;
        }

        #endregion
    }
#endif
}
