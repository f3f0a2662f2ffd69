/*
 * Turns key presses on the PDF viewer into viewer commands and passes every key down and key up on
 * to the list box form fields. The constructor registers the instance as the viewer's keyboard
 * listener, so the work happens in the preview-key-down and key-up callbacks, while the plain
 * key-down callback does nothing. On preview key down, each list box field sees the key first;
 * then a switch runs the matching shortcut. Ctrl shortcuts mark the event handled. Escape and
 * Delete act without marking it.
 */
using System.Linq;
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Syncfusion.Maui.Core;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace Syncfusion.Maui.PdfViewer
{
    internal class KeyboardGestureManager : IKeyboardListener
    {
        #region Fields

        /// <summary>
        /// Viewer that every callback reads from and sends commands to. It is set only in the
        /// constructor.
        /// </summary>
        private SfPdfViewer m_pdfViewer;

        #endregion

        #region Constructor

        internal KeyboardGestureManager(SfPdfViewer pdfViewer)
        {
            m_pdfViewer = pdfViewer;
            // Registration is what routes the viewer's key events to the callbacks below. Without
            // it none of them run.
            KeyboardListenerExtension.AddKeyboardListener(m_pdfViewer, this);
        }

        #endregion

        #region Public members

        [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with \'RequiresUnreferencedCodeAttribute\' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        public void OnPreviewKeyDown(KeyEventArgs args)
        {
            // Stops before any work, including the list box forwarding, when no viewer is held.
            if (m_pdfViewer is null) return;
            // List boxes receive every key before the shortcut switch, including keys that later
            // trigger a shortcut such as Ctrl+C.
            CheckEditableListBoxReceivesKeyEvent(true, args);

            switch (args.Key)
            {
                case KeyboardKey.Plus:
                    if (args.IsCtrlKeyPressed)
                    {
                        // Each Ctrl+Plus adds a fixed 0.25 step. For example, 1.0 becomes 1.25 and
                        // a second press gives 1.5.
                        m_pdfViewer.ZoomFactor += 0.25;
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.Minus:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.ZoomFactor -= 0.25;
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.PageUp:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.GoToPreviousPage();
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.PageDown:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.GoToNextPage();
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.Home:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.GoToFirstPage();
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.End:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.GoToLastPage();
                        args.Handled = true;
                    }
                    break;

                // Escape leaves Handled unset, so the key still travels on after every dialog,
                // overlay, focus, mode and selection is cleared.
                case KeyboardKey.Escape:
                    m_pdfViewer.CloseRenameEntry();
                    m_pdfViewer.CloseAllDialogs();
                    m_pdfViewer.UnfocusFormFields();
                    m_pdfViewer.CloseOverlayToolbar(false);
                    m_pdfViewer.AnnotationMode = AnnotationMode.None;
                    m_pdfViewer.DeselectAnnotation(m_pdfViewer.SelectedAnnotation);
                    m_pdfViewer.DeselectRedactionMark(m_pdfViewer.SelectedRedactionMark);
                    break;

                case KeyboardKey.C:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.CopySelectedText();
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.Delete:
                    {
                        // Both checks run, so a selected annotation and a selected redaction mark
                        // are removed by the same Delete press.
                        if (m_pdfViewer.SelectedAnnotation != null)
                        {
                            m_pdfViewer.RemoveAnnotation(m_pdfViewer.SelectedAnnotation);
                        }
                        if (m_pdfViewer.SelectedRedactionMark != null)
                        {
                            m_pdfViewer.RemoveRedactionMark(m_pdfViewer.SelectedRedactionMark);
                        }
                    }
                    break;
                case KeyboardKey.Z:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.Undo();
                        args.Handled = true;
                    }
                    break;

                case KeyboardKey.Y:
                    if (args.IsCtrlKeyPressed)
                    {
                        m_pdfViewer.Redo();
                        args.Handled = true;
                    }
                    break;
            }
        }

        [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with \'RequiresUnreferencedCodeAttribute\' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        public void OnKeyDown(KeyEventArgs args)
        {
        }

        private void CheckEditableListBoxReceivesKeyEvent(bool keyDown, KeyEventArgs args)
        {
            // The type filter and the pattern match together hand each list box field to the call
            // below with its concrete type.
            foreach (FormField field in m_pdfViewer.FormFields.Where(field => field is ListBoxFormField))
            {
                if (field is ListBoxFormField listBoxField)
                {
                    // True comes from preview key down and false from key up, so each list box
                    // gets both halves of a key stroke.
                    if (keyDown)
                        listBoxField.OnKeyDown(args);
                    else
                        listBoxField.OnKeyUp(args);
                }
            }
        }

        public void OnKeyUp(KeyEventArgs args)
        {
            // Key up only notifies list boxes and triggers no shortcut.
            CheckEditableListBoxReceivesKeyEvent(false, args);
        }

        #endregion
    }
}
