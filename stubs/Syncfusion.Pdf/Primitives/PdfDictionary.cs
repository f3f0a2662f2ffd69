// Stands in for Syncfusion.Pdf.Primitives.PdfDictionary: the entries of an annotation's PDF dictionary, keys without
// the leading slash. Entries read from the file are booleans, numbers (double) and strings, or PdfPig's token for
// names, arrays, dictionaries and references; the entries set here are written when the document is saved.
namespace Syncfusion.Pdf.Primitives
{
    public class PdfDictionary
    {
        private readonly Dictionary<string, object?> m_items = new Dictionary<string, object?>();

        private readonly Action m_changed;

        internal PdfDictionary(Action changed)
        {
            this.m_changed = changed;
        }

        public object? this[string key]
        {
            get => this.m_items.GetValueOrDefault(key.TrimStart('/'));
            set
            {
                this.m_items[key.TrimStart('/')] = value;
                this.Changed.Add(key.TrimStart('/'));
                this.m_changed();
            }
        }

        /// <summary>
        /// The keys set since the dictionary was read.
        /// </summary>
        internal HashSet<string> Changed { get; } = new HashSet<string>();

        public void SetBoolean(string key, bool value)
        {
            this[key] = value;
        }

        internal void Load(string key, object? value)
        {
            this.m_items[key] = value;
        }
    }
}
