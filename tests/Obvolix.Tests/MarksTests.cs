/*
 * Drives the app's marks pages through their buttons and checks what they store. Most checks read
 * each pupil's Note row, whose term fields are named with the term number appended, as NoteST1 or
 * MoyT2. A data directory holding the year, subject, class, three pupils, two activities and two
 * remark bands is built once. The constructor copies it for each test and starts the app at home.
 * Helpers read the current term on the app's thread, find pupils and their marks by surname, and
 * write marks by property name. Screen waits for a page's view model, so a test can read that
 * page's state directly.
 */
using ClosedXML.Excel;

namespace Obvolix.Tests;

/// <summary>
/// Marks and remarks (jobs 11-19) through the home page's buttons and the settings, on a set-up app: a school
/// year, the subject, class 1م1 with three pupils, two assessment activities and two remark bands.
/// </summary>
public class MarksTests : AppTestHost
{
    /// <summary>
    /// Picker labels for the terms, indexed by term minus one.
    /// </summary>
    static readonly string[] TermNames = ["الفصل الأول", "الفصل الثاني", "الفصل الثالث"];
    /// <summary>
    /// Built once and shared by all tests of the class. Each test starts on its own copy.
    /// </summary>
    static readonly Lazy<string> SetUpClass = new(() => SetUpDataDir(async () =>
    {
        await TeachMathematics();
        await Tools.getMatieres();
        var classe = new Classe { Niveau = 1, Num = 1 };
        await classe.InsertAsync();
        // All pupils are in group 1. The export test matches the first pupil by its number 1001.
        foreach (var (num, nom, prenom) in new[] { ("1001", "بوزيد", "سارة"), ("1002", "خالدي", "يوسف"), ("1003", "عمراني", "ليلى") })
            await new Eleve { NumInsNat = num, Nom = nom, Prenom = prenom, idClasse = classe.Id, Groupe = 1 }.InsertAsync();
        // Two assessment activities, with maximum marks 3 and 5.
        await new ObsNoteStatic { observation = "المشاركة", maxnote = 3 }.InsertAsync();
        await new ObsNoteStatic { observation = "الواجب المنزلي", maxnote = 5 }.InsertAsync();
        // Two remark bands, 0 to 9.99 and 10 to 20. An average of 11 takes the second band, and
        // lower averages take the first.
        await new ObservationPedago { from = 0, to = 9.99f, observation = "عليه بمضاعفة الجهد" }.InsertAsync();
        await new ObservationPedago { from = 10, to = 20, observation = "نتائج حسنة" }.InsertAsync();
    }));

    public MarksTests()
    {
        // Set before the app starts, so its server address is a local port rather than a real
        // service.
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", "http://127.0.0.1:9/"); // nothing listens there
        StartAtHome(CopyOf(SetUpClass.Value));
    }

    /// <summary>Checks (from the test's thread) until the stored data holds what is expected.</summary>
    static bool Eventually(Func<bool> check) => SpinWait.SpinUntil(() => { Thread.Sleep(50); return check(); }, TimeSpan.FromSeconds(30));

    /// <summary>The view model of the page on screen (or of the view a generated page wraps).</summary>
    T Screen<T>() where T : class
    {
        // The match runs inside the host's wait, so the view model comes from whichever page is
        // current when the condition holds. A page bound directly is preferred over one whose
        // content view is bound. On timeout, the failure message names the type and dumps the
        // screen.
        T? vm = null;
        Assert.True(host.WaitFor(() => (vm = host.CurrentPage switch
        {
            ContentPage { BindingContext: T page } => page,
            ContentPage { Content.BindingContext: T view } => view,
            _ => null,
        }) != null), typeof(T).Name + "\n" + host.Dump());
        return vm!;
    }

    /// <summary>
    /// Read through host.Invoke on the app's thread. The value starts at 1, as TermNames[Term - 1]
    /// shows.
    /// </summary>
    int Term => host.Invoke(() => Tools.AnneeEnCours!.ActualTrim);

    Eleve Pupil(string nom) => Run(() => BaseModel<Eleve>.FindAsync(e => e.Nom == nom));

