using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// A toolbar item: a built-in view of an icon and text, or a custom <see cref="View"/>; it can open an overlay
    /// toolbar when tapped.
    /// </summary>
    public class SfToolbarItem : BaseToolbarItem
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfToolbarItem), string.Empty);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(SfToolbarItem), null);

        public static readonly BindableProperty ToolTipTextProperty =
            BindableProperty.Create(nameof(ToolTipText), typeof(string), typeof(SfToolbarItem), string.Empty);

        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(SfToolbarItem), true);

        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(SfToolbarItem), null);

        public static readonly BindableProperty OverlayToolbarProperty =
            BindableProperty.Create(nameof(OverlayToolbar), typeof(SfOverlayToolbar), typeof(SfToolbarItem), null);

        /// <summary>
        /// Gets or sets the name that finds the item in the toolbar's items.
        /// </summary>
        public string? Name { get; set; }

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public ImageSource? Icon
        {
            get => (ImageSource?)this.GetValue(IconProperty);
            set => this.SetValue(IconProperty, value);
        }

        public string ToolTipText
        {
            get => (string)this.GetValue(ToolTipTextProperty);
            set => this.SetValue(ToolTipTextProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the item reacts to touch; a disabled item's view is disabled too.
        /// </summary>
        public bool IsEnabled
        {
            get => (bool)this.GetValue(IsEnabledProperty);
            set => this.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets a custom view shown in place of the built-in icon and text.
        /// </summary>
        public View? View
        {
            get => (View?)this.GetValue(ViewProperty);
            set => this.SetValue(ViewProperty, value);
        }

        /// <summary>
        /// Gets or sets the toolbar that replaces the main toolbar's items while this item is tapped.
        /// </summary>
        public SfOverlayToolbar? OverlayToolbar
        {
            get => (SfOverlayToolbar?)this.GetValue(OverlayToolbarProperty);
            set => this.SetValue(OverlayToolbarProperty, value);
        }

        /// <summary>
        /// Releases what the item owns when its toolbar goes: its overlay toolbar's views.
        /// </summary>
        internal void DisposeToolBarItem()
        {
            this.OverlayToolbar?.Dispose();
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            var view = ToolbarHelper.GetView(this);
            if ((propertyName == nameof(this.IsEnabled) || propertyName == nameof(this.View)) && view != null)
            {
                view.IsEnabled = this.IsEnabled;
            }
        }
    }

    /// <summary>
    /// A line between items.
    /// </summary>
    public class SeparatorToolbarItem : BaseToolbarItem
    {
    }
}
