// A plain stand-in for the Obvolix AI service (/api/ai/ask/, /api/ai/get-questions/, /api/ai/ask-image/,
// /api/ai/ask-image-eleves/): no language model can be had here, and one would outgrow all its callers. Each answer
// is put together from what the request carries (its askType, question, pupils, lessons, plan and the teacher's
// answers), in the form its caller in the app reads. Photos are read with tesseract (Debian's tesseract-ocr and
// tesseract-ocr-ara): a pupil per line for /ask-image-eleves/, a timetable session per line for /ask-image/.
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ObvolixServer;

public record AiAnswer(string? Question, string? Answer);

public record AiRequest(string? AskType, JsonElement Context, string? UserPrompt, List<AiAnswer>? Answers);

public static class Assistant
{
    public static void Map(WebApplication app, Func<HttpRequest, string?> userOf, string data)
    {
        var refused = Results.Json(new { detail = "Invalid token." }, statusCode: 401);

        app.MapPost("/api/ai/get-questions/", (HttpRequest request, AiRequest body) =>
        {
            if (userOf(request) == null) return refused;
            var questions = Questions(body).Select((q, i) => new { id = i, question = q.Question, options = q.Options }).ToList();
            return Results.Json(new { has_questions = questions.Count > 0, questions });
        });

        app.MapPost("/api/ai/ask/", (HttpRequest request, AiRequest body) =>
        {
            if (userOf(request) == null) return refused;
            object? answer = body.AskType switch
            {
                "sql" => Sql(body.Context),
                "free_ask" or "ask_course" => Advice(body),
                "observations" => Observations(body.Context),
                "course_update" => CourseUpdate(body),
                "plan_annuel" => Plan(body, data),
                "exam" or "exam_update" => Exam(body),
                _ => null,
            };
            return answer == null ? Results.Json(new { error = $"نوع الطلب غير معروف: {body.AskType}" }, statusCode: 400) : Results.Json(answer);
        });

        app.MapPost("/api/ai/ask-image-eleves/", async (HttpRequest request) =>
            userOf(request) == null ? refused : await Photo(request, Pupil));

        app.MapPost("/api/ai/ask-image/", async (HttpRequest request) =>
            userOf(request) == null ? refused : await Photo(request, Session));
    }

    static string Text(JsonElement item, string name) =>
        item.ValueKind == JsonValueKind.Object && item.TryGetProperty(name, out var value)
            ? value.ValueKind == JsonValueKind.String ? value.GetString() ?? "" : value.ValueKind is JsonValueKind.Null ? "" : value.GetRawText()
            : "";

    static IEnumerable<JsonElement> List(JsonElement item, string name) =>
        item.ValueKind == JsonValueKind.Object && item.TryGetProperty(name, out var list) && list.ValueKind == JsonValueKind.Array ? list.EnumerateArray() : [];

    static string? Answer(AiRequest body, string question) =>
        body.Answers?.FirstOrDefault(a => a.Question?.Contains(question) == true)?.Answer;

    // ---- questions asked before a generation the teacher gave no instructions for ----

    const string Difficulty = "ما مستوى صعوبة الاختبار";
    const string Weeks = "كم أسبوعاً يشمل التوزيع السنوي";

    static IEnumerable<(string Question, string[] Options)> Questions(AiRequest body)
    {
        if (!string.IsNullOrWhiteSpace(body.UserPrompt)) yield break;
        var matiere = Text(body.Context, "matiere");
        if (body.AskType == "exam")
            yield return ($"{Difficulty} في مادة {matiere}؟", ["سهل", "متوسط", "صعب"]);
        if (body.AskType == "plan_annuel")
            yield return ($"{Weeks} لمادة {matiere}؟", ["28", "30", "32"]);
    }

    // ---- AI chat: a SELECT on the tables of the schema sent, then an answer from the rows it gave ----

    static readonly (string Word, string Table)[] TableWords =
    [
        ("تلميذ", "Eleve"), ("تلاميذ", "Eleve"), ("قسم", "Classe"), ("أقسام", "Classe"), ("اقسام", "Classe"),
        ("درس", "Cours"), ("دروس", "Cours"), ("نقط", "Note"), ("نقاط", "Note"), ("معدل", "Note"), ("علامات", "Note"),
        ("غياب", "Abscence"), ("حصص", "Emploie"), ("توقيت", "Emploie"), ("اختبار", "Exam"), ("عطل", "Vacance"),
    ];

