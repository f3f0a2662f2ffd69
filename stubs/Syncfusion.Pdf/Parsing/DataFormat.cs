// Stands in for Syncfusion.Pdf.Parsing.DataFormat with the form data members of PdfLoadedForm (ExportData, ImportData):
// the values of a form's fields written to, and read from, an FDF, XFDF, JSON or XML file. Text boxes give their text,
// check boxes and radio buttons the name of their state ("Off" when clear), combo and list boxes their chosen values.
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Syncfusion.Pdf.Parsing
{
    public enum DataFormat
    {
        Fdf,
        Xfdf,
        Json,
        Xml,
    }

    public partial class PdfLoadedForm
    {
        private static readonly XNamespace XfdfNamespace = "http://ns.adobe.com/xfdf/";

        /// <summary>
        /// Writes the values of the fields that hold one to the stream, in the format, naming the form's file.
        /// </summary>
        public void ExportData(Stream stream, DataFormat format, string formName)
        {
            var values = this.Fields.Items.OfType<PdfLoadedField>().Select(field => (field.Name ?? string.Empty, Values: GetValues(field))).Where(entry => entry.Values != null).ToList();
            string text = format switch
            {
                DataFormat.Xfdf => new XDocument(new XElement(XfdfNamespace + "xfdf", new XElement(XfdfNamespace + "f", new XAttribute("href", formName)), new XElement(XfdfNamespace + "fields", values.Select(entry => new XElement(XfdfNamespace + "field", new XAttribute("name", entry.Item1), entry.Values!.Select(value => new XElement(XfdfNamespace + "value", value))))))).ToString(),
                DataFormat.Xml => new XDocument(new XElement("fields", values.Select(entry => new XElement(XmlConvert.EncodeLocalName(entry.Item1), string.Join("\n", entry.Values!))))).ToString(),
                DataFormat.Json => JsonSerializer.Serialize(values.ToDictionary(entry => entry.Item1, entry => entry.Values!.Length == 1 ? (object)entry.Values[0] : entry.Values)),
                _ => "%FDF-1.2\n1 0 obj\n<< /FDF << /F " + FdfString(formName) + " /Fields [\n" + string.Concat(values.Select(entry => "<< /T " + FdfString(entry.Item1) + " /V " + (entry.Values!.Length == 1 ? FdfValue(this.Find(entry.Item1), entry.Values[0]) : "[" + string.Join(" ", entry.Values.Select(FdfString)) + "]") + " >>\n")) + "] >> >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n",
            };
            byte[] bytes = format == DataFormat.Fdf ? Encoding.Latin1.GetBytes(text) : Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sets the fields named in the stream to their values. A file that is not of the format, or a value a field
        /// cannot take, aborts the import; when it continues on errors, such a field is cleared instead.
        /// </summary>
        /// <exception cref="FormatException">The file is not of the format, or a value cannot be imported.</exception>
        public void ImportData(Stream stream, DataFormat format, bool continueImportOnError)
        {
            using var reader = new StreamReader(stream, format == DataFormat.Fdf ? Encoding.Latin1 : Encoding.UTF8, leaveOpen: true);
            string text = reader.ReadToEnd();
            List<(string Name, string[] Values)> entries;
            try
            {
                entries = format switch
                {
                    DataFormat.Xfdf => XDocument.Parse(text).Root is XElement root && root.Name == XfdfNamespace + "xfdf"
                        ? root.Descendants(XfdfNamespace + "field").Where(field => !field.Elements(XfdfNamespace + "field").Any()).Select(field => (string.Join(".", field.AncestorsAndSelf(XfdfNamespace + "field").Reverse().Select(item => (string?)item.Attribute("name"))), field.Elements(XfdfNamespace + "value").Select(value => value.Value).ToArray())).ToList()
                        : throw new FormatException("The file is no XFDF."),
                    DataFormat.Xml => XDocument.Parse(text).Root is XElement fields && fields.Name == "fields"
                        ? fields.Elements().Select(field => (XmlConvert.DecodeName(field.Name.LocalName), field.Value.Split('\n'))).ToList()
                        : throw new FormatException("The file is no XML form data."),
                    DataFormat.Json => JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text)!.Select(entry => (entry.Key, entry.Value.ValueKind == JsonValueKind.Array ? entry.Value.EnumerateArray().Select(value => value.ToString()).ToArray() : new[] { entry.Value.ToString() })).ToList(),
                    _ => text.StartsWith("%FDF-", StringComparison.Ordinal) ? ReadFdf(text) : throw new FormatException("The file is no FDF."),
                };
            }
            catch (Exception exception) when (exception is XmlException or JsonException)
            {
                throw new FormatException("The file is not of the format " + format + ".", exception);
            }

            foreach (var (name, values) in entries)
            {
                if (this.Find(name) is not PdfLoadedField field)
                {
                    continue;
                }

                if (!SetValues(field, values))
                {
                    if (!continueImportOnError)
                    {
                        throw new FormatException("The value of the field " + name + " cannot be imported.");
                    }

                    SetValues(field, Array.Empty<string>());
                }
            }
        }

        private PdfLoadedField? Find(string name) => this.Fields.Items.OfType<PdfLoadedField>().FirstOrDefault(field => field.Name == name);

        /// <summary>
        /// The values of a field as form data, null for the fields that hold none (buttons, signatures).
        /// </summary>
        private static string[]? GetValues(PdfLoadedField field)
        {
            return field switch
            {
                PdfLoadedTextBoxField text => new[] { text.Text },
                PdfLoadedCheckBoxField check => new[] { check.Checked ? check.States[Array.IndexOf(check.Checks, true)] : "Off" },
                PdfLoadedRadioButtonListField radio => new[] { radio.SelectedIndex >= 0 && radio.SelectedIndex < radio.Items.Count ? radio.Items[radio.SelectedIndex].Value : "Off" },
                PdfLoadedComboBoxField combo => new[] { combo.SelectedValue },
                PdfLoadedListBoxField list => list.SelectedValue,
                _ => null,
            };
        }

        /// <summary>
        /// Sets a field to imported values (none clears it); false when the field cannot take them.
        /// </summary>
        private static bool SetValues(PdfLoadedField field, string[] values)
        {
            string value = values.FirstOrDefault() ?? string.Empty;
            switch (field)
            {
                case PdfLoadedTextBoxField text:
                    text.Text = string.Join("\n", values);
                    return true;
                case PdfLoadedCheckBoxField check when value is "" or "Off" || check.States.Contains(value):
                    for (int i = 0; i < check.Checks.Length; i++)
                    {
                        check.IsChanged |= check.Checks[i] != (check.States[i] == value);
                        check.Checks[i] = check.States[i] == value;
                    }

                    return true;
                case PdfLoadedRadioButtonListField radio when value is "" or "Off" || radio.Items.Any(item => item.Value == value):
                    radio.SelectedIndex = radio.Items.TakeWhile(item => item.Value != value).Count() is int index && index < radio.Items.Count ? index : -1;
                    return true;
                case PdfLoadedComboBoxField combo:
                    combo.SelectedValue = value;
                    return true;
                case PdfLoadedListBoxField list when values.All(item => list.Values.Find(item) != null):
                    list.SelectedValue = values;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The fields of an FDF file: each dictionary's /T name and its /V value (a string, a name or an array of strings).
        /// </summary>
        private static List<(string Name, string[] Values)> ReadFdf(string text)
        {
            const string String = @"\((?:\\.|[^\\)])*\)";
            return Regex.Matches(text, @"/T\s*(" + String + @")\s*/V\s*(" + String + @"|/[^\s/<>\[\]()]+|\[(?:\s*" + String + @")*\s*\])")
                .Select(match => (ReadFdfString(match.Groups[1].Value), match.Groups[2].Value.StartsWith('/')
                    ? new[] { match.Groups[2].Value.Substring(1) }
                    : Regex.Matches(match.Groups[2].Value, String).Select(item => ReadFdfString(item.Value)).ToArray()))
                .ToList();
        }

        private static string ReadFdfString(string literal)
        {
            return Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(.)", match => match.Groups[1].Value switch { "n" => "\n", "r" => "\r", "t" => "\t", var other => other });
        }

        private static string FdfString(string text)
        {
            return "(" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\n", "\\n").Replace("\r", "\\r") + ")";
        }

        /// <summary>
        /// A check box's or radio button's state is a name, the other values strings.
        /// </summary>
        private static string FdfValue(PdfLoadedField? field, string value)
        {
            return field is PdfLoadedCheckBoxField or PdfLoadedRadioButtonListField ? "/" + value : FdfString(value);
        }
    }
}
