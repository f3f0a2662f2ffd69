/*
 * Resolves user-visible strings for the PDF viewer by key. GetLocalizedString first asks the
 * inherited resource accessor, using the current UI culture. When that lookup yields nothing, it
 * falls back to GetDefaultString, a chain of exact key comparisons that returns built-in English
 * text. Both methods are static, so the culture assignment writes state shared by every caller of
 * the accessor. A key that matches neither a resource entry nor a branch of the chain comes back
 * as an empty string, never null and never the key itself.
 */
using System;
using System.Globalization;
using Syncfusion.Maui.Core.Localization;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Class SfPdfViewerResources
    /// </summary>
    public class SfPdfViewerResources : LocalizationResourceAccessor
    {
        /// <summary>
        /// Method GetLocalizedString
        /// </summary>
        internal static string GetLocalizedString(string text)
        {
            // Starts empty so that, when no resource manager exists, the emptiness test further
            // down sends the key straight to the built-in English table.
            string textValue = string.Empty;
            // ResourceManager is inherited static state. While it is null the resource lookup is
            // skipped entirely, and only the English defaults below can ever be returned.
            if (ResourceManager != null)
            {
                // The culture is reassigned on every call, so a change of CurrentUICulture while
                // the app runs is picked up by the next lookup. Because Culture is static, this
                // assignment also applies to every other user of the accessor.
                Culture = CultureInfo.CurrentUICulture;
                // The inherited GetString looks the key up under the culture set on the line
                // above.
                textValue = GetString(text);
            }
            // Null and empty results are handled alike. A resource entry whose value is empty
            // therefore still falls through to the English default instead of being shown blank.
            if (string.IsNullOrEmpty(textValue))
            {
                // Only reached when the localized lookup gave nothing, so a translated resource
                // always takes precedence over the built-in text.
                textValue = GetDefaultString(text);
            }
            // May still be empty when the key is unknown to both sources. Callers that display it
            // directly then show nothing.
            return textValue;
        }
		
		/// <summary>
        /// Method GetDefaultString
        /// </summary>
        private static string GetDefaultString(string text)
        {
            // Stays empty for any key not matched below, including a null key, because == between
            // null and a non-null literal is false in every branch.
            string textValue = string.Empty;
            // Keys are compared with string ==, which is ordinal and case-sensitive, so only
            // "EnterPassword" matches here, not "enterpassword". Branches are tested top to bottom
            // and the first equal key wins. A key near the end of the chain is therefore compared
            // against every earlier key first.
            if (text == "EnterPassword")
            {
                textValue = "Enter Password";
            }
            else if (text == "RequestPassword")
            {
                // One of the full-sentence texts in this chain, returned as a single line with no
                // line breaks.
                textValue = "This PDF file is protected. Please enter the password to open it.";
            }
            else if (text == "Ok")
            {
                // The key is written "Ok" in mixed case, while the returned text is in capitals,
                // "OK".
                textValue = "OK";
            }
            else if (text == "PasswordErrorHint")
            {
                // Short hint text with no trailing punctuation, like most label-style entries in
                // this chain.
                textValue = "Check your password";
            }
            else if (text == "PageNumberHint")
            {
                textValue = "Enter page number here";
            }
            else if (text == "Cancel")
            {
                textValue = "Cancel";
            }
            else if (text == "Error")
            {
                textValue = "Error";
            }
            else if (text == "DocumentLoadFailed")
            {
                // Plain sentence with no trailing full stop and no placeholder for the failure
                // details.
                textValue = "Failed to load the PDF document";
            }
            else if (text == "Close")
            {
                // This key returns all-capital "CLOSE", while CloseSignaturePanel and CloseDialog
                // further down return title-case "Close". To get the other casing, pick the other
                // key rather than reusing this one.
                textValue = "CLOSE";
            }
            else if (text == "OpenWebPage")
            {
                textValue = "Open Web Page";
            }
            else if (text == "CanOpenWebPage")
            {
                // Returns only the lead-in words, with no trailing space, target or question mark.
                // Whatever completes the sentence must be appended by the caller.
                textValue = "Do you want to open";
            }
            else if (text == "Open")
            {
                textValue = "Open";
            }
            else if (text == "Outline")
            {
                textValue = "Outline";
            }
            else if (text == "NoOutline")
            {
                textValue = "No Outline";
            }
            else if (text == "Thumbnail")
            {
                // Thumbnail returns the singular "Page Thumbnail" and PageThumbnails, on the next
                // branch, the plural. The two are separate keys, not one key with a count.
                textValue = "Page Thumbnail";
            }
            else if (text == "PageThumbnails")
            {
                textValue = "Page Thumbnails";
            }
            else if (text == "NoBookmarks")
            {
                textValue = "No Bookmarks";
            }
            else if (text == "Comments")
            {
                textValue = "Comments";
            }
            else if (text == "Comment")
            {
                textValue = "Comment";
            }
            else if (text == "NoComments")
            {
                // The key is the short NoComments, but the text is longer: "No Comments
                // available".
                textValue = "No Comments available";
            }
            else if (text == "Page")
            {
                textValue = "Page";
            }
            else if (text == "AddReply")
            {
                textValue = "Add Reply";
            }
            else if (text == "Replies")
            {
                textValue = "Replies";
            }
            else if (text == "Reply")
            {
                textValue = "Reply";
            }
            else if (text == "Copy")
            {
                textValue = "Copy";
            }
            else if (text == "Underline")
            {
                textValue = "Underline";
            }
            else if (text == "Highlight")
            {
                textValue = "Highlight";
            }
            else if (text == "Squiggly")
            {
                textValue = "Squiggly";
            }
            else if (text == "Strikeout")
            {
                textValue = "Strikeout";
            }
            else if (text == "Save")
            {
                textValue = "Save";
            }
            else if (text == "StickyNoteEditorPlaceholder")
            {
                // Placeholder texts such as this one and FreeTextEditorPlaceHolder end in an
                // ellipsis. The key spelling differs between them: "Placeholder" here,
                // "PlaceHolder" for the free-text key.
                textValue = "Write Your Note...";
            }
            else if (text == "Draw your signature")
            {
                // This key is the English phrase itself, spaces included, unlike the
                // identifier-style keys around it. Callers must pass exactly "Draw your signature"
                // to match it.
                textValue = "Draw your signature";
            }
            else if (text == "Color")
            {
                textValue = "Color";
            }
            else if (text == "FreeTextEditorPlaceHolder")
            {
                textValue = "Text...";
            }
            else if (text == "AddFreeTextToastMessage")
            {
                // First of the keys ending in ToastMessage. Each names an annotation or drawing
                // mode and returns a one-line instruction for it, with no trailing full stop.
                textValue = "Tap to add a free text";
            }
            else if (text == "AddHighlightToastMessage")
            {
                textValue = "Drag over a text to highlight it";
            }
            else if (text == "AddUnderlineToastMessage")
            {
                textValue = "Drag over a text to underline it";
            }
            else if (text == "AddStrikeoutToastMessage")
            {
                textValue = "Drag over a text to strike it through";
            }
            else if (text == "AddSquigglyToastMessage")
            {
                textValue = "Drag over a text to add a squiggly underline";
            }
            else if (text == "DrawSquareToastMessage")
            {
                // The square, circle, line, arrow and ink instructions begin with "Drag". The
                // polygon, polyline and cloud instructions further down begin with "Tap to begin".
                textValue = "Drag to draw a square";
            }
            else if (text == "DrawCircleToastMessage")
            {
                textValue = "Drag to draw a circle";
            }
            else if (text == "DrawLineToastMessage")
            {
                textValue = "Drag to drawn a line";
            }
            else if (text == "DrawArrowToastMessage")
            {
                textValue = "Drag to draw an arrow";
            }
            else if (text == "DrawPolygonToastMessage")
            {
                textValue = "Tap to begin drawing a polygon";
            }
            else if (text == "DrawPolylineToastMessage")
            {
                textValue = "Tap to begin drawing a polyline";
            }
            else if (text == "DrawCloudToastMessage")
            {
                textValue = "Tap to begin drawing a cloud";
            }
            else if (text == "DrawInkToastMessage")
            {
                textValue = "Drag to draw an ink";
            }
            else if (text == "EraseInkToastMessage")
            {
                // The eraser instruction is keyed EraseInkToastMessage, which breaks the
                // Add…/Draw… pattern of the neighbouring toast keys.
                textValue = "Drag over an ink to erase it";
            }
            else if (text == "AddStickyNoteToastMessage")
            {
                textValue = "Tap to add a sticky note";
            }
            else if (text == "AddStampToastMessage")
            {
                textValue = "Tap to add the stamp";
            }
            else if (text == "AddSignatureToastMessage")
            {
                // The last toast key in this run. The two search toast keys appear much further
                // down, next to the search placeholder.
                textValue = "Tap to add the signature";
            }
            else if (text == "Rename")
            {
                textValue = "Rename";
            }
            else if (text == "Delete")
            {
                textValue = "Delete";
            }
            else if (text == "AddSignature")
            {
                // AddSignature, SaveSignature and, later, CreateSignature and DrawSignature are
                // distinct keys with distinct two-word texts.
                textValue = "Add Signature";
            }
            else if (text == "SaveSignature")
            {
                textValue = "Save Signature";
            }
            else if (text == "Clear")
            {
                textValue = "Clear";
            }
            else if (text == "Draw")
            {
                // Draw, Type and Upload are single-word keys whose text equals the key.
                textValue = "Draw";
            }
            else if (text == "Type")
            {
                textValue = "Type";
            }
            else if (text == "Upload")
            {
                textValue = "Upload";
            }
            else if (text == "TypeSignaturePlaceHolder")
            {
                // The key ends in PlaceHolder with a capital H. A lookup with "Placeholder" finds
                // nothing and returns empty.
                textValue = "Type your signature";
            }
            else if (text == "Signature")
            {
                textValue = "Signature";
            }
            else if (text == "Create")
            {
                textValue = "Create";
            }
            else if (text == "Insert")
            {
                textValue = "Insert";
            }
            else if (text == "UploadImage")
            {
                textValue = "Upload an image";
            }
            else if (text == "DragAndDropImage")
            {
                // One of the few label texts that ends with a full stop.
                textValue = "Drag and drop an image here.";
            }
            else if (text == "GoToPage")
            {
                textValue = "Go to Page";
            }
            else if (text == "CreateStamps")
            {
                textValue = "Create Stamps";
            }
            else if (text == "Apply")
            {
                textValue = "Apply";
            }
            else if (text == "Bookmarks")
            {
                textValue = "Bookmarks";
            }
            else if (text == "StandardStamps")
            {
                // StandardStamps and CustomStamps split their compound key into two words in the
                // text.
                textValue = "Standard Stamps";
            }
            else if (text == "CustomStamps")
            {
                textValue = "Custom Stamps";
            }
            else if (text == "Enter")
            {
                textValue = "Enter";
            }
            else if (text == "SearchPlaceholder")
            {
                // The key is SearchPlaceholder, with a lowercase h, unlike the signature and
                // free-text placeholder keys.
                textValue = "Find in the document";
            }
            else if (text == "NoMatchesWereFoundToastMessage")
            {
                // This text ends with a full stop. NoMoreMatchesWereFoundToastMessage further down
                // has none.
                textValue = "No matches were found.";
            }
            else if (text == "MatchCase")
            {
                textValue = "Match Case";
            }
            else if (text == "Stroke")
            {
                textValue = "Stroke";
            }
            else if (text == "Print")
            {
                textValue = "Print";
            }
            else if (text == "ContinuousPage")
            {
                // The two layout-mode labels use sentence case: "Continuous page" and "Page by
                // page".
                textValue = "Continuous page";
            }
            else if (text == "PageByPage")
            {
                textValue = "Page by page";
            }
            else if (text == "Line")
            {
                textValue = "Line";
            }
            else if (text == "Arrow")
            {
                textValue = "Arrow";
            }
            else if (text == "Square")
            {
                textValue = "Square";
            }
            else if (text == "Circle")
            {
                textValue = "Circle";
            }
            else if (text == "Polyline")
            {
                textValue = "Polyline";
            }
            else if (text == "Polygon")
            {
                textValue = "Polygon";
            }
            else if (text == "FitToPage")
            {
                // FitToPage and FitToWidth capitalise each main word, "Fit to Page", unlike the
                // sentence-case labels later in the chain.
                textValue = "Fit to Page";
            }
            else if (text == "FitToWidth")
            {
                textValue = "Fit to Width";
            }
            else if (text == "Cloud")
            {
                textValue = "Cloud";
            }
            else if (text == "InvalidPageNumber")
            {
                // Message text with no placeholder for the rejected number.
                textValue = "Invalid page number";
            }
            else if (text == "CreateSignature")
            {
                textValue = "Create Signature";
            }
            else if (text == "Thickness")
            {
                textValue = "Thickness";
            }
            else if (text == "Opacity")
            {
                textValue = "Opacity";
            }
            else if (text == "NoColor")
            {
                // NoColor returns two words, "No Color", not an empty value.
                textValue = "No Color";
            }
            else if (text == "Text")
            {
                textValue = "Text";
            }
            else if (text == "Border")
            {
                textValue = "Border";
            }
            else if (text == "Fill")
            {
                textValue = "Fill";
            }
            else if (text == "Note")
            {
                textValue = "Note";
            }
            else if (text == "Key")
            {
                // Key is itself a key name here: looking up "Key" returns the text "Key".
                textValue = "Key";
            }
            else if (text == "Help")
            {
                textValue = "Help";
            }
            else if (text == "Paragraph")
            {
                textValue = "Paragraph";
            }
            else if (text == "NewParagraph")
            {
                textValue = "New Paragraph";
            }
            else if (text == "NoMoreMatchesWereFoundToastMessage")
            {
                // Compared with NoMatchesWereFoundToastMessage, this text adds "more" and drops
                // the trailing full stop.
                textValue = "No more matches were found";
            }
            else if (text == "PreviousPage")
            {
                textValue = "Previous page";
            }
            else if (text == "NextPage")
            {
                textValue = "Next page";
            }
            else if (text == "Annotations")
            {
                textValue = "Annotations";
            }
            else if (text == "Search")
            {
                textValue = "Search";
            }
            else if (text == "PageLayoutMode")
            {
                // From here on, several labels use sentence case, for example "Page layout mode"
                // and "Text markups".
                textValue = "Page layout mode";
            }
            else if (text == "TextMarkups")
            {
                textValue = "Text markups";
            }
            else if (text == "FreeText")
            {
                textValue = "Free text";
            }
            else if (text == "Ink")
            {
                textValue = "Ink";
            }
            else if (text == "InkEraser")
            {
                textValue = "Ink eraser";
            }
            else if (text == "Shapes")
            {
                textValue = "Shapes";
            }
            else if (text == "Stamps")
            {
                textValue = "Stamps";
            }
            else if (text == "StickyNote")
            {
                // StickyNote returns "Sticky note". StickyNoteIcons further down returns "Sticky
                // note icons".
                textValue = "Sticky note";
            }
            else if (text == "ColorPicker")
            {
                textValue = "Color picker";
            }
            else if (text == "Undo")
            {
                textValue = "Undo";
            }
            else if (text == "Redo")
            {
                textValue = "Redo";
            }
            else if (text == "StickyNoteIcons")
            {
                textValue = "Sticky note icons";
            }
            else if (text == "PageNumberEntry")
            {
                textValue = "Page number entry";
            }
            else if (text == "ZoomMode")
            {
                textValue = "Zoom mode";
            }
            else if (text == "PageCount")
            {
                // PageCount returns the label text "Page count", not a number.
                textValue = "Page count";
            }
            else if (text == "FontSize")
            {
                textValue = "Font size";
            }
            else if (text == "MoreItems")
            {
                textValue = "More items";
            }
            else if (text == "Back")
            {
                textValue = "Back";
            }
            else if (text == "TextFillColor")
            {
                textValue = "Text fill color";
            }
            else if (text == "TextColor")
            {
                textValue = "Text color";
            }
            else if (text == "of")
            {
                // The only lowercase key in the chain, so it matches "of" and not "Of". The text
                // has no surrounding spaces; any spacing comes from the caller.
                textValue = "of";
            }
            else if (text == "AddBookmark")
            {
                textValue = "Add bookmark";
            }
            else if (text == "Edit")
            {
                textValue = "Edit";
            }
            else if (text == "GuestUser")
            {
                // Fixed English name text. Unless a resource overrides it, it is the same for
                // every culture.
                textValue = "Guest User";
            }
            else if (text == "EditYourComment")
            {
                textValue = "Edit your comment...";
            }
            else if (text == "AddYourComment")
            {
                textValue = "Add a comment...";
            }
            else if (text == "XFAFormNotSupportedMessage")
            {
                // Full-sentence error text that ends with a full stop.
                textValue = "This PDF cannot be loaded because it contains an XFA form.";
            }
            else if (text == "InvalidPasswordError")
            {
                // Shares its "Can't open an encrypted document" wording only through this key.
                // PasswordErrorHint above returns a separate, shorter text.
                textValue = "Can't open an encrypted document. The password is invalid.";
            }
            else if (text == "RedactText")
            {
                // First of the redaction keys: text, area, pages, their properties, and the
                // page-range choices below.
                textValue = "Redact text";
            }
            else if (text == "RedactArea")
            {
                textValue = "Redact area";
            }
            else if (text == "RedactPages")
            {
                textValue = "Redact pages";
            }
            else if (text == "Properties")
            {
                textValue = "Properties";
            }
            else if (text == "RedactionProperties")
            {
                textValue = "Redaction properties";
            }
            else if (text == "RedactedAreaFillColor")
            {
                // Property-label texts in this run use sentence case and no colon. Any separator
                // between a label and its value is added elsewhere.
                textValue = "Redacted area fill color";
            }
            else if (text == "UseOverlayText")
            {
                textValue = "Use overlay text";
            }
            else if (text == "Font")
            {
                textValue = "Font";
            }
            else if (text == "FontColor")
            {
                textValue = "Font color";
            }
            else if (text == "RepeatOverlayText")
            {
                textValue = "Repeat overlay text";
            }
            else if (text == "CustomText")
            {
                textValue = "Custom text";
            }
            else if (text == "RedactionMarkAppearance")
            {
                textValue = "Redaction mark appearance";
            }
            else if (text == "FillColor")
            {
                textValue = "Fill color";
            }
            else if (text == "OutlineColor")
            {
                textValue = "Outline color";
            }
            else if (text == "FillOpacity")
            {
                textValue = "Fill opacity";
            }
            else if (text == "MarkPageRange")
            {
                textValue = "Mark page range";
            }
            else if (text == "CurrentPage")
            {
                textValue = "Current page";
            }
            else if (text == "OddPagesOnly")
            {
                // The page-range choices in this run are separate keys: CurrentPage, OddPagesOnly,
                // EvenPagesOnly, SpecificPage and PageRange.
                textValue = "Odd pages only";
            }
            else if (text == "EvenPagesOnly")
            {
                textValue = "Even pages only";
            }
            else if (text == "SpecificPage")
            {
                textValue = "Specific page";
            }
            else if (text == "PageRange")
            {
                textValue = "Page range";
            }
            else if (text == "Warning")
            {
                textValue = "Warning";
            }
            else if (text == "Redaction")
            {
                textValue = "Redaction";
            }
            else if (text == "ApplyRedactionsConfirmation")
            {
                // The only text in this chain with embedded line breaks. The two \n characters
                // leave a blank line between the warning paragraph and the closing question.
                textValue = "You are about to permanently remove all content that has been marked for redaction. Once the document is saved, this operation cannot be undone.\n\nAre you sure you want to continue?";
            }
            else if (text == "AcceptButtonText")
            {
                // The key carries the suffix ButtonText, but the returned text is the single word
                // "Accept". DeclineButtonText likewise returns "Decline".
                textValue = "Accept";
            }
            else if (text == "DeclineButtonText")
            {
                textValue = "Decline";
            }
            else if (text == "Title")
            {
                textValue = "Title";
            }
            else if (text == "Message")
            {
                textValue = "Message";
            }
            else if (text == "PageCountSeparator")
            {
                // Each …Separator key returns its own name split into words. For example,
                // PageCountSeparator gives "Page Count Separator" and PrintSeparator gives "Print
                // Separator".
                textValue = "Page Count Separator";
            }
            else if (text == "ZoomIconSeparator")
            {
                textValue = "Zoom Icon Separator";
            }
            else if (text == "AnnotationSeparator")
            {
                textValue = "Annotation Separator";
            }
            else if (text == "RedactionSeparator")
            {
                textValue = "Redaction Separator";
            }
            else if (text == "PrintSeparator")
            {
                textValue = "Print Separator";
            }
            else if (text == "MoreOptionSeparator")
            {
                textValue = "More Option Separator";
            }
            else if (text == "ColorPickerSeparator")
            {
                textValue = "Color Picker Separator";
            }
            else if (text == "BackIconSeparator")
            {
                textValue = "Back Icon Separator";
            }
            else if (text == "TextPropertySeparator")
            {
                textValue = "Text Property Separator";
            }
            else if (text == "DeleteSeparator")
            {
                textValue = "Delete Separator";
            }            
            else if (text == "BorderStyle")
            {
                // BorderStyle returns title-case "Border Style", unlike the sentence-case labels
                // used for redaction.
                textValue = "Border Style";
            }
            else if (text == "SignatureStatusValid")
            {
                // Four document-level status sentences follow, one per key: all valid, unknown,
                // invalid, and invalid after modification.
                textValue = "The document has been digitally signed and all the signatures are valid.";
            }
            else if (text == "SignatureStatusUnknown")
            {
                textValue = "The document has been digitally signed and at least one signature has problem.";
            }
            else if (text == "SignatureStatusInvalid")
            {
                textValue = "The document has been digitally signed and at least one signature is invalid.";
            }
            else if (text == "SignatureStatusInvalidModified")
            {
                textValue = "The document has been digitally signed, but it has been modified since it was signed and at least one signature is invalid.";
            }
            else if (text == "SignatureDetails")
            {
                textValue = "Signature Details";
            }
            else if (text == "UnsignedSignatureFields")
            {
                // UnsignedSignatureFields is the plural, title-case form. UnsignedSignatureField
                // on the next branch returns the singular in sentence case.
                textValue = "Unsigned Signature Fields";
            }
            else if (text == "UnsignedSignatureField")
            {
                textValue = "Unsigned signature field";
            }
            else if (text == "NoDigitalSignaturesFound")
            {
                textValue = "No digital signatures found";
            }
            else if (text == "SignatureIsValid")
            {
                textValue = "Signature is valid";
            }
            else if (text == "SignatureIsInvalid")
            {
                textValue = "Signature is invalid";
            }
            else if (text == "SignatureValidityUnknown")
            {
                textValue = "Signature validity is unknown";
            }
            else if (text == "DocumentNotModified")
            {
                // Short status text. DocumentNotModifiedSince further down returns a longer
                // sentence with a full stop.
                textValue = "Document has not been modified since this signature was applied";
            }
            else if (text == "DocumentModified")
            {
                textValue = "Document has been modified after signing";
            }
            else if (text == "DocumentValidationNotAvailable")
            {
                textValue = "Document validation status is not available";
            }
            else if (text == "SignerIdentityNotAvailable")
            {
                textValue = "Signer identity is not available";
            }
            else if (text == "SignedBy")
            {
                textValue = "Signed by";
            }
            else if (text == "CertificateInformation")
            {
                // CertificateInformationButton further down returns the same words plus a trailing
                // ellipsis.
                textValue = "Certificate Information";
            }
            else if (text == "LastChecked")
            {
                textValue = "Last Checked";
            }
            else if (text == "ContactInformation")
            {
                textValue = "Contact Information";
            }
            else if (text == "Location")
            {
                textValue = "Location";
            }
            else if (text == "Reason")
            {
                textValue = "Reason";
            }
            else if (text == "NotAvailable")
            {
                textValue = "Not available";
            }
            else if (text == "Unknown")
            {
                textValue = "Unknown";
            }
            else if (text == "ExpandOrCollapseSignature")
            {
                textValue = "Expand or collapse signature";
            }
            else if (text == "CloseSignaturePanel")
            {
                // Returns the same "Close" as CloseDialog, while the plain Close key returns
                // "CLOSE".
                textValue = "Close";
            }
            else if (text == "SubjectName")
            {
                // Certificate field labels follow. Each returns title-case words, with no colon.
                textValue = "Subject Name";
            }
            else if (text == "CommonName")
            {
                textValue = "Common Name";
            }
            else if (text == "Organization")
            {
                textValue = "Organization";
            }
            else if (text == "OrganizationalUnit")
            {
                textValue = "Organization Unit";
            }
            else if (text == "IssuerName")
            {
                textValue = "Issuer Name";
            }
            else if (text == "SerialNumber")
            {
                textValue = "Serial Number";
            }
            else if (text == "Thumbprint")
            {
                textValue = "Thumbprint";
            }
            else if (text == "SignatureAlgorithm")
            {
                textValue = "Signature Algorithm";
            }
            else if (text == "DigestAlgorithm")
            {
                textValue = "Digest Algorithm";
            }
            else if (text == "ValidFrom")
            {
                textValue = "Valid From";
            }
            else if (text == "ValidTo")
            {
                textValue = "Valid To";
            }
            else if (text == "None")
            {
                // Looking up "None" returns the word "None", not an empty string.
                textValue = "None";
            }
            else if (text == "Name")
            {
                textValue = "Name";
            }
            else if (text == "ClickHereToDrawSignature")
            {
                // ClickHereToDrawSignature and ClickHereToBrowse each have a matching …Hint key
                // further down with a longer description.
                textValue = "Click here to Draw Signature";
            }
            else if (text == "ClickHereToBrowse")
            {
                textValue = "Click here to Browse";
            }
            else if (text == "Sign")
            {
                textValue = "Sign";
            }
            else if (text == "SignatureValidationTitle")
            {
                textValue = "Signature Validation Status";
            }
            else if (text == "SignatureValidHeading")
            {
                textValue = "Signature is VALID";
            }
            else if (text == "SignatureValidHeadingWithSigner")
            {
                // Contains a composite-format placeholder {0}. The caller must run the text
                // through string.Format, for example string.Format(text, "A") gives "Signature is
                // VALID, signed by A".
                textValue = "Signature is VALID, signed by {0}";
            }
            else if (text == "SignatureInvalidHeading")
            {
                // Unlike the other three heading texts, this one ends with a full stop.
                textValue = "Signature is INVALID.";
            }
            else if (text == "SignatureUnknownHeading")
            {
                textValue = "Signature validity is UNKNOWN";
            }
            else if (text == "SignedOn")
            {
                // Also a composite-format string: string.Format(text, value) replaces {0}, so
                // "Signed on: {0}" with "X" becomes "Signed on: X".
                textValue = "Signed on: {0}";
            }
            else if (text == "DocumentNotModifiedSince")
            {
                textValue = "The document has not been modified since this signature was applied.";
            }
            else if (text == "DocumentModifiedSince")
            {
                textValue = "The document has been altered or corrupted since the Signature was applied.";
            }
            else if (text == "SignerIdentityValid")
            {
                textValue = "The signer's identity is valid and trusted.";
            }
            else if (text == "SignerIdentityUnknownTrust")
            {
                // The longest single-line text in the chain. It is returned as one sentence and
                // wrapping is left to whatever displays it.
                textValue = "The signer's identity is unknown because it has not been included in your list of trusted certificates and none of its parent certificates are trusted certificates.";
            }
            else if (text == "CertificateInformationButton")
            {
                textValue = "Certificate Information...";
            }
            else if (text == "DrawSignature")
            {
                textValue = "Draw Signature";
            }
            else if (text == "IncludeText")
            {
                textValue = "Include Text";
            }
            else if (text == "Date")
            {
                textValue = "Date";
            }
            else if (text == "Label")
            {
                textValue = "Label";
            }
            else if (text == "SignatureModeTabsDescription")
            {
                // SignatureModeTabsDescription and SignatureModeTabsHint are separate keys: a
                // short name and an instruction sentence.
                textValue = "Signature mode tabs";
            }
            else if (text == "SignatureModeTabsHint")
            {
                textValue = "Swipe left or right to change the signature mode";
            }
            else if (text == "CloseDialog")
            {
                textValue = "Close";
            }
            else if (text == "CloseDialogHint")
            {
                textValue = "Closes the signature dialog without saving";
            }
            else if (text == "CancelDialogHint")
            {
                // Returns the same sentence as CloseDialogHint. The two keys give identical text
                // unless a resource entry overrides one of them.
                textValue = "Closes the signature dialog without saving";
            }
            else if (text == "SignHint")
            {
                textValue = "Applies the digital signature to the document";
            }
            else if (text == "ClickHereToDrawSignatureHint")
            {
                textValue = "Opens the signature drawing pad";
            }
            else if (text == "ClickHereToBrowseHint")
            {
                textValue = "Opens a file picker to select a signature image";
            }
            else if (text == "ClearImageHint")
            {
                textValue = "Removes the selected signature image";
            }
            else if (text == "NameHint")
            {
                textValue = "Enter the signer name";
            }
            else if (text == "LocationHint")
            {
                textValue = "Enter the signing location";
            }
            else if (text == "ReasonHint")
            {
                textValue = "Enter the reason for signing";
            }
            else if (text == "DigitalSignature")
            {
                textValue = "Digital Signature";
            }
            else if (text == "SigningFailed")
            {
                textValue = "Signing Failed";
            }
            else if (text == "SigningCertificateRequired")
            {
                // One of the error sentences in this chain that ends with a full stop.
                textValue = "A certificate or signing provider is required.";
            }
            else if (text == "VisibleSignature")
            {
                // VisibleSignature and InvisibleSignature return the single adjectives "Visible"
                // and "Invisible".
                textValue = "Visible";
            }
            else if (text == "InvisibleSignature")
            {
                textValue = "Invisible";
            }
            else if (text == "SignatureOnPage")
            {
                // Lowercase fragment with no leading or trailing space. The words around it, and
                // the spacing, are supplied by the caller.
                textValue = "signature on page";
            }
            // Still the empty string set at the top when no branch matched. GetLocalizedString
            // returns it unchanged in that case.
            return textValue;
        }
    }
}
