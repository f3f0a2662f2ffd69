using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Obvolix.Tests;

/// <summary>
/// The server stand-in's content and AI endpoints, through the app's screens: AI chat (job 31), lesson resources
/// (job 29), print templates and subscription (job 32), and the AI paths of jobs 7, 19, 20, 23, 27 and 28 up to
/// their save step.
/// </summary>
public class AiServerTests : AppTestHost
{
    /// <summary>
    /// Kept so a test can reach the server's services, as the resources test does to add a
    /// subscriber while the app is running.
    /// </summary>
    readonly WebApplication server;

    public AiServerTests()
    {
        server = StartServer();
        // Each command is followed by a 200 ms pause, because several tests read the database
        // right after a tap that saves.
        settle = 200;
    }

    /// <summary>
    /// Resolves a sample image in the samples folder beside the test binaries.
    /// </summary>
    static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "samples", name);

    /// <summary>A copy of an app set up (a school year, mathematics taught), started, signed in as amina, at home.</summary>
    void Start()
    {
        // The copy keeps one test's writes away from the others, while SetUp.Value builds the
        // shared folder only once, on first use.
        StartAtHome(CopyOf(SetUp.Value));
        SignIn();
    }

    /// <summary>A class 1م1 of two pupils and two lessons of its level, as the classes and lessons pages store them.</summary>
    (Classe Classe, Cours Lesson) School()
    {
        // Level 1, number 1: the class that the home page titles السنة الأولى - القسم 1 and the
        // chat and photo tests rely on.
        var classe = new Classe { Niveau = 1, Num = 1 };
        Run(classe.InsertAsync);
        Run(new Eleve { Nom = "بوعلام", Prenom = "سمير", idClasse = classe.Id }.InsertAsync);
        Run(new Eleve { Nom = "زروقي", Prenom = "ليلى", idClasse = classe.Id }.InsertAsync);
        var lesson = new Cours { titre = "الأعداد الطبيعية والأعداد العشرية", num = 1, objectif = "مقارنة الأعداد العشرية" };
        Run(lesson.InsertAsync);
        // The exam test later expects this step's text in the generated exam and the lesson's
        // objectif in its solution.
        Run(new DetailCours { idcours = lesson.Id, titre = "بناء التعلمات", detail = "الجزء الصحيح والجزء العشري" }.InsertAsync);
        Run(new Cours { titre = "الكسور", num = 2 }.InsertAsync);
        return (classe, lesson);
    }

    [Fact]
    public void AiChatAnswersFromTheRowsOfTheSelectItGetsBack()
    {
        Start();
        School();
        // Taps the toolbar icon by its glyph; the next line checks that it opened the chat page.
        Do("tap \uF2BD");
        Assert.True(host.WaitFor(() => host.CurrentPage is AIChatPage));
        var chat = (AIChatViewModel)host.Invoke(() => host.CurrentPage!.BindingContext);
        Do("tap \uF1D8");
        Assert.Single(host.Invoke(() => chat.ChatObjects.ToList()));  // nothing typed: nothing is sent
        Do("fill Entry=كم عدد التلاميذ؟");
        Do("tap \uF1D8");
        // The count 2 is the two pupils School() inserted, as returned by the select the chat gets
        // back.
        Shows("جواباً عن «كم عدد التلاميذ؟»: العدد: 2");
        Do("fill Entry=من هم التلاميذ؟");
        Do("tap \uF1D8");
        Shows("وجدت 2 سجلات");
        // The second pupil's row must appear with its column names, which shows that the rows
        // themselves, not only the count, reach the screen.
        Assert.Contains("Nom: زروقي، Prenom: ليلى", host.Dump());
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void LessonResourcesNeedASubscriptionThenListAndOpen()
    {
        Start();
        var (classe, _) = School();
        // Without a session today, the home page would not list the class to tap.
        AddSessionToday(classe);
        Do("tap السنة الأولى - القسم 1");
        Shows("الأعداد الطبيعية والأعداد العشرية");
        Do("tap الموارد");
        Shows("يجب أن تكون مشتركاً للوصول إلى الموارد التعليمية.");
        // The subscription is granted on the server after the first refusal, so the refresh asks
        // again and now gets the list.
        server.Services.GetRequiredService<ObvolixServer.Subscribers>().Add("amina");
        Do("tap تحديث");
        Shows("بطاقة الدرس: الأعداد العشرية");
        Assert.Contains("المنهاج: السنة الأولى متوسط", host.Dump());
        Assert.DoesNotContain("ورقة عمل", host.Dump());  // another lesson's resource
        Do("tap بطاقة الدرس: الأعداد العشرية");
        // The opened resource is stored under saved_cours_resources in the app data folder, named
        // by the server's file name.
        var saved = Path.Combine(FileSystem.AppDataDirectory, "saved_cours_resources", "nombres-decimaux.pdf");
        Assert.True(host.WaitFor(() => File.Exists(saved)));
        // A real PDF starts with the %PDF header, so this checks the saved content and not only
        // that a file exists.
        Assert.StartsWith("%PDF", File.ReadAllText(saved));
    }

    [Fact]
    public void PrintTemplatesListPreviewAndDefaultAndACodeIsRefused()
    {
        Start();
        Do("tap ⚙");
        Do("tap قوالب الطباعة (HTML)");
        Shows("التوزيع السنوي: بترويسة المؤسسة");
        Assert.Contains("مذكرة درس: النموذج الرسمي", host.Dump());
        Do("tap التوزيع السنوي: بترويسة المؤسسة");
        Shows("إمضاء المدير");
        Do("tap Set as default");
        Do("answer موافق");
        // Choosing the template as default stores both its id, 4, and its HTML, which keeps the
        // {{rows}} placeholder for the plan rows.
        Assert.Equal(4, Preferences.Get("SelectedPlanAnnuelTemplateId", 0));
        Assert.Contains("{{rows}}", Preferences.Get("SelectedPlanAnnuelTemplateHtml", ""));
        Do("back");
        Do("tap الاشتراك والترقية");
        // Redeem with an empty entry is refused before anything is sent.
        Do("tap Redeem");
        Shows("يرجى إدخال رمز التفعيل أولاً.");
        Do("answer حسناً");
        Do("fill Entry=OBV-2026-PRO");
        Do("tap Redeem");
        Shows("رمز التفعيل غير صالح.");
        Assert.Contains("حساب مجاني (FREE)", host.Dump());
        // The refused code leaves the stored profile without a subscription type.
        Assert.Null(Run(BaseModel<UserProfile>.GetDataAsync).Single().SubscriptionType);
    }

    [Fact]
    public void PupilsReadFromAPhotoOfTheListAreAddedToTheClass()
    {
        Start();
        var (classe, _) = School();
        Do("tap قوائم التلاميذ");
        Do("tap من صورة القائمة");
        // The photo picker is answered with the sample's path; the wait is 90 seconds because the
        // image is read through the server.
        Do("answer " + Sample("pupils.png"));
        Shows("تمت إضافة 3 تلميذ", 90);
        var pupils = Run(() => BaseModel<Eleve>.WhereAsync(e => e.idClasse == classe.Id));
        var amina = pupils.Single(e => e.Nom == "بن علي");
        Assert.Equal(("أمينة", Sexe.Femelle, new DateTime(2011, 3, 4)), (amina.Prenom, amina.Sexe, amina.DateNais));
        Assert.Equal(Sexe.Male, pupils.Single(e => e.Nom == "سعدي").Sexe);
        // Five pupils: the two School() stored plus the three read from the photo.
        Assert.Equal(5, pupils.Count);
    }

    [Fact]
    public void TimetableReadFromAPhotoIsSavedAndAMissingClassAdded()
    {
        Start();
        var (classe, _) = School();
        // With 1م2 present, 2م1 is the one class from the timetable that is missing, and answering
        // نعم creates it.
        Run(new Classe { Niveau = 1, Num = 2 }.InsertAsync);
        Do("tap جدول التوقيت");
        Do("tap من صورة");
        Do("answer " + Sample("timetable.png"));
        Shows("القسم '2م1' غير موجود", 90);
        Do("answer نعم");
        Shows("لقم تم التحميل");
        var sessions = Run(BaseModel<Emploie>.GetDataAsync);
        Assert.Equal(5, sessions.Count);
        // The first session must belong to 1م1 on day 1, hour 1, with groupe 0.
        Assert.Contains(sessions, s => (s.jour, s.heure, s.groupe, s.idclace) == (1, 1, 0, classe.Id));
        Assert.Contains(sessions, s => (s.jour, s.heure, s.groupe) == (3, 5, 2));
        // Exactly one class of level 2, number 1, so accepting the question did not add a
        // duplicate.
        Assert.Single(Run(() => BaseModel<Classe>.WhereAsync(c => c.Niveau == 2 && c.Num == 1)));
    }

    [Fact]
    public void RemarksAreGeneratedFromEachPupilsAverageAndSaved()
    {
        Start();
        var (classe, _) = School();
        var samir = Run(() => BaseModel<Eleve>.WhereAsync(e => e.Nom == "بوعلام")).Single();
        var mark = Run(() => BaseModel<Note>.WhereAsync(n => n.ideleve == samir.Id)).Single();  // made with the pupil
        (mark.MoyT1, mark.MoyT2, mark.MoyT3) = (17, 17, 17);
        Run(mark.UpdateItemAsync);
        Do("tap ⚙");
        Do("tap الملاحظات البيداغوجية");
        Do("tap توليد الملاحظات");
        Do("tap توليد");
        Shows("تم توليد التقديرات");
        Do("answer موافق");
        Do("tap حفظ");
        Shows("تم حفظ جميع التقديرات");
        var notes = Run(BaseModel<Note>.GetDataAsync);
        // Single requires exactly one filled term remark per pupil, so a remark written into
        // several terms, or none, fails.
        string? Remark(Note n) => new[] { n.ObsT1, n.ObsT2, n.ObsT3 }.Single(o => !string.IsNullOrEmpty(o));
        Assert.Equal("نتائج ممتازة، واصل", Remark(notes.Single(n => n.ideleve == samir.Id)));
        Assert.Equal("نتائج غير كافية، عليك بمضاعفة الجهد", Remark(notes.Single(n => n.ideleve != samir.Id)));
    }

    [Fact]
    public void LessonsAreDownloadedAndOneIsRevisedByTheAssistant()
    {
        Start();
        Do("tap الدروس");
        Do("tap تحميل الدروس");
        Do("tap إعادة جلب");
        Shows("المستقيمات المتعامدة والمتوازية");
        Do("tap حفظ جميع الدروس");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage));
        var lessons = Run(BaseModel<Cours>.GetDataAsync);
        // The download brings three lessons numbered 1 to 3, and their eight detail steps in all.
        Assert.Equal([1, 2, 3], lessons.Select(c => c.num).Order());
        Assert.Equal(8, Run(BaseModel<DetailCours>.GetDataAsync).Count);
        Do("tap إضافة درس");
        Do("fill العنوان=الكسور");
        Do("tap تحسين بالذكاء الاصطناعي");
        // A revision with no instruction is refused, and the alert must be dismissed before going
        // on.
        Shows("يرجى كتابة تعليمات التعديل أولاً");
        Do("answer موافق");
        Do("fill طلب للذكاء الاصطناعي=تمرين عن تبسيط الكسور");
        Do("tap تحسين بالذكاء الاصطناعي");
        Shows("تمرين عن تبسيط الكسور");
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is CoursPage));
        var revised = Run(() => BaseModel<Cours>.WhereAsync(c => c.titre == "الكسور")).Single();
        var steps = Run(() => BaseModel<DetailCours>.WhereAsync(d => d.idcours == revised.Id));
        // The revised lesson is saved with four steps, one of them holding the requested exercise.
        Assert.Equal(4, steps.Count);
        Assert.Contains(steps, d => d.detail == "تمرين عن تبسيط الكسور");
    }

    [Fact]
    public void AnnualPlanIsGeneratedAfterTheAssistantsQuestionAndSaved()
    {
        Start();
        School();
        Do("tap التوزيع السنوي");
        Do("tap توليد");
        Do("tap توليد");
        Shows("كم أسبوعاً يشمل التوزيع السنوي لمادة الرياضيات؟");
        // The assistant's question on weeks is answered with 4 in the free answer, so the plan
        // covers weeks 1 to 4.
        Do("fill إجابة أخرى=4");
        Do("tap متابعة");
        Shows("الأسبوع 4");
        Do("tap حفظ");
        // Saving is awaited by polling, since the four rows are written after the tap returns.
        Assert.True(host.WaitFor(() => Run(BaseModel<PlanAnnuel>.GetDataAsync).Count == 4));
        var plan = Run(BaseModel<PlanAnnuel>.GetDataAsync).OrderBy(p => p.semaine).ToList();
        Assert.Equal([1, 2, 3, 4], plan.Select(p => p.semaine));
        Assert.Contains(plan[0].Activites, a => a.value == "الأعداد الطبيعية والأعداد العشرية");
        Assert.Contains(plan[3].Activites, a => a.value == "المستقيمات المتعامدة والمتوازية");  // the server's lessons of the level
    }

    [Fact]
    public void ExamIsGeneratedFromTheChosenLessonsAndSaved()
    {
        Start();
        School();
        Do("tap التقويمات");
        Do("tap إضافة تقويم");
        Do("tap توليد بالذكاء الاصطناعي");
        Do("tap توليد");
        // Generating with no lesson chosen is refused; the lesson is tapped next to choose it.
        Shows("الرجاء اختيار درس واحد على الأقل.");
        Do("answer موافق");
        Do("tap الأعداد الطبيعية والأعداد العشرية");
        Do("tap توليد");
        // The difficulty question is answered, and the preview must then name that level.
        Do("fill ما مستوى صعوبة الاختبار في مادة الرياضيات؟=صعب");
        Do("tap متابعة");
        Shows("مستوى صعب");
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => Run(BaseModel<Exam>.GetDataAsync).Count == 1));
        var exam = Run(BaseModel<Exam>.GetDataAsync).Single();
        Assert.Contains("الجزء الصحيح والجزء العشري", exam.examContent);
        // The exam content must total 20 points, as the generated text states it.
        Assert.Contains("20 نقاط", exam.examContent);
        Assert.Contains("مقارنة الأعداد العشرية", exam.examSolution);
    }
}