    Models.Note Marks(string nom)
    {
        // Looks up the pupil by surname first, then the Note row whose ideleve is that pupil's Id.
        var id = Pupil(nom).Id;
        return Run(() => BaseModel<Models.Note>.FindAsync(n => n.ideleve == id));
    }

    /// <summary>Stores marks of the current term (assessment, test, exam) for a pupil.</summary>
    void GiveMarks(string nom, float s, float d, float ex)
    {
        // Property names are built from the current term, so term 2 gives NoteST2, NoteDT2 and
        // NoteExT2. Nothing else in the row is changed before the update.
        var note = Marks(nom);
        Tools.SetProperty(note, $"NoteST{Term}", s);
        Tools.SetProperty(note, $"NoteDT{Term}", d);
        Tools.SetProperty(note, $"NoteExT{Term}", ex);
        Run(note.UpdateItemAsync);
    }

    /// <summary>
    /// Unboxes the reflected value as float, so it only works for float properties.
    /// </summary>
    static float Get(Models.Note note, string property) => (float)Tools.GetProperty(note, property);

    [Fact]
    public void PupilCardShowsTheTappedPupilsMarksAndPoints()
    {
        GiveMarks("خالدي", 12, 14, 16);
        var id = Pupil("خالدي").Id;
        // One class point worth 2 for this pupil in the current subject.
        Run(() => new ObsNote { idEleve = id, Note = 2, Observation = "المشاركة", matiere = "الرياضيات" }.InsertAsync());
        Do("tap دفتر التنقيط");
        Do("tap خالدي يوسف");
        var card = Screen<NoteViewModel>();
        Assert.True(host.WaitFor(() => card.Eleve?.Id == id && card.ObsNotes.Count == 1 && card.Notes.Count == 1));
        Assert.Equal(2, card.TotalNote);
        // The mark of the point's term is the sum of that term's points.
        Assert.Equal(2, Get(card.Notes[0], $"NoteST{Term}"));
        // Worked example: the assessment mark becomes the point total 2. (2 + 14) / 2 = 8, plus
        // the exam 16 counted twice gives 40. Dividing by 3 gives 13.33, and dividing by 3 again
        // gives 4.444, checked to three decimals.
        Assert.Equal(((2 + 14) / 2f + 16 * 2) / 3 / 3, card.MoyA, 3);
        Shows("نقاط التلميذ : خالدي يوسف");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void GradebookTakesEachKindOfMarkForTheChosenTermOncePerPupil()
    {
        Do("tap دفتر التنقيط");
        var book = Screen<ListNoteViewModel>();
        Shows("عمراني ليلى");
        Do("tap التقويم: 0");
        Do("answer abc"); // not a number: nothing is stored
        // Each mark is stored (and shown) before the next is entered, as a teacher would see it.
        foreach (var (kind, mark) in new[] { ("التقويم", 14), ("الفرض", 12), ("الاختبار", 10) })
        {
            Do($"tap {kind}: 0");
            Do($"answer {mark}");
            Shows($"{kind}: {mark}");
        }
        // The class average is Sara's 11 over three pupils, since the others are at 0: 11 / 3 =
        // 3,67, written with a comma.
        Shows("معدل القسم: 3,67");
        var sara = Marks("بوزيد");
        // The stored average is ((14 + 12) / 2 + 10 * 2) / 3 = (13 + 20) / 3 = 11.
        Assert.Equal([14f, 12f, 10f, 11f], new[] { "NoteST", "NoteDT", "NoteExT", "MoyT" }.Select(p => Get(sara, p + Term)));
        // The term's remark follows the average through the remark bands.
        Assert.Equal("نتائج حسنة", sara.GetObs(Term));
        // The remark can be overwritten by tapping it. The new value is checked in the store from
        // the test thread.
        Do("tap الملاحظة: نتائج حسنة");
        Do("answer مجتهدة");
        Assert.True(Eventually(() => Marks("بوزيد").GetObs(Term) == "مجتهدة"));
        // The list belongs to the view model, so it is read on the app's thread.
        Assert.Equal(["بوزيد سارة", "خالدي يوسف", "عمراني ليلى"], host.Invoke(() => book.Notes.Select(n => n.Eleve.NomPrenom).ToArray()));

        // Switching to another term (the second, or the first when the current term is the second)
        // shows zero marks and averages. This proves the marks are kept per term.
        Do($"fill الفصل={TermNames[Term == 1 ? 1 : 0]}");
        Shows("معدل القسم: 0,00");
        Assert.True(host.WaitFor(() => book.Notes.Count == 3 && book.Notes.All(n => n.NoteS == 0 && n.Moy == 0)));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AssessmentPointsKeepTheirDateAndMakeTheirTermsMark()
    {
        Do("tap دفتر التنقيط");
        Do("tap خالدي يوسف");
        var annee = host.Invoke(() => Tools.AnneeEnCours!);
        var id = Pupil("خالدي").Id;
        // One point in the first term and one in the second, each 20 days after that term's start,
        // with three and two taps on + respectively.
        foreach (var (date, activity, plus) in new[] { (annee.trim1.AddDays(20), "الواجب المنزلي", 3), (annee.trim2.AddDays(20), "المشاركة", 2) })
        {
            Do("tap Ajouter une observation");
            var form = Screen<NewObsNoteViewModel>();
            Assert.True(host.WaitFor(() => form.ObsNote.idEleve == id)); // the form has loaded
            Do($"fill التاريخ={date:yyyy-MM-dd}");
            Do($"fill الملاحظة={activity}");
            for (int i = 0; i < plus; i++) Do("tap +");
            Do("tap حفظ");
            // Waiting for the card again makes each save finish before the next form opens.
            Screen<NoteViewModel>();
        }
        Assert.True(Eventually(() => Run(() => BaseModel<ObsNote>.WhereAsync(o => o.idEleve == id)).Count == 2));
        var points = Run(() => BaseModel<ObsNote>.WhereAsync(o => o.idEleve == id)).OrderBy(o => o.Date).ToList();
        Assert.Equal([annee.trim1.AddDays(20), annee.trim2.AddDays(20)], points.Select(p => p.Date.Date));
        Assert.Equal(["الواجب المنزلي", "المشاركة"], points.Select(p => p.Observation));
        var marks = Marks("خالدي");
        // The stored assessment mark is 2 for the first term's point and 1 for the second's.
        Assert.Equal(2, Get(marks, "NoteST1"));
        Assert.Equal(1, Get(marks, "NoteST2"));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AClassPointIsShownInTheGradebookOnReturn()
    {
        Do("tap دفتر التنقيط");
        var book = Screen<ListNoteViewModel>();
        Shows("عمراني ليلى");
        // A class point for every pupil, with three taps on +.
        Do("tap ملاحظة لتلاميذ القسم");
        Screen<NewObsNoteViewModel>();
        for (int i = 0; i < 3; i++) Do("tap +");
        Do("tap حفظ");
        // Saving returns to the same gradebook view model instance. It then shows an assessment
        // mark of 2 for all three pupils without the page being reopened.
        Assert.Same(book, Screen<ListNoteViewModel>());
        Assert.True(host.WaitFor(() => book.Notes.Count == 3 && book.Notes.All(n => n.NoteS == 2)), host.Dump());
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void SpokenNameAndMarkGoToThatPupil()
    {
        Do("tap إملاء النقاط");
        Screen<SpeechNoteViewModel>();
        Do("tap 🎤");
        Do("answer موافق"); // no kind of mark chosen yet
        // The term picker's choices appear in the dump inside braces.
        Shows("{الثلاثي الأول|الثلاثي الثاني|الثلاثي الثالث}");
        Do("fill Classe=1م1");
        Do("fill Trimestre=الثلاثي الأول");
        Do("fill Type de note=الفرض");
        Do("tap 🎤");
        // An empty answer stands for silence and brings up a message to dismiss.
        Do("answer"); // silence
        Do("answer موافق");
        Do("tap 🎤");
        // The name is spoken as first name then surname and still finds the pupil. The mark goes
        // only to that pupil, as the zero for Sara shows.
        Do("answer يوسف خالدي");
        Do("answer 13");
        Do("tap Enregistrer");
        Assert.True(Eventually(() => Get(Marks("خالدي"), "NoteDT1") == 13));
        Assert.Equal(0, Get(Marks("بوزيد"), "NoteDT1"));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void TermSheetShowsTheClassesMarks()
    {
        GiveMarks("بوزيد", 14, 12, 10);
        Do("tap كشف النقاط");
        Do("fill القسم=1م1");
        Do($"fill الفصل={TermNames[Term - 1]}");
        Shows("01 بوزيد سارة");
        // The row shows test, exam and average: 12, 10 and 11, where 11 = ((14 + 12) / 2 + 10 * 2)
        // / 3.
        Shows("12,00 10,00 11,00");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void StatisticsGiveTheClassesFiguresForTheTerm()
    {
        GiveMarks("بوزيد", 14, 12, 10);
        GiveMarks("خالدي", 6, 8, 9);
        Do("tap الاحصائيات");
        var stats = Screen<StatsViewModel>();
        Do("fill القسم=1م1");
        Shows("عدد التلاميذ: 3");
        // Sara's marks are 14, 12 and 10 (average 11), Youssef's are 6, 8 and 9 (average 8.33),
        // and Leila's are 0. One pupil is counted in each column. The exam mean is (10 + 9 + 0) /
        // 3, and each rate is one pupil of three as a percentage.
        Assert.Equal((1, 1, 1), (stats.ObtS, stats.ObtD, stats.ObtM));
        Assert.Equal(19f / 3, stats.MoyEx, 3);
        Assert.Equal(100f / 3, stats.PoursS, 3);
        Assert.Equal(100.0 / 3, stats.PoursM, 3);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void MarksAreExportedIntoTheMinistryFileFromSettingsAndTheGradebook()
    {
        GiveMarks("بوزيد", 14, 12, 10);
        var file = Path.Combine(host.DataDir, "ministry.xlsx");
        // Builds a sheet named after the class. Headers sit in row 3, and the three data rows
        // below hold one pupil matched by number only, one matched by name only, and one unknown
        // pupil.
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.AddWorksheet("1م1");
            sheet.Cell(1, 1).Value = "الكشف";
            string[][] rows = [["رقم التعريف", "اللقب", "الاسم", "التقويم", "الفرض", "الاختبار", "الملاحظات"], ["1001", "", ""], ["", "خالدي", "يوسف"], ["9999", "مجهول", "تلميذ"]];
            // Row r, column c goes to cell (r + 3, c + 1), so the data fills rows 4 to 6 and the
            // marks and remark columns are 4 to 7.
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.Cell(r + 3, c + 1).Value = rows[r][c];
            workbook.SaveAs(file);
        }
        // The export page also opens from the settings. Here it is only checked to load, then
        // left.
        Do("tap ⚙");
        Do("tap الأرضية الرقمية");
        Screen<ExportNoteViewModel>();
        Do("back");
        Do("back");
        Do("tap دفتر التنقيط");
        Do("tap تصدير إلى الأرضية");
        var export = Screen<ExportNoteViewModel>();
        // Starting without a chosen file is refused with a message on the page.
        Do("tap بدأ الإرسال");
        Shows("يرجى اختيار ملف الأرضية أولا");
        Do("tap إختيار الملف");
        Do("answer " + file);
        Do("tap بدأ الإرسال");
        // The filled copy is saved under the data directory's Documents folder with the term in
        // its name, and the log names that path.
        var saved = Path.Combine(host.DataDir, "Documents", "ObvolixSaves", $"ministry_T{Term}.xlsx");
        Assert.True(host.WaitFor(() => export.Log.Contains(saved)), export.Log);
        using var filled = new XLWorkbook(saved);
        // Columns 4 to 7 of rows 4 to 6: Sara, found by number, gets her marks. Youssef, found by
        // name, gets zeros and an empty remark. The unknown pupil stays blank.
        var rowsOut = filled.Worksheet(1).Rows(4, 6).Select(r => string.Join("|", r.Cells(4, 7).Select(c => c.GetString()))).ToArray();
        Assert.Equal(["14|12|10|", "0|0|0|", "|||"], rowsOut);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ActivitiesAreListedAddedEditedAndDeleted()
    {
        Do("tap نشاطات التقويم");
        Shows("الواجب المنزلي");
        Do("tap إضافة");
        Do("fill ملاحظة=عرض شفهي");
        Do("fill العلامة القصوى=4");
        Do("tap حفظ");
        Shows("عرض شفهي");
        // Tapping an existing activity opens it for editing, and saving renames that same row.
        Do("tap المشاركة");
        Do("fill ملاحظة=المشاركة في القسم");
        Do("tap حفظ");
        Shows("المشاركة في القسم");
        Do("tap عرض شفهي");
        Do("tap حذف");
        // Cancelling the first delete keeps the activity. The second delete is confirmed.
        Do("answer إلغاء");
        Do("tap حذف");
        Do("answer حذف");
        Assert.True(host.WaitFor(() => !host.Dump().Contains("عرض شفهي") && host.CurrentPage is ObsNoteStaticPage), host.Dump());
        // Ordinal ordering keeps the comparison independent of the culture.
        Assert.Equal(["المشاركة في القسم", "الواجب المنزلي"], Run(BaseModel<ObsNoteStatic>.GetDataAsync).Select(o => o.observation).Order(StringComparer.Ordinal));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void RemarkBandsAreKeptAndAppliedToTheTermSheets()
    {
        GiveMarks("بوزيد", 14, 12, 10);
        GiveMarks("خالدي", 6, 8, 9);
        Do("tap ⚙");
        Do("tap الملاحظات البيداغوجية");
        Shows("نتائج حسنة");
        Do("tap إضافة");
        // An 18 to 20 band is added, renamed and then deleted, leaving the two set-up bands.
        Do("fill من=18");
        Do("fill إلى=20");
        Do("fill الملاحظة=ممتاز");
        Do("tap حفظ");
        Shows("ممتاز");
        Do("tap ممتاز");
        Do("fill الملاحظة=نتائج ممتازة");
        Do("tap حفظ");
        Shows("نتائج ممتازة");
        Do("tap نتائج ممتازة");
        Do("tap حذف");
        Do("answer حذف");
        Assert.True(host.WaitFor(() => !host.Dump().Contains("نتائج ممتازة") && host.CurrentPage is ObservationPedagoPage), host.Dump());
        // Applying the bands to the current term's sheets sets each pupil's remark from the
        // average. Sara's 11 falls in the 10 to 20 band, while Youssef's 8.33 and Leila's 0 fall
        // in the 0 to 9.99 band.
        Do($"fill الفصل={TermNames[Term - 1]}");
        Do("tap تطبيق على الكشوف");
        Do("answer موافق");
        Assert.Equal(["نتائج حسنة", "عليه بمضاعفة الجهد", "عليه بمضاعفة الجهد"], new[] { "بوزيد", "خالدي", "عمراني" }.Select(n => Marks(n).GetObs(Term)));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void RemarksWrittenOnTheGenerationPageAreSaved()
    {
        // Stores a token and loads it into the API router before the generation page opens. The
        // server address is still the local one set in the constructor.
        Run(async () => { await SecureStorage.SetAsync("auth_token", "token"); await ApiRouterService.Instance.InitializeTokenAsync(); return 0; });
        GiveMarks("بوزيد", 14, 12, 10);
        Do("tap ⚙");
        Do("tap الملاحظات البيداغوجية");
        Do("tap توليد الملاحظات");
        var generation = Screen<GenerateObservationsViewModel>();
        // 11 is Sara's average, and the remark field filled below is found by that label.
        Shows("11");
        // The page loads its pupils twice as it opens; the second load, queued when the first ends, is waited for, or it
        // replaces what is typed.
        Assert.True(host.WaitFor(() => generation.StudentItems.Count == 3 && !generation.IsBusy));
        Do("fill 11=تلميذة مجتهدة");
        Do("tap حفظ");
        Do("answer موافق");
        Assert.True(Eventually(() => Marks("بوزيد").GetObs(Term) == "تلميذة مجتهدة"));
        Assert.Empty(host.Errors);
    }
}
