/*
 * Drives the app through its pages with scripted taps, fills and dialog answers, then checks the
 * dumped screen and the stored rows. Each test starts a copy of the set-up data at the home page.
 * Tests that need a class, pupils and lessons call School after Start. School writes rows straight
 * into the store and then waits for the home page to show the class's session, so a test can tap
 * it at once. Every test ends by asserting that the host collected no errors, so any error raised
 * during the steps fails the test.
 */
namespace Obvolix.Tests;

/// <summary>Lessons, teaching a lesson, pupil absences, daily journal, annual plan and exams (jobs 23-28).</summary>
public class LessonsTests : AppTestHost
{
    /// <summary>
    /// Runs before any test body, so every step in this class uses the inherited settle value of
    /// 200.
    /// </summary>
    public LessonsTests() => settle = 200;

    /// <summary>A copy of an app set up (a school year, wizard done), started and showing its home page.</summary>
    void Start() => StartAtHome(CopyOf(SetUp.Value));

    /// <summary>
    /// A class of two seated pupils, a session of it today and two lessons of its level (the first with a step),
    /// stored as the classes, timetable and lessons pages would; the home page is then shown again.
    /// </summary>
    (Classe Classe, Eleve Samir, Eleve Leila, Cours First, Cours Second) School()
    {
        // Inserted first so its generated Id exists before the pupils point to it through
        // idClasse.
        var classe = new Classe { Niveau = 1, Num = 1 };
        Run(classe.InsertAsync);
        // The two pupils get different seat fields, rightsit for one and column for the other. On
        // screen each is named by surname and then first name, which is how the teaching test taps
        // them.
        var samir = new Eleve { Nom = "بوعلام", Prenom = "سمير", idClasse = classe.Id, rightsit = 1 };
        var leila = new Eleve { Nom = "زروقي", Prenom = "ليلى", idClasse = classe.Id, column = 1 };
        Run(samir.InsertAsync);
        Run(leila.InsertAsync);
        // Only the first lesson gets a step. The teaching page is recognised as ready by that
        // step's title.
        var first = new Cours { titre = "الأعداد الطبيعية", num = 1 };
        var second = new Cours { titre = "الكسور", num = 2 };
        Run(first.InsertAsync);
        Run(second.InsertAsync);
        Run(new DetailCours { idcours = first.Id, titre = "وضعية انطلاقية", duree = 10 }.InsertAsync);
        // The session today is what lists the class on the home page. Shows waits for that entry.
        AddSessionToday(classe);
        Shows(classe.LongText);
        return (classe, samir, leila, first, second);
    }

