using ClosedXML.Excel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Obvolix.Tests;

/// <summary>Home, classes, pupils, groups, import and seating plan (jobs 5-10), driven through the screens.</summary>
public class ClassesTests : AppTestHost
{
    /// <summary>"METHOD path length" of each request the server got.</summary>
    readonly List<string> requests = [];
    /// <summary>While set, the server holds each push until it is completed.</summary>
    TaskCompletionSource? pushGate;

    public ClassesTests()
    {
        var server = ObvolixServer.Server.Create("http://127.0.0.1:0");
        server.Use(async (context, next) =>
        {
            lock (requests) requests.Add($"{context.Request.Method} {context.Request.Path} {context.Request.ContentLength}");
            if (context.Request.Path == "/api/sync/push/" && pushGate is { } gate) await gate.Task;
            await next(context);
        });
        StartServer(server);
    }

    /// <summary>
    /// Starts the app in a new data folder set up as the wizard leaves it (a school year, mathematics), with
    /// what <paramref name="data"/> stores, and waits for the home page.
    /// </summary>
    void Start(Func<Task>? data = null) => StartAtHome(SetUpDataDir(async () =>
    {
        await TeachMathematics();
        if (data != null) await data();
    }));

    static async Task<Classe> NewClasse(int niveau, int num, params (string Nom, Sexe Sexe, int Groupe)[] eleves)
    {
        var classe = new Classe { Niveau = niveau, Num = num };
        await classe.InsertAsync();
        foreach (var (nom, sexe, groupe) in eleves)
            await new Eleve { Nom = nom, Prenom = "x", Sexe = sexe, Groupe = groupe, idClasse = classe.Id }.InsertAsync();
        return classe;
    }

    List<Eleve> Eleves() => Run(BaseModel<Eleve>.GetDataAsync).OrderBy(e => e.Nom).ToList();

    /// <summary>The ministry platform's pupil list: one sheet per class, a title row, then the header and the pupils.</summary>
    static string MinistryFile(params (string Classe, string[][] Eleves)[] sheets)
    {
        var path = NewDataDir() + ".xlsx";
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var book = new XLWorkbook();
        foreach (var (classe, eleves) in sheets)
        {
            var sheet = book.AddWorksheet(classe);
            sheet.Cell(1, 1).Value = "قائمة التلاميذ";
            string[][] rows = [["رقم التعريف", "اللقب", "الاسم", "تاريخ الميلاد", "الجنس"], .. eleves];
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.Cell(r + 3, c + 1).Value = rows[r][c];
        }
        book.SaveAs(path);
        return path;
    }

