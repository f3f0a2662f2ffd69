using MauiPlatform;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.ViewModels;
using Obvolix.Views;
using Xunit;

namespace Obvolix.Tests;

/// <summary>Lessons, teaching a lesson, pupil absences, daily journal, annual plan and exams (jobs 23-28).</summary>
public class LessonsTests
{
    static readonly Lazy<string> SetUp = new(() =>
    {
        var dir = NewDataDir();
        using var host = new PlatformHost(dir);
        host.Start(MauiProgram.CreateMauiApp);
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        var year = host.Invoke(Tools.EnsureAnneeAsync);
        Assert.True(host.WaitFor(() => year.IsCompleted));
        host.Invoke(() => Settings.SetInfoAsync(Settings.InfoType.Matiere, "الرياضيات")).Wait();
        Preferences.Set("IsFirstLaunchDone", true);
        return dir;
    });

    static string NewDataDir() => Path.Combine(Path.GetTempPath(), "obvolix-tests", Guid.NewGuid().ToString("N"));

    /// <summary>A copy of an app set up (a school year, wizard done), started and showing its home page.</summary>
    static PlatformHost Start()
    {
        var dir = NewDataDir();
        foreach (var file in Directory.GetFiles(SetUp.Value, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(dir, Path.GetRelativePath(SetUp.Value, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        var host = new PlatformHost(dir);
        host.Start(MauiProgram.CreateMauiApp);
        // The shell takes no navigation until the home page has loaded.
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage { BindingContext: AboutViewModel { IsBusy: false } home } && home.LastLoad > DateTime.MinValue));
        Thread.Sleep(200);
        return host;
    }

    /// <summary>Carries out a command once what it names is on screen; fails on its complaint.</summary>
    static void Do(PlatformHost host, string command)
    {
        string? complaint = null;
        Assert.True(host.WaitFor(() => (complaint = host.Execute(command)) == null, 10), complaint);
        Thread.Sleep(200);
    }

    static T Run<T>(PlatformHost host, Func<Task<T>> work)
    {
        var task = host.Invoke(work);
        Assert.True(host.WaitFor(() => task.IsCompleted));
        return task.Result;
    }

    static bool Shows(PlatformHost host, string text) => host.WaitFor(() => host.Dump().Contains(text), 10);

    /// <summary>
    /// A class of two seated pupils, a session of it today and two lessons of its level (the first with a step),
    /// stored as the classes, timetable and lessons pages would; the home page is then shown again.
    /// </summary>
    static (Classe Classe, Eleve Samir, Eleve Leila, Cours First, Cours Second) School(PlatformHost host)
    {
        var classe = new Classe { Niveau = 1, Num = 1 };
        Run(host, classe.InsertAsync);
        var samir = new Eleve { Nom = "بوعلام", Prenom = "سمير", idClasse = classe.Id, rightsit = 1 };
        var leila = new Eleve { Nom = "زروقي", Prenom = "ليلى", idClasse = classe.Id, column = 1 };
        Run(host, samir.InsertAsync);
        Run(host, leila.InsertAsync);
        // The timetable numbers the days from Sunday = 1 to Thursday = 5; the home page looks up 0 on the weekend.
        var today = DateTime.Today.DayOfWeek;
        Run(host, new Emploie { idclace = classe.Id, jour = today > DayOfWeek.Thursday ? 0 : (int)today + 1, heure = 1 }.InsertAsync);
        var first = new Cours { titre = "الأعداد الطبيعية", num = 1 };
        var second = new Cours { titre = "الكسور", num = 2 };
        Run(host, first.InsertAsync);
        Run(host, second.InsertAsync);
        Run(host, new DetailCours { idcours = first.Id, titre = "وضعية انطلاقية", duree = 10 }.InsertAsync);
        Do(host, "tap الدروس");
        Do(host, "back");
        Assert.True(Shows(host, classe.LongText));
        return (classe, samir, leila, first, second);
    }

    [Fact]
    public void LessonsAreListedByLevelOpenedAndEdited()
    {
        using var host = Start();
        Do(host, "tap الدروس");
        Do(host, "tap إضافة درس");
        Do(host, "fill العنوان=الأعداد الطبيعية");
        Do(host, "tap إضافة مرحلة");
        Do(host, "fill المرحلة=وضعية انطلاقية");
        Do(host, "tap حفظ");
        Do(host, "tap إضافة درس");
        // The number field shows the next number of the level.
        Assert.True(Shows(host, "Entry \"2\" (الرقم)"));
        Do(host, "fill العنوان=الكسور");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "الكسور"));
        Do(host, "tap الأعداد الطبيعية");
        Assert.True(Shows(host, "وضعية انطلاقية"));
        Do(host, "tap تعديل");
        Assert.True(Shows(host, "Entry \"1\" (الرقم)"));
        Do(host, "fill العنوان=الأعداد الطبيعية والعشرية");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "Label \"الأعداد الطبيعية والعشرية\""));
        Do(host, "back");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage && host.Dump().Contains("الأعداد الطبيعية والعشرية")));
        Assert.Equal(2, Run(host, Cours.GetDataAsync).Count);
        Do(host, "fill المستوى=السنة الثانية");
        Assert.True(Shows(host, "لا توجد دروس"));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void LessonsAreImportedFromAnotherYearOnceChosen()
    {
        using var host = Start();
        var before = new Annee { trim1 = new DateTime(2020, 9, 1), trim2 = new DateTime(2021, 1, 2), trim3 = new DateTime(2021, 4, 1), datef = new DateTime(2021, 7, 1) };
        Run(host, before.InsertAsync);
        var old = new Cours { titre = "المجموعات", num = 1, idannee = before.Id };
        Run(host, old.InsertAsync);
        Run(host, new Cours { titre = "الزوايا", num = 2, idannee = before.Id }.InsertAsync);
        Run(host, new DetailCours { idcours = old.Id, titre = "تمرين" }.InsertAsync);
        Do(host, "tap الدروس");
        Do(host, "tap استيراد");
        Assert.True(Shows(host, "الزوايا"));
        Do(host, "tap استيراد");
        Assert.True(Shows(host, "يرجى اختيار دروس للاستيراد"));
        Do(host, "answer حسنا");
        Do(host, "tap المجموعات");
        Do(host, "tap استيراد");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage && host.Dump().Contains("المجموعات")));
        var copy = Run(host, () => Cours.FindAsync(c => c.idannee == Tools.AnneeEnCours.Id));
        Assert.Equal("المجموعات", copy.titre);
        Assert.Equal("تمرين", Assert.Single(Run(host, copy.GetDetailAsync)).titre);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void TodaysSessionIsTaughtAbsencesAreKeptAndTheLessonFinished()
    {
        using var host = Start();
        var school = School(host);
        Do(host, "tap " + school.Classe.LongText);
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage && host.Dump().Contains("وضعية انطلاقية")));
        var screen = host.Dump();
        Assert.Contains("في القسم " + school.Classe.Text, screen);
        Assert.Contains("Label \"الأعداد الطبيعية\"", screen);
        Assert.Contains("Button \"زروقي ليلى\"", screen);
        Do(host, "tap زروقي ليلى");
        Do(host, "answer تسجيل غياب");
        Assert.True(Shows(host, "غائب"));
        // A pupil already absent in this session is not marked twice.
        Do(host, "tap زروقي ليلى");
        Do(host, "answer تسجيل غياب");
        Assert.True(Shows(host, "مسجل غائب بالفعل"));
        Do(host, "answer موافق");
        Assert.Equal(school.Leila.Id, Assert.Single(Run(host, AbsenceEleve.GetDataAsync)).idEleve);
        Do(host, "tap إنهاء الدرس");
        Assert.True(host.WaitFor(() => host.CurrentPage is FiniCoursPage));
        Do(host, "fill الملاحظة=تم");
        Do(host, "tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage));
        var done = Assert.Single(Run(host, CoursFini.GetDataAsync));
        Assert.Equal((school.First.Id, school.Classe.Id, "تم"), (done.idcours, done.idclasse, done.obs));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void PupilAbsencesAreListedAddedAndEdited()
    {
        using var host = Start();
        var school = School(host);
        Run(host, new AbsenceEleve { idEleve = school.Samir.Id }.InsertAsync);
        Do(host, "tap غيابات التلاميذ");
        Do(host, "tap بوعلام سمير");
        Assert.True(host.WaitFor(() => host.Dump().Contains("Picker = بوعلام سمير")));
        Do(host, "fill ملاحظات / سبب الغياب=مرض");
        Do(host, "tap حفظ الغياب");
        Assert.True(host.WaitFor(() => host.CurrentPage is EleveAbsencesPage));
        Do(host, "tap إضافة غياب");
        Do(host, "tap حفظ الغياب");
        Assert.True(Shows(host, "يرجى اختيار التلميذ أولاً"));
        Do(host, "answer موافق");
        Do(host, "fill القسم *=" + school.Classe.Text);
        Do(host, "fill التلميذ *=زروقي ليلى");
        Do(host, "tap حفظ الغياب");
        Assert.True(host.WaitFor(() => host.CurrentPage is EleveAbsencesPage && host.Dump().Contains("زروقي ليلى")));
        var absences = Run(host, AbsenceEleve.GetDataAsync);
        Assert.Equal(2, absences.Count);
        Assert.Equal("مرض", absences.Single(a => a.idEleve == school.Samir.Id).observations);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void JournalItemsAreAddedEditedAndPrintedEachSessionOnItsWeekday()
    {
        using var host = Start();
        var school = School(host);
        // Sunday's second hour and Tuesday's third (the timetable's days: Sunday = 1).
        Run(host, new Emploie { idclace = school.Classe.Id, jour = 1, heure = 2 }.InsertAsync);
        Run(host, new Emploie { idclace = school.Classe.Id, jour = 3, heure = 3 }.InsertAsync);
        Do(host, "tap الدفتر اليومي");
        Do(host, "tap إضافة نشاط");
        Do(host, "tap 💾 حفظ النشاط");
        Assert.True(Shows(host, "يرجى كتابة عنوان النشاط"));
        Do(host, "answer موافق");
        Do(host, "fill أدخل عنوان النشاط=ندوة تربوية");
        Do(host, "tap 💾 حفظ النشاط");
        Assert.True(Shows(host, "نشاط: ندوة تربوية"));
        Do(host, "tap إضافة نشاط");
        Do(host, "fill أدخل عنوان النشاط=استدراك");
        Do(host, "tap 💾 حفظ النشاط");
        Assert.True(Shows(host, "نشاط: استدراك"));
        Do(host, "tap نشاط: ندوة تربوية");
        Do(host, "answer تعديل");
        Assert.True(Shows(host, "Entry \"ندوة تربوية\""));
        Do(host, "fill أدخل عنوان النشاط=ندوة جهوية");
        Do(host, "tap 💾 حفظ النشاط");
        Assert.True(host.WaitFor(() => host.Dump() is var list && list.Contains("نشاط: ندوة جهوية") && list.Contains("نشاط: استدراك")));
        Assert.Equal(2, Run(host, CahierJournalItem.GetDataAsync).Count);
        Do(host, "tap طباعة");
        Do(host, "answer الأسبوع القادم");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage));
        var printed = host.Dump();
        Assert.Contains("السنة الأولى - القسم 1", printed);
        Assert.Matches("📅 الأحد[^📅]*09:00 - 10:00", printed);
        Assert.Matches("📅 الثلاثاء[^📅]*10:00 - 11:00", printed);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AnnualPlanWeeksAreAddedEditedPrintedAndKeptBySavingTheGeneratedPlan()
    {
        using var host = Start();
        Do(host, "tap التوزيع السنوي");
        Do(host, "tap طباعة");
        Assert.True(Shows(host, "لا توجد بيانات للتوزيع السنوي لطباعتها"));
        Do(host, "answer موافق");
        Do(host, "tap إضافة");
        Do(host, "fill الميدان=الأعداد والحساب");
        Do(host, "fill المقطع=المقطع 1");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "الميدان: الأعداد والحساب"));
        Do(host, "tap إضافة");
        Assert.True(Shows(host, "Entry \"2\" (الأسبوع)"));
        Do(host, "fill الميدان=الهندسة");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "الميدان: الهندسة"));
        Do(host, "tap الأسبوع 1");
        Do(host, "fill المقطع=المقطع الأول");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "المقطع: المقطع الأول"));
        // The generation page shows the stored weeks; saving them (no answer asked of the assistant) keeps both.
        Do(host, "tap توليد");
        Assert.True(host.WaitFor(() => host.CurrentPage is GeneratePlanAnnuelPage && host.Dump().Contains("الميدان: الهندسة")));
        Do(host, "tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is not GeneratePlanAnnuelPage));
        Assert.True(Shows(host, "الميدان: الهندسة"));
        Assert.Equal([1, 2], Run(host, PlanAnnuel.GetDataAsync).Select(p => p.semaine).Order());
        Do(host, "tap طباعة");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage));
        Assert.Matches("الأسبوع 1 الميدان: الأعداد والحساب المقطع: المقطع الأول.*الأسبوع 2 الميدان: الهندسة", host.Dump());
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ExamsAreSavedViewedEditedPrintedAndDeleted()
    {
        using var host = Start();
        Do(host, "tap التقويمات");
        Do(host, "tap إضافة تقويم");
        Do(host, "fill الموضوع=احسب 2+3");
        Do(host, "tap حفظ");
        Assert.True(Shows(host, "الرياضيات"));
        Do(host, "tap إضافة تقويم");
        Do(host, $"fill التاريخ={DateTime.Today.AddDays(7):yyyy-MM-dd}");
        Do(host, "fill الموضوع=فرض الكسور");
        Do(host, "tap حفظ");
        Assert.True(host.WaitFor(() => host.Dump().Split("الرياضيات").Length == 3));
        // Newest first: the second row is the exam of today.
        Do(host, "tap الرياضيات #2");
        Assert.True(Shows(host, "احسب 2+3"));
        Do(host, "tap تعديل التقويم");
        Assert.True(host.WaitFor(() => host.CurrentPage is EditExamPage && host.Dump().Contains("احسب 2+3")));
        Do(host, "fill المدة=45");
        Do(host, "tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is ExamViewPage && host.Dump().Contains("45 دقيقة")));
        Do(host, "tap طباعة التقويم");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage && host.Dump().Contains("احسب 2+3")));
        Do(host, "back");
        Do(host, "tap حذف التقويم");
        Do(host, "answer حذف");
        Assert.True(host.WaitFor(() => host.CurrentPage is not ExamViewPage && host.Dump().Split("الرياضيات").Length == 2));
        Assert.Equal("فرض الكسور", Assert.Single(Run(host, Exam.GetDataAsync)).examContent);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ExamGenerationPreselectsTheLessonsFinishedThisTerm()
    {
        using var host = Start();
        var school = School(host);
        Run(host, new CoursFini { idcours = school.First.Id, idclasse = school.Classe.Id, date = DateTime.Now }.InsertAsync);
        Run(host, new CoursFini { idcours = school.Second.Id, idclasse = school.Classe.Id, date = Tools.AnneeEnCours.ActualStartTrim.AddDays(-1) }.InsertAsync);
        Do(host, "tap التقويمات");
        Do(host, "tap إضافة تقويم");
        Do(host, "tap توليد بالذكاء الاصطناعي");
        Assert.True(host.WaitFor(() => host.CurrentPage is GenerateExamPage && host.Dump().Contains("الكسور")));
        var screen = host.Dump();
        Assert.Contains("CheckBox = checked\n    Label \"الأعداد الطبيعية\"", screen.ReplaceLineEndings("\n"));
        Assert.Contains("CheckBox = unchecked\n    Label \"الكسور\"", screen.ReplaceLineEndings("\n"));
        Do(host, "tap الأعداد الطبيعية");
        Do(host, "tap توليد");
        Assert.True(Shows(host, "الرجاء اختيار درس واحد على الأقل"));
        Assert.Empty(host.Errors);
    }
}