    static object Sql(JsonElement context)
    {
        var question = Text(context, "user_question");
        // Each table of the schema with its columns, as sqlite_master keeps them: CREATE TABLE "T" ("C" type, ...)
        var tables = Regex.Matches(Text(context, "schema"), @"create table ""?(\w+)""?\s*\((.*?)\)\s*(?=create table|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline)
            .ToDictionary(m => m.Groups[1].Value, m => Regex.Matches(m.Groups[2].Value, @"""(\w+)""").Select(c => c.Groups[1].Value).ToList());
        var table = tables.Keys.FirstOrDefault(t => question.Contains(t, StringComparison.OrdinalIgnoreCase))
            ?? TableWords.Where(w => question.Contains(w.Word) && tables.ContainsKey(w.Table)).Select(w => w.Table).FirstOrDefault();
        if (table == null) return new { query = (string?)null };
        var columns = tables[table];
        var where = columns.Contains("IsDeleted") ? " WHERE IsDeleted = 0" : "";
        if (question.Contains("كم") || question.Contains("عدد"))
            return new { query = $"SELECT COUNT(*) AS \"العدد\" FROM \"{table}\"{where};" };
        var shown = columns.Where(c => c != "Id" && !c.StartsWith("id", StringComparison.OrdinalIgnoreCase) && c is not ("IsDeleted" or "SyncStatus")).Take(4);
        return new { query = $"SELECT {string.Join(", ", shown.Select(c => $"\"{c}\""))} FROM \"{table}\"{where} LIMIT 50;" };
    }

    static object Advice(AiRequest body)
    {
        var context = body.Context;
        var question = Text(context, "user_question") is { Length: > 0 } asked ? asked : Text(context, "question");
        if (body.AskType == "ask_course")
            return new
            {
                text = $"حول «{question}» في درس «{Text(context, "lessonTitle")}» ({Text(context, "subject")}):\n" +
                       $"1. أعد طرح الموقف على التلاميذ واطلب من أحدهم إعادة صياغته.\n" +
                       $"2. اربطه بالهدف: {Text(context, "lessonObjective")}.\n" +
                       "3. اختم بسؤال قصير يتحقق به كل تلميذ من فهمه.",
            };
        var rows = new List<JsonElement>();
        try
        {
            if (JsonDocument.Parse(Text(context, "db_data") is { Length: > 0 } data ? data : "[]").RootElement is { ValueKind: JsonValueKind.Array } array)
                rows = array.EnumerateArray().ToList();
        }
        catch (JsonException) { }
        string Row(JsonElement row) => string.Join("، ", row.EnumerateObject().Select(p => $"{p.Name}: {(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText())}"));
        var text = rows.Count switch
        {
            0 => $"لا توجد في بياناتك معلومات تجيب عن: «{question}».",
            1 => $"جواباً عن «{question}»: {Row(rows[0])}",
            _ => $"جواباً عن «{question}»، وجدت {rows.Count} سجلات:\n" + string.Join("\n", rows.Take(20).Select(r => "- " + Row(r))),
        };
        return new { text };
    }

    // ---- remarks from each pupil's average ----

    static object Observations(JsonElement context)
    {
        var matiere = Text(context, "matiere");
        var students = JsonDocument.Parse(Text(context, "students") is { Length: > 0 } list ? list : "[]").RootElement.EnumerateArray();
        return new
        {
            results = students.Select(s =>
            {
                var moyenne = s.TryGetProperty("moyenne", out var m) && m.ValueKind == JsonValueKind.Number ? m.GetDouble() : 0;
                var (observation, suggestion) = moyenne switch
                {
                    >= 16 => ("نتائج ممتازة، واصل", $"التعمق في {matiere} بحل مسائل إضافية"),
                    >= 14 => ("نتائج جيدة جداً", "المحافظة على هذا المستوى"),
                    >= 12 => ("نتائج جيدة، بإمكانك الأفضل", "مزيد من التمارين التطبيقية"),
                    >= 10 => ("نتائج مقبولة", $"مراجعة دروس {matiere} بانتظام"),
                    _ => ("نتائج غير كافية، عليك بمضاعفة الجهد", $"المعالجة البيداغوجية في {matiere}"),
                };
                return new { id = Text(s, "id"), name = Text(s, "name"), observation, suggestion };
            }).ToList(),
        };
    }

    // ---- lessons, annual plan, exams ----

    static object CourseUpdate(AiRequest body)
    {
        var context = body.Context;
        var titre = Text(context, "titre");
        var details = List(context, "details").Select(d => new { titre = Text(d, "titre"), stategie = Text(d, "stategie"), duree = Text(d, "duree"), detail = Text(d, "detail") }).ToList();
        if (details.Count == 0)
            details = [new { titre = "وضعية انطلاقية", stategie = "حوار ومناقشة", duree = "10", detail = $"وضعية من الحياة اليومية تمهد لـ«{titre}»" },
                       new { titre = "بناء التعلمات", stategie = "عمل فوجي", duree = "25", detail = $"أنشطة اكتشاف «{titre}»" },
                       new { titre = "استثمار", stategie = "عمل فردي", duree = "15", detail = "تمارين تطبيقية" }];
        var instructions = Text(context, "instructions");
        if (instructions.Length > 0)
            details.Add(new { titre = "نشاط مقترح", stategie = "عمل فردي", duree = "10", detail = instructions });
        return new
        {
            titre,
            objectif = Text(context, "objectif") is { Length: > 0 } objectif ? objectif : $"أن يتحكم التلميذ في «{titre}»",
            materiel = Text(context, "materiel") is { Length: > 0 } materiel ? materiel : "الكتاب المدرسي، السبورة",
            duree = Text(context, "duree"),
            details,
        };
    }

    static object Plan(AiRequest body, string data)
    {
        var context = body.Context;
        var matiere = Text(context, "matiere");
        var niveau = Text(context, "niveau");
        string Activities(params (string Name, string Value)[] pairs) =>
            JsonSerializer.Serialize(pairs.Where(p => p.Value.Length > 0).Select(p => new { name = p.Name, value = p.Value }));
        // A revision: each week of the plan sent, with the teacher's instructions added to it.
        if (Text(context, "existingPlans") is { Length: > 0 } existing)
            return JsonNode.Parse(existing)!.AsArray().Select(week => new
            {
                semaine = (int)week!["semaine"]!,
                matiere,
                activite = Activities([.. JsonNode.Parse(week["activite"]?.ToString() ?? "[]")!.AsArray()
                    .Select(a => (a!["name"]?.ToString() ?? "", a["value"]?.ToString() ?? "")), ("تعديل", body.UserPrompt ?? "")]),
            }).ToList();
        // A new plan: the level's lessons (the server's own lessons file) spread over the weeks.
        var lessons = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "courses.json")))!
            .AsArray().Where(c => c!["matiere"]?.ToString() == matiere && c["niveau"]?.ToString() == niveau).ToList();
        var current = List(context, "currentPlan").Count();
        var weeks = int.TryParse(Answer(body, Weeks), out var asked) ? asked : current > 0 ? current : Math.Max(lessons.Count, 1);
        var options = Text(context, "userOptions");
        return Enumerable.Range(1, weeks).Select(week =>
        {
            var lesson = lessons.Count == 0 ? null : lessons[(week - 1) * lessons.Count / weeks];
            return new
            {
                semaine = week,
                matiere,
                activite = Activities(("الميدان", lesson?["courDivision"]?.ToString() ?? ""), ("المقطع", $"المقطع {1 + (week - 1) * 4 / weeks}"),
                    ("النشاط", lesson?["titre"]?.ToString() ?? $"الأسبوع {week}: {matiere}"), ("ملاحظة", options)),
            };
        }).ToList();
    }

    static object Exam(AiRequest body)
    {
        var context = body.Context;
        var courses = List(context, "courses").ToList();
        var level = Answer(body, Difficulty) is { Length: > 0 } difficulty ? $" (مستوى {difficulty})" : "";
        var points = courses.Count == 0 ? 20 : Math.Round(20.0 / courses.Count, 2);
        var exercises = courses.Select(c => new
        {
            question = $"<p>انطلاقاً مما درسته في «{Text(c, "titre")}»{level}:</p><ol>" +
                       string.Concat(List(c, "details").Select(d => $"<li>{Text(d, "titre")}: {Text(d, "detail")}</li>")) + "</ol>",
            reponse = $"<p>{Text(c, "objectif")}</p>",
            note = points,
        }).ToList();
        if (body.AskType == "exam")
            return exercises;
        // A revision keeps the exam and adds what the teacher asked for; the marking scheme is made again.
        return new
        {
            exam_content = Text(context, "exam") + $"<div><strong>تعديل:</strong> {body.UserPrompt}</div>",
            exam_solution = string.Concat(exercises.Select(e => e.reponse)),
        };
    }

    // ---- photos ----

    static async Task<IResult> Photo(HttpRequest request, Func<string, object?> entry)
    {
        var form = await request.ReadFormAsync();
        if (form.Files["image"] is not { } image)
            return Results.Json(new { error = "لم تُرسل أي صورة." }, statusCode: 400);
        var path = Path.GetTempFileName();
        try
        {
            await using (var file = File.Create(path))
                await image.CopyToAsync(file);
            var start = new ProcessStartInfo("tesseract", [path, "stdout", "-l", "ara"]) { RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["OMP_THREAD_LIMIT"] = "1";  // one thread a photo: several at once do not slow each other down
            using var ocr = Process.Start(start)!;
            var text = await ocr.StandardOutput.ReadToEndAsync();
            await ocr.WaitForExitAsync();
            if (ocr.ExitCode != 0)
                return Results.Json(new { error = "تعذرت قراءة الصورة." }, statusCode: 400);
            return Results.Json(text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(entry).Where(e => e != null).ToList());
        }
        finally
        {
            File.Delete(path);
        }
    }

    static readonly string[] Days = ["الأحد", "الاثنين", "الثلاثاء", "الأربعاء", "الخميس"];

    /// <summary>A line of a class list: row number, national number, surname, first name, sex, birth date (any order).</summary>
    static object? Pupil(string line)
    {
        if (line.Contains("اللقب")) return null;
        var words = new List<string>();
        var pupil = new Dictionary<string, string>();
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (Regex.Match(word, @"^(\d{1,4})[-/.](\d{1,2})[-/.](\d{1,4})$") is { Success: true } date)
            {
                var (a, month, b) = (date.Groups[1].Value, date.Groups[2].Value, date.Groups[3].Value);
                var (year, day) = a.Length == 4 ? (a, b) : (b, a);
                if (DateTime.TryParseExact($"{year}-{month.PadLeft(2, '0')}-{day.PadLeft(2, '0')}", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var born))
                    pupil["تاريخ الميلاد"] = born.ToString("yyyy-MM-dd");
            }
            else if (Regex.IsMatch(word, @"^\d{6,}$")) pupil["رقم التعريف"] = word;
            else if (word is "ذكر" or "ذ") pupil["الجنس"] = "male";
            else if (word is "أنثى" or "انثى" or "أ") pupil["الجنس"] = "female";
            else if (Regex.Match(word, @"^ف(\d)$") is { Success: true } group) pupil["الفوج الفرعي"] = group.Groups[1].Value;
            else if (!Regex.IsMatch(word, @"\d")) words.Add(word);
        }
        if (words.Count < 2) return null;
        // A surname may be two words: "بن علي", "آيت أحمد" ...
        var surname = words[0] is "بن" or "ابن" or "بو" or "آيت" or "آل" or "أبو" && words.Count > 2 ? 2 : 1;
        pupil["اللقب"] = string.Join(' ', words.Take(surname));
        pupil["الاسم"] = string.Join(' ', words.Skip(surname));
        return pupil;
    }

    /// <summary>A line of a timetable: day, hour (08:00), class (1م2) and group (ف1), in any order.</summary>
    static object? Session(string line)
    {
        int day = 0, hour = 0, group = 0;
        string? classroom = null;
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var named = Array.FindIndex(Days, d => word.Replace("إ", "ا") == d);
            if (named >= 0) day = named + 1;
            else if (Regex.Match(word, @"^(\d{1,2})[:h.]\d{2}") is { Success: true } time)
            {
                // The app's slots: 8:00 is slot 1 ... 11:00 slot 4, 13:00 slot 5 ... (no lessons at noon).
                var clock = int.Parse(time.Groups[1].Value);
                hour = clock <= 12 ? clock - 7 : clock - 8;
            }
            else if (Regex.Match(word, @"^ف(\d)$") is { Success: true } g) group = int.Parse(g.Groups[1].Value);
            else if (Regex.IsMatch(word, @"^\d+\D+\d+$")) classroom = word;
        }
        return day == 0 || hour <= 0 || classroom == null ? null : new { day, hour, classroom, group };
    }
}
