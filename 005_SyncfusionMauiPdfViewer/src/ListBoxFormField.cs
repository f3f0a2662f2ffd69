using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

#if WINDOWS
using MauiPanel = Microsoft.Maui.Controls.Panel;
using Panel = Microsoft.UI.Xaml.Controls.Panel;
using Pen = Microsoft.UI.Xaml.Media.Pen;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a list box field used to display a list of items and multi select items.
    /// </summary>
    public class ListBoxFormField : FormField
    {
        private ObservableCollection<string>? selectedItems;
        private ObservableCollection<string> oldSelectedItems;

        /// <summary>
        /// Specifies the list items collection.
        /// </summary>
        public List<string> Items { get; }

        internal bool IsInEditMode { get; set; }

        internal event EventHandler<KeyEventArgs>? KeyDown;

        internal event EventHandler<KeyEventArgs>? KeyUp;

        /// <summary>
        /// Specifies the collection of the selected items in a list box field.
        /// </summary>
        public ObservableCollection<string>? SelectedItems
        {
            get
            {
                return selectedItems;
            }

            set
            {
                // A null list is no selection, so the field never holds null.
                value ??= new ObservableCollection<string>();
                if (selectedItems != value && !ReadOnly)
                {
                    oldSelectedItems = new ObservableCollection<string>(this.selectedItems!);
                    this.selectedItems = value;
                    this.selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                    this.OnPropertyChanged(nameof(SelectedItems), this.oldSelectedItems, this.selectedItems);
                }
            }
        }

        internal bool IsMultiSelect { get; set; }

        internal ListBoxFormField(PdfLoadedListBoxField loadedListBox, int pageIndex, double pageSizeMultiplier, System.Threading.CancellationToken cancellationToken) : base(loadedListBox, pageIndex, pageSizeMultiplier)
        {
            Items = new List<string>();
            selectedItems = new ObservableCollection<string>();
            oldSelectedItems = new ObservableCollection<string>();
            this.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            var hidden = loadedListBox.Visibility == Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Hidden || !loadedListBox.Visible ? true : false;
            SetHidden(hidden);
            if (loadedListBox.Items.Count == 0)
            {
                var bounds = new Microsoft.Maui.Graphics.RectF((float)loadedListBox.Bounds.X, (float)loadedListBox.Bounds.Y, (float)loadedListBox.Bounds.Width, (float)loadedListBox.Bounds.Height);
                bounds = (Microsoft.Maui.Graphics.RectF)ConversionUtil.AdjustForRotation(loadedListBox.Page.Size.Width, loadedListBox.Page.Size.Height, loadedListBox.Page.Rotation, bounds);
                var widget = new Widget(this, bounds, pageIndex);
                widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedListBox.BackColor.R, loadedListBox.BackColor.G, loadedListBox.BackColor.B, loadedListBox.BackColor.A));
                widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedListBox.BorderColor.R, loadedListBox.BorderColor.G, loadedListBox.BorderColor.B, loadedListBox.BorderColor.A));
                widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedListBox.ForeColor.R, loadedListBox.ForeColor.G, loadedListBox.ForeColor.B, loadedListBox.ForeColor.A));
                widget.SetBorderWidth(loadedListBox.BorderWidth);
                Widgets.Add(widget);
            }
            else
            {
                foreach (PdfLoadedListFieldItem item in loadedListBox.Items)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    var bounds = new Microsoft.Maui.Graphics.RectF((float)item.Bounds.X, (float)item.Bounds.Y, (float)item.Bounds.Width, (float)item.Bounds.Height);
                    bounds = (Microsoft.Maui.Graphics.RectF)ConversionUtil.AdjustForRotation(item.Page.Size.Width, item.Page.Size.Height, item.Page.Rotation, bounds);
                    var widget = new Widget(this, bounds, item.PageIndex);
                    widget.SetBackgroundColor(new Microsoft.Maui.Graphics.Color(loadedListBox.BackColor.R, loadedListBox.BackColor.G, loadedListBox.BackColor.B, loadedListBox.BackColor.A));
                    widget.SetBorderColor(new Microsoft.Maui.Graphics.Color(loadedListBox.BorderColor.R, loadedListBox.BorderColor.G, loadedListBox.BorderColor.B, loadedListBox.BorderColor.A));
                    widget.SetForegroundColor(new Microsoft.Maui.Graphics.Color(loadedListBox.ForeColor.R, loadedListBox.ForeColor.G, loadedListBox.ForeColor.B, loadedListBox.ForeColor.A));
                    widget.SetBorderWidth(item.BorderWidth);
                    Widgets.Add(widget);
                }
            }

            IsMultiSelect = loadedListBox.MultiSelect;
            for (int i = 0; i < loadedListBox.Values.Count; i++)
            {
                Items.Add(loadedListBox.Values[i].Text);
            }

            if (loadedListBox.SelectedItem.Count > 0)
            {
                for (var i = 0; i < loadedListBox.SelectedIndex.Length; i++)
                {
                    selectedItems.Add(loadedListBox.SelectedItem[i].Text);
                }
            }
        }

        private void SelectedItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ReadOnly)
            {
                if (e.OldItems != null || e.NewItems != null)
                {
                    this.OnPropertyChanged(nameof(SelectedItems), this.oldSelectedItems, this.SelectedItems);
                    oldSelectedItems = new ObservableCollection<string>(this.SelectedItems!);
                }
            }
        }

        internal override void UpdateImportedValue()
        {
            base.UpdateImportedValue();
            if (LoadedField is PdfLoadedListBoxField loadedListBox && loadedListBox.SelectedItem.Count > 0)
            {
                var selectedItems = new ObservableCollection<string>();
                for (var i = 0; i < loadedListBox.SelectedIndex.Length; i++)
                {
                    selectedItems.Add(loadedListBox.SelectedItem[i].Text);
                }

                this.SelectedItems = selectedItems;
            }
        }

        internal override void Reset()
        {
            base.Reset();
            this.SelectedItems = Items.Count > 0 ? new ObservableCollection<string> { Items[0] } : new ObservableCollection<string>();
        }

        internal override void Save()
        {
            base.Save();
            if (LoadedField is PdfLoadedListBoxField loadedListBox)
            {
                if (this.SelectedItems.Count > 0)
                {
                    loadedListBox.SelectedValue = this.SelectedItems.ToArray();
                }

                loadedListBox.Visibility = IsHidden ? Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Hidden : Syncfusion.Pdf.Interactive.PdfFormFieldVisibility.Visible;
                foreach (var widget in Widgets)
                {
                    loadedListBox.BorderWidth = widget.BorderWidth;
                    if (widget.BackgroundColor.Alpha != 0f)
                    {
                        loadedListBox.BackColor = new PdfColor(widget.BackgroundColor.Red, widget.BackgroundColor.Green, widget.BackgroundColor.Blue);
                    }

                    loadedListBox.ForeColor = new PdfColor(widget.ForegroundColor.Red, widget.ForegroundColor.Green, widget.ForegroundColor.Blue);

                    if (widget.BorderColor is not null && widget.BorderColor.Alpha > 0f && widget.BorderWidth > 0)
                    {
                        loadedListBox.BorderColor = new PdfColor(widget.BorderColor.Red, widget.BorderColor.Green, widget.BorderColor.Blue);
                    }
                }
            }
        }

        internal void OnKeyDown(KeyEventArgs args)
        {
            KeyDown?.Invoke(this, args);
        }

        internal void OnKeyUp(KeyEventArgs args)
        {
            KeyUp?.Invoke(this, args);
        }
    }
}