    [Fact]
    public void LessonsAreListedByLevelOpenedAndEdited()
    {
        Start();
        Do("tap الدروس");
        Do("tap إضافة درس");
        Do("fill العنوان=الأعداد الطبيعية");
        Do("tap إضافة مرحلة");
        Do("fill المرحلة=وضعية انطلاقية");
        Do("tap حفظ");
        // Opening the form again after the first save checks that the number moved on to the next
        // one for the level.
        Do("tap إضافة درس");
        // The number field shows the next number of the level.
        Shows("Entry \"2\" (الرقم)");
        Do("fill العنوان=الكسور");
        Do("tap حفظ");
        Shows("الكسور");
        Do("tap الأعداد الطبيعية");
        Shows("وضعية انطلاقية");
        // Editing keeps the lesson's own number 1 rather than proposing the next one.
        Do("tap تعديل");
        Shows("Entry \"1\" (الرقم)");
        Do("fill العنوان=الأعداد الطبيعية والعشرية");
        Do("tap حفظ");
        Shows("Label \"الأعداد الطبيعية والعشرية\"");
        // Going back must land on the lesson list showing the new title. This proves the edit
        // reached the list, not only the detail page.
        Do("back");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage && host.Dump().Contains("الأعداد الطبيعية والعشرية")));
        // Two rows means the edit updated the first lesson instead of adding a third.
        Assert.Equal(2, Run(Cours.GetDataAsync).Count);
        // Both lessons were stored under the first level, so filtering by the second year shows
        // the empty-list message.
        Do("fill المستوى=السنة الثانية");
        Shows("لا توجد دروس");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void LessonsAreImportedFromAnotherYearOnceChosen()
    {
        Start();
        // A previous school year whose dates all lie in the past, so its lessons belong to a year
        // other than the current one.
        var before = new Annee { trim1 = new DateTime(2020, 9, 1), trim2 = new DateTime(2021, 1, 2), trim3 = new DateTime(2021, 4, 1), datef = new DateTime(2021, 7, 1) };
        Run(before.InsertAsync);
        var old = new Cours { titre = "المجموعات", num = 1, idannee = before.Id };
        Run(old.InsertAsync);
        Run(new Cours { titre = "الزوايا", num = 2, idannee = before.Id }.InsertAsync);
        Run(new DetailCours { idcours = old.Id, titre = "تمرين" }.InsertAsync);
        Do("tap الدروس");
        // The import list shows the other year's lessons. Importing with none ticked is refused
        // with a message that must be dismissed.
        Do("tap استيراد");
        Shows("الزوايا");
        Do("tap استيراد");
        Shows("يرجى اختيار دروس للاستيراد");
        Do("answer حسنا");
        Do("tap المجموعات");
        Do("tap استيراد");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage && host.Dump().Contains("المجموعات")));
        // The lesson found in the current year is the copy. It carries the old title and its
        // single step.
        var copy = Run(() => Cours.FindAsync(c => c.idannee == Tools.AnneeEnCours.Id));
        Assert.Equal("المجموعات", copy.titre);
        Assert.Equal("تمرين", Assert.Single(Run(copy.GetDetailAsync)).titre);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void TodaysSessionIsTaughtAbsencesAreKeptAndTheLessonFinished()
    {
        Start();
        var school = School();
        // Tapping the class's session on the home page opens the teaching page. The page is ready
        // once it shows the first lesson's step.
        Do("tap " + school.Classe.LongText);
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage && host.Dump().Contains("وضعية انطلاقية")));
        var screen = host.Dump();
        // The heading uses the class's short Text, while the home page entry used LongText.
        Assert.Contains("في القسم " + school.Classe.Text, screen);
        Assert.Contains("Label \"الأعداد الطبيعية\"", screen);
        Assert.Contains("Button \"زروقي ليلى\"", screen);
        // Tapping a pupil offers a choice. Choosing absence marks her absent on screen.
        Do("tap زروقي ليلى");
        Do("answer تسجيل غياب");
        Shows("غائب");
        // A pupil already absent in this session is not marked twice.
        Do("tap زروقي ليلى");
        Do("answer تسجيل غياب");
        Shows("مسجل غائب بالفعل");
        Do("answer موافق");
        // After two attempts there is still only one absence row, and it is Leila's.
        Assert.Equal(school.Leila.Id, Assert.Single(Run(AbsenceEleve.GetDataAsync)).idEleve);
        // Finishing the lesson opens a page for a remark. Saving it returns to the teaching page
        // and stores one finished-lesson row that ties the first lesson, the class and the remark
        // together.
        Do("tap إنهاء الدرس");
        Assert.True(host.WaitFor(() => host.CurrentPage is FiniCoursPage));
        Do("fill الملاحظة=تم");
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage));
        var done = Assert.Single(Run(CoursFini.GetDataAsync));
        Assert.Equal((school.First.Id, school.Classe.Id, "تم"), (done.idcours, done.idclasse, done.obs));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AClassPointGivenInASessionIsOfTheSessionsSubject()
    {
        Start();
        var school = School();
        // School stored exactly one session. Its subject is changed directly in the store, not
        // through a page.
        var session = Run(Emploie.GetDataAsync).Single();
        session.matiere = "العلوم";
        Run(session.UpdateItemAsync);
        // The round trip through the lessons page shows the home page afresh before the session
        // entry is tapped.
        Do("tap الدروس");
        Do("back");
        Do("tap " + school.Classe.LongText);
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage));
        // A class point is saved without changing any field. It yields one note per pupil, two
        // here, and each must carry the session's subject.
        Do("tap ملاحظة");
        Assert.True(host.WaitFor(() => host.CurrentPage is NewObsNotePage));
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is EnClassePage && Run(ObsNote.GetDataAsync).Count == 2));
        Assert.All(Run(ObsNote.GetDataAsync), note => Assert.Equal("العلوم", note.matiere));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void PupilAbsencesAreListedAddedAndEdited()
    {
        Start();
        var school = School();
        // An absence stored with no remark. It is then opened from the list by the pupil's name
        // and edited.
        Run(new AbsenceEleve { idEleve = school.Samir.Id }.InsertAsync);
        Do("tap غيابات التلاميذ");
        Do("tap بوعلام سمير");
        Assert.True(host.WaitFor(() => host.Dump().Contains("Picker = بوعلام سمير")));
        Do("fill ملاحظات / سبب الغياب=مرض");
        Do("tap حفظ الغياب");
        Assert.True(host.WaitFor(() => host.CurrentPage is EleveAbsencesPage));
        // A new absence without a pupil is refused. The pupil picker is filled only after the
        // class is chosen.
        Do("tap إضافة غياب");
        Do("tap حفظ الغياب");
        Shows("يرجى اختيار التلميذ أولاً");
        Do("answer موافق");
        Do("fill القسم *=" + school.Classe.Text);
        Do("fill التلميذ *=زروقي ليلى");
        Do("tap حفظ الغياب");
        Assert.True(host.WaitFor(() => host.CurrentPage is EleveAbsencesPage && host.Dump().Contains("زروقي ليلى")));
        // Two rows: the edit changed Samir's absence in place, and Leila's absence is new.
        var absences = Run(AbsenceEleve.GetDataAsync);
        Assert.Equal(2, absences.Count);
        Assert.Equal("مرض", absences.Single(a => a.idEleve == school.Samir.Id).observations);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void JournalItemsAreAddedEditedAndPrintedEachSessionOnItsWeekday()
    {
        Start();
        var school = School();
        // Sunday's second hour and Tuesday's third (the timetable's days: Sunday = 1).
        Run(new Emploie { idclace = school.Classe.Id, jour = 1, heure = 2 }.InsertAsync);
        Run(new Emploie { idclace = school.Classe.Id, jour = 3, heure = 3 }.InsertAsync);
        Do("tap الدفتر اليومي");
        Do("tap إضافة نشاط");
        // Saving an item with an empty title is refused.
        Do("tap 💾 حفظ النشاط");
        Shows("يرجى كتابة عنوان النشاط");
        Do("answer موافق");
        Do("fill أدخل عنوان النشاط=ندوة تربوية");
        // The first item gets the class, so its list line is prefixed with the class's LongText in
        // brackets. The second item has no class and no prefix.
        Do($"fill اختر القسم إن وجد={school.Classe.LongText}");
        Do("tap 💾 حفظ النشاط");
        Shows($"[{school.Classe.LongText}] نشاط: ندوة تربوية");
        Do("tap إضافة نشاط");
        Do("fill أدخل عنوان النشاط=استدراك");
        Do("tap 💾 حفظ النشاط");
        Shows("نشاط: استدراك");
        // Tapping an item offers a choice. Editing opens the form filled with the item's title.
        Do("tap نشاط: ندوة تربوية");
        Do("answer تعديل");
        Shows("Entry \"ندوة تربوية\"");
        // The edited item keeps its class.
        Shows($"= {school.Classe.LongText}");
        Do("fill أدخل عنوان النشاط=ندوة جهوية");
        Do("tap 💾 حفظ النشاط");
        // After the edit both items are listed and only two rows are stored, so the edit replaced
        // the item rather than adding one.
        Assert.True(host.WaitFor(() => host.Dump() is var list && list.Contains($"[{school.Classe.LongText}] نشاط: ندوة جهوية") && list.Contains("نشاط: استدراك")));
        Assert.Equal(2, Run(CahierJournalItem.GetDataAsync).Count);
        // Printing for next week lists each session under its weekday. The pattern [^📅]* stops at
        // the next day heading, so the Sunday second hour must show 09:00 - 10:00 under Sunday,
        // and the Tuesday third hour must show 10:00 - 11:00 under Tuesday.
        Do("tap طباعة");
        Do("answer الأسبوع القادم");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage));
        var printed = host.Dump();
        // The class appears in print under its level-and-number label.
        Assert.Contains("السنة الأولى - القسم 1", printed);
        Assert.Matches("📅 الأحد[^📅]*09:00 - 10:00", printed);
        Assert.Matches("📅 الثلاثاء[^📅]*10:00 - 11:00", printed);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AnnualPlanWeeksAreAddedEditedPrintedAndKeptBySavingTheGeneratedPlan()
    {
        Start();
        Do("tap التوزيع السنوي");
        // Printing with no weeks stored is refused with a message.
        Do("tap طباعة");
        Shows("لا توجد بيانات للتوزيع السنوي لطباعتها");
        Do("answer موافق");
        Do("tap إضافة");
        Do("fill الميدان=الأعداد والحساب");
        Do("fill المقطع=المقطع 1");
        Do("tap حفظ");
        Shows("الميدان: الأعداد والحساب");
        Do("tap إضافة");
        Shows("Entry \"2\" (الأسبوع)");
        Do("fill الميدان=الهندسة");
        Do("tap حفظ");
        Shows("الميدان: الهندسة");
        // Tapping a week opens it for editing. Changing its section updates that same row.
        Do("tap الأسبوع 1");
        Do("fill المقطع=المقطع الأول");
        Do("tap حفظ");
        Shows("المقطع: المقطع الأول");
        // The generation page shows the stored weeks; saving them (no answer asked of the assistant) keeps both.
        Do("tap توليد");
        Assert.True(host.WaitFor(() => host.CurrentPage is GeneratePlanAnnuelPage && host.Dump().Contains("الميدان: الهندسة")));
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is not GeneratePlanAnnuelPage));
        Shows("الميدان: الهندسة");
        // Exactly weeks 1 and 2 remain after the generated plan is saved, so saving neither
        // duplicated nor dropped them.
        Assert.Equal([1, 2], Run(PlanAnnuel.GetDataAsync).Select(p => p.semaine).Order());
        Do("tap طباعة");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage));
        // The printout lists both weeks in order, with the edited section on week 1.
        Assert.Matches("الأسبوع 1 الميدان: الأعداد والحساب المقطع: المقطع الأول.*الأسبوع 2 الميدان: الهندسة", host.Dump());
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ExamsAreSavedViewedEditedPrintedAndDeleted()
    {
        Start();
        Do("tap التقويمات");
        Do("tap إضافة تقويم");
        // The first exam keeps the default date and is listed under the subject label.
        Do("fill الموضوع=احسب 2+3");
        Do("tap حفظ");
        Shows("الرياضيات");
        Do("tap إضافة تقويم");
        // The second exam is dated a week ahead, so the newest-first list puts it on top.
        Do($"fill التاريخ={DateTime.Today.AddDays(7):yyyy-MM-dd}");
        Do("fill الموضوع=فرض الكسور");
        Do("tap حفظ");
        // Splitting the dump on the subject label gives three parts, which means two rows show it.
        Assert.True(host.WaitFor(() => host.Dump().Split("الرياضيات").Length == 3));
        // Newest first: the second row is the exam of today.
        Do("tap الرياضيات #2");
        Shows("احسب 2+3");
        Do("tap تعديل التقويم");
        Assert.True(host.WaitFor(() => host.CurrentPage is EditExamPage && host.Dump().Contains("احسب 2+3")));
        // The new duration must appear on the exam view once the edit is saved.
        Do("fill المدة=45");
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is ExamViewPage && host.Dump().Contains("45 دقيقة")));
        Do("tap طباعة التقويم");
        Assert.True(host.WaitFor(() => host.CurrentPage is PrintPage && host.Dump().Contains("احسب 2+3")));
        Do("back");
        // Deleting asks first. After confirming, the view closes and only the later exam is left,
        // both on screen and in the store.
        Do("tap حذف التقويم");
        Do("answer حذف");
        Assert.True(host.WaitFor(() => host.CurrentPage is not ExamViewPage && host.Dump().Split("الرياضيات").Length == 2));
        Assert.Equal("فرض الكسور", Assert.Single(Run(Exam.GetDataAsync)).examContent);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ExamGenerationPreselectsTheLessonsFinishedThisTerm()
    {
        Start();
        var school = School();
        // The first lesson is finished now, inside the current term. The second is finished a day
        // before the term's start, so it falls in an earlier term.
        Run(new CoursFini { idcours = school.First.Id, idclasse = school.Classe.Id, date = DateTime.Now }.InsertAsync);
        Run(new CoursFini { idcours = school.Second.Id, idclasse = school.Classe.Id, date = Tools.AnneeEnCours.ActualStartTrim.AddDays(-1) }.InsertAsync);
        Do("tap التقويمات");
        Do("tap إضافة تقويم");
        Do("fill الموضوع=احسب 2+3");
        Do("tap توليد بالذكاء الاصطناعي");
        // Both lessons are listed, but only the one finished this term is ticked.
        Assert.True(host.WaitFor(() => host.CurrentPage is GenerateExamPage && host.Dump().Contains("الكسور")));
        var screen = host.Dump();
        // ReplaceLineEndings makes the check independent of platform line endings. In the dump
        // each checkbox line is directly followed by its lesson's label.
        Assert.Contains("CheckBox = checked\n    Label \"الأعداد الطبيعية\"", screen.ReplaceLineEndings("\n"));
        Assert.Contains("CheckBox = unchecked\n    Label \"الكسور\"", screen.ReplaceLineEndings("\n"));
        // Unticking the only ticked lesson leaves none selected, so generation is refused.
        Do("tap الأعداد الطبيعية");
        Do("tap توليد");
        Shows("الرجاء اختيار درس واحد على الأقل");
        // Back from the generation page, the exam being written is kept.
        Do("answer موافق");
        Do("back");
        Assert.True(host.WaitFor(() => host.CurrentPage is EditExamPage && host.Dump().Contains("احسب 2+3")));
        Assert.Empty(host.Errors);
    }
}
