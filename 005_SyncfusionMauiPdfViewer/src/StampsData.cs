using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The stamps the stamp lists show: the standard stamps (one per standard caption, coloured by its
    /// meaning) and the custom stamps the user has created.
    /// </summary>
    internal class StampsData
    {
        private static readonly string[] ApprovingCaptions = { "APPROVED", "COMPLETED", "FINAL", "FOR PUBLIC RELEASE", "AS IS" };
        private static readonly string[] RejectingCaptions = { "NOT APPROVED", "VOID", "EXPIRED", "CONFIDENTIAL", "NOT FOR PUBLIC RELEASE" };
        private static readonly string[] InformingCaptions = { "DRAFT", "DEPARTMENTAL", "EXPERIMENTAL", "FOR COMMENT", "INFORMATION ONLY", "PRELIMINARY RESULTS" };

        internal StampsData()
        {
            StandardStampItems = new List<StandardStamps>();
            AddStamps(ApprovingCaptions, Color.FromArgb("#168C26"), Color.FromArgb("#E5F2E6"));
            AddStamps(RejectingCaptions, Color.FromArgb("#B82021"), Color.FromArgb("#F9E4E4"));
            AddStamps(InformingCaptions, Color.FromArgb("#1C4CA8"), Color.FromArgb("#E3EAF8"));
        }

        /// <summary>
        /// Gets or sets the standard stamps.
        /// </summary>
        public List<StandardStamps> StandardStampItems { get; set; }

        /// <summary>
        /// Gets or sets the custom stamps created by the user.
        /// </summary>
        public ObservableCollection<StandardStamps> CustomStampItems { get; set; } = new ObservableCollection<StandardStamps>();

        private void AddStamps(string[] captions, Color color, Color background)
        {
            foreach (string caption in captions)
            {
                StandardStampItems.Add(new StandardStamps
                {
                    LabelText = caption,
                    LabelTextColor = color,
                    BorderColor = color,
                    BorderBackground = background,
                    BorderHeight = 36,
                    BorderWidth = 24 + 9 * caption.Length,
                });
            }
        }
    }
}
