/*
 * Drives the app's timetable, calendar-tab and school-year screens, starting each test from a copy
 * of one data folder that a lazy initializer prepares once with a school year, two classes and two
 * subjects. Outcomes are checked in two ways: by the texts the screens show, and by reading the
 * saved rows back through the models' GetDataAsync. The photo test alone starts its own minimal
 * web server to capture what the app uploads.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using SkiaSharp;

namespace Obvolix.Tests;

/// <summary>Timetable (job 20), calendar tabs (job 21) and school years (job 22), through the app's screens.</summary>
public class TimetableTests : AppTestHost
{
    /// <summary>A data folder set up once: a school year, classes 1م1 and 2م2, the first run done.</summary>
    static readonly Lazy<string> SetUpClasses = new(() => SetUpDataDir(async () =>
    {
        // Two classes on different levels give the session form's class field two choices for the
        // later steps to pick between.
        await new Classe { Niveau = 1, Num = 1 }.InsertAsync();
        await new Classe { Niveau = 2, Num = 2 }.InsertAsync();
        // The subjects are stored as one comma-separated value; the second is the subject the
        // edited session switches to below.
        await Settings.SetInfoAsync(Settings.InfoType.Matiere, "الرياضيات,الفيزياء");
    }));

    /// <summary>The app started on a copy of the set-up folder, at its home page.</summary>
    void Start() => StartAtHome(CopyOf(SetUpClasses.Value));

    [Fact]
    public void TimetableShowsEachSessionEditsDeletesAndPrintsEveryPeriod()
    {
        Start();
        Do("tap جدول التوقيت", "16:00 - 17:00");
        Do("tap 09:00 - 10:00 #2", "{1م1|2م2}");
        Do("fill القسم=1م1", "1م1");
        Do("fill الحجرة=B12", "B12");
        Do("tap ف1", "ف1\" = checked");
        Do("tap حفظ", "الفوج 1", "الحجرة B12");
        Do("tap 16:00 - 17:00 #3", "{1م1|2م2}");
        Do("fill القسم=2م2", "2م2");
        Do("tap حفظ", "طباعة", "2م2");

        Do("tap 1م1", "Entry \"B12\"", "= 1م1 {");
        Do("fill الحجرة=C7", "C7");
        Do("fill المادة=الفيزياء");
        Do("tap حفظ", "الحجرة C7", "!B12");
        // Reads the rows back from the database: exactly one session has room C7, and its subject
        // must be the second subject saved during set-up.
        Assert.Equal("الفيزياء", Run(Emploie.GetDataAsync).Single(e => e.salle == "C7").matiere);

        Do("tap طباعة", "طباعة جدول التوقيت");
        // The print page's content is a Grid holding exactly one WebView whose source is inline
        // HTML; Single and each cast throw if that layout changes, which fails the test.
        var html = host.Invoke(() => ((HtmlWebViewSource)((Grid)((PrintPage)host.CurrentPage!).Content).Children.OfType<WebView>().Single().Source).Html);
        Assert.Contains("\"16:00 - 17:00\":{", html);
        Assert.Contains(JsonSerializer.Serialize("2م2").Trim('"'), html);
        Do("back", "جدول التوقيت");

        Do("tap حذف #2", "هل تؤكدون حذف الحصة");
        Do("answer حذف", "!2م2");
        // Two sessions were saved and one was deleted, so exactly one row must remain.
        Assert.Single(Run(Emploie.GetDataAsync));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void TimetableFromAPhotoSendsTheResizedPhotoToTheServer()
    {
        // Stays null unless the upload handler below runs; it then holds the longer side, in
        // pixels, of the image the app sent.
        long? received = null;
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        var server = builder.Build();
        // Port 0 lets the operating system pick a free port.
        server.Urls.Add("http://127.0.0.1:0");
        server.MapPost("/api/ai/ask-image/", async (HttpRequest request) =>
        {
            // Reads the multipart form's "image" file; if the app sent no such field, the
            // null-forgiving index throws, received stays null, and the assertion below fails.
            using var image = SKBitmap.Decode((await request.ReadFormAsync()).Files["image"]!.OpenReadStream());
            received = Math.Max(image.Width, image.Height);
            return Results.Json(Array.Empty<object>());
        });
        StartServer(server);
        var photo = NewDataDir() + ".png";
        // A 1500 x 800 bitmap is wider than it is tall, so its width is the side the upload must
        // shrink.
        using (var bitmap = new SKBitmap(1500, 800))
        using (var file = File.Create(photo))
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
        Start();
        Do("tap جدول التوقيت", "من صورة");
        Do("tap من صورة", "photo picker");
        Do("answer " + photo, "تم التحميل");
        // The longer side went from 1500 to 1024, so the app scaled the photo down before sending
        // it; at that ratio the shorter side would be about 800 * 1024 / 1500 ≈ 546.
        Assert.Equal(1024, received);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void CalendarTabsListAddEditAndDeleteAbsencesHolidaysAndExamPeriods()
    {
        Start();
        Do("go //EmploiePageTab", "إضافة غياب");
        Do("tap إضافة غياب", "سبب الغياب");
        Do("fill إبتداءا من=2026-12-20", "2026-12-20");
        Do("fill إلى غاية=2026-12-21", "2026-12-21");
        Do("fill سبب الغياب=مرض", "مرض");
        Do("tap حفظ", "إضافة غياب", "مرض");
        Do("tap مرض", "سبب الغياب");
        Do("fill سبب الغياب=تكوين", "تكوين");
        Do("tap حفظ", "إضافة غياب", "تكوين", "!مرض");
        Do("tap تكوين", "حذف");
        Do("tap حذف", "هل تؤكدون حذف الغياب");
        Do("answer حذف", "لا توجد غيابات");

        Do("tap العطل", "إضافة عطلة");
        Do("tap إضافة عطلة", "النهاية");
        Do("fill الاسم=عطلة الشتاء", "عطلة الشتاء");
        Do("fill البداية=2026-12-18", "2026-12-18");
        Do("fill النهاية=2027-01-04", "2027-01-04");
        Do("tap حفظ", "إضافة عطلة", "عطلة الشتاء");
        Do("tap عطلة الشتاء", "2027-01-04");
        Do("fill الاسم=عطلة الربيع", "عطلة الربيع");
        Do("tap حفظ", "إضافة عطلة", "عطلة الربيع", "!عطلة الشتاء");
        Do("tap عطلة الربيع", "2027-01-04");
        Do("tap حذف", "هل أنت متأكد");
        Do("answer نعم", "لا توجد عطل");

        Do("tap رزنامة الإختبارات", "إضافة");
        Do("tap إضافة", "تاريخ نهاية فترة الاختبارات");
        Do("fill الفصل الدراسي=2", "= 2 {");
        Do("fill تاريخ بداية فترة الاختبارات=2027-03-01", "2027-03-01");
        Do("fill تاريخ نهاية فترة الاختبارات=2027-03-10", "2027-03-10");
        Do("tap حفظ", "إضافة", "الفصل 2");
        Do("tap الفصل 2", "تعديل اختبار الفصل 2");
        Do("fill الفصل الدراسي=3", "= 3 {");
        Do("tap حفظ", "إضافة", "الفصل 3");
        Do("tap الفصل 3", "تعديل اختبار الفصل 3");
        Do("tap حذف", "هل أنت متأكد");
        Do("answer نعم", "!الفصل 3");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void SchoolYearsListAddAndSwitchTheCurrentYear()
    {
        Start();
        Do("tap ⚙", "الإعدادات");
        Do("tap السنة الدراسية", "إضافة سنة");
        Do("tap إضافة سنة", "تاريخ بداية الثالث");
        Do("fill تاريخ بداية الثلاثي الأول=2027-09-01", "2027-09-01");
        Do("fill تاريخ بداية الثاني=2028-01-02", "2028-01-02");
        Do("fill تاريخ بداية الثالث=2028-03-01", "2028-03-01");
        Do("tap حفظ", "إضافة سنة", "2027/2028");
        Do("tap 2027/2028", "2027/2028");
        Do("tap اعتماد السنة المختارة", "2027/2028");
        // Waits for the shared current-year setting itself, not only the screen, to hold the
        // chosen year's label.
        Assert.True(host.WaitFor(() => Tools.AnneeEnCours.StringValue == "2027/2028"));
        Do("back", "الإعدادات");
        Do("back", "السنة الدراسية 2027/2028");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void FormsRefuseASessionWithoutAClassAndPeriodsEndingBeforeTheyStart()
    {
        Start();
        Do("tap جدول التوقيت", "إضافة حصة");
        Do("tap 08:00 - 09:00", "رقم الحصة");
        Do("tap حفظ", "يرجى اختيار قسم");
        Do("answer موافق", "!يرجى اختيار قسم");
        // The refused save wrote no session row.
        Assert.Empty(Run(Emploie.GetDataAsync));
        Do("back", "إضافة حصة");
        Do("back", "الأرضية");

        Do("tap العطل", "إضافة عطلة");
        Do("tap إضافة عطلة", "النهاية");
        Do("fill الاسم=عطلة", "عطلة");
        Do("fill النهاية=2020-01-01", "2020-01-01");
        // An end date before the start leaves the save button disabled, so the command comes back
        // with the disabled message instead of saving.
        Assert.Equal("\"حفظ\" is disabled", host.Execute("tap حفظ"));
        Do("back", "إضافة عطلة");
        Do("back", "الأرضية");

        Do("tap رزنامة الاختبارات", "إضافة");
        Do("tap إضافة", "تاريخ نهاية فترة الاختبارات");
        Do("fill تاريخ نهاية فترة الاختبارات=2020-01-01", "2020-01-01");
        Assert.Equal("\"حفظ\" is disabled", host.Execute("tap حفظ"));
        // Neither form wrote a holiday or an exam period.
        Assert.Empty(Run(Vacance.GetDataAsync));
        Assert.Empty(Run(PlanAnnuelExam.GetDataAsync));
        Assert.Empty(host.Errors);
    }
}