    [Fact]
    public void HomeOpensEachPageOfItsButtons()
    {
        Start();
        var buttons = host.Dump().Split('\n').Where(l => l.StartsWith("  Button \"")).Select(l => l.Split('"')[1]).ToList();
        Assert.True(buttons.Count > 20);
        var opened = new HashSet<Type>();
        foreach (var button in buttons)
        {
            Do("tap " + button);
            Assert.True(host.WaitFor(() => host.CurrentPage is not AboutPage, 15), $"\"{button}\" opens nothing");
            opened.Add(host.CurrentPage!.GetType() == typeof(ContentPage) ? ((ContentPage)host.CurrentPage).Content.GetType() : host.CurrentPage.GetType());
            Do("back");
            Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage, 15), $"no way back from \"{button}\"");
        }
        Assert.Equal(buttons.Count - 1, opened.Count); // two buttons open the pupil lists, with other titles
        Assert.Contains(typeof(EnClassePage), opened);
    }

    [Fact]
    public void ClassesAreAddedEditedAndOpenTheirPupilsAndGroups()
    {
        // The wizard's choice of a primary school, as it stores it.
        Start(async () =>
        {
            await App.Database.SeedEducationDataAsync();
            var school = await Etablissement.FindAsync(e => e.cycle_code == 1);
            await Settings.SetInfoAsync(Settings.InfoType.Etablissement, school.Id.ToString());
        });
        Do("tap الأقسام", "ClassesPage");
        Do("tap Ajouter", "NewClassePage");
        Do("fill إختر المستوى=الأولى", "= السنة الأولى");
        Do("fill رقم القسم=1");
        Do("tap حفظ", "1م1");
        Do("tap Ajouter", "NewClassePage");
        Do("fill إختر المستوى=الثانية", "= السنة الثانية");
        Do("fill رقم القسم=3");
        Do("tap حفظ", "2م3");
        // The same class twice is refused.
        Do("tap Ajouter", "NewClassePage");
        Do("fill رقم القسم=1");
        Do("tap حفظ", "هذا القسم موجود مسبقاً");
        Do("answer موافق");
        Do("tap إلغاء", "ClassesPage");
        Assert.Equal(2, Run(BaseModel<Classe>.GetDataAsync).Count);

        // The card offers the class's actions; its rows open the pupils of the class or of a group.
        Do("tap 1م1", "اختر إجراء");
        Do("answer تلاميذ الفوج 2", "ClasseElevePage [1م1 - الفوج 2]");
        Do("back", "ClassesPage");
        Do("tap 1م1", "اختر إجراء");
        Do("answer دفتر النصوص", "[دفتر النصوص]");
        Do("back", "ClassesPage");
        Do("tap Élèves : 0 #2", "ClasseElevePage [2م3]");
        Do("back", "ClassesPage");
        Do("tap Groupe 1 : 0 #2", "ClasseElevePage [2م3 - الفوج 1]");
        Do("back", "ClassesPage");
        Do("tap Modifier #2", "= السنة الثانية");
        Do("fill رقم القسم=4");
        Do("tap حفظ", "2م4");
        Assert.Equal(["1م1", "2م4"], Run(BaseModel<Classe>.GetDataAsync).Select(c => c.Text).Order());
        // A primary school teaches five levels.
        Do("tap Ajouter", "NewClassePage");
        Do("fill إختر المستوى=الخامسة", "= السنة الخامسة");
    }

    [Fact]
    public void PupilListsByClassAndGroupMoveBetweenGroupsAndOpenThePupil()
    {
        Start(async () =>
        {
            await NewClasse(1, 1, ("سعدي", Sexe.Male, 1), ("عمراني", Sexe.Femelle, 2), ("بوزيد", Sexe.Male, 2));
            await NewClasse(2, 1, ("حداد", Sexe.Femelle, 1));
        });
        Do("tap قوائم التلاميذ", "ClasseElevePage");
        Do("fill القسم=2م1", "حداد");
        Do("fill القسم=1م1", "عمراني");
        Assert.Matches("بوزيد.*\\n.*\\n.*سعدي.*\\n.*\\n.*عمراني", host.Dump()); // in name order
        Do("tap عمراني", "NotePage [نقاط التلميذ : عمراني x]");
        Do("back", "ClasseElevePage");
        Do("back", "AboutPage");

        // A tap moves a pupil to the other group; the group's list shows the move.
        Do("tap تجميع التلاميذ", "GrouperElevesPage");
        Do("fill القسم=1م1", "سعدي");
        Do("tap سعدي");
        Assert.True(host.WaitFor(() => Eleves().Single(e => e.Nom == "سعدي").Groupe == 2));
        Do("tap عمراني");
        Assert.True(host.WaitFor(() => Eleves().Single(e => e.Nom == "عمراني").Groupe == 1));
        Do("back", "AboutPage");
        Do("tap الأقسام", "Groupe 2 : 2");
        Do("tap Groupe 2 : 2", "[1م1 - الفوج 2]");
        Assert.Contains("سعدي", host.Dump());
        Assert.DoesNotContain("عمراني", host.Dump());
    }

    [Fact]
    public void PupilsFromAPhotoNeedSigningInThenSendThePhotoToTheServer()
    {
        Start(async () => await NewClasse(1, 1));
        var photo = Path.Combine(host.DataDir, "list.png");
        File.WriteAllBytes(photo, new byte[300]);
        Do("tap قوائم التلاميذ", "1م1");
        Do("tap من صورة القائمة", "تسجيل الدخول");
        Do("back", "ClasseElevePage");

        SignIn();
        Do("tap من صورة القائمة", "photo picker");
        Do("answer " + photo, "? alert");
        lock (requests) Assert.Contains("POST /api/ai/ask-image-eleves/", string.Join("\n", requests));
    }

    [Fact]
    public void PupilsAreAddedToEitherGroupAndEditedInTheirClass()
    {
        Start(async () => { await NewClasse(1, 1); await NewClasse(1, 2); });
        Do("tap قوائم التلاميذ", "1م1");
        Do("fill القسم=1م2", "ClasseElevePage [1م2]");
        foreach (var (nom, choices) in new[] { ("بلقاسم", new[] { "ذكر", "الفوج 1" }), ("زروقي", new[] { "أنثى", "الفوج 2" }) })
        {
            Do("tap إضافة تلميذ", "NewElevePage");
            Do("fill اللقب=" + nom);
            Do("fill الاسم=سارة");
            Do("fill تاريخ الميلاد=2013-04-02");
            foreach (var choice in choices) Do("tap " + choice);
            Do("tap حفظ", "ClasseElevePage");
        }
        var eleves = Eleves();
        Assert.Equal([("بلقاسم", Sexe.Male, 1), ("زروقي", Sexe.Femelle, 2)], eleves.Select(e => (e.Nom, e.Sexe, e.Groupe)));
        Assert.All(eleves, e => Assert.Equal((new DateTime(2013, 4, 2), "1م2"), (e.DateNais, e.Classe.Text)));

        // Editing shows the pupil's class and saves the change.
        Do("tap زروقي", "NotePage");
        Do("tap Enregistrer", "= 1م2 {");
        Do("tap الفوج 1");
        Do("fill الاسم=مريم");
        Do("tap حفظ", "زروقي مريم");
        Assert.Equal(("مريم", 1), Eleves().Select(e => (e.Prenom, e.Groupe)).Last());
    }

    /// <summary>Settings, "تحميل المعلومات", the file picked (none: cancelled), then the alert that tells the count.</summary>
    void Import(string? file, string alert)
    {
        if (host.CurrentPage is not NewSettingsPage) Do("tap ⚙", "تحميل المعلومات");
        Do("tap تحميل المعلومات", "file picker");
        Do("answer " + file, alert);
        Do("answer موافق");
    }

    [Fact]
    public void ImportFromTheMinistryFileAddsClassesPupilsAndSeatsThenUpdatesThem()
    {
        Start();
        Import(null, "لم يتم تحميل أي تلميذ");
        string[][] first = [["100", "سعدي", "علي", "2013-05-01", "ذكر"], ["101", "عمراني", "ليلى", "02/03/2012", "أنثى"]];
        var file = MinistryFile(("1م1", first), ("2م2", [["200", "حداد", "سليم", "", "ذكر"]]), ("ملاحظات", []));
        Import(file, "تم تحميل 3 تلميذ");
        var eleves = Eleves();
        Assert.Equal(["2م2", "1م1", "1م1"], eleves.Select(e => e.Classe.Text));
        Assert.Equal([("100", Sexe.Male, new DateTime(2013, 5, 1)), ("101", Sexe.Femelle, new DateTime(2012, 3, 2))],
            eleves.Skip(1).Select(e => (e.NumInsNat, e.Sexe, e.DateNais)));
        // Two to a desk, in name order.
        Assert.Equal([(0, 0, 0), (0, 0, 0), (0, 0, 1)], eleves.Select(e => (e.row, e.column, e.rightsit)));

        // A pupil already in the class (same number) is updated, not added twice.
        first[1][2] = "ليلى أمينة";
        Import(MinistryFile(("1م1", first)), "تم تحميل 2 تلميذ");
        Assert.Equal(["حداد سليم", "سعدي علي", "عمراني ليلى أمينة"], Eleves().Select(e => e.NomPrenom));
        Assert.Equal(2, Run(BaseModel<Classe>.GetDataAsync).Count);
    }

    [Fact]
    public void ImportWhileSignedInKeepsEveryPupilAndSeatThroughTheSyncs()
    {
        Start();
        SignIn();
        var rows = Enumerable.Range(0, 15).Select(i => new[] { $"{300 + i}", $"لقب{i:D2}", "اسم", "2013-01-01", i % 2 == 0 ? "ذكر" : "أنثى" }).ToArray();
        Import(MinistryFile(("3م1", rows[..8]), ("3م2", rows[8..])), "تم تحميل 15 تلميذ");
        WaitForSyncs();
        Assert.True(Run(() => SyncService.Instance.SyncDataAsync()));
        var eleves = Eleves();
        Assert.Equal(15, eleves.Count);
        Assert.All(eleves, e => Assert.Equal(SyncStatus.Synced, e.SyncStatus));
        foreach (var classe in eleves.GroupBy(e => e.idClasse))
            Assert.Equal(classe.Select((_, i) => (i / 2 / 3, i / 2 % 3, i % 2)), classe.Select(e => (e.row, e.column, e.rightsit)));
    }

    [Fact]
    public void ASyncKeepsALocalChangeItHasNotPushed()
    {
        Start();
        var eleve = new Eleve { Nom = "سعدي" };
        SignIn();
        Run(() => App.Database.InsertItemAsync(eleve)); // with no mark row, which would start a sync

        // The pupil moves while its row is on the way: the pull that follows brings back the row as sent.
        lock (requests) requests.Clear();
        pushGate = new();
        var sync = host.Invoke(() => SyncService.Instance.SyncDataAsync());
        Assert.True(host.WaitFor(() => { lock (requests) return requests.Any(r => r.StartsWith("POST /api/sync/push/")); }));
        eleve.row = 2;
        Run(eleve.UpdateItemAsync);
        pushGate.SetResult();
        Assert.True(host.WaitFor(() => sync.IsCompleted && !SyncService.Instance.IsSyncing));
        Assert.Equal((2, SyncStatus.Created), Eleves().Select(e => (e.row, e.SyncStatus)).Single());
        Assert.True(Run(() => SyncService.Instance.SyncDataAsync()));
        Assert.Equal((2, SyncStatus.Synced), Eleves().Select(e => (e.row, e.SyncStatus)).Single());

        // Marking rows as pushed leaves a row changed since it was read; a pulled row replaces a synced one only.
        var (read, changed) = (Eleves().Single(), Eleves().Single());
        changed.column = 1;
        Run(changed.UpdateItemAsync);
        host.Invoke(() => App.Database.MarkItemsAsSyncedAsync([read])).Wait();
        Assert.Equal((1, SyncStatus.Updated), Eleves().Select(e => (e.column, e.SyncStatus)).Single());
        host.Invoke(() => App.Database.SaveServerDataAsync([read])).Wait();
        Assert.Equal(1, Eleves().Single().column);
        Assert.True(Run(() => SyncService.Instance.SyncDataAsync()));
        host.Invoke(() => App.Database.SaveServerDataAsync([read])).Wait();
        Assert.Equal((0, SyncStatus.Synced), Eleves().Select(e => (e.column, e.SyncStatus)).Single());
    }

    [Fact]
    public void SeatingPlanShowsTheClassSeatsAndMovesPupilsByTaps()
    {
        Start(async () =>
        {
            await NewClasse(1, 1, ("أمين", Sexe.Male, 1), ("بشرى", Sexe.Femelle, 1), ("جمال", Sexe.Male, 2));
            await NewClasse(1, 2, ("دليلة", Sexe.Femelle, 1));
            await ImportElevesServices.UpdateStudentDisplayPositions();
            await NewClasse(1, 3, ("كمال", Sexe.Male, 1), ("ليلى", Sexe.Femelle, 1), ("مراد", Sexe.Male, 2));
        });
        Do("tap مخطط القسم", "SiteElevesPage");
        Do("fill القسم=1م1", "جمال");
        Assert.DoesNotContain("دليلة", host.Dump());
        var colours = host.Invoke(() => host.CurrentPage!.GetVisualTreeDescendants().OfType<Border>()
            .Where(b => b.BindingContext is Seat { Student: not null }).ToDictionary(b => ((Seat)b.BindingContext).Student.Nom, b => b.BackgroundColor));
        Assert.Equal([Colors.LightBlue, Colors.LightPink, Colors.LightBlue], new[] { "أمين", "بشرى", "جمال" }.Select(n => colours[n]));
        (int, int, int) Seat(string nom) => Eleves().Where(e => e.Nom == nom).Select(e => (e.row, e.column, e.rightsit)).Single();
        Assert.Equal([(0, 0, 0), (0, 0, 1), (0, 1, 0)], new[] { "أمين", "بشرى", "جمال" }.Select(Seat));

        // An empty seat tapped first selects nothing; then two pupils swap seats, and one moves to an empty seat.
        Do("tap — #1");
        Assert.DoesNotContain("= checked", host.Dump());
        Do("tap أمين", "= checked");
        Do("tap جمال");
        Assert.True(host.WaitFor(() => Seat("أمين") == (0, 1, 0) && Seat("جمال") == (0, 0, 0)));
        Assert.True(host.WaitFor(() => host.CurrentPage!.BindingContext is SiteViewModel { IsBusy: false })); // the seats shown again
        Do("tap بشرى", "= checked");
        Do("tap — #1");
        Assert.True(host.WaitFor(() => Seat("بشرى") == (1, 0, 1)));
        Assert.Equal([(0, 1, 0), (0, 0, 0)], new[] { "أمين", "جمال" }.Select(Seat));

        // Pupils with no seat yet all share the first one: each gets a free seat, and the plan shows them all.
        Do("fill القسم=1م3", "كمال", "ليلى", "مراد");
        Assert.Equal([(0, 0, 0), (0, 0, 1), (1, 0, 0)], new[] { "كمال", "ليلى", "مراد" }.Select(Seat));
    }
}
