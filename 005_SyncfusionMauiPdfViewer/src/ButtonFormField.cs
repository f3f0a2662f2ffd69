using System;
using System.Threading.Tasks;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Graphics;
using System.Threading;
using Color = Microsoft.Maui.Graphics.Color;
using Rect = Microsoft.Maui.Graphics.Rect;

#nullable enable
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides properties for interaction with buttons in a PDF form.
    /// This class is a subclass of <see cref="FormField"/> and as such inherits its properties and methods.
    /// </summary>
    /// <remarks>
    /// You can create an instance of <see cref="ButtonFormField"/> using the <see cref="FormFields"/> or <see cref="FormFieldCollection"/> object.
    /// Once created, you can access the <see cref="ButtonFormField"/> object to interact with the buttons within a PDF form.
    /// However, user interaction is not allowed in the <see cref="SfPdfViewer"/> for buttons.
    /// When a PDF document is saved after adding or editing button fields, those fields will be reflected in the saved PDF document.
    /// </remarks>
    ///  <example>
    /// The following example demonstrates, how to create a new button and change its font.
    /// <code lang="C#">
    /// await Task.Delay(3000);
    /// this.pdfViewer.LoadDocument(stream!);
    /// settings = new CreateOrUpdateButtonFormFieldSettings();
    /// settings.FontSize = 11;
    /// settings.FontColor = new Syncfusion.Maui.PdfViewer.Color (0, 0, 255);
    /// settings.FontFamily = "Courier";
    /// settings.PageIndex = 0;
    /// settings.BorderColor = new Syncfusion.Maui.PdfViewer.Color(255, 255, 0);
    /// settings.Bounds = new Rectangle(100, 650, 50, 20);
    /// settings.Text = "Open";
    /// </code>
    /// ButtonFormField buttonField = (ButtonFormField)this.pdfViewer.FormFieldCollection.AddFormField(FormFieldType.Button, settings);
    /// buttonField.IsEditable = true;
    /// buttonField.Font.Size = 12;
    /// buttonField.Font.Family = "Arial";
    ///        /// </example>
    public class ButtonFormField : FormField
    {
        #region Properties

        internal string Text { get; }

        internal float FontSize { get; }

        internal PdfDestination? Destination { get; }

        internal PdfBrush? BackBrush { get; }
        #endregion

        #region Constructor

        internal ButtonFormField(PdfLoadedButtonField loadedButton, int pageIndex, double pageSizeMultiplier, CancellationToken cancellationToken)
            : base(loadedButton, pageIndex, pageSizeMultiplier)
        {
            Text = loadedButton.Text;
            BackBrush = loadedButton.BackBrush;
            // The font size is scaled by the page size multiplier, so 10 points at 1.5 becomes 15.
            FontSize = (float)(loadedButton.Font.Size * pageSizeMultiplier);

            // The field is hidden when either the visibility flag says Hidden or Visible is false.
            var visibility = loadedButton.Visibility == PdfFormFieldVisibility.Hidden || !loadedButton.Visible;
            this.SetHidden(visibility);

            // A field with no child items is drawn as one widget from its own bounds on the given
            // page index. Otherwise each item becomes a widget on its own page.
            if (loadedButton.Items.Count == 0)
            {
                // bounds of button
                RectF bounds = new RectF(loadedButton.Bounds.X, loadedButton.Bounds.Y, loadedButton.Bounds.Width, loadedButton.Bounds.Height);
                bounds = (RectF)ConversionUtil.AdjustForRotation(loadedButton.Page.Size.Width, loadedButton.Page.Size.Height, loadedButton.Page.Rotation, bounds);
                var widget = new Widget(this, bounds, pageIndex);

                if (loadedButton.BackBrush is PdfSolidBrush solidBrush)
                {
                    // Brush channels run from 0 to 255 and are divided by 255 for Color, so 51
                    // becomes 0.2.
                    widget.SetBackgroundColor(new Color((float)(solidBrush.Color.R / 255.0), (float)(solidBrush.Color.G / 255.0), (float)(solidBrush.Color.B / 255.0), (float)(solidBrush.Color.A / 255.0)));
                }

                widget.SetBorderColor(new Color(loadedButton.BorderColor.R, loadedButton.BorderColor.G, loadedButton.BorderColor.B, loadedButton.BorderColor.A));
                widget.SetForegroundColor(new Color(loadedButton.ForeColor.R, loadedButton.ForeColor.G, loadedButton.ForeColor.B, loadedButton.ForeColor.A));
                widget.SetBorderWidth(loadedButton.BorderWidth);

                Widgets.Add(widget);
            }
            else
            {
                foreach (PdfLoadedButtonItem widget in loadedButton.Items)
                {
                    // On cancellation the loop stops early and the constructor still finishes, so
                    // the field keeps only the widgets built so far.
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    // bounds of widget
                    RectF bounds = new RectF(widget.Bounds.X, widget.Bounds.Y, widget.Bounds.Width, widget.Bounds.Height);
                    bounds = (RectF)ConversionUtil.AdjustForRotation(widget.Page.Size.Width, widget.Page.Size.Height, widget.Page.Rotation, bounds);
                    var pdfWidget = new Widget(this, bounds, widget.PageIndex);

                    // Every widget takes its background from the field's brush, while the border
                    // width below comes from each item.
                    if (loadedButton.BackBrush is PdfSolidBrush solidBrush)
                    {
                        pdfWidget.SetBackgroundColor(new Color((float)(solidBrush.Color.R / 255.0), (float)(solidBrush.Color.G / 255.0), (float)(solidBrush.Color.B / 255.0), (float)(solidBrush.Color.A / 255.0)));
                    }

                    pdfWidget.SetBorderColor(new Color(loadedButton.BorderColor.R, loadedButton.BorderColor.G, loadedButton.BorderColor.B, loadedButton.BorderColor.A));
                    pdfWidget.SetForegroundColor(new Color(loadedButton.ForeColor.R, loadedButton.ForeColor.G, loadedButton.ForeColor.B, loadedButton.ForeColor.A));
                    pdfWidget.SetBorderWidth(widget.BorderWidth);

                    Widgets.Add(pdfWidget);
                }
            }

            // MouseUp is preferred over MouseDown. Only a go-to action yields a Destination, and
            // any other action leaves it null.
            if (loadedButton.MouseUp != null || loadedButton.MouseDown != null)
            {
                var mouseAction = loadedButton.MouseUp != null ? loadedButton.MouseUp : loadedButton.MouseDown;
                if (mouseAction != null)
                {
                    if (mouseAction is PdfGoToAction action)
                        Destination = action.Destination;
                }
            }
        }

        #endregion

        #region Save 

        internal override void Save()
        {
            // Shared field data is saved first, then the button-specific values.
            base.Save();
            if (LoadedField is PdfLoadedButtonField loadedButtonField)
            {
                loadedButtonField.Visibility = this.IsHidden ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;
                // Every widget writes the same field-level properties, so with several widgets the
                // last one's values are the ones saved.
                foreach (var widget in Widgets)
                {
                    loadedButtonField.BorderWidth = widget.BorderWidth;

                    // An all-zero background is taken as unset and leaves the loaded brush
                    // unchanged. Otherwise only red, green and blue are written, and alpha is
                    // dropped.
                    if (widget.BackgroundColor.Red != 0 || widget.BackgroundColor.Green != 0 || widget.BackgroundColor.Blue != 0 || widget.BackgroundColor.Alpha != 0)
                    {
                        loadedButtonField.BackBrush = new PdfSolidBrush(new PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue));
                    }

                    // The border color is written only when it is visible and the border has
                    // width, so an invisible border keeps the loaded color.
                    if (widget.BorderColor != null && widget.BorderColor.Alpha > 0 && widget.BorderWidth > 0)
                    {
                        loadedButtonField.BorderColor = new PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }

                    if (widget.ForegroundColor != null)
                    {
                        loadedButtonField.ForeColor = new PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);
                    }
                }
            }
        }

        #endregion
    }
}
