using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Themes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Side panel listing annotations as items grouped into one CommentPageSection per page, kept
    /// in ascending page order. It tracks at most one selected item and at most one open edit menu.
    /// </summary>
    internal class CommentsPanel : ContentView, IThemeElement
    {
        // Main layout elements
        internal CustomGrid mainLayout;
        Label titleLabel;
        ToolbarButtonIcon closeIcon;
        StackLayout contentLayout;
        Label emptyMessage;
        internal ScrollView scrollView;

        // References to other components
        readonly SfPdfViewer m_pdfViewer;

        /// <summary>
        /// Gets the viewer whose annotations the panel lists.
        /// </summary>
        internal SfPdfViewer PdfViewer => m_pdfViewer;

        // UI elements for layout and resizing
        BoxView topSeparator;
        BoxView resizeHandler;
        private bool isResizing;
        private Point resizeStartPoint;
        double panelWidth = ToolbarConstants.CommentsPanelWidth; // Default width
        private SortedDictionary<int, List<Annotation>> pageAnnotations;
        private AnnotationItem selectedAnnotationItem;
        private List<CommentPageSection> preparedPageSections = new List<CommentPageSection>();
        private readonly SemaphoreSlim updateLock = new SemaphoreSlim(1, 1);

        // Edit menu (Edit/Delete) persistent overlay
        internal Border _activeEditMenu;
        internal MaterialIconButton _activeEditMenuAnchorButton;
        private AbsoluteLayout _rootAbsoluteLayout;

        // Highlight/underline/strikeout/squiggly: suppress more panel on next SelectAnnotationItem from SelectAnnotation
        internal Annotation SuppressMoreForAnnotation;

        /// <summary>
        /// The default applies until OnControlThemeChanged points the property at its theme
        /// resource.
        /// </summary>
        internal static readonly BindableProperty CommentsPanelBackgroundColorProperty = BindableProperty.Create(nameof(CommentsPanelBackgroundColor), typeof(Color), typeof(CommentsPanel),defaultValue: Color.FromArgb("#F7F2FB"));

        internal Color CommentsPanelBackgroundColor
        {
            get { return (Color)GetValue(CommentsPanelBackgroundColorProperty); }
            set { SetValue(CommentsPanelBackgroundColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelHeaderSeparatorColorProperty = BindableProperty.Create(nameof(CommentsPanelHeaderSeparatorColor), typeof(Color), typeof(CommentsPanel),
                defaultValue: Color.FromArgb("#CAC4D0"));

        internal Color CommentsPanelHeaderSeparatorColor
        {
            get { return (Color)GetValue(CommentsPanelHeaderSeparatorColorProperty); }
            set { SetValue(CommentsPanelHeaderSeparatorColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelTitleTextColorProperty = BindableProperty.Create(nameof(CommentsPanelTitleTextColor), typeof(Color), typeof(CommentsPanel),
                defaultValue: Color.FromArgb("#1C1B1F"));

        internal Color CommentsPanelTitleTextColor
        {
            get { return (Color)GetValue(CommentsPanelTitleTextColorProperty); }
            set { SetValue(CommentsPanelTitleTextColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelBodyTextColorProperty = BindableProperty.Create(nameof(CommentsPanelBodyTextColor), typeof(Color), typeof(CommentsPanel),defaultValue: Color.FromArgb("#49454F"));
        internal Color CommentsPanelBodyTextColor
        {
            get { return (Color)GetValue(CommentsPanelBodyTextColorProperty); }
            set { SetValue(CommentsPanelBodyTextColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelItemHoverBackgroundColorProperty = BindableProperty.Create(nameof(CommentsPanelItemHoverBackgroundColor), typeof(Color), typeof(CommentsPanel), defaultValue: Color.FromArgb("#EDE6F3"));

        internal Color CommentsPanelItemHoverBackgroundColor
        {
            get { return (Color)GetValue(CommentsPanelItemHoverBackgroundColorProperty); }
            set { SetValue(CommentsPanelItemHoverBackgroundColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelActionButtonBackgroundColorProperty = BindableProperty.Create(nameof(CommentsPanelActionButtonBackgroundColor), typeof(Color), typeof(CommentsPanel), defaultValue: Color.FromArgb("#6750A4"));

        internal Color CommentsPanelActionButtonBackgroundColor
        {
            get { return (Color)GetValue(CommentsPanelActionButtonBackgroundColorProperty); }
            set { SetValue(CommentsPanelActionButtonBackgroundColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelActionButtonTextColorProperty = BindableProperty.Create(nameof(CommentsPanelActionButtonTextColor), typeof(Color), typeof(CommentsPanel), defaultValue: Colors.White);

        internal Color CommentsPanelActionButtonTextColor
        {
            get { return (Color)GetValue(CommentsPanelActionButtonTextColorProperty); }
            set { SetValue(CommentsPanelActionButtonTextColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelEditMenuBackgroundColorProperty = BindableProperty.Create(nameof(CommentsPanelEditMenuBackgroundColor), typeof(Color), typeof(CommentsPanel), defaultValue: Color.FromArgb("#EEE8F4"));

        internal Color CommentsPanelEditMenuBackgroundColor
        {
            get { return (Color)GetValue(CommentsPanelEditMenuBackgroundColorProperty); }
            set { SetValue(CommentsPanelEditMenuBackgroundColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelCancelButtonColorProperty = BindableProperty.Create(nameof(CommentsPanelCancelButtonColor), typeof(Color), typeof(CommentsPanel),
                defaultValue: Color.FromArgb("#1D192B"));

        internal Color CommentsPanelCancelButtonColor
        {
            get { return (Color)GetValue(CommentsPanelCancelButtonColorProperty); }
            set { SetValue(CommentsPanelCancelButtonColorProperty, value); }
        }

        internal static readonly BindableProperty CommentsPanelContentBackgroundColorProperty = BindableProperty.Create(nameof(CommentsPanelContentBackgroundColor), typeof(Color), typeof(CommentsPanel), defaultValue: Colors.Transparent);

        internal Color CommentsPanelContentBackgroundColor
        {
            get
            {
                return (Color)GetValue(CommentsPanelContentBackgroundColorProperty);
            }
            set
            {
                SetValue(CommentsPanelContentBackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Written by PrepareAnnotationData on a worker thread and read after the await. It
        /// reflects only the last completed preparation.
        /// </summary>
        bool hasAnnotations = false;

        internal string Author;
        internal string dateTimeFormat;
        internal CultureInfo cultureInfo;

        internal string CommentsPanelCountString
        {
            get
            {
                return (string)GetValue(CommentsPanelCountStringProperty);
            }
            set
            {
                SetValue(CommentsPanelCountStringProperty, value);
            }
        }

        internal static readonly BindableProperty CommentsPanelCountStringProperty = BindableProperty.Create(nameof(CommentsPanelCountString), typeof(string), typeof(CommentsPanel), string.Empty, BindingMode.OneWay, propertyChanged: OnAnnotationsCountChanged);

        internal CommentsPanel(SfPdfViewer pdfViewer)
        {
            m_pdfViewer = pdfViewer;
            ApplyDynamicStyles();
            cultureInfo = CultureInfo.CurrentCulture;
            // Built once from the culture at construction, so a later culture change is not picked
            // up. English cultures bypass this pattern.
            dateTimeFormat = cultureInfo.DateTimeFormat.ShortDatePattern + " " + cultureInfo.DateTimeFormat.ShortTimePattern;
            InitializeComponent();
        }

        /// <summary>
        /// On Android and iOS phones the panel fills the host, offset 64 from the top. Everywhere
        /// else it is a fixed-width box aligned to the end, with a 1-unit pan handle on its start
        /// edge for resizing. The 56-high header stacks two separators: the field topSeparator at
        /// the top and a local of the same name at the bottom. The empty message sits over the
        /// scroll view in the same cell and is toggled rather than removed.
        /// </summary>
        void InitializeComponent()
        {
            // Root layout: normal for phone (Fill), resizable box for Android tablet/Windows/Mac
            _rootAbsoluteLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(_rootAbsoluteLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(_rootAbsoluteLayout, new Rect(0, 0, 1, 1));

            // Initialize the root grid layout that contains the entire panel
            mainLayout = new CustomGrid
            {
                RowDefinitions =
               {
                   new RowDefinition { Height = 56 },
                   new RowDefinition { Height = GridLength.Star }
               }
            };

            mainLayout.SetAccessibility("Comments Panel");
            SemanticProperties.SetDescription(mainLayout, "Panel displaying comments and replies for the PDF document.");
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rect(0, 0, 1, 1));

            var headerLayout = new Microsoft.Maui.Controls.Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 56 }
                },
                Padding = new Thickness(16, 0, 20, 0)
            };

            // Create a title
            titleLabel = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("Comments") + CommentsPanelCountString,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                TextColor = CommentsPanelTitleTextColor,
                FontAutoScalingEnabled = false
            };
            titleLabel.SetAccessibility("Comments");
            SemanticProperties.SetHeadingLevel(titleLabel, SemanticHeadingLevel.Level1);

            // Create close icon
            closeIcon = new ToolbarButtonIcon(ToolbarMaterialFontName.Close, null, null)
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, -20, 0)
            };

            closeIcon.SetAccessibility("Close comments panel");
            var TapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer.Tapped += CloseIcon_Tapped;
            closeIcon.GestureRecognizers.Add(TapGestureRecognizer);

            headerLayout.Children.Add(closeIcon);
            Microsoft.Maui.Controls.Grid.SetColumn(closeIcon, 1);
            headerLayout.Children.Add(titleLabel);
            Microsoft.Maui.Controls.Grid.SetColumn(titleLabel, 0);

            var topSeparator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Color = CommentsPanelHeaderSeparatorColor
            };

            this.topSeparator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Color = CommentsPanelHeaderSeparatorColor
            };

            var headerContainer = new Microsoft.Maui.Controls.Grid();
            headerContainer.Children.Add(this.topSeparator);
            headerContainer.Children.Add(headerLayout);
            headerContainer.Children.Add(topSeparator);

            mainLayout.Children.Add(headerContainer);
            Microsoft.Maui.Controls.Grid.SetRow(headerContainer, 0);

            contentLayout = new StackLayout
            {
                Spacing = 0,
            };

            emptyMessage = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("NoComments") ?? "No Comments available",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 20),
                IsVisible = true,
                FontAutoScalingEnabled = false,
                TextColor = CommentsPanelBodyTextColor
            };

            emptyMessage.SetAccessibility("");
            SemanticProperties.SetDescription(emptyMessage, "No comments are currently available.");

            scrollView = new ScrollView
            {
                Content = contentLayout,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            scrollView.SetAccessibility("Comments list");
            SemanticProperties.SetDescription(scrollView, "Scroll to view all comments and replies.");

            // Hide edit menus when user scrolls
            scrollView.Scrolled += OnScrollViewScrolled;

            var content = new Microsoft.Maui.Controls.Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            content.Children.Add(scrollView);
            content.Children.Add(emptyMessage);

            mainLayout.Children.Add(content);
            Microsoft.Maui.Controls.Grid.SetRow(content, 1);

            if (DeviceInfo.Current.Idiom == DeviceIdiom.Phone &&
                (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Current.Platform == DevicePlatform.iOS))
            {
                // Android phone and iOS: Fill layout
                WidthRequest = -1;
                HorizontalOptions = LayoutOptions.Fill;
                VerticalOptions = LayoutOptions.Fill;
                Margin = new Thickness(0, 64, 0, 0);
                _rootAbsoluteLayout.Children.Add(mainLayout);
                Content = _rootAbsoluteLayout;
            }
            else
            {
                // Android tablet, Windows, Mac: resizable box
                WidthRequest = panelWidth;
                HorizontalOptions = LayoutOptions.End;

                resizeHandler = new BoxView
                {
                    WidthRequest = 1d,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Fill,
                    Color = CommentsPanelHeaderSeparatorColor,
                };
                var resizePanGesture = new PanGestureRecognizer();
                resizePanGesture.PanUpdated += ResizeHandler_PanUpdated;
                resizeHandler.GestureRecognizers.Add(resizePanGesture);

                var rootGrid = new Microsoft.Maui.Controls.Grid();
                rootGrid.Children.Add(mainLayout);
                rootGrid.Children.Add(resizeHandler);
                AbsoluteLayout.SetLayoutFlags(rootGrid, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(rootGrid, new Rect(0, 0, 1, 1));
                _rootAbsoluteLayout.Children.Add(rootGrid);
                Content = _rootAbsoluteLayout;
            }

            ApplyPanelStyle();
        }

        void CloseIcon_Tapped(object sender, EventArgs e)
        {
            m_pdfViewer.IsCommentsPanelVisible = false;
        }

        private void ResizeHandler_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Running updates are ignored unless a Started was seen first.
                    isResizing = true;
                    resizeStartPoint = new Point(e.TotalX, e.TotalY);
                    break;
                case GestureStatus.Running:
                    if (isResizing)
                    {
                        // TotalX is cumulative since the gesture began, so the new width is taken
                        // from the width committed at the last release, not from the previous
                        // Running update. With a committed width of 320, dragging 40 to the left
                        // gives TotalX -40 and a width of 360. Dragging 40 to the right gives 280,
                        // raised to CommentsPanelMinWidth if it falls below that. Only a lower
                        // bound is applied here.
                        double newWidth = panelWidth - e.TotalX; // Left handle: drag left = expand
                        if (newWidth < ToolbarConstants.CommentsPanelMinWidth)
                        {
                            newWidth = ToolbarConstants.CommentsPanelMinWidth;
                        }
                        this.WidthRequest = newWidth;
                    }
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    if (isResizing)
                    {
                        // Commits the live width so the next drag starts from it. Without this,
                        // each new drag would snap back to the previous committed width.
                        panelWidth = this.WidthRequest;
                        isResizing = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first explicit FlowDirection found on the element or its ancestors. When
        /// every level is MatchParent, left-to-right is assumed.
        /// </summary>
        internal FlowDirection GetEffectiveFlowDirection(Element element)
        {
            Element current = element;
            while (current != null)
            {
                if (current is VisualElement visualElement && visualElement.FlowDirection != FlowDirection.MatchParent)
                {
                    return visualElement.FlowDirection;
                }
                current = current.Parent;
            }
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Inserts a new annotation into the appropriate position in the comments panel.
        /// </summary>
        /// <param name="annotation">The annotation to insert into the panel.</param>
        internal void InsertAnnotation(Annotation annotation)
        {
            if (annotation == null || contentLayout == null)
            {
                return;
            }

            int pageNumber = annotation.PageNumber;

            // Find if the page section already exists
            CommentPageSection pageSection = null;
            bool pageSectionFound = false;

            // Sections are matched by page number, and at most one section exists per page, so an
            // annotation on a known page joins that section.
            foreach (var child in contentLayout.Children)
            {
                if (child is CommentPageSection section && section.PageNumber == pageNumber)
                {
                    pageSectionFound = true;
                    pageSection = section;
                    break;
                }
            }

            AnnotationItem item = null;

            if (pageSectionFound && pageSection != null)
            {
                // Page section exists, get or create a container for annotations
                item = pageSection.AddAnnotation(annotation);

                // Hide empty message if it's visible
                if (emptyMessage != null)
                {
                    emptyMessage.IsVisible = false;
                }
            }
            else
            {
                // Create a new page section and add it to the panel
                var newPageSection = new CommentPageSection(pageNumber, this);
                item = newPageSection.AddAnnotation(annotation);

                // Find the correct position to insert the new page section (sorted by page number)
                int insertIndex = 0;
                bool inserted = false;

                // Insertion index is always based on the index in the 'contentLayout.Children'.
                for (int i = 0; i < contentLayout.Children.Count; i++)
                {
                    // Keeps sections in ascending page order. The new section goes before the
                    // first section with a higher page number, or at the end. With sections for
                    // pages 2, 5 and 9, page 7 is inserted at index 2.
                    if (contentLayout.Children[i] is CommentPageSection existingSection && pageNumber < existingSection.PageNumber)
                    {
                        insertIndex = i;
                        inserted = true;
                        break;
                    }
                }

                if (!inserted)
                {
                    insertIndex = contentLayout.Children.Count; // Add to end if no suitable position is found
                }

                contentLayout.Children.Insert(insertIndex, newPageSection);

                // Hide empty message
                if (emptyMessage != null)
                {
                    emptyMessage.IsVisible = false;
                }
            }

            // Update the comments count in the panel
            if (item != null)
            {
                UpdateCommentsPanelCountString();
                // Selects the new item with the viewer notified, which moves the viewer to its
                // page. The reply input is not opened for an empty comment.
                SelectAnnotationItem(item, true, allowReplyInputOnEmpty: false);
            }
        }

        /// <summary>
        /// Updates the timestamp of an annotation in the comments panel.
        /// </summary>
        /// <param name="annotation">The annotation to update.</param>
        internal void UpdateTime(Annotation annotation)
        {
            if (annotation == null)
            {
                return;
            }

            // Update the annotation's modified date
            annotation.ModifiedDate = DateTime.Now;

            // Find the corresponding comment item and update its date text
            if (contentLayout != null)
            {
                // Iterate through page sections to find the annotation item
                foreach (var section in contentLayout.Children.OfType<CommentPageSection>())
                {
                    if (section.PageNumber == annotation.PageNumber)
                    {
                        foreach (var item in section.annotationsContainer.Children.OfType<AnnotationItem>())
                        {
                            if (item.Annotation == annotation)
                            {
                                // Found the matching annotation item, update its date
                                if (item.MainBorder.Content is StackLayout mainStack)
                                {
                                    // The lookup depends on the header grid placing the date in
                                    // row 1, column 1 and free-text content in row 2, column 1. If
                                    // that layout changes, the labels are not found and are left
                                    // unchanged without error.
                                    if (mainStack.Children.FirstOrDefault() is Microsoft.Maui.Controls.Grid headerGrid) 
                                    {
                                        // The date label is in the second column (index 1)
                                        var dateLabel = headerGrid.Children.OfType<Label>().FirstOrDefault(l => Microsoft.Maui.Controls.Grid.GetRow(l) == 1 && Microsoft.Maui.Controls.Grid.GetColumn(l) == 1);
                                        // Formats a fresh DateTime.Now rather than the
                                        // ModifiedDate just set, so the two can differ slightly.
                                        string formattedDate = GetFormattedDateTimeByCulture(DateTime.Now);
                                        if (dateLabel != null)
                                        {
                                            dateLabel.Text = formattedDate;
                                        }

                                        if (annotation is FreeTextAnnotation)
                                        {
                                            var annotationContentLabel = headerGrid.Children.OfType<Label>().FirstOrDefault(l => Microsoft.Maui.Controls.Grid.GetRow(l) == 2 && Microsoft.Maui.Controls.Grid.GetColumn(l) == 1);
                                            if (annotationContentLabel != null)
                                            {
                                                annotationContentLabel.Text = annotation.Text;
                                            }
                                        }
                                    }
                                }
                                // An annotation appears in at most one item, so the search stops
                                // at the first match. When no item matches, ModifiedDate has still
                                // been set.
                                return; // Exit after finding and updating the annotation
                            }
                        }
                    }
                }
            }
            // Note: If the annotation item is not found in the panel, we don't need to do anything
            // as this might be a new annotation that will be added via InsertAnnotation
        }

        /// <summary>
        /// Returns the formatted date/time string according to the current culture and target machine settings.
        /// </summary>
        public string GetFormattedDateTimeByCulture(DateTime timestamp)
        {
            // Any English culture uses one fixed format: abbreviated month name, two-digit day,
            // then 12-hour time with an AM/PM designator, and no year. Other cultures use the
            // short date plus short time pattern built in the constructor.
            if (cultureInfo.TwoLetterISOLanguageName == "en")
            {
                return timestamp.ToString("MMM dd, h:mm tt", cultureInfo);
            }
            else
            {
                return timestamp.ToString(dateTimeFormat, cultureInfo);
            }
        }

        internal void UpdateCommentsPanelCountString()
        {
            // This is the viewer's total annotation count, not the number of items shown in this
            // panel.
            CommentsPanelCountString = m_pdfViewer.Annotations.Count.ToString();
        }

        void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            // The edit menu (Edit/Delete) is a sibling of the ScrollView, so it does not scroll with the content.
            // Hide it on scroll; selecting a comment again recalculates its position.
            if (_activeEditMenu != null
                && _activeEditMenuAnchorButton != null
                && _rootAbsoluteLayout != null
                && _rootAbsoluteLayout.Children.Contains(_activeEditMenu))
            {
                HideAnnotationEditMenus();
            }
        }

        internal void ShowAnnotationEditMenu(Border editMenu, MaterialIconButton anchorButton)
        {
            if (_rootAbsoluteLayout == null || editMenu == null || anchorButton == null)
            {
                return;
            }

            // Hide existing menus first
            HideAnnotationEditMenus();

            // Set before the anchor walk and reset below if no AnnotationItem owns the anchor.
            _activeEditMenu = editMenu;
            _activeEditMenuAnchorButton = anchorButton;

            // Compute the anchor position relative to this panel.
            var button = anchorButton;
            // Button X and Y are relative to its direct parent, so the walk adds each ancestor's
            // offset up to this panel to get panel coordinates. These offsets do not include the
            // scroll position, which is why ScrollY is subtracted below.
            var anchorPoint = new Point(button.X, button.Y);
            var parent = button.Parent as VisualElement;
            AnnotationItem annotationItem = null;
            while (parent != null && parent != this)
            {
                anchorPoint.X += parent.X;
                anchorPoint.Y += parent.Y;
                if (parent is AnnotationItem item)
                {
                    annotationItem = item;
                }
                parent = parent.Parent as VisualElement;
            }

            // Bail if anchor isn't owned by an AnnotationItem; otherwise
            // we'd position the menu off the visible panel.
            if (annotationItem == null)
            {
                // The menu has not been added yet, so the references are cleared here directly.
                // HideAnnotationEditMenus only clears them when the menu is in the layout.
                _activeEditMenu = null;
                _activeEditMenuAnchorButton = null;
                return;
            }

            // Subtract the scroll offset so the menu sits near the anchored comment.
            var scrollY = scrollView?.ScrollY ?? 0;

            var menuX = anchorPoint.X;
            var menuY = anchorPoint.Y - scrollY;

            // Menu size: use the requested size, or the default size.
            double width = (editMenu.WidthRequest > 0) ? editMenu.WidthRequest : 130;
            double height = (editMenu.HeightRequest > 0) ? editMenu.HeightRequest : 165;

            // Align menu's right edge with the button's right edge.
            menuX = menuX + anchorButton.Width - width - 5.0;
            // Position below the button.
            menuY = menuY + anchorButton.Height + 5.0;

            // Bounds check (keep menu fully inside visible panel)
            if (menuX + width > this.Width)
            {
                menuX = this.Width - width - 5.0;
            }

            // The left clamp runs after the right one, so when the panel is narrower than the menu
            // the left edge is kept at 5. The vertical pair below behaves the same way, with the
            // top edge winning.
            if (menuX < 0)
            {
                menuX = 5.0;
            }

            if (menuY + height > this.Height)
            {
                menuY = this.Height - height - 5.0;
            }

            if (menuY < 0)
            {
                menuY = 5.0;
            }
            AbsoluteLayout.SetLayoutBounds(editMenu, new Rect(menuX, menuY, width, height));
            // With no proportional flags, the bounds are absolute units within the root
            // AbsoluteLayout. That layout fills the panel, so panel coordinates map directly.
            AbsoluteLayout.SetLayoutFlags(editMenu, AbsoluteLayoutFlags.None);

            // Add overlay if not already added
            if (!_rootAbsoluteLayout.Children.Contains(editMenu))
            {
                _rootAbsoluteLayout.Children.Add(editMenu);
            }
        }

        internal void HideAnnotationEditMenus()
        {
            if (_activeEditMenu != null
                && _rootAbsoluteLayout != null
                && _rootAbsoluteLayout.Children.Contains(_activeEditMenu))
            {
                _rootAbsoluteLayout.Children.Remove(_activeEditMenu);
                _activeEditMenu = null;
                _activeEditMenuAnchorButton = null;
            }
        }

        internal void CloseAllEditMenus()
        {
            // Hides more buttons and the edit menu, then closes every open reply input.
            HideAllCommentItemMoreOptions();
            CloseActiveReplyInputs();
        }

        internal void CloseActiveReplyInputs()
        {
            if (contentLayout == null)
            {
                return;
            }

            foreach (var section in contentLayout.Children.OfType<CommentPageSection>())
            {
                foreach (var item in section.annotationsContainer.Children.OfType<AnnotationItem>())
                {
                    item.CloseReplyInput();
                }
            }
        }

        /// <summary>
        /// Removes an annotation from the comments panel.
        /// </summary>
        /// <param name="annotation">The annotation to remove from the panel.</param>
        internal void RemoveAnnotation(Annotation annotation)
        {
            if (annotation == null || contentLayout == null)
            {
                return;
            }

            // Find the corresponding page section
            int pageNumber = annotation.PageNumber;
            CommentPageSection pageSection = null;

            foreach (var child in contentLayout.Children)
            {
                if (child is CommentPageSection section && section.PageNumber == pageNumber)
                {
                    pageSection = section;
                    break;
                }
            }

            // An annotation whose page has no section is ignored, and the method returns before
            // the count refresh below.
            if (pageSection == null)
            {
                return;
            }

            // Find and remove the annotation item
            bool itemRemoved = pageSection.RemoveAnnotation(annotation);

            // If the page section becomes empty, remove it
            if (itemRemoved && pageSection.AnnotationCount == 0)
            {
                // A section is removed only when an item was actually removed and none remain in
                // it. The empty message returns once no remaining section holds an item.
                contentLayout.Children.Remove(pageSection);

                // Check if there are no sections remaining and show empty message
                bool hasVisibleContent = false;
                foreach (var child in contentLayout.Children)
                {
                    if (child is CommentPageSection section && section.AnnotationCount > 0)
                    {
                        hasVisibleContent = true;
                        break;
                    }
                }

                if (!hasVisibleContent && emptyMessage != null)
                {
                    emptyMessage.IsVisible = true;
                }
            }

            // Clear selection if this annotation was selected
            if (selectedAnnotationItem?.Annotation == annotation)
            {
                // The item is gone, so the reference is dropped without calling Deselect on it.
                selectedAnnotationItem = null;
            }

            // Update the comments count in the panel
            UpdateCommentsPanelCountString();
        }

        internal async Task UpdateAnnotationsAsync(SortedDictionary<int, List<Annotation>> annotations)
        {
            // Updates run one at a time so the shared prepared list is not rebuilt mid-update.
            await updateLock.WaitAsync();
            try
            {
                // Stores the caller's dictionary itself, not a copy. Unload later clears it, which
                // empties the caller's dictionary too.
                pageAnnotations = annotations; // Store the received dictionary

                // Step 1: Prepare the data in the background to avoid blocking the UI thread
                await Task.Run(() => PrepareAnnotationData(annotations));

                // Apply UI changes on the main thread in batches
                await ApplyAnnotationChangesToUI(annotations);
                UpdateCommentsPanelCountString();
            }
            finally
            {
                updateLock.Release();
            }
        }

        private void PrepareAnnotationData(SortedDictionary<int, List<Annotation>> annotations)
        {
            // The list is reused across updates and is the same instance UpdateAnnotations
            // returns, so callers see it cleared and refilled. This runs on a worker thread.
            preparedPageSections.Clear();
            hasAnnotations = false;
            if (annotations == null || annotations.Count == 0)
                return;

            // Process each page
            foreach (var pageEntry in new SortedDictionary<int, List<Annotation>>(annotations))
            {
                int pageNumber = pageEntry.Key;
                List<Annotation> pageAnnotations = pageEntry.Value;

                // Pages with a null or empty list get no section and do not count toward
                // hasAnnotations.
                if (pageAnnotations == null || pageAnnotations.Count == 0)
                    continue;

                hasAnnotations = true;

                // Create a page section (without UI elements yet)
                var pageSection = new CommentPageSection(pageNumber, this);
                preparedPageSections.Add(pageSection);
            }
        }

        // async method with batch process
        private async Task ApplyAnnotationChangesToUI(SortedDictionary<int, List<Annotation>> annotations)
        {
            // clear previous annotations UI components
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Clears all previous sections before any batch is added, so the panel is briefly
                // empty during a reload.
                contentLayout?.Children?.Clear();

                // Show or hide the empty message
                if (emptyMessage != null)
                {
                    emptyMessage.IsVisible = !hasAnnotations;
                }
            });

            if (!hasAnnotations)
            {
                return;
            }

            // Sections are added three at a time, with a 20 ms pause after each batch. Seven
            // sections give batches of 3, 3 and 1. processedCount runs 0, 3, 6, 9, and the loop
            // ends once it reaches or passes the count.
            int batchSize = 3; // Process 3 page sections per batch
            int processedCount = 0;

            // Process in batches to keep UI responsive
            while (processedCount < preparedPageSections.Count)
            {
                var batchEnd = Math.Min(processedCount + batchSize, preparedPageSections.Count);
                List<CommentPageSection> batchSections = new List<CommentPageSection>();

                // Create UI components for this batch in memory
                for (int i = 0; i < batchEnd - processedCount; i++)
                {
                    int index = processedCount + i;
                    if (index < preparedPageSections.Count)
                    {
                        var pageSection = preparedPageSections[index];
                        int pageNumber = pageSection.PageNumber;

                        if (annotations.TryGetValue(pageNumber, out var pageAnnotations))
                        {
                            // Copies the page list so adding items is not disturbed if the source
                            // list changes during iteration. A page missing from the dictionary
                            // still yields a section, with no items.
                            var annotationsCopy = pageAnnotations != null ? new List<Annotation>(pageAnnotations) : null;
                            if (annotationsCopy != null)
                            {
                                foreach (var annotation in annotationsCopy)
                                {
                                    pageSection.AddAnnotation(annotation);
                                }
                            }
                        }

                        batchSections.Add(pageSection);
                    }
                }

                // Add this batch to the UI on main thread
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    foreach (var section in batchSections)
                    {
                        contentLayout?.Children.Add(section);
                    }
                });

                // Add a small delay after each batch to keep UI responsive
                await Task.Delay(20); // 20ms delay after each batch

                // May overshoot the count on the final batch; the loop condition and batchEnd
                // absorb that.
                processedCount += batchSize;
            }
        }

        /// <summary>
        /// Starts the update without awaiting it and returns at once. The count is set here
        /// immediately and set again when the async update finishes. The returned list is filled by
        /// that update as it runs.
        /// </summary>
        internal Task<List<CommentPageSection>> UpdateAnnotations(SortedDictionary<int, List<Annotation>> annotations)
        {
            // Call the async method for better performance
            _ = UpdateAnnotationsAsync(annotations);

            // Keep the count update here for backward compatibility
            UpdateCommentsPanelCountString();

            // Return the already prepared page sections
            return Task.FromResult(preparedPageSections);
        }

        /// <summary>
        /// Selects the specified annotation item and deselects any previously selected item.
        /// </summary>
        /// <param name="item">The annotation item to select.</param>
        internal void SelectAnnotationItem(AnnotationItem item, bool notifyViewer = true)
        {
            // Default overload: reply input is allowed on an empty comment and the more button is
            // shown.
            SelectAnnotationItem(item, notifyViewer, allowReplyInputOnEmpty: true, hideAnnotationMore: false);
        }

        internal void SelectAnnotationItem(AnnotationItem item, bool notifyViewer, bool allowReplyInputOnEmpty)
        {
            SelectAnnotationItem(item, notifyViewer, allowReplyInputOnEmpty, hideAnnotationMore: false);
        }

        internal void SelectAnnotationItem(AnnotationItem item, bool notifyViewer, bool allowReplyInputOnEmpty, bool hideAnnotationMore)
        {
            // Deselect previous item if exists
            if (selectedAnnotationItem != null && selectedAnnotationItem != item)
            {
                // Skips deselecting when the same item is selected again, so its state is not
                // toggled off and back on.
                selectedAnnotationItem.Deselect();
            }

            selectedAnnotationItem = item;
            if (notifyViewer)
            {
                // Moves the viewer to the page before selecting the annotation there. The viewer
                // hands the selection back to the panel, which closes the open reply inputs, so
                // this comes before the item shows its own.
                m_pdfViewer.GoToPage(item.Annotation.PageNumber);
                m_pdfViewer.SelectAnnotation(item.Annotation);
            }

            // The item is told not to notify the viewer: that was done once above. item must not
            // be null.
            item.Select(allowReplyInputOnEmpty, showMoreButton: !hideAnnotationMore, notifyViewer: false);

            if (hideAnnotationMore)
            {
                // Hides the more button explicitly in addition to passing showMoreButton false.
                item.HideMoreButton();
            }
        }

        /// <summary>
        /// Selects an annotation by locating it in the comment panel and selecting the associated item.
        /// </summary>
        /// <param name="annotation"></param>
        internal void SelectAnnotation(Annotation annotation)
        {
            if (annotation == null || contentLayout == null)
            {
                return;
            }

            HideAllCommentItemMoreOptions();
            CloseActiveReplyInputs();

            // Check if annotation is already selected, if so, don't reselect
            if (selectedAnnotationItem?.Annotation == annotation)
            {
                // Menus and reply inputs are already closed at this point, so reselecting the
                // current annotation still dismisses them but skips the scroll.
                return;
            }

            // Locate the annotation in the comment panel
            // This requires finding the section for the annotation's page, then finding the item within that section
            bool found = false;

            foreach (var child in contentLayout.Children)
            {
                if (child is CommentPageSection pageSection)
                {
                    // Check if this page section contains our annotation
                    foreach (var itemChild in pageSection.annotationsContainer.Children)
                    {
                        if (itemChild is AnnotationItem annotationItem && annotationItem.Annotation == annotation)
                        {
                            // Found the annotation item - expand the page if it's collapsed
                            if (!pageSection.annotationsContainer.IsVisible)
                            {
                                // Expands first so the item is shown before its position is used
                                // for scrolling.
                                pageSection.ExpandSection();
                            }

                            // Ensure any previously selected item is deselected
                            if (selectedAnnotationItem != null && selectedAnnotationItem != annotationItem)
                            {
                                selectedAnnotationItem.Deselect();
                            }

                            // Select the found annotation item (do not notify the viewer; the caller already selected it there)
                            bool hideMore = SuppressMoreForAnnotation == annotation;
                            // SuppressMoreForAnnotation is one-shot. It hides the more button only
                            // when it matches this annotation, and it is cleared after any item is
                            // found here, matching or not. It stays set when the annotation is
                            // already selected or is not in the panel.
                            SelectAnnotationItem(annotationItem, notifyViewer: false, allowReplyInputOnEmpty: true, hideAnnotationMore: hideMore);
                            SuppressMoreForAnnotation = null;

                            // Scroll to the annotation item within the scroll view. Calculate the item's
                            // absolute Y by adding the page section's Y offset and the item's Y offset.
                            if (scrollView != null)
                            {
                                // Y values are relative to each element's parent, so the item's
                                // offset inside its section is added to the section's offset
                                // inside contentLayout. A section at 480 with the item at 120
                                // scrolls to 600. The scroll is not awaited.
                                double absoluteY = annotationItem.Y + pageSection.Y;
                                scrollView.ScrollToAsync(0, absoluteY, true);
                            }
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deselects the specified annotation in the comments panel, if it is currently selected.
        /// </summary>
        /// <param name="annotation"></param>
        internal void DeselectAnnotation(Annotation annotation)
        {
            HideAllCommentItemMoreOptions();
            CloseActiveReplyInputs();
            if (annotation == null || contentLayout == null)
            {
                return;
            }

            // Only deselect if the annotation is currently selected
            if (!annotation.IsSelected && selectedAnnotationItem == null)
            {
                return;
            }

            // Find the annotation item in the comment panel
            foreach (var child in contentLayout.Children)
            {
                if (child is CommentPageSection pageSection)
                {
                    foreach (var itemChild in pageSection.annotationsContainer.Children)
                    {
                        if (itemChild is AnnotationItem annotationItem && annotationItem.Annotation == annotation)
                        {
                            // Found the annotation item - deselect it
                            annotationItem.Deselect();
                            // Deselect handles the item's visuals. This call clears
                            // selectedAnnotationItem whatever item it held, and with notifyViewer
                            // false the viewer is not called back.
                            DeSelectAnnotationItem(annotationItem, notifyViewer: false);
                            // Clear the selected item reference if it matches
                            if (selectedAnnotationItem == annotationItem)
                            {
                                selectedAnnotationItem = null;
                            }
                            return;
                        }
                    }
                }
            }
        }

        internal void DeSelectAnnotationItem(AnnotationItem item, bool notifyViewer = true)
        {
            // Clears only the panel's reference. The item's own visuals are left to the caller,
            // which calls Deselect where needed.
            selectedAnnotationItem = null;
            if (notifyViewer)
            { 
                m_pdfViewer.DeselectAnnotation(item.Annotation);
            }
        }

        public void ApplyDynamicStyles()
        {
            // Runs before InitializeComponent because the views copy the colour properties once as
            // they are built. Those views hold plain values, not bindings, so later theme changes
            // do not recolour them.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }


        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Links each colour property to its theme resource key, replacing the defaults
            // declared with the properties.
            SetDynamicResource(CommentsPanelBackgroundColorProperty, "SfPdfViewerCommentsPanelBackgroundColor");
            SetDynamicResource(CommentsPanelHeaderSeparatorColorProperty, "SfPdfViewerCommentsPanelHeaderSeparatorColor");
            SetDynamicResource(CommentsPanelTitleTextColorProperty, "SfPdfViewerCommentsPanelTitleTextColor");
            SetDynamicResource(CommentsPanelBodyTextColorProperty, "SfPdfViewerCommentsPanelBodyTextColor");
            SetDynamicResource(CommentsPanelItemHoverBackgroundColorProperty, "SfPdfViewerCommentsPanelItemHoverBackgroundColor");
            SetDynamicResource(CommentsPanelActionButtonBackgroundColorProperty, "SfPdfViewerCommentsPanelActionButtonBackgroundColor");
            SetDynamicResource(CommentsPanelActionButtonTextColorProperty, "SfPdfViewerCommentsPanelActionButtonTextColor");
            SetDynamicResource(CommentsPanelEditMenuBackgroundColorProperty, "SfPdfViewerCommentsPanelEditMenuBackgroundColor");
            SetDynamicResource(CommentsPanelCancelButtonColorProperty, "SfPdfViewerCommentsPanelCancelButtonColor");
            SetDynamicResource(CommentsPanelContentBackgroundColorProperty, "SfPdfViewerCommentsPanelContentBackgroundColorColor");
        }

        static void OnAnnotationsCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var panel = bindable as CommentsPanel;
            // The count may be set after awaits that resume off the UI thread, so the label is
            // updated through the dispatcher. Nothing happens if the property changes before
            // titleLabel exists.
            if (panel != null && panel.titleLabel != null)
            {
                // Dispatch to ensure UI thread
                DispatcherUtils.Dispatch(panel, () =>
                {
                    // The title is rebuilt with a space before the count on every change. At
                    // construction the count is still the empty default, so the initial title
                    // carries no count.
                    panel.titleLabel.Text = SfPdfViewerResources.GetLocalizedString("Comments") + " " + newValue?.ToString();
                });
            }
        }

        /// <summary>
        /// Unloads the comments panel and releases all its resources while ensuring stable UI state.
        /// </summary>
        /// <remarks>
        /// This internal method provides a centralized cleanup routine for the comments panel by performing the 
        /// following key responsibilities:
        /// <see cref="pageAnnotations"/> dictionary by clearing all entries
        /// <see cref="scrollView"/>'s scrolled event handler by unregistering the <see cref="OnScrollViewScrolled"/> event handler
        /// 
        /// </remarks>
        internal void Unload()
        {
            // Clear annotation data to free up memory
            pageAnnotations?.Clear();

            // Detach scrollView's scrolled event handler to prevent memory leaks
            if (scrollView != null)
            {
                // Pairs with the subscription made in InitializeComponent. Nothing re-subscribes
                // here, so afterwards scrolling no longer hides the edit menu.
                scrollView.Scrolled -= OnScrollViewScrolled;
            }

            // Perform final cleanup
            Close();
        }

        internal void Close()
        {
            if (selectedAnnotationItem != null)
            {
                // Goes through DeselectAnnotation so more options and reply inputs close too,
                // without notifying the viewer.
                DeselectAnnotation(selectedAnnotationItem.Annotation);
                selectedAnnotationItem = null;
            }

            // The panel detaches itself only when hosted in a ScrollableViewContainer; under any
            // other parent it stays attached.
            var parent = this.Parent as ScrollableViewContainer;
            if (parent != null)
            {
                // Remove the panel from its container on close
                parent.Children.Remove(this);
 
            }

            if (contentLayout != null)
            {
                foreach (var child in contentLayout.Children)
                {
                    if (child is CommentPageSection pageSection)
                    {
                        // Collapses every section so the next showing starts collapsed. Selecting
                        // an annotation expands its section again.
                        pageSection.CollapseSection();
                    }
                }
            }
        }

        internal void HideAllCommentItemMoreOptions()
        {
            if (contentLayout == null)
            {
                return;
            }

            foreach (var section in contentLayout.Children.OfType<CommentPageSection>())
            {
                foreach (var item in section.annotationsContainer.Children.OfType<AnnotationItem>())
                {
                    item.HideMoreButton();
                    item.HideAllReplyMoreButtons();
                }
            }

            // The edit menu lives in the root layout rather than inside an item, so it is removed
            // separately after the per-item buttons.
            HideAnnotationEditMenus();
        }

        internal void SetLiquidGlassEffect(bool effectEnable)
        {
            // Liquid glass is disabled for the comments panel.
        }

        internal void ApplyPanelStyle()
        {
            BackgroundColor = CommentsPanelBackgroundColor;
            if (mainLayout != null)
            {
                mainLayout.Margin = new Thickness(0);
            }

            if (topSeparator != null)
            {
                topSeparator.WidthRequest = 1;
            }

            if (resizeHandler != null)
            {
                resizeHandler.WidthRequest = 1;
            }
        }

        internal void ApplyLiquidGlassStyle()
        {
            // Transparent background with a 12-unit inset on three sides; ApplyPanelStyle reverses
            // these.
            BackgroundColor = Colors.Transparent;

            if (mainLayout != null)
            {
                mainLayout.Margin = new Thickness(0, 12, 12, 12);
            }

            if (topSeparator != null)
            {
                // Zero width hides the separator and handle, and also leaves no area from which to
                // start a resize pan.
                topSeparator.WidthRequest = 0;
            }

            if (resizeHandler != null)
            {
                resizeHandler.WidthRequest = 0;
            }
        }

        /// <summary>
        /// Returns false; LiquidGlassEffect is not supported for the comments panel.
        /// </summary>
        private bool IsLiquidGlassSupportedForCurrentDevice()
        {
            return false;
        }
        internal Color GetCommentsPanelBackgroundColor()
        {
            return CommentsPanelBackgroundColor;
        }
        internal Color GetCommentsPanelContentBackgroundColor()
        {
            return CommentsPanelContentBackgroundColor;
        }

        internal Color GetCommentsPanelItemHoverBackgroundColor()
        {
            return CommentsPanelItemHoverBackgroundColor;
        }

        internal Color GetCommentsPanelActionButtonBackgroundColor()
        {
            return CommentsPanelActionButtonBackgroundColor;
        }

        internal Color GetCommentsPanelActionButtonTextColor()
        {
            return CommentsPanelActionButtonTextColor;
        }

        internal Color GetCommentsPanelCancelButtonColor()
        {
            return CommentsPanelCancelButtonColor;
        }

        internal Color GetCommentsPanelEditMenuBackgroundColor()
        {
            return CommentsPanelEditMenuBackgroundColor;
        }
    }
}
