using System;
using System.Collections.Generic;
using Syncfusion.Maui.PdfViewer.Annotations;
using Syncfusion.Maui.PdfViewer.Internal;
using Syncfusion.Maui.PdfViewer.Interface;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Redaction;
using System.Windows.Input;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Pdf.Parsing;
using Colors = Microsoft.Maui.Graphics.Colors;
using Syncfusion.Maui.PdfViewer.DigitalSignature;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive.DigitalSignature;
using Color = Microsoft.Maui.Graphics.Color;
using Point = Microsoft.Maui.Graphics.Point;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;
using Thickness = Microsoft.Maui.Thickness;
#if IOS || MACCATALYST
using UIKit;
#endif
#if NET10_0_OR_GREATER
using Microsoft.Maui.Platform;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// <para>Represents the class for loading and displaying the PDF document in .NET MAUI PDF Viewer (SfPdfViewer) control.</para>
    /// <para>PDF Viewer allows users to view the PDF document, with lazy loading support to load pages on demand, and provides customization options to customize the PDF Viewer experience.</para>
    /// </summary>
    /// <example>
    /// <para><b>XAML:</b></para>
    /// <code lang = "XAML">
    ///  &lt;pdfViewer:SfPdfViewer DocumentSource="PdfDocument.pdf" /&gt;
    /// </code> 
    /// <para><b>C#:</b></para>
    /// <code lang = "C#">
    /// var pdfViewer = new SfPdfViewer();
    /// pdfViewer.DocumentSource = "PdfDocument.pdf";
    /// </code>
    /// </example>
    public partial class SfPdfViewer : SfView, ITouchListener, Syncfusion.Maui.Themes.IThemeElement
    {
        #region Fields

        #region Internal fields

        #region Properties

        #region Color properties

        #region TextMarkupAnnotationListViewBackgroundColorProperty

        internal Color TextMarkupAnnotationListViewBackgroundColor
        {
            get { return (Color)GetValue(TextMarkupAnnotationListViewBackgroundColorProperty); }
            set { SetValue(TextMarkupAnnotationListViewBackgroundColorProperty, value); }
        }

        #endregion

        #region TextMarkupAnnotationListViewTextColorProperty

        internal Color TextMarkupAnnotationListViewTextColor
        {
            get { return (Color)GetValue(TextMarkupAnnotationListViewTextColorProperty); }
            set { SetValue(TextMarkupAnnotationListViewTextColorProperty, value); }
        }

        #endregion

        #region TextMarkupAnnotationListViewHoverColorProperty

        internal Color TextMarkupAnnotationListViewHoverColor
        {
            get { return (Color)GetValue(TextMarkupAnnotationListViewHoverColorProperty); }
            set { SetValue(TextMarkupAnnotationListViewHoverColorProperty, value); }
        }

        #endregion

        #region TextMarkupAnnotationListViewPressedColorProperty

        internal Color TextMarkupAnnotationListViewPressedColor
        {
            get { return (Color)GetValue(TextMarkupAnnotationListViewPressedColorProperty); }
            set { SetValue(TextMarkupAnnotationListViewPressedColorProperty, value); }
        }

        #endregion

        #region ShapeAnnotationListViewBackgroundColorProperty

        internal Color ShapeAnnotationListViewBackgroundColor
        {
            get { return (Color)GetValue(ShapeAnnotationListViewBackgroundColorProperty); }
            set { SetValue(ShapeAnnotationListViewBackgroundColorProperty, value); }
        }

        #endregion

        #region ShapeAnnotationListViewTextColorProperty

        internal Color ShapeAnnotationListViewTextColor
        {
            get { return (Color)GetValue(ShapeAnnotationListViewTextColorProperty); }
            set { SetValue(ShapeAnnotationListViewTextColorProperty, value); }
        }

        #endregion

        #region ShapeAnnotationListViewHoverColorProperty

        internal Color ShapeAnnotationListViewHoverColor
        {
            get { return (Color)GetValue(ShapeAnnotationListViewHoverColorProperty); }
            set { SetValue(ShapeAnnotationListViewHoverColorProperty, value); }
        }

        #endregion

        #region ShapeAnnotationListViewPressedColorProperty

        internal Color ShapeAnnotationListViewPressedColor
        {
            get { return (Color)GetValue(ShapeAnnotationListViewPressedColorProperty); }
            set { SetValue(ShapeAnnotationListViewPressedColorProperty, value); }
        }

        #endregion

        #region MobileToolbarIconIsPressedColorProperty

        internal Color MobileToolbarIconIsPressedColor
        {
            get { return (Color)GetValue(MobileToolbarIconIsPressedColorProperty); }
            set { SetValue(MobileToolbarIconIsPressedColorProperty, value); }
        }

        #endregion

        #region MobileToolbarIconIsHoveredColorProperty

        internal Color MobileToolbarIconIsHoveredColor
        {
            get { return (Color)GetValue(MobileToolbarIconIsHoveredColorProperty); }
            set { SetValue(MobileToolbarIconIsHoveredColorProperty, value); }
        }

        #endregion

        #region MobileToolbarBackgroundColorProperty

        internal Color MobileToolbarBackgroundColor
        {
            get { return (Color)GetValue(MobileToolbarBackgroundColorProperty); }
            set { SetValue(MobileToolbarBackgroundColorProperty, value); }
        }

        #endregion

        #region ToastBackgroundColorProperty

        internal Color ToastBackgroundColor
        {
            get { return (Color)GetValue(ToastBackgroundColorProperty); }
            set { SetValue(ToastBackgroundColorProperty, value); }
        }

        #endregion

        #region ToastTextColorProperty

        internal Color ToastTextColor
        {
            get { return (Color)GetValue(ToastTextColorProperty); }
            set { SetValue(ToastTextColorProperty, value); }
        }

        #endregion

        #region MobileSearchBusyIndicatorColorProperty

        internal Color MobileSearchBusyIndicatorColor
        {
            get { return (Color)GetValue(MobileSearchBusyIndicatorColorProperty); }
            set { SetValue(MobileSearchBusyIndicatorColorProperty, value); }
        }

        #endregion

        #region MobileSeparatorColorProperty

        internal Color MobileSeparatorColor
        {
            get { return (Color)GetValue(MobileSeparatorColorProperty); }
            set { SetValue(MobileSeparatorColorProperty, value); }
        }

        #endregion

        #region MobileToolbarTextColorProperty

        internal Color MobileToolbarTextColor
        {
            get { return (Color)GetValue(MobileToolbarTextColorProperty); }
            set { SetValue(MobileToolbarTextColorProperty, value); }
        }

        #endregion

        #region MobileToolbarSliderActiveFillColorProperty

        internal Color MobileToolbarSliderActiveFillColor
        {
            get { return (Color)GetValue(MobileToolbarSliderActiveFillColorProperty); }
            set { SetValue(MobileToolbarSliderActiveFillColorProperty, value); }
        }

        #endregion

        #region MobileToolbarSliderInActiveFillColorProperty

        internal Color MobileToolbarSliderInActiveFillColor
        {
            get { return (Color)GetValue(MobileToolbarSliderInActiveFillColorProperty); }
            set { SetValue(MobileToolbarSliderInActiveFillColorProperty, value); }
        }

        #endregion

        #region MobileToolbarSliderThumbStyleColorProperty

        internal Color MobileToolbarSliderThumbStyleColor
        {
            get { return (Color)GetValue(MobileToolbarSliderThumbStyleColorProperty); }
            set { SetValue(MobileToolbarSliderThumbStyleColorProperty, value); }
        }

        #endregion

        #region PageLayoutModeSelectionColorProperty
        internal Color PageLayoutModeSelectionColor
        {
            get { return (Color)GetValue(PageLayoutModeSelectionColorProperty); }
            set { SetValue(PageLayoutModeSelectionColorProperty, value); }
        }
        #endregion

        #region ZoomModeSelectionColorProperty
        internal Color ZoomModeSelectionColor
        {
            get { return (Color)GetValue(PageLayoutModeSelectionColorProperty); }
            set { SetValue(PageLayoutModeSelectionColorProperty, value); }
        }
        #endregion

        #region ScrollableIndicatorColorProperty
        internal Color ScrollableIndicatorColor
        {
            get { return (Color)GetValue(ScrollableIndicatorColorProperty); }
            set { SetValue(ScrollableIndicatorColorProperty, value); }
        }
        #endregion

        #region TooltipBackgroundProperty

        internal Color TooltipBackground
        {
            get { return (Color)GetValue(TooltipBackgroundProperty); }
            set { SetValue(TooltipBackgroundProperty, value); }
        }

        #endregion
        
        #region TooltipTextColorProperty

        internal Color TooltipTextColor
        {
            get { return (Color)GetValue(TooltipTextColorProperty); }
            set { SetValue(TooltipTextColorProperty, value); }
        }

        #endregion

        #endregion

        #region TooltipTextSizeProperty

        internal double TooltipTextSize
        {
            get { return (double)GetValue(TooltipTextSizeProperty); }
            set { SetValue(TooltipTextSizeProperty, value); }
        }

        #endregion

        #endregion

        #endregion

        #region Public fields

        #region Properties

        #region  DocumentSource

        /// <summary>
        /// Gets or sets the document path of the PDF Viewer.
        /// </summary>
        /// <remarks>By default, the Document Source will be set to null.</remarks>
        /// <example>
        /// The following example shows how to load document in PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// public class MainPage : ContentPage
        /// {
        ///     SfPdfViewer pdfViewer;
        ///
        ///     public MainPage()
        ///     {
        ///         pdfViewer = new SfPdfViewer();
        ///         pdfViewer.DocumentSource = "Document.pdf";
        ///         this.Content = pdfViewer;
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        /// <seealso cref="LoadDocument()"/>
        public object DocumentSource
        {
            get { return GetValue(DocumentSourceProperty); }
            set { SetValue(DocumentSourceProperty, value); }
        }

        #endregion

        #region RedactionMarks

        /// <summary>
        /// Gets the collection of redaction marks available in the loaded PDF document.
        /// </summary>
        /// <value>
        /// An <see cref="ReadOnlyObservableCollection{RedactionMark}"/> containing all
        /// redaction marks present in the document. If no document is loaded or no marks exist, an empty collection is returned.
        /// </value>
        /// <remarks>
        /// The collection is read-only. To apply or modify redactions, use
        /// the <see cref="RedactionManager"/> or the PDF Viewer's built-in redaction UI.
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// <![CDATA[
        /// var marks = pdfViewer.RedactionMarks;
        /// foreach (var mark in marks)
        /// {
        ///     // Process each redaction mark
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public ReadOnlyObservableCollection<RedactionMark> RedactionMarks
        {
            get
            {
                CheckRedactionManagerReady();
                return this.RedactionManager != null
                    ? new ReadOnlyObservableCollection<RedactionMark>(this.RedactionManager.RedactionMarks)
                    : new ReadOnlyObservableCollection<RedactionMark>(new ObservableCollection<RedactionMark>());
            }
        }

        #endregion

        #region SelectedRedactionMark

        /// <summary>
        /// Gets the currently selected redaction mark in the PDF viewer.
        /// </summary>
        /// <example>
        /// <code lang="C#">
        /// <![CDATA[
        /// var selectedMark = pdfViewer.SelectedRedactionMark;
        /// ]]>
        /// </code>
        /// </example>
        public RedactionMark SelectedRedactionMark { get; internal set; }

        #endregion

        #region RedactionSettings

        /// <summary>
        /// Gets the settings used for PDF redaction operations.
        /// </summary>
        /// <remarks>
        /// This property provides access to configuration options
        /// such as removal of embedded files, JavaScript, attachments, and other supported features for the
        /// redaction process.
        /// </remarks>
        public RedactionSettings RedactionSettings
        {
            get
            {
                CheckRedactionManagerReady();
                return this.RedactionManager != null
                    ? this.RedactionManager.RedactionSettings
                    : new RedactionSettings();
            }
        }

        #endregion

        #region AnnotationMode

        /// <summary>
        /// Gets or sets the annotation mode of PDF Viewer.
        /// </summary>
        /// <value>The default value is <see cref="Syncfusion.Maui.PdfViewer.AnnotationMode.None"/>.</value>
        /// <remarks>
        /// You can enable the annotation, by specifying the annotation mode to Underline, Strikethrough, Squiggly, Highlight, InkAnnotation, Square, Circle, Line, Arrow, Rectangle, Polygon or FreeText. If the annotation mode is none, that disables the annotation support.
        /// </remarks>
        /// <example>
        /// The following example shows how to set the annotation mode of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.AnnotationMode = AnnotationMode.InkAnnotation;
        /// ]]>
        /// </code>
        /// </example>
        public AnnotationMode AnnotationMode
        {
            get { return (AnnotationMode)GetValue(AnnotationModeProperty); }
            set { SetValue(AnnotationModeProperty, value); }
        }

        #endregion

        #region RedactionMode

        /// <summary>
        /// Gets or sets the redaction operation mode of PDF Viewer.
        /// </summary>
        /// <value>The default value is <see cref="RedactionMode.None"/>.</value>
        /// <remarks>
        /// You can enable the redaction, by specifying the redaction mode. If the redaction mode is none, that disables the redaction support.
        /// </remarks>
        /// <example>
        /// The following example shows how to set the redaction mode of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.RedactionMode = RedactionMode.Redaction;
        /// ]]>
        /// </code>
        /// </example>
        public RedactionMode RedactionMode
        {
            get { return (RedactionMode)GetValue(RedactionModeProperty); }
            set { SetValue(RedactionModeProperty, value); }
        }

        #endregion

        #region OverscanCount

        /// <summary>
        /// Gets or sets the number of additional pages to render outside the visible area in the PDF Viewer.
        /// </summary>
        /// <value>
        /// The default value is 0, which means that after each scrolling operation, the visibility of pages is updated.
        /// </value>
        /// <example>
        /// The following example demonstrates how to set the OverscanCount property.
        /// <code lang="C#">
        /// <![CDATA[
        /// 
        ///  pdfViewer.OverscanCount = 2;
        /// 
        /// ]]>
        /// </code>
        /// </example>
        public int OverscanCount
        {
            get { return (int)GetValue(OverscanCountProperty); }
            set { SetValue(OverscanCountProperty, value); }
        }

        #endregion

        #region PageLayoutMode

        /// <summary>
        /// Gets or sets the page layout mode of the PDF Viewer.
        /// </summary>
        /// <value>
        /// The default value is <see cref="Syncfusion.Maui.PdfViewer.PageLayoutMode.Single"/>.
        /// </value>
        /// <remarks>
        /// The property represents how pages are displayed in the PDF Viewer.
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// <![CDATA[
        /// 
        ///  pdfViewer.PageLayoutMode = PageLayoutMode.Continuous;
        /// 
        /// ]]>
        /// </code>
        /// </example>
        public PageLayoutMode PageLayoutMode
        {
            get { return (PageLayoutMode)GetValue(PageLayoutModeProperty); }
            set { SetValue(PageLayoutModeProperty, value); }
        }

        #endregion

        #region ZoomMode

        /// <summary>
        /// Gets or sets the zoom mode of the PDF Viewer.
        /// </summary>
        /// <value>
        /// The default value is <see cref="Syncfusion.Maui.PdfViewer.ZoomMode.Default"/>.
        /// </value>
        /// <example>
        /// The following example shows how to set the zoom mode of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.ZoomMode = ZoomMode.FitPage;
        /// ]]>
        /// </code>
        /// </example>
        public ZoomMode ZoomMode
        {
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        #endregion

        #region Annotations

        /// <summary>
        /// Gets a read-only collection of <see cref="Annotation"/> instances present in the PDF Viewer.
        /// </summary>
        /// <value>
        /// An <see cref="ReadOnlyObservableCollection{Annotation}"/> containing all annotations in the PDF Viewer.
        /// </value>
        /// <remarks>
        /// <para>
        /// Use this property to access annotations such as highlights, ink strokes, square, and text markups present in the viewer.
        /// The returned collection is read-only; annotations are added, removed, or modified through the PDF Viewer UI or its public APIs.
        /// </para>
        /// <para>
        /// Use the <see cref="FormFields"/> property to retrieve PDF form fields (text boxes, checkboxes, buttons).
        /// </para>
        /// <para>
        /// Annotation types include:
        /// <list type="bullet">
        /// <item><description><see cref="HighlightAnnotation"/> - Highlighted text</description></item>
        /// <item><description><see cref="InkAnnotation"/> - Free-hand drawings</description></item>
        /// <item><description><see cref="SquareAnnotation"/> - Rectangle shapes</description></item>
        /// <item><description><see cref="UnderlineAnnotation"/> - Underlined text areas</description></item>
        /// <item><description><see cref="StrikethroughAnnotation"/> - Strikethrough text</description></item>
        /// <item><description><see cref="SquigglyAnnotation"/> - Squiggly underline text</description></item>
        /// <item><description><see cref="FreeTextAnnotation"/> - Free text boxes</description></item>
        /// <item><description><see cref="StickyNoteAnnotation"/> - Sticky note annotations</description></item>
        /// <item><description><see cref="StampAnnotation"/>- Stamps (predefined or uploaded)</description></item>
        /// <item><description><see cref="CircleAnnotation"/>- Circle shapes</description></item>
        /// <item><description><see cref="PolygonAnnotation"/>- Polygon shapes</description></item>
        /// <item><description><see cref="ArrowAnnotation"/>- Arrows</description></item>
        /// <item><description><see cref="LineAnnotation"/>- Line annotations</description></item>
        /// </list>
        /// </para>
        /// </remarks>
        /// <example>
        /// <para><b>Iterate annotations:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///  foreach (var annotation in pdfViewer.Annotations) {
        ///    Console.WriteLine($"Type: {annotation.GetType().Name} Page: {annotation.PageNumber}");
        ///  }
        /// ]]></code>
        /// 
        /// <para><b>Use with form and export:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///  byte[] exported = await pdfViewer.SaveDocumentAsync();
        ///  var savedAnnotations = pdfViewer.Annotations; // Snapshot prior to saving may differ.
        /// ]]></code>
        /// </example>
        public ReadOnlyObservableCollection<Annotation> Annotations
        {
            get 
            {
                CheckAnnotationsLoaderReady();
                m_documentManager?.WaitForAnnotationLoading(); // Wait for the annotation loading to complete and cancel any pending loading task before returning the collection.
                m_documentManager?.CancelAnnotationsLoadingTask(false); 
                return annotationsLoader != null && annotationsLoader.Annotations != null 
                    ? new ReadOnlyObservableCollection<Annotation>(annotationsLoader.Annotations) 
                    : new ReadOnlyObservableCollection<Annotation>(new ObservableCollection<Annotation>()); 
            }
        }

        #endregion

        #region FormFields

        /// <summary>
        /// Gets a read-only collection of <see cref="FormField"/> instances present in the PDF Viewer.
        /// </summary>
        /// <value>
        /// An <see cref="ReadOnlyObservableCollection{FormField}"/> containing all form fields in the PDF Viewer.
        /// </value>
        /// <remarks>
        /// <para>
        /// Use this property to access PDF form fields such as text boxes, checkboxes, buttons, and other interactive form elements.
        /// The returned collection is read-only.
        /// </para>
        /// </remarks>
        /// <example>
        /// <para><b>Iterate form fields:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///  foreach (var formField in pdfViewer.FormFields) {
        ///    Console.WriteLine($"FormField Name: {formField.Name} Page: {formField.PageNumber}");
        ///  }
        /// ]]></code>
        /// 
        /// <para><b>Get all form fields:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///  var forms = pdfViewer.FormFields.Take(3);
        ///  foreach (var frm in forms) {
        ///    Console.WriteLine($"FormField: {frm.Name} Page: {frm.PageNumber}");
        ///  }
        /// ]]></code>
        /// 
        /// <para><b>Filter by field type:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///  var formFields = pdfViewer.FormFields
        ///   .Where(f => f.GetType().Name.Contains("TextBox") || f.GetType().Name.Contains("CheckBox"))
        ///   .ToList();
        /// ]]></code>
        /// </example>
        public ReadOnlyObservableCollection<FormField> FormFields
        {
            get 
            {
                CheckAnnotationsLoaderReady();
                m_documentManager?.WaitForFormFieldLoading();
                return annotationsLoader != null && annotationsLoader.FormFields != null 
                    ? new ReadOnlyObservableCollection<FormField>(annotationsLoader.FormFields) 
                    : new ReadOnlyObservableCollection<FormField>(new ObservableCollection<FormField>()); 
            } 
         } 

        #endregion

        #region ShowToolbars

        /// <summary>
        /// Gets or sets a value indicating whether the toolbars of the PDF Viewer should be shown or not.
        /// </summary>
        /// <value><c>true</c> if toolbars are displayed; otherwise, <c>false</c>.</value>
        /// <example>
        /// <para><b>XAML:</b></para>
        /// <code lang = "XAML">
        ///     &lt; pdfViewer:SfPdfViewer x:Name="PdfViewer" DocumentSource="PdfDocument.pdf" ShowToolbars="True" /&gt;
        /// </code>
        /// <para><b>C#:</b></para> 
        /// <code lang = "C#">
        ///   pdfViewer.ShowToolbars = true;
        /// </code>
        /// </example>
        public bool ShowToolbars
        {
            get { return (bool)GetValue(ShowToolbarsProperty); }
            set { SetValue(ShowToolbarsProperty, value); }
        }

        #endregion

        #region CustomBookmarks

        /// <summary>
        /// Gets a collection of custom Bookmarks. Custom bookmarks are programmatic named destinations that can be used for navigation. They can be created with name, page, and Y-offset.
        /// </summary>
        /// <value>
        /// A collection of <see cref="Bookmark"/> instances representing the custom bookmarks in the PDF Viewer.
        /// </value>
        /// <remarks>
        /// You can use the collection to add, remove, or modify our own custom bookmarks without depending on the document structure.
        /// </remarks>
        /// <example>
        /// <para><b>Iterate custom bookmarks:</b></para> 
        /// <code lang = "C#">
        /// <![CDATA[
        ///   foreach (var bookmark in pdfViewer.CustomBookmarks){
        ///     Console.WriteLine($"Name: {bookmark.Title} Page: {bookmark.PageNumber} XOffset: {bookmark.XOffset} YOffset: {bookmark.YOffset}");
        ///   }
        /// ]]></code>
        /// </example>
        public ObservableCollection<Bookmark> CustomBookmarks
        {
            get
            {
                return annotationsLoader != null && annotationsLoader.CustomBookmarks != null 
                    ? annotationsLoader.CustomBookmarks 
                    : new ObservableCollection<Bookmark>(); 
            }
        }
        #endregion

        #region IsOutlineViewVisible

        /// <summary>
        /// Gets or sets a value indicating whether to display outline view in PDF Viewer.
        /// </summary>
        /// <value><c>true</c> if the outline view is visible; otherwise, <c>false</c>.</value>
        /// <example>
        /// The following example shows how to set outline view of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.IsOutlineViewVisible = true;
        /// ]]>
        /// </code>
        /// </example>
        public bool IsOutlineViewVisible
        {
            get { return (bool)GetValue(IsOutlineViewVisibleProperty); }
            set
            {
                if (m_isDocumentLoaded)
                    SetValue(IsOutlineViewVisibleProperty, value);
            }
        }

        #endregion

        #region IsThumbnailViewVisible

        /// <summary>
        /// Gets or sets a value indicating whether to display thumbnail view in PDF Viewer.
        /// </summary>
        /// <value><c>true</c> if the thumbnail view is visible; otherwise, <c>false</c>.</value>
        /// <example>
        /// The following example shows how to set thumbnail view of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.IsThumbnailViewVisible = true;
        /// ]]>
        /// </code>
        /// </example>
        public bool IsThumbnailViewVisible
        {
            get { return (bool)GetValue(IsThumbnailViewVisibleProperty); }
            set
            {
                if (m_isDocumentLoaded)
                    SetValue(IsThumbnailViewVisibleProperty, value);
            }
        }

        #endregion

        #region IsCommentsPanelVisible

        /// <summary>
        /// Gets or sets a value indicating whether to display the comments panel in PDF Viewer.
        /// </summary>
        /// <value><c>true</c> if the comments panel is visible; otherwise, <c>false</c>.</value>
        /// <example>
        /// The following example shows how to set comments panel of the PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.IsCommentsPanelVisible = true;
        /// ]]>
        /// </code>
        /// </example>
        public bool IsCommentsPanelVisible
        {
            get { return (bool)GetValue(IsCommentsPanelVisibleProperty); }
            set
            {
                if (m_isDocumentLoaded)
                    SetValue(IsCommentsPanelVisibleProperty, value);
            }
        }

        #endregion

        #region IsSignaturePanelVisible

        /// <summary>
        /// Gets or sets a value indicating whether the signature validation panel is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the signature panel is visible; otherwise, <c>false</c>.
        /// </value>
        internal bool IsSignaturePanelVisible
        {
            get { return (bool)GetValue(IsSignaturePanelVisibleProperty); }
            set
            {
                if (m_isDocumentLoaded)
                {
                    SetValue(IsSignaturePanelVisibleProperty, value);
                }
            }
        }
        #endregion

        #region PageCount

        /// <summary>
        /// Gets the number of pages available in the loaded document.
        /// </summary>
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            private set { SetValue(PageCountProperty, value); }
        }

        #endregion

        #region PageNumber

        /// <summary>
        /// Gets the number of the current page in the PDF Viewer.
        /// The value returned is automatically updated when the user scrolls the document.
        /// The first page in a document has the number 1.
        /// </summary>
        /// <seealso cref="NavigateToPage(int)" />
        public int PageNumber
        {
            get { return (int)GetValue(PageNumberProperty); }
            internal set { SetValue(PageNumberProperty, value); }
        }

        #endregion

        #region ZoomFactor

        /// <summary>
        /// Gets or sets the zoom factor of the PDF Viewer, that defines how much the PDF document should be zoomed programmatically.
        /// </summary>
        /// <example>
        /// The following example shows how to set the zoom factor of PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.ZoomFactor = 2;
        /// ]]>
        /// </code>
        /// </example>
        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        #endregion

        #region MinZoomFactor

        /// <summary>
        /// Gets or sets the minimum zoom factor of PDF viewer, that defines how much the PDF document can be zoomed out.
        /// </summary>
        /// <example>
        /// The following example shows how to set the minimum zoom factor of PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.MinZoomFactor = 0.25;
        /// ]]>
        /// </code>
        /// </example>
        public double MinZoomFactor
        {
            get { return (double)GetValue(MinZoomFactorProperty); }
            set { SetValue(MinZoomFactorProperty, value); }
        }

        #endregion

        #region MaxZoomFactor

        /// <summary>
        /// Gets or sets the maximum zoom factor of the PDF viewer, that defines how much the PDF document can be zoomed in.
        /// </summary>
        /// <example>
        /// The following example shows how to set the maximum zoom factor of PDF Viewer.
        /// <code lang="C#">
        /// <![CDATA[
        /// pdfViewer.MaxZoomFactor = 4;
        /// ]]>
        /// </code>
        /// </example>
        public double MaxZoomFactor
        {
            get { return (double)GetValue(MaxZoomFactorProperty); }
            set { SetValue(MaxZoomFactorProperty, value); }
        }

        #endregion

        #region VerticalOffset

        /// <summary>
        /// Gets the vertical offset value of the PDF Viewer. This property can be used to retrieve the offset value of the PDF Viewer in vertical direction.
        /// </summary>
        public double? VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            private set => SetValue(VerticalOffsetProperty, value);
        }

        #endregion

        #region HorizontalOffset
        /// <summary>
        /// Gets the horizontal offset value of the PDF Viewer. This property can be used to retrieve the offset value of the PDF Viewer in horizontal direction.
        /// </summary>
        public double? HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            private set => SetValue(HorizontalOffsetProperty, value);
        }

        #endregion

        #region ClientRectangle

        /// <summary>
        /// Gets the visible area of the PDF Viewer. This property can be used to retrieve the visible bounds of the PDF Viewer in pixel units.
        /// </summary>
        public Rect ClientRectangle
        {
            get
            {
                if (this.ScrollView != null && this.ScrollView.ViewportHeight != 0)
                {
                    return new Rect(0, 0, this.ScrollView.ViewportWidth, this.ScrollView.ViewportHeight);
                }
                else if (this.ScrollView != null && this.ScrollView.ViewportHeight == 0)
                {
                    return new Rect(0, 0, this.ScrollView.ViewportWidth, this.ScrollView.Height);
                }
                return Rect.Zero;
            }
        }

        #endregion

        #region ExtentHeight
        /// <summary>
        /// Gets the height of the complete document in pixels, at the current zoom level.
        /// </summary>
        public double ExtentHeight
        {
            get => Math.Floor((double)GetValue(ExtentHeightProperty));
            private set
            {
                SetValue(ExtentHeightProperty, value);
                OnPropertyChanged(nameof(ExtentHeight));
            }
        }

        #endregion

        #region ExtentWidth
        /// <summary>
        /// Gets the width of the complete document in pixels, at the current zoom level.
        /// </summary>
        public double ExtentWidth
        {
            get => Math.Floor((double)GetValue(ExtentWidthProperty));
            private set
            {
                SetValue(ExtentWidthProperty, value);
                OnPropertyChanged(nameof(ExtentWidth));
            }
        }

        #endregion

        #region ShowScrollHead
        /// <summary>
        /// Gets or sets a value indicating whether to display a tooltip in order to indicate the current page and the section's title while scrolling though the PDF pages. Page number would be displayed if the section's information is not present in the document.
        /// </summary>
        public bool ShowScrollHead
        {
            get { return (bool)GetValue(ShowScrollHeadProperty); }
            set { SetValue(ShowScrollHeadProperty, value); }
        }

        #endregion

        #region TextSearchSettings

        /// <summary>
        /// Gets a text search settings used to configure the search behavior.
        /// </summary>
        /// <example>
        /// <code lang = "C#">
        /// <![CDATA[
        /// this.pdfViewerControl.TextSearchSettings.IsTextSearchHighlightingEnabled = true;
        /// this.pdfViewerControl.TextSearchSettings.MatchCase = true;
        /// ]]></code>
        /// </example>
        public TextSearchSettings TextSearchSettings
        {
            get { return (TextSearchSettings)GetValue(TextSearchSettingsProperty); }
        }

        #endregion

        #region EnableDocumentLinkNavigation

        /// <summary>
        /// Gets or sets the enable document link navigation.
        /// </summary>
        /// <example>
        /// <code lang = "C#">
        /// <![CDATA[
        ///  this.pdfViewerControl.EnableDocumentLinkNavigation = true;
        /// ]]></code>
        /// </example>
        public bool EnableDocumentLinkNavigation
        {
            get { return (bool)GetValue(EnableDocumentLinkNavigationProperty); }
            set { SetValue(EnableDocumentLinkNavigationProperty, value); }
        }

        #endregion

        #region EnableHyperlinkNavigation

        /// <summary>
        /// Gets or sets a value indicating hyperlink navigation in the PDF Viewer.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to configure hyperlink navigation in the PDF Viewer.
        /// <code  lang = "C#">
        /// <![CDATA[
        /// this.pdfViewerControl.EnableHyperlinkNavigation = true;
        /// ]]></code>
        /// </example>
        /// <seealso cref="HyperlinkClicked"/>
        public bool EnableHyperlinkNavigation
        {
            get { return (bool)GetValue(EnableHyperlinkNavigationProperty); }
            set { SetValue(EnableHyperlinkNavigationProperty, value); }
        }

        #endregion

        #region TextSelectionSettings

        /// <summary>
        /// Gets or sets a value indicating settings for text selection in the PDF Viewer.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to configure text selection in the PDF Viewer.
        /// <code  lang = "C#">
        /// <![CDATA[
        /// this.pdfViewerControl.TextSelectionSettings.SelectionBehavior = SelectionBehavior.Paragraph;
        /// ]]></code>
        /// </example>
        public TextSelectionSettings TextSelectionSettings
        {
            get { return (TextSelectionSettings)GetValue(TextSelectionSettingsProperty); }
            set { SetValue(TextSelectionSettingsProperty, value); }
        }

        #endregion

        #region EnableTextSelection

        /// <summary>
        /// Gets or sets a value indicating enable text selection in the PDF Viewer.
        /// </summary>
        public bool EnableTextSelection
        {
            get { return (bool)GetValue(EnableTextSelectionProperty); }
            set { SetValue(EnableTextSelectionProperty, value); }
        }

        #endregion

        #region AllowDoubleTapZoom

        /// <summary>
        /// Gets or sets a value indicating allow double tap zoom in the PDF Viewer.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to configure allow double tap zoom in the PDF Viewer.
        /// <code  lang = "C#">
        /// <![CDATA[
        /// this.pdfViewerControl.AllowDoubleTapZoom = true;
        /// ]]></code>
        /// </example>
        public bool AllowDoubleTapZoom
        {
            get { return (bool)GetValue(AllowDoubleTapZoomProperty); }
            set { SetValue(AllowDoubleTapZoomProperty, value); }
        }

        #endregion

        #region PrintSettings

        /// <summary>
        /// Gets or sets the print settings for PDF Viewer.
        /// </summary>
        /// <example>
        /// <code lang = "C#">
        /// <![CDATA[
        ///  pdfViewer.PrintSettings.Copies = 5;
        ///  pdfViewer.PrintSettings.PageOrder = PrintOrder.Normal;
        /// ]]></code>
        /// </example>
        public PrintSettings PrintSettings
        {
            get { return (PrintSettings)GetValue(PrintSettingsProperty); }
            set { SetValue(PrintSettingsProperty, value); }
        }
        #endregion

        #region DocumentOutline

        /// <summary>
        /// Gets the document outline collection.
        /// </summary>
        /// <value>
        /// A read-only collection of <see cref="OutlineElement"/> instances representing the outline.
        /// </value>
        /// <remarks>
        /// Populated from the PDF Viewer's document outline/bookmarks once the document is loaded.
        /// Use this to provide custom navigation (e.g., a table of contents) without depending on the Outline panel UI.
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// <![CDATA[
        /// foreach (var item in pdfViewer.DocumentOutline)
        /// {
        ///      Console.WriteLine($"Title: {item.Title} Page: {item.PageNumber} FontStyle: {item.FontStyle} FontColor: {item.FontColor}");
        /// }
        /// ]]></code>
        /// </example>
        public IReadOnlyList<OutlineElement> DocumentOutline
        {
            get
            {
                if (m_documentManager != null && m_documentManager.LoadedDocument != null)
                {
                    if (documentOutline == null || documentOutline.Count == 0)
                        PopulateDocumentOutline(m_documentManager.LoadedDocument.Bookmarks);
                }
                return documentOutline != null ? documentOutline : new List<OutlineElement>();
            }
        }

        #endregion
        #region PersistZoomOnPageChange

        /// <summary>
        /// Gets or sets the page change behavior of the PDF Viewer.
        /// </summary>
        public bool PersistZoomOnPageChange
        {
            get { return (bool)GetValue(PersistZoomOnPageChangeProperty); }
            set
            {
                SetValue(PersistZoomOnPageChangeProperty, value);
            }
        }
        #endregion
        #endregion

        #region Commands

        #region GoToPageCommand

        /// <summary>
        /// Gets the command that can be executed when scrolling page.
        /// </summary>
        public ICommand GoToPageCommand { get; private set; }

        #endregion

        #region GoToPreviousPageCommand

        /// <summary>
        /// Gets the command that can be executed when jump to previous page.
        /// </summary>
        public ICommand GoToPreviousPageCommand { get; private set; }

        #endregion

        #region GoToNextPageCommand

        /// <summary>
        /// Gets the command that can be executed when jump to next page.
        /// </summary>
        public ICommand GoToNextPageCommand { get; private set; }

        #endregion

        #region GoToFirstPageCommand

        /// <summary>
        /// Gets the command that can be executed when navigate to the first page.
        /// </summary>
        public ICommand GoToFirstPageCommand { get; private set; }

        #endregion

        #region GoToLastPageCommand

        /// <summary>
        /// Gets the command that can be executed when navigate to the last page.
        /// </summary>
        public ICommand GoToLastPageCommand { get; private set; }

        #endregion

        #region PrintDocumentCommand

        /// <summary>
        /// Gets the command that can be executed for print document.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to create a custom print button in the PDF Viewer.
        /// <code  lang = "XAML">
        /// <![CDATA[
        /// <Button 
        ///    Command="{Binding Source={x:Reference pdfViewerControl}, Path=PrintDocumentCommand}" 
        ///    Text="Print" 
        ///    Clicked="Button_Clicked" />
        /// ]]></code>
        /// </example>
        public ICommand PrintDocumentCommand { get; private set; }

        #endregion

        #region ScrollToOffsetCommand

        /// <summary>
        /// Gets the command that can be execute when scrolling with vertical and horizontal offset.
        /// </summary>
        public ICommand ScrollToOffsetCommand { get; private set; }

        #endregion

        #region LoadDocumentCommand

        /// <summary>
        /// Gets the load document command.
        /// </summary>
        public ICommand LoadDocumentCommand { get; private set; }

        #endregion

        #region SaveDocumentCommand

        /// <summary>
        /// Gets the save document command.
        /// </summary>
        public ICommand SaveDocumentCommand { get; private set; }

        #endregion

        #region UndoCommand

        /// <summary>
        /// Gets the undo command.
        /// </summary>
        public ICommand UndoCommand { get; private set; }

        #endregion

        #region RedoCommand

        /// <summary>
        /// Gets the redo command.
        /// </summary>
        public ICommand RedoCommand { get; private set; }

        #endregion

        #region RemoveAllAnnotationsCommand

        /// <summary>
        /// Gets the remove all annotations command.
        /// </summary>
        public ICommand RemoveAllAnnotationsCommand { get; private set; }

        #endregion

        #region SearchTextCommand

        /// <summary>
        /// Gets the search text command.
        /// </summary>
        public ICommand SearchTextCommand { get; private set; }

        #endregion
        #endregion

        #region EnableLiquidGlassEffect
        /// <summary>
        /// Gets or sets a value indicating whether the Liquid Glass UI effect is enabled for the viewer's Toolbar, 
        /// Mobile Toolbar, and Search View.
        /// Does not affect rendered PDF content.
        /// </summary>
        public bool EnableLiquidGlassEffect
        {
            get { return (bool)GetValue(EnableLiquidGlassEffectProperty); }
            set { SetValue(EnableLiquidGlassEffectProperty, value); }
        }
        #endregion

        #region AllowEditFormFields
        /// <summary>
        /// Gets or sets a value indicating whether form fields can be added, removed, or modified 
        /// in the PDF Viewer.
        /// </summary>
        public bool AllowEditFormFields
        {
            get { return (bool)GetValue(AllowEditFormFieldsProperty); }
            set { SetValue(AllowEditFormFieldsProperty, value); }
        }
        #endregion
        #region IsDocumentModified

        /// <summary>
        /// Gets a value indicating whether the loaded document has been modified since it was loaded.
        /// </summary>
        public bool IsDocumentModified
        {
            get { return (bool)GetValue(IsDocumentModifiedProperty); }
            private set { SetValue(IsDocumentModifiedProperty, value); }
        }
        #endregion
        #endregion

        #region Private Fields

        #region touch location
        private Point LastTouchPoint { get; set; }
        #endregion
        #endregion
        #endregion

        #region Events

        #region DocumentUnloaded
        /// <summary>
        /// Occurs when the PDF document is unloaded.
        /// </summary>
        public event EventHandler<EventArgs>? DocumentUnloaded;
        #endregion
        #region AnnotationSelected
        /// <summary>
        /// Occurs when an annotation is selected in the PDF document.
        /// </summary>
        public event EventHandler<AnnotationEventArgs>? AnnotationSelected;
        #endregion
        #region AnnotationDeselected
        /// <summary>
        /// Occurs when an annotation is deselected in the PDF document.
        /// </summary>
        public event EventHandler<AnnotationEventArgs>? AnnotationDeselected;
        #endregion
        #region AnnotationEdited
        /// <summary>
        /// Event raised when an existing annotation is edited.
        /// </summary>
        public event EventHandler<AnnotationEventArgs>? AnnotationEdited;
        #endregion
        #region AnnotationAdded
        /// <summary>
        /// Event raised when a new annotation is added.
        /// </summary>
        public event EventHandler<AnnotationEventArgs>? AnnotationAdded;
        #endregion
        #region AnnotationRemoved
        /// <summary>
        /// Event raised when an annotation is removed.
        /// </summary>
        public event EventHandler<AnnotationEventArgs>? AnnotationRemoved;
        #endregion
       
        #region DocumentLoaded
        /// <summary>
        /// Event raised when the PDF document is loaded successfully.
        /// </summary>
        public event EventHandler<EventArgs>? DocumentLoaded;
        #endregion

        #region DocumentLoadFailed
        /// <summary>
        /// Event raised when the PDF document loading fails.
        /// </summary>
        public event EventHandler<DocumentLoadFailedEventArgs>? DocumentLoadFailed;
        #endregion

        #region PasswordRequested
        /// <summary>
        /// Event raised when a password is required to open the PDF document.
        /// </summary>
        public event EventHandler<PasswordRequestedEventArgs>? PasswordRequested;
        #endregion

        #region HyperlinkClicked
        /// <summary>
        /// Occurs when a hyperlink is clicked in the PDF document.
        /// </summary>
        /// <seealso cref="EnableHyperlinkNavigation"/>
        public event EventHandler<HyperlinkClickedEventArgs>? HyperlinkClicked;
        #endregion

        #region TextSearchProgress
        /// <summary>
        /// Occurs when the index processing is initiated or while the text search is in progress.
        /// </summary>
        public event EventHandler<TextSearchProgressEventArgs>? TextSearchProgress;
        #endregion

        #region TextSelectionChanged
        /// <summary>
        /// Occurs when a text selection is changed in the PDF viewer.
        /// </summary>
        public event EventHandler<TextSelectionChangedEventArgs>? TextSelectionChanged;
        #endregion

        #region Tapped

        /// <summary>
        /// Occurs when a single tap event occurred and returns horizontal and vertical distance to corresponding page for the clicked point.
        /// </summary>
        public event EventHandler<GestureEventArgs>? Tapped;
        #endregion

        #region FormFieldValueChanged
        /// <summary>
        /// Event raised when a value of form field is changed in the PDF document.
        /// </summary>
        public event EventHandler<FormFieldValueChangedEventArgs>? FormFieldValueChanged;
        #endregion

        #region FormFieldFocusChanged
        /// <summary>
        /// Occurs when the focus of a form field changes in the PDF document in the PDF Viewer.
        /// </summary>
        public event EventHandler<FormFieldFocusChangedEvenArgs>? FormFieldFocusChanged;
        #endregion

        #region SignatureCreated
        /// <summary>
        /// Occurs when a signature is created successfully in the PDF document in the PDF Viewer.
        /// </summary>
        public event EventHandler<SignatureCreatedEventArgs>? SignatureCreated;
        #endregion

        #region FreeTextModalViewAppearing
        /// <summary>
        /// Occurs when the free text editor modal view is about to appear in the PDF viewer.
        /// </summary>
        public event EventHandler<AnnotationModalViewAppearingEventArgs>? FreeTextModalViewAppearing;
        #endregion
        #region FreeTextModalViewDisappearing
        /// <summary>
        /// Occurs when the free text annotation modal view is about to disappear in the PDF viewer.
        /// </summary>
        public event EventHandler<EventArgs>? FreeTextModalViewDisappearing;
        #endregion
        #region StickyNoteModalViewAppearing
        /// <summary>
        /// Occurs when the sticky note modal view is about to appear in the PDF viewer.
        /// </summary>
        public event EventHandler<AnnotationModalViewAppearingEventArgs>? StickyNoteModalViewAppearing;
        #endregion

        #region StickyNoteModalViewDisappearing
        /// <summary>
        /// Occurs when the sticky note modal view is about to disappear in the PDF viewer.
        /// </summary>
        public event EventHandler<EventArgs>? StickyNoteModalViewDisappearing;
        #endregion

        #region CustomStampModalViewAppearing
        /// <summary>
        /// Occurs when the custom stamp modal view is about to appear in the PDF viewer.
        /// </summary>
        public event EventHandler<AnnotationModalViewAppearingEventArgs>? CustomStampModalViewAppearing;
        #endregion

        #region CustomStampModalViewDisappearing
        /// <summary>
        /// Occurs when the custom stamp modal view is about to disappear in the PDF viewer.
        /// </summary>
        public event EventHandler<EventArgs>? CustomStampModalViewDisappearing;
        #endregion

        #region SignatureModalViewAppearing
        /// <summary>
        /// Occurs when the signature modal view is about to appear in the PDF viewer.
        /// </summary>
        public event EventHandler<FormFieldModalViewAppearingEventArgs>? SignatureModalViewAppearing;
        #endregion

        #region SignatureModalViewDisappearing
        /// <summary>
        /// Occurs when the signature modal view is about to disappear in the PDF viewer.
        /// </summary>
        public event EventHandler<EventArgs>? SignatureModalViewDisappearing;
        #endregion

        #region AnnotationsLoaded
        /// <summary>
        /// Occurs when annotations are loaded  are completed in the PDF Viewer.
        /// </summary>
        public event EventHandler<EventArgs>? AnnotationsLoaded;
        #endregion

        #region PrintDocumentCompleted
        /// <summary>
        /// Occurs when the document print process is completed in the PDF Viewer.
        /// </summary>
        public event EventHandler<PrintDocumentCompletedEventArgs>? PrintDocumentCompleted;
        #endregion

        #region SignatureValidated
        /// <summary>
        /// Occurs after a PDF document's digital signatures are validated.
        /// </summary>
        public event EventHandler<SignatureValidatedEventArgs>? SignatureValidated;
        #endregion

        #region DocumentSigned

        /// <summary>
        /// Occurs after a PDF document is successfully digitally signed.
        /// </summary>
        public event EventHandler<DocumentSignedEventArgs>? DocumentSigned;

        #endregion

        #region SigningFailed

        /// <summary>
        /// Occurs when document signing fails in the PDF viewer.
        /// </summary>
        public event EventHandler<SigningFailedEventArgs>? SigningFailed;

        #endregion

        #region DigitalSignatureModalViewAppearing

        /// <summary>
        /// Occurs when the digital signature modal view is about to appear in the PDF viewer.
        /// </summary>
        public event EventHandler<DigitalSignatureModalViewAppearingEventArgs>? DigitalSignatureModalViewAppearing;

        #endregion

        #region DigitalSignatureModalViewDisappearing

        /// <summary>
        /// Occurs when the digital signature modal view is about to disappear in the PDF viewer.
        /// </summary>
        public event EventHandler<EventArgs>? DigitalSignatureModalViewDisappearing;

        #endregion
        #endregion
        #region Internal methods

        #region OnMincoerce
        private static object CoerceMinZoom(BindableObject bindable, object value)
        {
            if (bindable is SfPdfViewer pdfViewer)
                value = pdfViewer.ScrollView?.GetCoercedMinZoom(value);
            return value;
        }
        #endregion

        #region OnZoomCoerce
        private static object CoerceZoom(BindableObject bindable, object value)
        {
            if (bindable is SfPdfViewer pdfViewer)
                value = pdfViewer.ScrollView?.GetCoercedZoom(value);
            return value;
        }
        #endregion

        #region OnMaxzoomcoerce
        private static object CoerceMaxZoom(BindableObject bindable, object value)
        {
            if (bindable is SfPdfViewer pdfViewer)
                value = pdfViewer.ScrollView?.GetCoercedMaxZoom(value);
            return value;
        }
        #endregion

        #region OnOverscanCountChanged
        private static void OnOverscanCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                if (bindable is SfPdfViewer pdfViewer && pdfViewer.PageLayoutMode == PageLayoutMode.Continuous)
                {
                    if (pdfViewer.DocumentView != null && pdfViewer.m_viewportManager != null)
                    {
                        if (pdfViewer.m_documentManager != null && pdfViewer.m_documentManager.PdfPageCacheManager == null)
                        {
                            pdfViewer.m_documentManager.InitializePdfPageCacheManager();
                        }
                        pdfViewer.DocumentView.OverscanCount = (int)newValue;
                        pdfViewer.m_viewportManager.InvokePagesRequest();
                    }
                    else
                    {
                        pdfViewer.m_overscanCountRequest = (int)newValue;
                    }
                }
            }
        }
        #endregion

        #region OnMinZoomChanged
        private static void OnMinZoomChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer)
            {
                if (pdfViewer.ScrollView != null)
                    pdfViewer.ScrollView.MinZoomFactor = (double)newValue;
                else if (pdfViewer.SinglePageViewContainer != null)
                {
                    for (int i = 0; i < pdfViewer.SinglePageViewContainer.Pages.Length; i++)
                    {
                        var page = pdfViewer.SinglePageViewContainer.Pages[i];

                        if (page != null)
                            page.MinZoomFactor = (double)newValue;
                    }
                }
            }
        }
        #endregion

        #region OnIsOutlineViewVisibleChanged
        private static void OnIsOutlineViewVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer && newValue is bool isVisible)
            {
                if (isVisible)
                    pdfViewer.ShowOutlineView();
                else
                    pdfViewer.OutlineView?.Close();
            }
        }
        #endregion

        #region OnIsThumbnailViewVisibleChanged
        private static void OnIsThumbnailViewVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer && newValue is bool isVisible)
            {
                if (isVisible)
                    pdfViewer.ShowThumbnailPane();
                else
                    pdfViewer.HideThumbnailPane();
            }
        }
        #endregion

        #region Internal perform redaction search
        internal void OpenRedactionToolbar()
        {
            if (this.RedactionToolbarViewDesktop is not null
                && this.RedactionToolbarViewDesktop.ScrollableToolbar is not null
                && !this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible
                && SecondaryToolbarGridViewDesktop is not null)
            {
                SecondaryToolbarGridViewDesktop.IsVisible = true;
                this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = true;

                if (ToolbarGridView?.RowDefinitions[1] != null)
                {
                    if (ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                    {
                        ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                    }
                }
            }
        }
        #endregion

        #region OnIsCommentsPanelVisibleChanged
        // Handler for IsCommentsPanelVisible property changes
        private static void OnIsCommentsPanelVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer && newValue is bool isVisible)
            {
                pdfViewer.ShowHideCommentsPanel(isVisible);
            }
        }

        #endregion

        #region OnIsSignaturePanelVisibleChanged

        // Handler for IsSignaturePanelVisible property changes
        private static void OnIsSignaturePanelVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer && newValue is bool isVisible)
            {
                if (!pdfViewer.m_isSyncingSignaturePanelVisibility && pdfViewer.DigitalSignatureSettings != null && pdfViewer.DigitalSignatureSettings.IsSignaturePanelVisible != isVisible)
                {
                    pdfViewer.m_isSyncingSignaturePanelVisibility = true;
                    try
                    {
                        pdfViewer.DigitalSignatureSettings.IsSignaturePanelVisible = isVisible;
                    }
                    finally
                    {
                        pdfViewer.m_isSyncingSignaturePanelVisibility = false;
                    }
                }

                pdfViewer.ShowHideSignaturePanel(isVisible);
            }
        }

        #endregion

        #region ShowToolbarsPropertyChanged
        private static void ShowToolbarsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer && newValue is bool isVisible)
            {
                if (isVisible)
                {
                    pdfViewer.ShowToolbar();
                }
                else
                {
                    pdfViewer.HideToolbar();
                }

                // Update ShowSaveSignature when ShowToolbars change, whether toolbar view is initialized or not.
                if ((pdfViewer.signatureViewOverlay?.BindingContext as SignatureViewModel) is { } signatureView)
                {
                    signatureView.ShowSaveSignature = isVisible;
                }
            }
        }
        #endregion

        #region OnMaxZoomChanged
        private static void OnMaxZoomChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer)
            {
                if (pdfViewer.ScrollView != null)
                    pdfViewer.ScrollView.MaxZoomFactor = (double)newValue;
                else if (pdfViewer.SinglePageViewContainer != null)
                {
                    for (int i = 0; i < pdfViewer.SinglePageViewContainer.Pages.Length; i++)
                    {
                        var page = pdfViewer.SinglePageViewContainer.Pages[i];

                        if (page != null)
                            page.MaxZoomFactor = (double)newValue;
                    }
                }
            }
        }
        #endregion

        #region OnAnnotationModeChanged
        private static void OnAnnotationModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer)
            {
                pdfViewer.OnAnnotationModeChanged((AnnotationMode)newValue);

                pdfViewer.CloseOverlayToolbar(false);
                pdfViewer.CloseDialog(pdfViewer.StickyNoteDialog, false);
            }
        }
        #endregion

        #region OnRedactionModeChanged
        private static void OnRedactionModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer)
            {
                pdfViewer.OnRedactionModeChanged((RedactionMode)newValue);
            }
        }
        #endregion
        #region OnPersistZoomOnPageChanged
        private static void OnPersistZoomOnPageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfPdfViewer pdfViewer &&
                newValue is bool persistZoom &&
                persistZoom)
            {
                pdfViewer.ZoomMode = ZoomMode.Default;
            }
        }
        #endregion
        #endregion
    }
}
