/*
 * Turns the marks file picked in SelectFileAsync into a filled copy in ExportAsync, which reads
 * the workbook, writes cells in memory and saves it under a new path. The picked file itself is
 * never overwritten. Results and errors go to Log, one line per sheet plus the saved path.
 */
using ClosedXML.Excel;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Fills the ministry platform's marks file (Excel .xlsx, one sheet per class) with the current
    /// term's marks of the first subject: for each pupil row (matched by number, else by surname and
    /// name) the columns التقويم / الفرض / الاختبار / الملاحظات get the assessment, test and exam marks
    /// and the remark. The filled copy is saved under ExportFileName (proposed from the picked file's
    /// name and the term) beside the app's backups, in Documents.
    /// </summary>
    public class ExportNoteViewModel : BaseViewModel
    {
        string filePath;

        string exportFileName = string.Empty;
        public string ExportFileName
        {
            get => exportFileName;
            set => SetProperty(ref exportFileName, value);
        }

        string log = string.Empty;
        public string Log
        {
            get => log;
            set => SetProperty(ref log, value);
        }

        public Command SelectFileCommand { get; }
        public Command ExportCommand { get; }
        public Command ObservationsPedagoCommand { get; }

        public ExportNoteViewModel()
        {
            Title = "الأرضية الرقمية";
            SelectFileCommand = new Command(async () => await SelectFileAsync());
            ExportCommand = new Command(async () => await ExportAsync());
            ObservationsPedagoCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new ObservationPedagoPage()));
        }

        async Task SelectFileAsync()
        {
            var result = await FilePicker.PickAsync();
            if (result == null)
                return;
            filePath = result.FullPath;
            // For example, "classes.xlsx" during term 2 proposes "classes_T2.xlsx". With no
            // current year, the term part is left empty ("classes_T.xlsx").
            ExportFileName = $"{Path.GetFileNameWithoutExtension(result.FileName)}_T{Tools.AnneeEnCours?.ActualTrim}.xlsx";
        }

        async Task ExportAsync()
        {
            if (string.IsNullOrEmpty(filePath) || Tools.AnneeEnCours == null)
            {
                Log = "يرجى اختيار ملف الأرضية أولا";
                return;
            }
            IsBusy = true;
            try
            {
                int trim = Tools.AnneeEnCours.ActualTrim;
                var matiere = Tools.FirstMatieres;
                var eleves = await Tools.AnneeEnCours.getEleves();
                // Notes are keyed by pupil id. A pupil with two notes in this subject makes
                // ToDictionary throw, and the catch below reports that in Log.
                var notes = (await Note.WhereAsync(n => n.matiere == matiere)).ToDictionary(n => n.ideleve);
                var lines = new List<string>();

                using var workbook = new XLWorkbook(filePath);
                foreach (var sheet in workbook.Worksheets)
                {
                    // The header is the first used row that has one cell containing اللقب and
                    // another containing الاسم. Sheets without such a row are skipped.
                    var header = sheet.RowsUsed().FirstOrDefault(r => r.CellsUsed().Any(c => c.GetString().Contains("اللقب")) && r.CellsUsed().Any(c => c.GetString().Contains("الاسم")));
                    if (header == null)
                        continue;
                    // Returns the 1-based column of the first header cell containing the text, or
                    // -1 if there is none. That is why every use below checks for a value above 0.
                    int Col(string name) => header.CellsUsed().FirstOrDefault(c => c.GetString().Contains(name))?.Address.ColumnNumber ?? -1;
                    int cNum = Col("رقم"), cNom = Col("اللقب"), cPrenom = Col("الاسم"), cS = Col("التقويم"), cD = Col("الفرض"), cEx = Col("الاختبار"), cObs = Col("الملاحظ");

                    int filled = 0;
                    foreach (var row in sheet.RowsUsed().Where(r => r.RowNumber() > header.RowNumber()))
                    {
                        string num = cNum > 0 ? row.Cell(cNum).GetString().Trim() : "";
                        string nom = cNom > 0 ? row.Cell(cNom).GetString().Trim() : "";
                        string prenom = cPrenom > 0 ? row.Cell(cPrenom).GetString().Trim() : "";
                        // The national number wins when the row has one. Otherwise surname and
                        // first name must both match exactly after trimming.
                        var eleve = eleves.FirstOrDefault(e => !string.IsNullOrEmpty(num) && e.NumInsNat == num)
                            ?? eleves.FirstOrDefault(e => e.Nom?.Trim() == nom && e.Prenom?.Trim() == prenom);
                        if (eleve == null || !notes.TryGetValue(eleve.Id, out var note))
                            continue;
                        // Property names are built from the term, so term 2 reads NoteST2,
                        // NoteDT2, NoteExT2 and ObsT2.
                        if (cS > 0) row.Cell(cS).Value = (float)Tools.GetProperty(note, $"NoteST{trim}");
                        if (cD > 0) row.Cell(cD).Value = (float)Tools.GetProperty(note, $"NoteDT{trim}");
                        if (cEx > 0) row.Cell(cEx).Value = (float)Tools.GetProperty(note, $"NoteExT{trim}");
                        if (cObs > 0) row.Cell(cObs).Value = (string)Tools.GetProperty(note, $"ObsT{trim}") ?? "";
                        filled++;
                    }
                    lines.Add($"{sheet.Name}: {filled} تلميذ");
                }

                var dir = Path.Combine(FileService.GetDocumentDirectory(), "ObvolixSaves");
                Directory.CreateDirectory(dir);
                // An empty name falls back to the picked file's name plus the term.
                // ChangeExtension turns both "marks_T1" and "marks.xls" into ".xlsx" names.
                var name = string.IsNullOrWhiteSpace(ExportFileName) ? $"{Path.GetFileNameWithoutExtension(filePath)}_T{trim}" : ExportFileName.Trim();
                var target = Path.Combine(dir, Path.ChangeExtension(name, ".xlsx"));
                workbook.SaveAs(target);
                lines.Add(target);
                Log = string.Join(Environment.NewLine, lines);
            }
            catch (Exception ex)
            {
                Log = "تعذر تصدير النقاط: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
