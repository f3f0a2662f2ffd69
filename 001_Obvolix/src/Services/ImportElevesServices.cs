/*
 * Turns a pupil workbook into Classe and Eleve rows of the current year, and separately lays out
 * seats. ImportEleves first reads every sheet fully into memory as rows of raw cell values and
 * closes the file, and only then writes to the database. Each sheet is matched to a class by the
 * numbers in its name, and its header row, found by FindHeader, fixes which column holds which
 * field. Text and ToDate turn cells into trimmed strings and dates so that blanks, numbers and
 * Excel dates can be compared. UpdateStudentDisplayPositions does not depend on the import and
 * rewrites the seat fields of every pupil of the year.
 */
using ExcelDataReader;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Obvolix.Services;

/// <summary>
/// Reads the ministry platform's pupil lists (Excel, .xls or .xlsx): one sheet per class, named
/// after it (level then number, e.g. "1م2"), with a header row holding the columns
/// رقم التعريف / اللقب / الاسم / تاريخ الميلاد / الجنس. Classes missing from the current year
/// are created; a pupil already in the class (same number) is updated, not added twice.
/// </summary>
public static class ImportElevesServices
{
    /// <summary>
    /// Returns the number of pupils read from the file (added or updated).
    /// </summary>
    public static async Task<int> ImportEleves(string path)
    {
        // ExcelDataReader needs the code-page encodings registered before it can read legacy .xls
        // files.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        var sheets = new List<(string Name, List<object[]> Rows)>();
        using (var stream = File.OpenRead(path))
        using (var reader = ExcelReaderFactory.CreateReader(stream))
        {
            // The reader starts on the first sheet, so the loop reads before calling NextResult to
            // move to the next one.
            do
            {
                var rows = new List<object[]>();
                while (reader.Read())
                    rows.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray());
                sheets.Add((reader.Name, rows));
            } while (reader.NextResult());
        }

        var annee = await Tools.EnsureAnneeAsync();
        int count = 0;
        foreach (var sheet in sheets)
        {
            // "1م2" gives [1, 2], so level 1, class 2; with three or more numbers the first is the
            // level and the last the class number.
            var numbers = Regex.Matches(sheet.Name, @"\d+").Select(m => int.Parse(m.Value)).ToList();
            int header = FindHeader(sheet);
            if (numbers.Count < 2 || header < 0)
                continue;

            int niveau = numbers[0], num = numbers[^1];
            var classe = await Classe.FindAsync(c => c.idannee == annee.Id && c.Niveau == niveau && c.Num == num);
            if (classe == null)
            {
                classe = new Classe { Niveau = niveau, Num = num, idannee = annee.Id };
                await classe.InsertAsync();
            }

            var cols = sheet.Rows[header].Select(Text).ToList();
            // Gives the first column whose header contains the word, or -1 when none does; a
            // missing column is then read as empty.
            int Col(string name) => cols.FindIndex(c => c.Contains(name));
            int cNum = Col("رقم"), cNom = Col("اللقب"), cPrenom = Col("الاسم"), cDate = Col("تاريخ"), cSexe = Col("الجنس");

            var existing = await classe.GetElevesAsync();
            for (int r = header + 1; r < sheet.Rows.Count; r++)
            {
                var row = sheet.Rows[r];
                string nom = cNom >= 0 ? Text(row[cNom]) : "";
                if (string.IsNullOrEmpty(nom))
                    continue;
                string numIns = cNum >= 0 ? Text(row[cNum]) : "";
                // Pupils are matched only on a non-empty national number, so a row with an empty
                // number is always inserted as a new pupil.
                var eleve = existing.FirstOrDefault(e => !string.IsNullOrEmpty(numIns) && e.NumInsNat == numIns) ?? new Eleve { idClasse = classe.Id };
                eleve.NumInsNat = numIns;
                eleve.Nom = nom;
                eleve.Prenom = cPrenom >= 0 ? Text(row[cPrenom]) : "";
                if (cDate >= 0 && ToDate(row[cDate]) is DateTime d)
                    eleve.DateNais = d;
                if (cSexe >= 0)
                    eleve.Sexe = Text(row[cSexe]).StartsWith("أ") ? Sexe.Femelle : Sexe.Male;
                // An empty Id marks a pupil not found in the class; InsertAsync gives it a new
                // Guid.
                if (eleve.Id == Guid.Empty)
                    await eleve.InsertAsync();
                else
                    await eleve.UpdateItemAsync();
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Seats each class's pupils in name order, two to a desk, over three columns of desks.
    /// </summary>
    public static async Task UpdateStudentDisplayPositions()
    {
        if (Tools.AnneeEnCours == null)
            return;
        foreach (var classe in await Tools.AnneeEnCours.getClasses())
        {
            var eleves = (await classe.GetElevesAsync()).OrderBy(e => e.Nom).ThenBy(e => e.Prenom).ToList();
            for (int i = 0; i < eleves.Count; i++)
            {
                // For i = 7: desk 3, rightsit 1, column 0, row 1.
                int desk = i / 2;
                eleves[i].rightsit = i % 2;
                eleves[i].column = desk % 3;
                eleves[i].row = desk / 3;
                await eleves[i].UpdateItemAsync();
            }
        }
    }

    static int FindHeader((string Name, List<object[]> Rows) sheet)
    {
        for (int r = 0; r < sheet.Rows.Count; r++)
        {
            var cells = sheet.Rows[r].Select(Text).ToList();
            if (cells.Any(c => c.Contains("اللقب")) && cells.Any(c => c.Contains("الاسم")))
                return r;
        }
        return -1;
    }

    static string Text(object cell) => (cell is DBNull or null ? "" : Convert.ToString(cell, CultureInfo.InvariantCulture)).Trim();

    static DateTime? ToDate(object cell)
    {
        if (cell is DateTime d)
            return d;
        // Excel may return a date as its serial number, which FromOADate converts.
        if (cell is double oa)
            return DateTime.FromOADate(oa);
        string s = Text(cell);
        // Only these four formats are accepted; any other text gives null, and DateNais keeps its
        // old value.
        return DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "yyyy/MM/dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var p) ? p : null;
    }
}
