/*
 * Keeps one PdfPageView child per requested page index, places each by its page bounds, and
 * forwards rendering, text selection, search highlighting, annotations, form widgets and redaction
 * marks to those children. Viewport manager events decide which indexes are wanted. With
 * OverscanCount 1, missing pages get views and are rendered directly. Otherwise the visible range
 * plus an overscan window is kept, and pages are attached from the page cache through a queue that
 * is drained at most two pages per dispatch. The m_blankPageViewIndexes, m_renderedPages and
 * m_currentVisiblePages lists track this state and lose an index whenever its child is removed.
 * Managers should be assigned before pages are added, because AddChild gives each new view the
 * managers held at that moment and returns without a viewport or document manager.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;

/// <summary>
/// Represents a view that displays the pdf document.
/// </summary>
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Hosts the page views of the pdf document.
    /// </summary>
    internal class PdfDocumentView : SfView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentView"/> class.
        /// </summary>
        internal PdfDocumentView()
        {
            // Centering on both axes keeps the page stack in the middle of the parent when it is
            // smaller than the available space.
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            // The handler removes the page's index from all three tracking lists, so every path
            // that removes a child view keeps those lists consistent.
            ChildRemoved += PdfDocumentView_ChildRemoved;
        }

        #endregion

        #region Internal methods

        #region Render pdf view

        /// <summary>
        /// Assigns PdfPageCache manager
        /// </summary>
        internal void AssignPdfPageCacheManager(PdfPageCacheManager pdfPageCacheManager)
        {
            // A null manager is accepted: no subscription is made, and null is still passed on to
            // the existing page views.
            m_pageCacheManager = pdfPageCacheManager;
            if (m_pageCacheManager != null)
            {
                // Removing the handler before adding it leaves OnPageCached attached once, even
                // when the same manager is assigned more than once.
                m_pageCacheManager.PageCached -= OnPageCached;
                m_pageCacheManager.PageCached += OnPageCached;
            }
            // Existing page views get the new manager here; AddChild passes it only to views
            // created afterwards.
            for (int i = 0; i < Children.Count; i++)
            {
                if(Children[i]!=null)
                {
                    if(Children[i] is PdfPageView view)
                    {
                        view.AssignPdfPageCacheManager(m_pageCacheManager);
                    }
                }
            }
        }
        /// <summary>
        /// Assigns the text info manager.
        /// </summary>
        /// <param name="textInfoManager">The text information manager.</param>
        internal void AssignTextInfoManager(TextInfoManager textInfoManager)
        {
            // WireSelectionEvents and UnwireSelectionAndTextSearchEvents later add and remove
            // these same two handlers.
            _textInfoManager = textInfoManager;

            if (_textInfoManager != null)
            {
                _textInfoManager.SelectionClearRequested += OnSelectionClearRequested;

                _textInfoManager.WordSelected += OnWordSelected;
            }
        }

        /// <summary>
        /// Assigns the text search manager.
        /// </summary>
        /// <param name="searchManager">The search manager.</param>
        internal void AssignTextSearchManager(TextSearchManager searchManager)
        {
            // Only search start and end are subscribed here; CurrentMatchChanged is attached in
            // OnSearchStarted or InvokeMatchingTextChanged, and it is detached in OnSearchEnded.
            m_textSearchManager = searchManager;

            if (m_textSearchManager != null)
            {
                m_textSearchManager.SearchStarted += OnSearchStarted;

                m_textSearchManager.SearchEnded += OnSearchEnded;
            }
        }

        /// <summary>
        /// Allots the document manager to private variable
        /// </summary>
        /// <param name="documentManager">document manager</param>
        internal void AssignDocumentManager(PdfDocumentManager documentManager)
        {
            m_documentManager = documentManager;
        }

        /// <summary>
        /// Assigns redaction manager.
        /// </summary>
        /// <param name="redactionManager">Redaction manager.</param>
        internal void AssignRedactionManager(RedactionManager redactionManager)
        {
            m_redactionManager = redactionManager;

            if (m_redactionManager != null)
            {
                // OnRedactionModeChanged passes the mode change to every child page; Dispose
                // removes this subscription.
                m_redactionManager.RedactionModeChanged += OnRedactionModeChanged;
            }
        }

        /// <summary>
        /// Assigns the annotations loader.
        /// </summary>
        /// <param name="annotationsLoader">The annotations loader.</param>
        internal void AssignAnnotationsLoader(AnnotationsLoader? annotationsLoader)
        {
            // The document manager must already be assigned; without it the loader is ignored
            // completely, including the form widget subscription below.
            if (annotationsLoader != null && m_documentManager != null)
            {
                m_documentManager.annotationsLoader = annotationsLoader;
                this.annotationsLoader = annotationsLoader;
                if (this.annotationsLoader.FormWidgets != null)
                {
                    // Widgets added to the collection later are routed to their page view by
                    // FormWidgets_CollectionChanged.
                    this.annotationsLoader.FormWidgets.CollectionChanged += FormWidgets_CollectionChanged;
                }
            }
        }

        private void FormWidgets_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add notifications are handled. Removal goes through RemoveFormWidget, which
            // takes the widget off its page itself, so the Remove notification it raises needs no
            // work here.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (Widget widget in e.NewItems)
                {
                    // Widget.PageIndex is already zero-based and goes straight to GetPage;
                    // annotations and redaction marks have their one-based PageNumber reduced by
                    // one first.
                    int pageIndex = widget.PageIndex;
                    PdfPageView? page = GetPage(pageIndex);
                    // If the widget's page has no view yet, GetPage returns null and nothing is
                    // added here.
                    page?.AddOrQueueFormWidget(widget);
                }
            }
        }

        /// <summary>
        /// Assigns the viewport manager.
        /// </summary>
        /// <param name="viewportManager">The viewport manager.</param>
        internal void AssignViewportManager(ViewportManager viewportManager)
        {
            // These six events drive page creation, content rendering, viewport-region rendering,
            // zoom handling and scroll handling in this view.
            m_viewportManager = viewportManager;

            if (m_viewportManager != null)
            {
                m_viewportManager.PagesRequested += this.OnPagesRequested;

                m_viewportManager.PageContentsRequested += this.OnPageContentsRequested;

                m_viewportManager.ViewportChanged += this.OnViewportChanged;

                m_viewportManager.ZoomStarted += this.OnZoomStarted;

                m_viewportManager.ZoomEnded += this.OnZoomEnded;

                m_viewportManager.ScrollChanged += this.OnScrollChanged;
            }
        }
        
        /// <summary>
        /// Refreshs the pages.
        /// </summary>
        internal void RefreshPages()
        {
            // m_renderedPages stays null until the first RenderPage or AttachPump call, so there
            // is nothing to refresh before that.
            if (m_renderedPages == null)
            {
                return;
            }
            for (int i = 0; i < m_renderedPages.Count; i++)
            {
                RefreshContent(m_renderedPages[i]);
            }
        }

        /// <summary>
        /// Re-renders every rendered page that has a view, then reloads its text and rebuilds its
        /// link views. The redaction flag is set only while RefreshContent runs, so that single
        /// refresh counts as the one that follows applied redactions.
        /// </summary>
        internal void ReloadPages()
        {
            if (m_renderedPages == null)
            {
                return;
            }

            for (int i = 0; i < m_renderedPages.Count; i++)
            {
                // The page's position in m_blankPageViewIndexes is used as its position in
                // Children; -1 means the page has no view.
                int pageIndex = GetChildIndex(m_renderedPages[i]);
                if (pageIndex != -1)
                {
                    if (Children[pageIndex] is PdfPageView pdfPageView)
                    {
                        pdfPageView.IsRenderingRequiredAfterApplyingRedaction = true;
                        pdfPageView.RefreshContent();
                        pdfPageView.IsRenderingRequiredAfterApplyingRedaction = false;
                        // Text and links are reloaded after the content refresh, for the same
                        // one-based page number.
                        pdfPageView.ReloadText(pdfPageView.PageNumber);
                        pdfPageView.RefreshLinkViews();
                    }
                }
            }
        }
        
        /// <summary>
        /// Unloads this instance.
        /// </summary>
        internal void Unload()
        {
            // Tracking lists are cleared and the view collapses to zero size at once; the children
            // themselves are removed later on the dispatcher.
            m_blankPageViewIndexes?.Clear();
            m_renderedPages?.Clear();
            SizeTo(0, 0);
            m_currentVisiblePages.Clear();
            // Emptying the attach queue leaves a pump that is already posted with nothing to
            // attach from the unloaded document.
            while (_pendingAttach.TryDequeue(out _)) { }
            m_currentVisiblePages.Clear();
            // Children are removed on the dispatcher. Each removal raises ChildRemoved, which runs
            // RemoveAll on lists that are already empty and so changes nothing.
            DispatcherUtils.Dispatch(this, () => this.UnloadChildren());
        }

        /// <summary>
        /// Sizes to.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        internal void SizeTo(double width, double height)
        {
            // Unload calls this with zero for both values to collapse the view.
            this.WidthRequest = width;
            this.HeightRequest = height;
        }
        #endregion

        #region Selection and search highlights

        /// <summary>
        /// Removes the text selection.
        /// </summary>
        internal void RemoveTextSelection()
        {
            // Every child page is cleared, not only the page with the current selection, so menus
            // and rectangles left on other pages go too.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is PdfPageView child)
                {
                    child.ClearContextMenu();
                    child.ClearSelectionRectangles();
                }
            }
        }

        /// <summary>
        /// Highlights the matches.
        /// </summary>
        /// <param name="page">The page.</param>
        private void HighlightMatches(PdfPageView page)
        {
            // MatchCollection is keyed by zero-based page index, hence PageNumber - 1. Pages
            // without matches, and searches without settings, are left unchanged.
            if (m_textSearchManager != null && m_textSearchManager.MatchCollection.TryGetValue(page.PageNumber - 1, out var matches) && matches != null)
            {
                TextSearchSettings? settings = m_textSearchManager.Settings;
                if (settings != null)
                {
                    // Every match on the page gets the other-matches color here;
                    // EmphasizeCurrentInstance then recolors the current match when it is on this
                    // page.
                    page.AddSearchHighlights(matches, settings.OtherMatchesHighlightColor);
                }
            }
        }

        /// <summary>
        /// Highlights the selected text.
        /// </summary>
        /// <param name="page">The page.</param>
        internal void HighlightSelectedText(PdfPageView page)
        {
            if (_textInfoManager != null)
            {
                // The bounds come from the text info manager already in pixels and go unchanged to
                // the page.
                List<Rect> selectedTextBounds = _textInfoManager.SelectedTextLineBoundsInPixels;
                page?.AddSelectionHighlights(selectedTextBounds);
                // Selection end handles are added only for bubble-based selection and only after
                // OnWordSelected has created the helper.
                if (_textInfoManager.IsSelectionBubbleBased)
                {
                    if (_selectionEndHelper != null)
                        page?.AddSelectionEnds(_selectionEndHelper);
                }

                // The context menu is shown again only if the last selection-changed arguments
                // exist, the app did not mark them handled, and redaction is in View mode.
                if (_selectionChangedEventArgs != null && !_selectionChangedEventArgs.Handled && m_redactionManager != null && m_redactionManager.RedactionMode == RedactionMode.View)
                {
                    page?.ShowContextMenu();
                }
            }
        }

        /// <summary>
        /// Invoked after the selection handle has been added on the page.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnWordSelected(object? sender, EventArgs e)
        {
            // Notifications that do not come from a TextInfoManager are ignored.
            if (sender is not TextInfoManager textInfoManager)
                return;

            // The helper is created on the first word selection and reused after that, so all
            // pages share one set of selection handles.
            if (_selectionEndHelper == null)
            {
                _selectionEndHelper = new SelectionEndHelper();
                if (_textInfoManager != null)
                {
                    _selectionEndHelper.AssignTextInfoManager(_textInfoManager);
                }
            }
            // CurrentSelectionPageNumber is one-based and GetPage takes a zero-based index. For
            // example, a selection on page 3 looks up index 2, which matches the view whose
            // PageNumber is 3.
            PdfPageView? page = GetPage(textInfoManager.CurrentSelectionPageNumber - 1);

            if (page != null)
            {
                page?.AddSelectionEnds(_selectionEndHelper!);
                // The bubble flag is set only when the page view exists; HighlightSelectedText and
                // OnZoomEnded check it before restoring the handles.
                textInfoManager.IsSelectionBubbleBased = true;
            }
        }

        /// <summary>
        /// Sets the direction of the selection bubbles depending upon the flow direction.
        /// </summary>
        /// <param name="flowDirection">Flow direction.</param>
        internal void SetFlowDirection(Microsoft.Maui.FlowDirection flowDirection)
        {
            _textInfoManager?.UpdateDirection(flowDirection);
        }

        /// <summary>
        /// Shows the context menu.
        /// </summary>
        internal void ShowContextMenu(TextSelectionChangedEventArgs e)
        {
            // The arguments are stored before any check, so HighlightSelectedText, OnZoomEnded and
            // OnScrollChanged can read Handled later even if no menu is shown now.
            _selectionChangedEventArgs = e;
            if (_textInfoManager == null)
                return;

            PdfPageView? page = GetPage(_textInfoManager.CurrentSelectionPageNumber - 1);
            // The menu needs a page view for the selection, arguments not handled by the app, a
            // document manager, and redaction in View mode.
            if (page != null && !e.Handled && m_documentManager != null && m_redactionManager != null && m_redactionManager.RedactionMode == RedactionMode.View)
            {
                page?.ShowContextMenu();
            }
        }

        /// <summary>
        /// To invoke copy in page view from context menu
        /// </summary>
        internal void CopySelectedText()
        {
            // Copying is handed to the page that shows the selection; nothing happens without a
            // text info manager or a view for that page.
            if (_textInfoManager == null)
                return;

            PdfPageView? page = GetPage(_textInfoManager.CurrentSelectionPageNumber - 1);
            if (page != null)
            {
                page.CopySelectedText();
            }
        }

        /// <summary>
        ///  Called when the selection is cleared.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSelectionClearRequested(object? sender, EventArgs e)
        {
            // Reverses OnWordSelected. Rectangles, the menu and the handles are removed, and the
            // bubble flag is reset, but only when the selection page still has a view.
            if (sender is not TextInfoManager textInfoManager)
                return;

            PdfPageView? page = GetPage(textInfoManager.CurrentSelectionPageNumber - 1);

            if (page != null)
            {
                page.ClearSelectionRectangles();
                page.ClearContextMenu();
                page.RemoveSelectionEnds();
                textInfoManager.IsSelectionBubbleBased = false;
            }
        }

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        private PdfPageView? GetPage(int pageIndex)
        {
            // Turns the zero-based index into a one-based PageNumber and searches the children in
            // order. Callers treat a null result, meaning the page has no view, as nothing to do.
            int pageNumber = pageIndex + 1;
            foreach (IView child in Children)
            {
                if (child is PdfPageView pdfPageView && pdfPageView.PageNumber == pageNumber)
                {
                    return pdfPageView;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the current instance.
        /// </summary>
        /// <param name="matchPageIndex">Index of the match page.</param>
        private void ShowCurrentInstance(int matchPageIndex, DisplayPosition displayLocation)
        {
            // Nothing happens when there is no search manager or the page has no entry in
            // MatchCollection.
            if (m_textSearchManager == null || m_textSearchManager.MatchCollection == null || !m_textSearchManager.MatchCollection.ContainsKey(matchPageIndex))
            {
                return;
            }

            List<Rect> currentPageMatches = m_textSearchManager.MatchCollection[matchPageIndex];
            if (currentPageMatches != null)
            {
                // CurrentInstanceItemIndex indexes this page's match list. Navigation happens only
                // when the viewport reports the match as outside; with no viewport manager the
                // comparison gives null rather than false, so no navigation occurs.
                Rect currentMatch = currentPageMatches[m_textSearchManager.CurrentInstanceItemIndex];
                if (m_viewportManager?.IsRectInsideViewport(currentMatch, matchPageIndex) == false)
                {
                    // The caller chooses the position: Start when a search begins, Auto while it
                    // is still running, and Center after that.
                    m_viewportManager?.GoToPageAndBounds(matchPageIndex, currentMatch, displayLocation);
                }
            }
        }

        /// <summary>
        /// Emphasizes the current instance.
        /// </summary>
        /// <param name="page">The page.</param>
        private void EmphasizeCurrentInstance(PdfPageView page)
        {
            if (m_textSearchManager == null || m_textSearchManager.Settings == null)
            {
                return;
            }
            // Only the page that holds the current match is recolored.
            if (m_textSearchManager.CurrentInstancePageIndex == page.PageNumber - 1)
            {
                page.ChangeMatchColor(m_textSearchManager.CurrentInstanceItemIndex, m_textSearchManager.Settings.CurrentMatchHighlightColor);
            }
        }

        /// <summary>
        /// Deemphasizes the previous instance.
        /// </summary>
        /// <param name="page">The page.</param>
        private void DeEmphasizePreviousInstance(PdfPageView page)
        {
            if (m_textSearchManager == null || m_textSearchManager.Settings == null)
            {
                return;
            }

            // The previous match gets the ordinary color again, but only when it is on this page.
            if (m_textSearchManager.PreviousInstancePageIndex == page.PageNumber - 1)
            {
                page.ChangeMatchColor(m_textSearchManager.PreviousInstanceItemIndex, m_textSearchManager.Settings.OtherMatchesHighlightColor);
            }
        }
        #endregion

        /// <summary>
        /// Gets the index of the child.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        int GetChildIndex(int pageIndex)
        {
            // Returns the position of pageIndex in m_blankPageViewIndexes, which callers use
            // directly as an index into Children, or -1 when absent or the list is null. For
            // example, with the list [4, 5, 6], page index 5 maps to child 1.
            return m_blankPageViewIndexes?.IndexOf(pageIndex) ?? -1;
        }

        /// <summary>
        /// Refreshs the content.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        void RefreshContent(int pageIndex)
        {
            if (m_renderedPages == null)
            {
                return;
            }
            // Only pages already recorded as rendered are refreshed; the index is then mapped to a
            // child position.
            if (m_renderedPages.Contains(pageIndex))
            {
                int childIndex = GetChildIndex(pageIndex);
                if (childIndex != -1)
                {
                    if (Children[childIndex] is PdfPageView child)
                    {
                        child.RefreshContent();
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the selection handlers and all three search handlers. WireSelectionEvents
        /// restores only the two selection handlers; the search handlers come back through
        /// AssignTextSearchManager or OnSearchStarted.
        /// </summary>
        internal void UnwireSelectionAndTextSearchEvents()
        {
            if (_textInfoManager != null)
            {
                _textInfoManager.SelectionClearRequested -= OnSelectionClearRequested;

                _textInfoManager.WordSelected -= OnWordSelected;
            }

            if (m_textSearchManager != null)
            {
                m_textSearchManager.SearchStarted -= OnSearchStarted;

                m_textSearchManager.SearchEnded -= OnSearchEnded;

                m_textSearchManager.CurrentMatchChanged -= OnCurrentMatchChanged;
            }
        }

        internal void WireSelectionEvents()
        {
            if (_textInfoManager != null)
            {
                _textInfoManager.SelectionClearRequested += OnSelectionClearRequested;

                _textInfoManager.WordSelected += OnWordSelected;
            }
        }

        /// <summary>
        /// Renders the page content.
        /// </summary>
        /// <param name="pages">The pages.</param>
        private void RenderPagesContent(List<int> pages)
        {
            // Every listed index goes through RenderPage. The orientation flag is cleared only
            // after the loop, so every page in this pass skips the already-rendered check.
            for (int i = 0; i < pages.Count; i++)
            {
                RenderPage(pages[i]);
            }
            RerenderRequiredOnOrientaitonChange = false;
        }

        /// <summary>
        /// Update annotation view 
        /// </summary>
        /// <param name="annotation">annotation</param>
        /// <param name="propertyToUpdate">Property that requires update</param>
        internal void UpdateAnnotationView(Annotation? annotation, string? propertyToUpdate)
        {
            // A null annotation is ignored; the one-based PageNumber is reduced by one for
            // GetPage.
            if (annotation != null)
            {
                PdfPageView? page = GetPage(annotation.PageNumber - 1);
                if (page != null)
                {
                    page.UpdateAnnotationView(annotation, propertyToUpdate);
                }
                else //Needs update when rendering the PdfPageView
                {
                    annotation.SetMarkAnnotationViewDirty(false);
                }
            }
        }

        /// <summary>
        /// Records the index in m_renderedPages right away, so a second call for the same page
        /// returns early. The content and annotation work is posted to the dispatcher.
        /// </summary>
        private void RenderPage(int pageIndex)
        {
            if (m_renderedPages == null)
            {
                m_renderedPages = new List<int>();
            }
            else if (m_renderedPages.Contains(pageIndex) && !this.RerenderRequiredOnOrientaitonChange)
            {
                return;
            }

            // The Contains check keeps the index from being added twice when a page is rendered
            // again after an orientation change.
            if (!m_renderedPages.Contains(pageIndex))
                m_renderedPages?.Add(pageIndex);

            DispatcherUtils.Dispatch(this, () =>
            {
                // The child position is looked up inside the dispatched work because children can
                // be added or removed before it runs; the count check keeps the index within
                // Children.
                int childIndex = GetChildIndex(pageIndex);
                if (childIndex != -1 && Children.Count > childIndex)
                {
                    if (this.Children[childIndex] is PdfPageView pdfPageView)
                    {
                        // Removing and then adding keeps exactly one ContentRendered subscription
                        // per page; OnContentRendered removes it again after the first
                        // notification.
                        pdfPageView.ContentRendered -= this.OnContentRendered;

                        pdfPageView.ContentRendered += this.OnContentRendered;

                        pdfPageView?.RenderContent();
                        // Form fields and annotations are rendered on a normal first render but
                        // not on a re-render caused by an orientation change.
                        if(!RerenderRequiredOnOrientaitonChange && annotationsLoader!=null && pdfPageView!=null)
                        {
                            if(annotationsLoader.FormFields != null && annotationsLoader.FormFields.Any())
                            {
                                annotationsLoader.RenderFormFields(pdfPageView);
                            }
                            annotationsLoader.RenderAnnotations(pdfPageView);
                        }
                    }
                }
            });
        }

        #region Redaction

        /// <summary>
        /// Adds redaction mark.
        /// </summary>
        /// <param name="redactionMark">Redaction mark.</param>
        internal void AddRedactionMark(RedactionMark redactionMark)
        {
            // A mark is ignored when the manager already holds the same instance, or a mark on the
            // same page with equal bounds.
            if (m_redactionManager != null && m_redactionManager.RedactionMarks != null)
            {
                foreach (RedactionMark rm in m_redactionManager.RedactionMarks)
                {
                    if (rm.PageNumber == redactionMark.PageNumber && rm.Bounds == redactionMark.Bounds)
                        return;
                    else if (rm == redactionMark)
                        return;
                }

                // The mark is added to the manager's collection on the dispatcher. If its page has
                // no view, only the collection receives it.
                DispatcherUtils.Dispatch(this, () =>
                {
                    m_redactionManager.RedactionMarks.Add(redactionMark);
                    PdfPageView? page = GetPage(redactionMark.PageNumber - 1);
                    if (page != null)
                    {
                        page?.AddRedactionMark(redactionMark);
                    }
                });
            }
        }

        /// <summary>
        /// Removes redaction mark.
        /// </summary>
        /// <param name="redactionMark">Redaction mark.</param>
        internal void RemoveRedactionMark(RedactionMark? redactionMark)
        {
            if (redactionMark != null)
            {
                // The mark leaves the manager's collection even when its page has no view.
                this.m_redactionManager?.RedactionMarks.Remove(redactionMark);
                PdfPageView? page = GetPage(redactionMark.PageNumber - 1);
                page?.RemoveRedactionMark(redactionMark);
            }
        }

        #endregion
        
        #region Form widget

        /// <summary>
        /// Removes form field.
        /// </summary>
        /// <param name="formWidget">Form field.</param>
        internal void RemoveFormWidget(Widget? formWidget)
        {
            // The widget's PageIndex is zero-based and goes straight to GetPage.
            if(formWidget != null)
            {
                PdfPageView? page = GetPage(formWidget.PageIndex);
                page?.RemoveFormWidget(formWidget);
                // Removing the widget raises a Remove notification, which
                // FormWidgets_CollectionChanged ignores.
                annotationsLoader?.FormWidgets?.Remove(formWidget);
            }
        }

        /// <summary>
        /// Allots values to m_allowEditFormFieldsValue
        /// </summary>
        /// <param name="value">Value</param>
        internal void SetAllowEditFormFields(bool value)
        {
            // Every existing page view receives the setting.
            foreach (IView child in Children)
            {
                if (child is PdfPageView page)
                {
                    page.SetAllowEditFormFields(value);
                }
            }
        }
        #endregion

        #region Redaction

        /// <summary>
        /// Deselects redaction mark.
        /// </summary>
        /// <param name="redactionMark">Redaction mark.</param>
        internal void DeselectRedactionMark(RedactionMark redactionMark)
        {
            if (redactionMark != null)
            {
                // PageNumber is one-based, hence the subtraction.
                PdfPageView? page = GetPage(redactionMark.PageNumber - 1);
                if (page != null)
                {
                    page?.DeselectRedactionMark(redactionMark);
                }
                else
                {
                    // With no view for the page, the manager raises the deselected event itself,
                    // so listeners are still notified.
                    m_redactionManager?.OnRedactionMarkDeselected(new RedactionEventArgs(redactionMark));
                }
            }
        }
    #endregion

        #region Annotation

        /// <summary>
        /// Adds annotation.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        internal void AddAnnotation(Annotation annotation)
        {
            // Without a loader or its Annotations collection the annotation is ignored.
            if (annotationsLoader != null && annotationsLoader.Annotations != null)
            {
                IEnumerable<Annotation> annotations = annotationsLoader.Annotations.Where(x => x.PageNumber == annotation.PageNumber);
                // A ZOrder of -1 means none has been given. The annotation is placed one above the
                // highest ZOrder on its page, or at 0 on an empty page. For example, existing
                // values 0 and 2 give 3. The query runs here, before the new annotation is added.
                if(annotation.ZOrder == -1)
                {
                    annotation.ZOrder = annotations.Count() > 0 ? annotations.Max(x => x.ZOrder) + 1 : 0;
                }

                // The remaining steps run on the dispatcher in a fixed order: author, loader
                // collections, comments panel, page view, and finally the removed-annotation
                // collection.
                DispatcherUtils.Dispatch(this, () =>
                {
                    // The configured author replaces the annotation's own author only when it is
                    // not empty.
                    if(annotationsLoader?.Settings != null && !string.IsNullOrEmpty(annotationsLoader.Settings.Author))
                    {
                        annotation.Author = annotationsLoader.Settings.Author;
                    }
                    annotationsLoader?.Annotations?.Add(annotation);
                    annotationsLoader?.AddToAnnotationsList(annotation);
                    annotationsLoader?.UpdateCommentsPanelAnnotationsCollection(annotation, true);
                    annotationsLoader?.CommentsPanel?.InsertAnnotation(annotation);
                    PdfPageView? page = GetPage(annotation.PageNumber - 1);
                    // When the page has no view, GetPage returns null and only the loader
                    // collections and comments panel receive the annotation here.
                    page?.AddOrQueueAnnotation(annotation);
                    // false marks this as an addition; RemoveAnnotation makes the same call with
                    // true.
                    annotationsLoader?.UpdateRemovedAnnotationCollection(annotation, false);
                });
            }
        }
        #endregion

        /// <summary>
        /// Sets text info manager.
        /// </summary>
        internal void SetTextInfoManager()
        {
            // For each rendered page, the view's SetTextInfoManager call is posted to the
            // dispatcher.
            if (m_renderedPages != null)
            {
                foreach (int i in m_renderedPages)
                {
                    // A per-iteration copy that the dispatched lambda captures.
                    int renderPage = i;
                    // When OverscanCount is above 1, only rendered pages present in the viewport
                    // manager's current viewport info are updated; otherwise every rendered page
                    // is.
                    if (OverscanCount > 1)
                    {
                        // Guard against null/empty viewport dictionary; avoids NREs during lifecycle/drag-drop.
                        if (m_viewportManager == null || m_viewportManager.CurrentViewportInfo == null ||  m_viewportManager.CurrentViewportInfo.Count == 0)
                        {
                            continue;
                        }
                        if(m_viewportManager.CurrentViewportInfo.ContainsKey(renderPage))
                        {
                            DispatcherUtils.Dispatch(this, () =>
                            {
                                PdfPageView? page = GetPage(renderPage);
                                if (page != null)
                                {
                                    page.SetTextInfoManager();
                                }
                            });
                        }
                    }
                    else
                    {
                        renderPage = i;
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            PdfPageView? page = GetPage(renderPage);
                            if (page != null)
                            {
                                page.SetTextInfoManager();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Closes all combo box list view in all pages
        /// </summary>
        internal void CloseComboBoxListView()
        {
            // Every child page closes its combo box lists.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is PdfPageView child)
                {
                    child.CloseAllComboBoxListView();
                }
            }
        }

        /// <summary>
        /// Every child page drops focus from its form fields.
        /// </summary>
        internal void UnfocusFormFields()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is PdfPageView child)
                {
                    child.UnfocusFormFields();
                }
            }
        }

        /// <summary>
        /// Erases ink points
        /// </summary>
        /// <param name="annotation">Annotation</param>
        /// <param name="touchPoint">Touch point</param>
        internal void EraseInkPoints(Annotation? annotation, PointF touchPoint, float eraserThickness)
        {
            // The annotation must not be null; its one-based PageNumber is reduced by one for
            // GetPage.
            PdfPageView? page = GetPage(annotation!.PageNumber - 1);
            page?.EraseInkPoints(annotation, touchPoint, eraserThickness);
        }

        /// <summary>
        /// Updates the ink eraser thickness on the specified page.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        internal void InkEraserThicknessChanged(int pageNumber)
        {
            // pageNumber is one-based.
            PdfPageView? page = GetPage(pageNumber - 1);
            page?.UpdateInkEraserThickness();
        }

        /// <summary>
        /// Removes annotation.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        internal void RemoveAnnotation(Annotation? annotation)
        {
            // This mirrors AddAnnotation step for step, but runs on the calling thread instead of
            // being dispatched.
            if (annotation != null)
            {
                annotationsLoader?.Annotations?.Remove(annotation);
                annotationsLoader?.RemoveFromAnnotationsList(annotation);
                annotationsLoader?.UpdateCommentsPanelAnnotationsCollection(annotation, false);
                annotationsLoader?.CommentsPanel?.RemoveAnnotation(annotation);
                PdfPageView? page = GetPage(annotation.PageNumber - 1);
                page?.RemoveAnnotation(annotation);
                annotationsLoader?.UpdateRemovedAnnotationCollection(annotation, true);
            }
        }

        /// <summary>
        /// Selects annotation.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        internal void SelectAnnotation(Annotation annotation)
        {
            // IsSelected is set before the page lookup, so the annotation's state changes even
            // when its page has no view.
            annotation.IsSelected = true;
            PdfPageView? page = GetPage(annotation.PageNumber - 1);
            page?.SelectAnnotation(annotation);
        }

        /// <summary>
        /// Deselects annotation.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        internal void DeselectAnnotation(Annotation? annotation)
        {
            if (annotation != null)
            {
                // Without a page view, the loader raises the deselected event directly so
                // listeners are still notified.
                annotation.IsSelected = false;
                PdfPageView? page = GetPage(annotation.PageNumber - 1);
                if (page != null)
                {
                    page?.DeselectAnnotation(annotation);
                }
                else
                {
                    annotationsLoader?.OnAnnotationDeselected(new AnnotationEventArgs(annotation));
                }
            }
        }

        /// <summary>
        /// Selects form field.
        /// </summary>
        /// <param name="field">Form field.</param>
        internal void SelectFormField(SignatureFormField field)
        {
            // Signature field PageNumber is one-based.
            PdfPageView? page = GetPage(field.PageNumber - 1);
            page?.SelectFormField(field);
        }

        /// <summary>
        /// Deselects form field.
        /// </summary>
        /// <param name="field">Form field.</param>
        internal void DeselectFormField(SignatureFormField field)
        {
            PdfPageView? page = GetPage(field.PageNumber - 1);
            page?.DeselectFormField(field);
        }

        /// <summary>
        /// Requests the pages.
        /// </summary>
        /// <param name="pageIndexes">The page indexes.</param>
        private void RequestPages(List<int> pageIndexes)
        {
            // Each index is requested, then the caller's list is cleared, so the list passed in is
            // empty afterwards.
            for (int i = 0; i < pageIndexes.Count; i++)
            {
                int pageIndex = pageIndexes[i];
                RequestPage(pageIndex);
            }
            pageIndexes.Clear();
        }

        /// <summary>
        /// Requests the page.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        private void RequestPage(int pageIndex)
        {
            // The index is recorded right away, so repeated requests are ignored before the
            // dispatched AddChild has created the view.
            if (m_blankPageViewIndexes == null)
            {
                m_blankPageViewIndexes = new List<int>();
            }
            if (m_blankPageViewIndexes.Contains(pageIndex))
            {
                return;
            }

            m_blankPageViewIndexes?.Add(pageIndex);
            // The view itself is created later on the dispatcher.
            DispatcherUtils.Dispatch(this, () => this.AddChild(pageIndex));
        }

        /// <summary>
        /// Adds the child.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        private void AddChild(int pageIndex)
        {
            // Without the viewport and document managers no view is created.
            if (m_viewportManager == null || m_documentManager == null)
            {
                return;
            }

            Dictionary<int, Rect>? pagesBoundsInfo = m_viewportManager.PagesBoundsInfo;
            PdfLoadedDocument? document = m_documentManager.LoadedDocument;

            // Hardened range checks to avoid index mismatches
            if (pagesBoundsInfo == null || document == null)
            {
                return;
            }

            // The index must be valid for both the document's pages and the bounds dictionary. For
            // example, a 10-page document with 10 bound entries accepts indexes 0 to 9.
            int pageCount = document.Pages.Count;
            int boundsCount = pagesBoundsInfo.Count;
            if (pageIndex < 0 || pageIndex >= pageCount || pageIndex >= boundsCount)
            {
                return;
            }

            // Skip adding duplicate pages to avoid showing the same page twice
            for (int i = 0; i < Children.Count; i++)
            {
                // A view with the same PageNumber already present means this page is skipped.
                if (Children[i] is PdfPageView existing && existing.PageNumber == pageIndex + 1)
                {
                    return;
                }
            }

            Rect pageBounds = pagesBoundsInfo[pageIndex];
            // PageNumber is one-based; the busy indicator starts on the view as soon as it is
            // created.
            PdfPageView view = new() { PageNumber = pageIndex + 1 };
            view.StartShowBusy();
            var loadedPage = document.Pages[pageIndex];
            // The view takes its rotation from the loaded document page.
            view.PdfPageRotateAngle = loadedPage.Rotation;
            // Each manager held here is passed to the view; the redaction manager only when one is
            // assigned.
            view.AssignViewportManager(m_viewportManager);
            view.AssignDocumentManager(m_documentManager);
            view.AssignTextInfoManager(_textInfoManager);
            view.AssignAnnotationsLoader(annotationsLoader);
            if (m_redactionManager != null)
            {
                view.AssignRedactionManager(m_redactionManager);
            }
            view.AssignPdfPageCacheManager(m_pageCacheManager);
            // Layout bounds are set before the view is added to Children.
            this.LayoutView(view, pageBounds);
            Children.Add(view);
        }

        /// <summary>
        /// Layouts the view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="pageBounds">The page bounds.</param>
        private void LayoutView(View view, Rect pageBounds)
        {
            // With the XProportional flag, X is a proportion of the free horizontal space, so 0.5
            // centers the page. Y, width and height stay absolute. For example, bounds (0, 1200,
            // 600, 800) become (0.5, 1200, 600, 800).
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.XProportional);
            pageBounds.X = 0.5;

            AbsoluteLayout.SetLayoutBounds(view, pageBounds);
        }

        /// <summary>
        /// Unloads the children.
        /// </summary>
        private void UnloadChildren()
        {
            // The loop runs backwards so that removing a child does not shift children not yet
            // visited. Each removed page has its text extraction cancelled, is unloaded, and loses
            // its handler.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (Children[i] is PdfPageView pdfPageView)
                {
                    Children.Remove(pdfPageView);

                    _textInfoManager?.CancelExtractTextProcess(pdfPageView.PageNumber);

                    pdfPageView.Unload();
                    pdfPageView.Handler = null;
                }
            }
        }

        /// <summary>
        /// Removes the page views.
        /// </summary>
        /// <param name="pageIndexes">The page indexes.</param>
        private void RemovePages(List<int> pageIndexes)
        {
            // Each index goes to RemovePage, then the caller's list is cleared.
            for (int i = 0; i < pageIndexes.Count; i++)
            {
                int pageIndex = pageIndexes[i];
                RemovePage(pageIndex);
            }
            pageIndexes.Clear();
        }

        /// <summary>
        /// Removes the page view.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        private void RemovePage(int pageIndex)
        {
            // Removal runs on the dispatcher and stops at the first view with that PageNumber.
            // UnloadForCurrentPage is used here and Handler is not cleared, unlike UnloadChildren
            // and Dispose.
            DispatcherUtils.Dispatch(this, () =>
            {
                for (int i = 0; i < base.Children.Count; i++)
                {
                    if (Children[i] is PdfPageView pdfPageView && pdfPageView.PageNumber == pageIndex + 1)
                    {
                        Children.Remove(pdfPageView);

                        _textInfoManager?.CancelExtractTextProcess(pdfPageView.PageNumber);

                        pdfPageView.UnloadForCurrentPage();
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// Managages the page attach to avoid UI blocking.
        /// </summary>
        private int _activeMinIndex;
        /// <summary>
        /// With the minimum at 0 and the maximum at -1, the window is empty, so OnPageCached and
        /// AttachPump drop every index until BufferRender_UpdateFromViewport sets a real window.
        /// </summary>
        private int _activeMaxIndex = -1;
        /// <summary>
        /// Holds 1 while an attach pump is posted and 0 otherwise. It is changed with Interlocked
        /// so only one pump is posted at a time.
        /// </summary>
        private int _attachPosted;
        /// <summary>
        /// When set, RenderPage and AttachPump also process pages that are already recorded as
        /// rendered.
        /// </summary>
        internal bool RerenderRequiredOnOrientaitonChange { get; set; }
        /// <summary>
        /// Page indexes waiting to be attached; OnPageCached and OnPageLayoutModeChanged add to it
        /// and AttachPump takes from it.
        /// </summary>
        private readonly ConcurrentQueue<int> _pendingAttach = new();

        /// <summary>
        /// A value of 1 selects the simple path: one neighbor on each side, with content rendered
        /// directly. Any other value selects the buffered path with the page cache and the attach
        /// queue.
        /// </summary>
        internal int OverscanCount { get; set; } = 1;

        private void PostAttachPump()
        {
            // Exchange returns the old value; 1 means a pump is already posted, so this call does
            // nothing.
            if (Interlocked.Exchange(ref _attachPosted, 1) == 1)
                return;

            DispatcherUtils.Dispatch(this, AttachPump);
        }

        /// <summary>
        /// Attaches queued pages that are inside the active window, up to the batch size. For each
        /// one it creates a missing view, records the page as rendered, attaches cached content,
        /// and renders form fields and annotations.
        /// </summary>
        private void AttachPump()
        {
            if (m_pageCacheManager == null || m_viewportManager == null)
                return;

            int processed = 0;

            // At most AttachBatchSize (2) pages are handled per dispatch. For example, five queued
            // pages take three dispatches: 2, 2 and 1.
            while (processed < AttachBatchSize && _pendingAttach.TryDequeue(out int pageIndex))
            {
                // Indexes outside the active window are dropped without using a batch slot.
                if (pageIndex < _activeMinIndex || pageIndex > _activeMaxIndex)
                    continue;

                // A missing view is requested here, but it is created by a later dispatched
                // AddChild, so GetPage below finds it only if it already exists.
                if (m_blankPageViewIndexes != null && !m_blankPageViewIndexes.Contains(pageIndex))
                {
                    this.RequestPage(pageIndex);
                }
                // The rendered-page bookkeeping follows RenderPage: already rendered pages are
                // skipped unless the orientation flag is set.
                if (m_renderedPages == null)
                {
                    m_renderedPages = new List<int>();
                }
                else if (m_renderedPages.Contains(pageIndex) && !RerenderRequiredOnOrientaitonChange)
                    continue;

                if (!m_renderedPages.Contains(pageIndex))
                    m_renderedPages.Add(pageIndex);

                PdfPageView? view = this.GetPage(pageIndex);
                if (view != null)
                {
                    // Removing and then adding keeps exactly one ContentRendered subscription on
                    // the view.
                    view!.ContentRendered -= this.OnContentRendered;

                    view.ContentRendered += this.OnContentRendered;

                    // Cached content is applied at the current zoom factor, or 1.0 when no
                    // viewport manager is present.
                    view.TryAttachCachedContent(m_pageCacheManager, m_viewportManager?.ZoomFactor ?? 1.0);
                }

                // Form fields are rendered only when the loader has any; annotations are rendered
                // for every attached view.
                if (annotationsLoader != null && view != null)
                {
                    ObservableCollection<FormField>? formFields = annotationsLoader.FormFields;
                    if (formFields != null && formFields.Any())
                    {
                        annotationsLoader.RenderFormFields(view);
                    }
                    annotationsLoader.RenderAnnotations(view);
                }

                // Only pages that got past the window and rendered-page checks count toward the
                // batch.
                processed++;
            }

            // The flag is cleared before the emptiness check, so the PostAttachPump call below can
            // post a new pump.
            Interlocked.Exchange(ref _attachPosted, 0);

            // If more items remain (because we hit batch limit), post again.
            if (!_pendingAttach.IsEmpty)
                PostAttachPump();
        }

        /// <summary>
        /// Updates the buffer window and prunes children outside the window.
        /// </summary>
        /// <param name="currentPages">Currently visible page indices.</param>
        internal void BufferRender_UpdateFromViewport(IReadOnlyList<int> currentPages)
        {
            // The list is read as sorted: its first and last entries are taken as the lowest and
            // highest visible index. OnPagesRequested sorts it before calling.
            if (currentPages == null || currentPages.Count == 0 || m_viewportManager == null)
                return;

            int minVisible = currentPages[0];
            int maxVisible = currentPages[^1];

            // Example: visible pages 5 to 7, overscan 2, 20 pages give a window of 3 to 9; visible
            // pages 0 to 1 give 0 to 3. A negative OverscanCount counts as 0, and the window is
            // then just the visible range.
            int overscan = Math.Max(0, OverscanCount);
            int minIndex = overscan > 0 ? Math.Max(0, minVisible - overscan) : minVisible;
            int maxIndex = overscan > 0 ? Math.Min((int)m_viewportManager.PageCount - 1, maxVisible + overscan) : maxVisible;

            _activeMinIndex = minIndex;
            _activeMaxIndex = maxIndex;

            BufferRender_PruneCollectionsOutside(minIndex, maxIndex, currentPages);
        }

        /// <summary>
        /// Removes blank views and rendered pages that are outside the buffer window.
        /// </summary>
        private void BufferRender_PruneCollectionsOutside(int minIndex, int maxIndex, IReadOnlyList<int> currentPages)
        {
            // A copy of the visible pages is stored.
            m_currentVisiblePages = [..currentPages];

            // Remove pages that are outside the buffer window
            if (m_blankPageViewIndexes != null && m_blankPageViewIndexes.Count > 0)
            {
                var removeList = new List<int>();
                // Indexes are gathered into a separate list first. The actual removal runs on the
                // dispatcher, and ChildRemoved then drops those indexes from the tracking lists.
                foreach (int pageIndex in m_blankPageViewIndexes)
                {
                    if (pageIndex < minIndex || pageIndex > maxIndex)
                        removeList.Add(pageIndex);
                }
                if (removeList.Count > 0)
                {
                    this.RemovePages(removeList);
                }
            }

            // This second pass catches child views whose index is no longer in
            // m_blankPageViewIndexes. A page can be queued for removal twice; the second
            // dispatched RemovePage finds no match and does nothing.
            var childrenToRemove = new List<int>();
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is PdfPageView pdfPageView)
                {
                    int pageIndex = pdfPageView.PageNumber - 1;
                    if (pageIndex < minIndex || pageIndex > maxIndex)
                        childrenToRemove.Add(pageIndex);
                }
            }
            foreach (int pageIndex in childrenToRemove)
            {
                this.RemovePage(pageIndex);
            }
        }

        /// <summary>
        /// Queues every page that has a view so the pump attaches it again. Calling PostAttachPump
        /// inside the loop still posts just one pump, thanks to the posted flag.
        /// </summary>
        internal void OnPageLayoutModeChanged()
        {
            if (m_blankPageViewIndexes != null && m_blankPageViewIndexes.Count > 0)
            {
                for (int i = 0; i < m_blankPageViewIndexes.Count; i++)
                {
                    _pendingAttach.Enqueue(m_blankPageViewIndexes[i]);
                    this.PostAttachPump();
                }
            }
        }

        /// <summary>
        /// Called when [redaction mode changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void OnRedactionModeChanged(object? sender, EventArgs e)
        {
            // The sender is passed on to each child page.
            if (this.Children.Count > 0)
            {
                foreach (PdfPageView pdfPageView in this.Children)
                {
                    if (pdfPageView != null)
                    {
                        pdfPageView.OnRedactionModeChanged(sender);
                    }
                }
            }
        }

        /// <summary>
        /// Pages cached outside the active window are ignored. Inside it, a missing view is
        /// requested and the page is queued for attachment.
        /// </summary>
        private void OnPageCached(object? sender, int pageIndex)
        {
            if (pageIndex < _activeMinIndex || pageIndex > _activeMaxIndex)
                return;

            if (m_blankPageViewIndexes != null && !m_blankPageViewIndexes.Contains(pageIndex))
            {
                this.RequestPage(pageIndex);
            }
            _pendingAttach.Enqueue(pageIndex);
            this.PostAttachPump();
        }

        private void PdfDocumentView_ChildRemoved(object? sender, ElementEventArgs e)
        {
            // RemoveAll drops every copy of the index from each tracking list.
            if (e.Element is PdfPageView removedPage)
            {
                int removedPageIndex = removedPage.PageNumber - 1;
                m_renderedPages?.RemoveAll(x => x == removedPageIndex);
                m_blankPageViewIndexes?.RemoveAll(x => x == removedPageIndex);
                m_currentVisiblePages.RemoveAll(x => x == removedPageIndex);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Called when [content rendered].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnContentRendered(object? sender, EventArgs e)
        {
            // Runs on the dispatcher and removes its own subscription, so each render triggers it
            // once. It then puts search highlights and the current selection on the newly rendered
            // page.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (sender is PdfPageView page)
                {
                    page.ContentRendered -= this.OnContentRendered;

                    if (m_textSearchManager != null && m_textSearchManager.MatchCollection.Count > 0)
                    {
                        this.HighlightMatches(page);
                        this.EmphasizeCurrentInstance(page);
                    }

                    // Both page numbers are one-based, so they can be compared directly.
                    if (_textInfoManager != null && _textInfoManager.CurrentSelectionPageNumber == page.PageNumber)
                    {
                        this.HighlightSelectedText(page);
                    }
                }
            });
        }
        
        /// <summary>
        /// Called when [search progress].
        /// </summary>
        /// <param name="e">The <see cref="TextSearchProgressEventArgs"/> instance containing the event data.</param>
        internal void OnSearchProgress(TextSearchProgressEventArgs e)
        {
            // Highlights the page the search has just parsed, but only if that page is rendered
            // and has content.
            if (m_textSearchManager != null)
            {
                if (m_textSearchManager.SearchResults == null || m_textSearchManager.SearchResults.TotalMatchesCount == 0)
                {
                    return;
                }
                // The index is read before dispatching, so the dispatched work handles the page
                // parsed at the time of this report even if the search moves on.
                int pageIndex = m_textSearchManager.SearchResults.CurrentParsedPageIndex;

                DispatcherUtils.Dispatch(this, () =>
                {
                    if (m_renderedPages != null && m_renderedPages.Contains(pageIndex) && m_textSearchManager.MatchCollection.TryGetValue(pageIndex, out var pageMatches) && pageMatches != null)
                    {
                        PdfPageView? page = GetPage(pageIndex);
                        // A page whose content is not rendered yet is skipped here;
                        // OnContentRendered adds its highlights later.
                        if (page != null && page.IsContentRendered)
                        {
                            this.HighlightMatches(page);
                            this.EmphasizeCurrentInstance(page);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Called when [search ended].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchEnded(object? sender, EventArgs e)
        {
            // Clears the loader's search flag, clears highlights on the rendered pages on the
            // dispatcher, and detaches CurrentMatchChanged.
            if(annotationsLoader != null)
            {
                annotationsLoader.IsSearchStarted = false;
            }
            if (sender is TextSearchManager searchManager)
            {
                if (m_renderedPages != null && m_renderedPages.Count > 0)
                {
                    DispatcherUtils.Dispatch(this, ClearSearchHighlights);
                }

                searchManager.CurrentMatchChanged -= OnCurrentMatchChanged;
            }
        }

        /// <summary>
        /// Clears the search highlights of the rendered pages and resets their text information.
        /// </summary>
        private void ClearSearchHighlights()
        {
            // Each rendered page with a view loses its search rectangles and has its text info
            // manager reset.
            for (int i = 0; i < m_renderedPages!.Count; i++)
            {
                PdfPageView? page = GetPage(m_renderedPages[i]);
                page?.ClearSearchRectangles();
                if (page != null)
                {
                    page.SetTextInfoManager();
                }
            }
        }

        /// <summary>
        /// Called when [search started].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchStarted(object? sender, EventArgs e)
        {
            // Sets the loader's search flag, attaches CurrentMatchChanged, and scrolls so the
            // first match sits at the start of the viewport if it is not already visible.
            if (annotationsLoader != null)
            {
                annotationsLoader.IsSearchStarted = true;
            }
            if (sender is TextSearchManager searchManager)
            {
                searchManager.CurrentMatchChanged += OnCurrentMatchChanged;

                int pageIndex = searchManager.CurrentInstancePageIndex;
                this.ShowCurrentInstance(pageIndex, DisplayPosition.Start);
            }
        }

        /// <summary>
        /// Invokes the matching text changed.
        /// </summary>
        internal void InvokeMatchingTextChanged()
        {
            // Attaches the current-match handler to the assigned search manager.
            if (m_textSearchManager != null)
            {
                m_textSearchManager.CurrentMatchChanged += this.OnCurrentMatchChanged;
            }
        }

        /// <summary>
        /// Called when [current match changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCurrentMatchChanged(object? sender, EventArgs e)
        {
            // Brings the current match into view, emphasizes it, and returns the previous match to
            // the ordinary color.
            if (sender is TextSearchManager searchManager)
            {
                int pageIndex = searchManager.CurrentInstancePageIndex;
                // Auto positioning is used while the search is still running and Center
                // afterwards.
                if (searchManager.IsSearchProgressing)
                    this.ShowCurrentInstance(pageIndex, DisplayPosition.Auto);
                else
                    this.ShowCurrentInstance(pageIndex, DisplayPosition.Center);

                PdfPageView? page = GetPage(pageIndex);
                if (page != null)
                {
                    this.EmphasizeCurrentInstance(page);
                }

                PdfPageView? lastPage = GetPage(searchManager.PreviousInstancePageIndex);

                if (lastPage != null)
                {
                    this.DeEmphasizePreviousInstance(lastPage);
                }
            }
        }

        /// <summary>
        /// Called when [viewport changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnViewportChanged(object? sender, EventArgs e)
        {
            // Only rendered pages that have a view and report IsViewportRenderingRequired render
            // their visible region.
            if (m_renderedPages == null)
            {
                return;
            }

            for (int i = 0; i < m_renderedPages.Count; i++)
            {
                int childIndex = GetChildIndex(m_renderedPages[i]);
                if (childIndex != -1 && Children.Count > childIndex)
                {
                    if (Children[childIndex] is PdfPageView child && child.IsViewportRenderingRequired)
                    {
                        child?.RenderViewportRegion();
                    }
                }
            }
        }

        /// <summary>
        /// Called when [pages requested].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PagesChangedEventArgs"/> instance containing the event data.</param>
        private void OnPagesRequested(object? sender, PagesChangedEventArgs e)
        {
            // A null argument is ignored; an empty page list is still marked handled at the end.
            if (e == null)
            {
                return;
            }
            if (e.CurrentPages != null && e.CurrentPages.Count > 0)
            {
                // The simple path adds one neighbor on each side of the sorted visible pages. For
                // example, visible [3, 4] in a 10-page document become [2, 3, 4, 5]; visible [0]
                // becomes [0, 1].
                if (OverscanCount == 1)
                {
                    List<int> currentPageIndexes = new(e.CurrentPages);
                    currentPageIndexes.Sort();
                    if (currentPageIndexes.Count > 0 && currentPageIndexes[0] > 0)
                    {
                        currentPageIndexes.Insert(0, currentPageIndexes[0] - 1);
                    }

                    if (m_viewportManager != null && currentPageIndexes.Count > 0 && currentPageIndexes[currentPageIndexes.Count-1] < m_viewportManager.PageCount - 1)
                    {
                        currentPageIndexes.Add(currentPageIndexes[currentPageIndexes.Count - 1] + 1);
                    }
                    List<int>? requestList = null;
                    List<int>? unloadList = null;
                    // A copy of m_blankPageViewIndexes, or an empty list, is compared with the
                    // wanted indexes; the resulting unload and request lists go to RemovePages and
                    // RequestPages.
                    CollectionUtils.CompareLists(m_blankPageViewIndexes != null ? new(m_blankPageViewIndexes) : [], currentPageIndexes, out requestList, out unloadList);
                    if (unloadList != null && unloadList.Count > 0)
                    {
                        this.RemovePages(unloadList);
                    }
                    if (requestList != null && requestList.Count > 0)
                    {
                        this.RequestPages(requestList);
                    }
                }
                else
                {
                    // The buffered path adds OverscanCount neighbors on each side instead of one.
                    List<int> currentPageIndexes = [.. e.CurrentPages];
                    currentPageIndexes.Sort();
                    // The list is sorted and not empty here, so FirstOrDefault and LastOrDefault
                    // give the lowest and highest visible index.
                    int firstVisiblePageIndex = currentPageIndexes.FirstOrDefault();
                    int lastVisiblePageIndex = currentPageIndexes.LastOrDefault();

                    List<int> addBufferPageIndexes = [];
                    // Example: visible pages 5 and 6, overscan 3, 8 pages add 4, 3 and 2 below and
                    // only 7 above.
                    for (int i = 1; i <= OverscanCount; i++)
                    {
                        if (firstVisiblePageIndex - i >= 0)
                            addBufferPageIndexes.Add(firstVisiblePageIndex - i);
                    }
                    for (int i = 1; i <= OverscanCount; i++)
                    {
                        if (m_viewportManager != null && lastVisiblePageIndex + i < m_viewportManager.PageCount)
                            addBufferPageIndexes.Add(lastVisiblePageIndex + i);
                    }

                    List<int> desiredPageIndexes = new(currentPageIndexes);
                    desiredPageIndexes.AddRange(addBufferPageIndexes);
                    List<int>? requestList = null;
                    List<int>? unloadList = null;
                    // Unlike the simple path, m_blankPageViewIndexes is passed directly and may be
                    // null.
                    CollectionUtils.CompareLists(m_blankPageViewIndexes, desiredPageIndexes, out requestList, out unloadList);
                    if (unloadList != null && unloadList.Count > 0)
                    {
                        this.RemovePages(unloadList);
                    }
                    if (requestList != null && requestList.Count > 0)
                    {
                        this.RequestPages(requestList);
                    }
                    // This list keeps the visible pages only; BufferRender_UpdateFromViewport
                    // replaces it with a copy shortly after.
                    m_currentVisiblePages = currentPageIndexes;

                    if (m_pageCacheManager != null && m_viewportManager != null && m_viewportManager.PagesBoundsInfo != null)
                    {
                        // The warm-up window is the visible range plus OverscanCount, clamped to
                        // the document. The zoom factor is kept at 1.0 or above; the lambdas give
                        // each page's size from its bounds and whether it needs viewport
                        // rendering.
                        int warmupMin = Math.Max(0, firstVisiblePageIndex - OverscanCount);
                        int warmupMax = Math.Min((int)m_viewportManager.PageCount - 1, lastVisiblePageIndex + OverscanCount);
                        double zoomFactor = Math.Max(1.0, m_viewportManager.ZoomFactor);
                        m_pageCacheManager.ScheduleWarmupDeferred(currentPageIndexes, warmupMin, warmupMax, pageIndex => m_viewportManager.PagesBoundsInfo[pageIndex].Size, zoomFactor, nearWindow: 2, pageIndex => m_viewportManager?.IsViewportRenderingRequired(pageIndex)==true, m_viewportManager.ScrollVelocityPixelsPerMs);
                        // The cache is trimmed to the same window it was just asked to warm up.
                        m_pageCacheManager.TrimOutsideRange(warmupMin, warmupMax);
                    }

                    // Setting the active window here also lets OnPageCached queue pages that fall
                    // inside it.
                    BufferRender_UpdateFromViewport(currentPageIndexes);
                }
            }
            // The event is marked handled whether or not any pages were listed.
            e.Handled = true;
        }

        /// <summary>
        /// Called when [page contents requested].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPageContentsRequested(object? sender, EventArgs e)
        {
            // In the simple path every page with a view is rendered. In the buffered path content
            // comes from the attach pump, so only the pages' text info managers are set.
            if(OverscanCount == 1 && m_blankPageViewIndexes != null && m_blankPageViewIndexes.Count > 0)
            {
                this.RenderPagesContent(m_blankPageViewIndexes);
            }

            if (OverscanCount != 1)
            {
                SetTextInfoManager();
            }
        }

        /// <summary>
        /// Called when [zoom started].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnZoomStarted(object? sender, EventArgs e)
        {
            if (m_viewportManager == null)
            {
                return;
            }

            // Only the view for the current page is affected; it drops its selection handles,
            // context menu and pressed pointer position for the length of the zoom.
            int childIndex = GetChildIndex(m_viewportManager.CurrentPageNumber - 1);
            if (childIndex != -1 && Children.Count > childIndex)
            {
                if (Children[childIndex] is PdfPageView page)
                {
                    page.IsZoomStarted = true;
                    page.RemoveSelectionEnds();
                    page.ClearContextMenu();
                    page.PointerPressedPosition = null;
                }
            }
        }

        /// <summary>
        /// Called when [zoom ended].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnZoomEnded(object? sender, EventArgs e)
        {
            // The current page is marked as no longer zooming before any other check, so this
            // happens even when the code below returns early.
            PdfPageView? zoomedPage = null;
            if (m_viewportManager != null)
            {
                int childIndex = GetChildIndex(m_viewportManager.CurrentPageNumber - 1);
                if (childIndex != -1 && Children.Count > childIndex)
                {
                    if (Children[childIndex] is PdfPageView page && page != null)
                    {
                        zoomedPage = page;
                        page.IsZoomStarted = false;
                    }
                }
            }

            // If the app handled the last selection change, handles and menu are not restored.
            if (_selectionChangedEventArgs != null && _selectionChangedEventArgs.Handled == true)
                return;
            
            if (m_viewportManager == null)
            {
                return;
            }

            if (_textInfoManager != null)
            {
                if (_selectionEndHelper != null && _textInfoManager.IsSelectionBubbleBased)
                {
                    // Handles come back only when the selection is on the zoomed page.
                    if (_textInfoManager.CurrentSelectionPageNumber == zoomedPage?.PageNumber)
                        zoomedPage?.AddSelectionEnds(_selectionEndHelper);
                }

                // The menu is shown again only when the zoomed page holds a non-empty selection
                // and redaction is in View mode.
                if (_textInfoManager.CurrentSelectionPageNumber == zoomedPage?.PageNumber && _textInfoManager.SelectedTextLineBoundsInPixels.Count > 0 && m_redactionManager != null && m_redactionManager.RedactionMode == RedactionMode.View)
                {
                    zoomedPage?.ShowContextMenu();
                }
            }
        }

        /// <summary>
        /// Called when [scroll changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnScrollChanged(object? sender, EventArgs e)
        {
            // Reopens the context menu on the current page after a scroll, unless the app handled
            // the last selection change.
            if (_selectionChangedEventArgs != null && _selectionChangedEventArgs.Handled == true)
                return;

            if (m_viewportManager == null || _textInfoManager == null)
            {
                return;
            }
            int childIndex = GetChildIndex(m_viewportManager.CurrentPageNumber - 1);
            if (childIndex != -1 && Children.Count > childIndex)
            {
                if (Children[childIndex] is PdfPageView child)
                {
                    // The method stops when the selection is on another page or the current page
                    // has no selection rectangles.
                    if (_textInfoManager.CurrentSelectionPageNumber != child.PageNumber ||
                    child?.m_selectionRectangles?.Count <= 0 || child?.m_selectionRectangles == null || child.m_selectionRectangles.Count == 0)
                        return;
                    // The menu is cleared first, then shown again only in redaction View mode, so
                    // it is hidden in any other mode.
                    child?.ClearContextMenu();

                    if (m_documentManager != null && m_redactionManager != null && m_redactionManager.RedactionMode == RedactionMode.View)
                    {
                        child?.ShowContextMenu();
                    }
                }
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Children are removed, unloaded and disposed back to front. The redaction and page-cache
        /// subscriptions are removed, and every manager reference is set to null.
        /// </summary>
        internal void Dispose()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (Children[i] is PdfPageView pdfPageView)
                {
                    Children.Remove(pdfPageView);

                    pdfPageView.Unload();
                    pdfPageView.Dispose();
                }
            }

            if (m_redactionManager != null)
            {
                m_redactionManager.RedactionModeChanged -= OnRedactionModeChanged;
                m_redactionManager = null;
            }

            if (m_pageCacheManager != null)
            {
                m_pageCacheManager.PageCached -= OnPageCached;
                m_pageCacheManager = null;
            }
            if (_textInfoManager != null)
            {
                _textInfoManager = null;
            }

            if (_selectionChangedEventArgs != null)
            {
                _selectionChangedEventArgs = null;
            }

            if (annotationsLoader != null)
            {
                annotationsLoader = null;
            }

            if (m_viewportManager != null)
            {
                m_viewportManager = null;
            }

            if (m_documentManager != null)
            {
                m_documentManager = null;
            }
        }
        #endregion
        #region Fields

        /// <summary>
        /// The document manager
        /// </summary>
        PdfDocumentManager? m_documentManager;
        
        /// <summary>
        /// The blank page view indexes
        /// </summary>
        List<int>? m_blankPageViewIndexes;
        /// <summary>
        /// Page indexes whose rendering has started, in the order they started; null until the
        /// first render.
        /// </summary>
        List<int>? m_renderedPages;

        /// <summary>
        /// The viewport manager
        /// </summary>
        ViewportManager? m_viewportManager;

        /// <summary>
        /// The search manager
        /// </summary>
        TextSearchManager? m_textSearchManager;

        /// <summary>
        /// The text info manager
        /// </summary>
        TextInfoManager? _textInfoManager;

        /// <summary>
        /// The selection helper
        /// </summary>
        SelectionEndHelper? _selectionEndHelper;

        /// <summary>
        /// The annotations loader
        /// </summary>
        AnnotationsLoader? annotationsLoader;

        /// <summary>
        /// The last arguments passed to ShowContextMenu; while Handled is true, zoom and scroll do
        /// not bring the menu or handles back.
        /// </summary>
        TextSelectionChangedEventArgs? _selectionChangedEventArgs;

        /// <summary>
        /// The page cache manager
        /// </summary>
        PdfPageCacheManager? m_pageCacheManager;

        /// <summary>
        /// The redaction manager
        /// </summary>
        RedactionManager? m_redactionManager;

        #endregion

        /// <summary>
        /// The visible page indexes from the latest viewport request; child removal takes indexes
        /// out of it.
        /// </summary>
        List<int> m_currentVisiblePages = new List<int>();

        /// <summary>
        /// Limits how many pages are applied per main-thread dispatch to avoid UI hitches.
        /// </summary>
        private const int AttachBatchSize = 2;
    }
}
