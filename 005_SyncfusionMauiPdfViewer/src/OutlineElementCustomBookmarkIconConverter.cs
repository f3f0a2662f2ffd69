/*
 * Holds a single IsEnabled flag that starts true and raises PropertyChanged when it changes, so
 * bound views refresh; it implements only INotifyPropertyChanged and no value converter interface.
 */
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    internal class OutlineElementCustomBookmarkIconConverter : INotifyPropertyChanged
    {
        bool isEnabled = true;

        /// <summary>
        /// IsEnabled
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // Setting the current value again raises no event.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
