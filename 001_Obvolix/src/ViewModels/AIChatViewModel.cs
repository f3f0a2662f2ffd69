using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Text.Json;
using SQLitePCL;

namespace Obvolix.ViewModels;

public class AIChatViewModel : BaseViewModel
{
    /// <summary>
    /// Shared router instance taken in the constructor; both remote stages go through its
    /// MakeAuthenticatedQueryAsync.
    /// </summary>
    private readonly Services.ApiRouterService _apiRouterService;

    /// <summary>
    /// Bound to the input box. The setter raises the change notification on every assignment, even
    /// when the value is unchanged, so clearing it after a send always refreshes the view.
    /// </summary>
    public string ChatMessage
    {
        get => _chatMessage;
        set
        {
            _chatMessage = value;
            OnPropertyChanged(nameof(ChatMessage));
        }
    }

    private string _chatMessage = string.Empty;

    /// <summary>
    /// The visible conversation and the only record of it. The history sent to the server is
    /// rebuilt from this collection on each send.
    /// </summary>
    public ObservableCollection<ChatObject> ChatObjects { get; private set; }

    public ICommand SendMessageCommand { get; }
    public ICommand OpenDocumentCommand { get; }
    public ICommand ExecuteActionLinkCommand { get; }

    public AIChatViewModel()
    {
        Title = "المساعد الذكي";
        ChatObjects = new ObservableCollection<ChatObject>();
        _apiRouterService = Services.ApiRouterService.Instance;

        // Initial welcome message
        ChatObjects.Add(new ChatObject("علي", "مرحباً بك يا أستاذ! أنا مساعدك الذكي في تطبيق «دليل الأستاذ»، يمكنك سؤالي عن تلاميذك، أقسامك، مذكراتك، مواقيتك، درجات التقويم أو طلب تحضير ملخصات ومواضيع للاختبار وفق المنهاج الجزائري."));

        // Each command wraps an async method, so the UI thread is not blocked while network calls
        // or navigation run.
        SendMessageCommand = new Command(async () => await PerformSendMessageAsync());
        OpenDocumentCommand = new Command<HtmlDocInfo>(async (doc) => await OpenDocumentAsync(doc));
        ExecuteActionLinkCommand = new Command<ActionLinkInfo>(async (link) => await ExecuteActionLinkAsync(link));
    }


    /// <summary>
    /// No-ops on a blank input. The login check runs before the text is taken, so a user who is not
    /// logged in keeps the typed message in the box.
    /// </summary>
    private async Task PerformSendMessageAsync()
    {
        if (string.IsNullOrWhiteSpace(ChatMessage))
            return;
        bool isLoggedIn = await Services.Tools.EnsureUserLoggedInAsync();
        if (!isLoggedIn)
            return;
        string userQuestion = ChatMessage.Trim();

        // Add to UI
        ChatObjects.Add(new ChatObject("user", userQuestion));
        // The question is added to ChatObjects before the box is cleared. This means the history
        // built below already contains the current question as its last user entry.
        ChatMessage = ""; // Clear input box

        IsBusy = true;

        try
        {
            // 2. Schema & Domain Rules extraction
            string schema = GetSchema();
            // Schema and rules are rebuilt on every send, so tables added since the last message
            // are included.
            string domainRules = GetDomainRules();

            // 3. Generate the SQL Query
            var sqlPayload = new
            {
                schema = schema,
                domain_rules = domainRules,
                user_question = userQuestion
            };

            // The third argument is a prompt asking for a JSON object with a "query" field, which
            // maps onto SqlQueryResponse.Query.
            var sqlResponse = await _apiRouterService.MakeAuthenticatedQueryAsync<SqlQueryResponse>(
                "sql",
                sqlPayload,
                "Generate a valid SQLite query inside a JSON object: { \"query\": \"SELECT...\" }");

            // "[]" is the empty marker that the fallback check below treats the same as a failed
            // query.
            string sqlOutput = "[]";
            if (sqlResponse != null && sqlResponse.IsSuccess && !string.IsNullOrWhiteSpace(sqlResponse.Response?.Query))
            {
                // Strips Markdown fences. For example, "```sql\nSELECT 1\n```" loses its first six
                // characters, does not then start with ```, loses the trailing ``` and trims to
                // "SELECT 1". A bare ``` fence is handled by the second check.
                string sql = sqlResponse.Response.Query.Trim();

                // Strip code blocks markdown if model output contains them
                if (sql.StartsWith("```sql")) sql = sql.Substring(6);
                if (sql.StartsWith("```")) sql = sql.Substring(3);
                if (sql.EndsWith("```")) sql = sql.Substring(0, sql.Length - 3);
                sql = sql.Trim();

                // Runs on a separate read-only handle. A prepare failure comes back as a JSON
                // array holding an object with an "error" key, which is what the check below looks
                // for.
                sqlOutput = ExecuteQueryToJson(App.Database._database.DatabasePath, sql);
            }

            // fallback default context query if query returned empty/error
            if (string.IsNullOrWhiteSpace(sqlOutput) || sqlOutput == "[]" || sqlOutput.Contains("error"))
            {
                // The fallback samples at most 25 rows of pupils joined to their class, with
                // first-term average and remark when a Note row exists. Its own failures are
                // swallowed so the answer stage still runs with whatever sqlOutput holds.
                try
                {
                    // Fallback to fetch combined student data and their notes from the global database
                    string fallbackSql = "SELECT e.Nom, e.Prenom, c.Niveau, c.Num, c.filiere, n.MoyT1, n.ObsT1 FROM Eleve e JOIN Classe c ON e.idClasse = c.Id LEFT JOIN Note n ON e.Id = n.idEleve LIMIT 25;";
                    string fallbackResult = ExecuteQueryToJson(App.Database._database.DatabasePath, fallbackSql);
                    // The sample replaces sqlOutput only if it is itself non-empty and error-free.
                    // Otherwise the generated query's output, even "[]", is kept.
                    if (!string.IsNullOrWhiteSpace(fallbackResult) && fallbackResult != "[]" && !fallbackResult.Contains("error"))
                    {
                        sqlOutput = fallbackResult;
                    }
                }
                catch { }
            }

            // 5. Chat history over the last 8 messages
            var historyList = ChatObjects
                .Where(c => !string.IsNullOrWhiteSpace(c.message) && !c.message.StartsWith("مرحباً بك"))
                .TakeLast(8)
                .Select(c => new { role = c.IsUser ? "user" : "assistant", content = c.message })
                .ToList();

            // 6. Send natural language prompt
            var translationPayload = new
            {
                db_data = sqlOutput,
                user_question = userQuestion,
                context_materia = Services.Tools.FirstMatieres ?? "",
                context_niveau = "",
                context_etablissement = Services.Tools.Etablissement?.name ?? "",
                history = historyList
            };

            var translationResponse = await _apiRouterService.MakeAuthenticatedQueryAsync<TranslationResponse>(
                "free_ask",
                translationPayload,
                userPrompt: "أجب عن سؤال الأستاذ باللغة العربية بأسلوب تربوي مباشر ومفيد معتمداً على البيانات المرفقة إن وجدت. لا تقترح روابط لفتح الشاشات إلا إذا طلب الأستاذ صراحةً فتح صفحة معينة.");

            // The first free_ask call carries the database rows and the school name. Any non-null
            // parsed response is shown as is.
            if (translationResponse != null && translationResponse.IsSuccess && translationResponse.Response != null)
            {
                AddBotResponse(translationResponse.Response);
            }
            else
            {
                // Secondary fallback: query the AI as an expert advisor without SQL data dependency
                var fallbackPayload = new
                {
                    db_data = "{}",
                    user_question = userQuestion,
                    context_materia = Services.Tools.FirstMatieres ?? "",
                    context_niveau = "",
                    history = historyList
                };

                // The secondary call sends "{}" as data and omits the school name, relying on
                // history and the question repeated inside the prompt.
                var fallbackResp = await _apiRouterService.MakeAuthenticatedQueryAsync<TranslationResponse>(
                    "free_ask",
                    fallbackPayload,
                    userPrompt: "أجب كأستاذ ومساعد تربوي ذكي عن السؤال التالي: " + userQuestion);

                if (fallbackResp != null && fallbackResp.IsSuccess && fallbackResp.Response != null)
                {
                    AddBotResponse(fallbackResp.Response);
                }
                else
                {
                    // Prefers the first call's server error, then the second's, and only then a
                    // generic message.
                    string errorDetails = !string.IsNullOrWhiteSpace(translationResponse?.ErrorMessage)
                        ? translationResponse.ErrorMessage
                        : (!string.IsNullOrWhiteSpace(fallbackResp?.ErrorMessage) ? fallbackResp.ErrorMessage : "عذراً، لم أتمكن من الحصول على الإجابة. يرجى إعادة صياغة السؤال أو التأكد من الاتصال بالخادم.");
                    ChatObjects.Add(new ChatObject("علي", errorDetails));
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception in the whole pipeline, including schema reading, is shown in the chat
            // rather than rethrown.
            ChatObjects.Add(new ChatObject("علي", "حدث خطأ أثناء معالجة الطلب: " + ex.Message));
        }
        finally
        {
            // Cleared in finally so the busy indicator stops on success, failure and exception
            // alike.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Builds one assistant entry from a parsed response. It merges the server's structured
    /// ActionLinks with links found inside the text, and a missing text becomes an empty message.
    /// </summary>
    private void AddBotResponse(TranslationResponse resp)
    {
        string message = resp?.Text ?? "";
        var doc = resp?.HtmlDocument;
        var links = new List<ActionLinkInfo>();

        // Server-supplied links come first, so a text link with the same action and params is
        // dropped as a duplicate.
        if (resp?.ActionLinks != null && resp.ActionLinks.Count > 0)
        {
            links.AddRange(resp.ActionLinks);
        }

        if (!string.IsNullOrEmpty(message))
        {
            // Auto-prepend server URL base for relative media paths to ensure image fetching works
            if (message.Contains("/media/"))
            {
                string baseUrl = "https://assistant-server.example/".TrimEnd('/');
                // Rewrites only Markdown images whose path starts with /media/. For example,
                // ![x](/media/a.png) becomes ![x](base/media/a.png), with the base's trailing
                // slash trimmed so no double slash appears.
                message = Regex.Replace(message, @"!\[(.*?)\]\((/media/[^\)]+)\)", "![$1](" + baseUrl + "$2)");
            }

            // Dynamically parse Markdown-style action:// links from the answer text
            try
            {
                var matches = Regex.Matches(message, @"\[(.*?)\]\(action:\/\/([^?\)]+)(?:\?([^\)]*))?\)");
                foreach (Match m in matches)
                {
                    string label = m.Groups[1].Value.Trim();
                    string act = m.Groups[2].Value.Trim();
                    // When the ?query part is absent, group 3 exists but is unmatched, so its
                    // Value is empty and prms becomes "".
                    string prms = m.Groups.Count > 3 ? m.Groups[3].Value.Trim() : "";

                    // Prevent duplicate actions in list
                    if (!links.Any(l => l.Action.Equals(act, StringComparison.OrdinalIgnoreCase) && l.Params == prms))
                    {
                        links.Add(new ActionLinkInfo
                        {
                            Label = label,
                            Action = act,
                            Params = prms
                        });
                    }
                }
            }
            catch (Exception) { }
        }

        ChatObjects.Add(new ChatObject("علي", message, doc, links));
    }

    /// <summary>
    /// Shows an alert instead of navigating when there is no HTML. A null title falls back to the
    /// default document title.
    /// </summary>
    private async Task OpenDocumentAsync(HtmlDocInfo? doc)
    {
        if (doc == null || string.IsNullOrWhiteSpace(doc.Html))
        {
            await Shell.Current.DisplayAlert("تنبيه", "لا يوجد محتوى في هذا المستند.", "موافق");
            return;
        }

        await Shell.Current.Navigation.PushAsync(new Views.PrintPage(doc.Html, doc.Title ?? "مستند بيداغوجي"));
    }

    /// <summary>
    /// Public so that views can call it directly as well as through the command. Unknown actions do
    /// nothing, and navigation exceptions are swallowed.
    /// </summary>
    public async Task ExecuteActionLinkAsync(ActionLinkInfo? link)
    {
        if (link == null) return;

        // Lower-cased and trimmed so that "Open_Classe " matches the cases below. A null action
        // becomes "" and falls to default.
        string action = link.Action?.ToLowerInvariant()?.Trim() ?? "";
        // The keys are case-insensitive, so "Classe_Id" is found by the lookups below.
        var query = ParseQuery(link.Params);

        try
        {
            switch (action)
            {
                case "open_classe":
                case "open_eleves":
                    query.TryGetValue("classe_id", out var checkClasseId);
                    if (string.IsNullOrEmpty(checkClasseId))
                    {
                        // "id" is accepted as an alias when "classe_id" is missing or empty.
                        query.TryGetValue("id", out checkClasseId);
                    }
                    if (!string.IsNullOrEmpty(checkClasseId))
                    {
                        // Routes to the class's pupil page with Groupe fixed to 0. The id string
                        // is inserted unescaped into the route.
                        await Shell.Current.GoToAsync($"{nameof(Views.ClasseElevePage)}?strId={checkClasseId}&{nameof(Views.ClasseElevePage.Groupe)}=0");
                    }
                    else
                    {
                        // Without an id, the page opens on a fresh ElevesViewModel instead.
                        await Shell.Current.Navigation.PushAsync(new Views.ClasseElevePage(new Obvolix.ViewModels.ElevesViewModel()));
                    }
                    break;

                case "open_courses":
                    await Shell.Current.Navigation.PushAsync(new Views.CoursPage(new Obvolix.ViewModels.CoursViewModel()));
                    break;

                case "generate_exam":
                    await Shell.Current.Navigation.PushAsync(new Views.GenerateExamPage());
                    break;

                case "add_obs":
                case "new_obs":
                    await Shell.Current.Navigation.PushAsync(new Views.NewObsNotePage());
                    break;

                case "open_en_classe":
                case "en_classe":
                    await Shell.Current.GoToAsync(nameof(Views.EnClassePage));
                    break;

                case "cahier_journal":
                case "open_cahier_journal":
                    var cahierJournalView = new Views.CahierJournalPage();
                    var cahierPage = Obvolix.Services.Tools.GeneratePageFromView(cahierJournalView, "الدفتر اليومي");
                    await Shell.Current.Navigation.PushAsync(cahierPage);
                    break;

                case "plan_annuel":
                case "open_plan_annuel":
                    var planView = new Views.PlanAnnuelView();
                    var planPage = Obvolix.Services.Tools.GeneratePageFromView(planView, "التوزيع السنوي");
                    await Shell.Current.Navigation.PushAsync(planPage);
                    break;

                case "open_absences":
                    await Shell.Current.GoToAsync(nameof(Views.EleveAbsencesPage));
                    break;

                default:
                    break;
            }
        }
        catch (Exception) { }
    }


    /// <summary>
    /// Splits "a=1&amp;b" style text into a case-insensitive map. For example, "?classe_id=5&amp;x"
    /// gives {classe_id:"5", x:""}. Repeated keys keep the last value.
    /// </summary>
    private static Dictionary<string, string> ParseQuery(string? query)
    {
        var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrWhiteSpace(query)) return dict;
        if (query.StartsWith("?")) query = query.Substring(1);

        var parts = query.Split('&', StringSplitOptions.RemoveEmptyEntries);
        foreach (var part in parts)
        {
            // The limit of 2 keeps any further '=' inside the value, so "q=a=b" gives q → "a=b".
            var kv = part.Split(new[] { '=' }, 2);
            if (kv.Length == 2)
            {
                // Both key and value are percent-decoded, so "name=Al%20Amin" stores "Al Amin".
                dict[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
            }
            else if (kv.Length == 1)
            {
                dict[Uri.UnescapeDataString(kv[0])] = "";
            }
        }
        return dict;
    }

    /// <summary>
    /// Executes a read-only SQL query against the SQLite database and returns results as a JSON string.
    /// </summary>
    private static string ExecuteQueryToJson(string dbPath, string sqlQuery)
    {
        var results = new List<Dictionary<string, object?>>();

        // Opened read-only, so a generated statement that writes is rejected by SQLite. If the
        // open fails, the result is "[]", which triggers the fallback.
        int rcOpen = SQLitePCL.raw.sqlite3_open_v2(dbPath, out sqlite3 db, SQLitePCL.raw.SQLITE_OPEN_READONLY, null);
        if (rcOpen != SQLitePCL.raw.SQLITE_OK) return "[]";

        try
        {
            // sqlite3_prepare_v2 compiles only the first statement in the text; anything after it
            // is not run.
            int rcPrepare = SQLitePCL.raw.sqlite3_prepare_v2(db, sqlQuery, out sqlite3_stmt stmt);
            if (rcPrepare != SQLitePCL.raw.SQLITE_OK)
            {
                string err = SQLitePCL.raw.sqlite3_errmsg(db).utf8_to_string();
                return "[{\"error\": \"" + err + "\"}]";
            }

            try
            {
                // Column names are read once from the prepared statement and used as JSON keys. If
                // two columns share a name, the later one overwrites the earlier in each row.
                int colCount = SQLitePCL.raw.sqlite3_column_count(stmt);
                string[] colNames = new string[colCount];
                for (int i = 0; i < colCount; i++)
                {
                    colNames[i] = SQLitePCL.raw.sqlite3_column_name(stmt, i).utf8_to_string();
                }

                // Stops at the first result other than a row, whether done or an error, and keeps
                // the rows already read.
                while (SQLitePCL.raw.sqlite3_step(stmt) == SQLitePCL.raw.SQLITE_ROW)
                {
                    var row = new Dictionary<string, object?>();
                    for (int i = 0; i < colCount; i++)
                    {
                        // Maps SQLite storage classes per cell: integers to long, reals to double,
                        // NULL to null, and text and blobs to their text form.
                        int type = SQLitePCL.raw.sqlite3_column_type(stmt, i);
                        if (type == SQLitePCL.raw.SQLITE_NULL)
                        {
                            row[colNames[i]] = null;
                        }
                        else if (type == SQLitePCL.raw.SQLITE_INTEGER)
                        {
                            row[colNames[i]] = SQLitePCL.raw.sqlite3_column_int64(stmt, i);
                        }
                        else if (type == SQLitePCL.raw.SQLITE_FLOAT)
                        {
                            row[colNames[i]] = SQLitePCL.raw.sqlite3_column_double(stmt, i);
                        }
                        else
                        {
                            row[colNames[i]] = SQLitePCL.raw.sqlite3_column_text(stmt, i).utf8_to_string();
                        }
                    }
                    results.Add(row);
                }
            }
            finally
            {
                // Finalizing before closing releases the statement so the close in the outer
                // finally can succeed.
                SQLitePCL.raw.sqlite3_finalize(stmt);
            }
        }
        finally
        {
            SQLitePCL.raw.sqlite3_close(db);
        }

        // An empty result serializes to "[]", matching the empty marker used by the caller.
        return JsonSerializer.Serialize(results);
    }

    /// <summary>
    /// Retrieves table schema details from local SQLite DB to ground AI SQL generation.
    /// </summary>
    private string GetSchema()
    {
        // Opens its own sqlite-net connection on the same file and disposes it before returning.
        using (var conn = new SQLite.SQLiteConnection(App.Database._database.DatabasePath, true))
        {
            // Query all table definitions from sqlite_master
            var cmds = conn.Query<TableSchemaInfo>("SELECT sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%';");

            var schemaBuilder = new System.Text.StringBuilder();
            foreach (var row in cmds)
            {
                // Appends one CREATE TABLE statement per line. Internal sqlite_ tables are
                // excluded by the query above, so only app tables reach the model.
                schemaBuilder.AppendLine(row.sql);
            }
            return schemaBuilder.ToString();
        }
    }

    private string GetDomainRules()
    {
        // Empty when no current school year is set, in which case the rule line carries no id.
        string anneId = Services.Tools.AnneeEnCours?.Id.ToString() ?? "";
        // nameof yields the model type names, which are the same table names the fallback query
        // uses. The listed columns are a hand-kept summary alongside the full schema.
        return $"Database context rules:\n" +
               $"  - Table {nameof(Note)}: idEleve, idClasse, matiere, idannee, NoteST1, NoteDT1, NoteTPT1, NoteExT1, MoyT1, ObsT1, SuggestT1 (and for T2, T3)\n" +
               $"  - Table {nameof(Eleve)}: Id, Nom, Prenom, idClasse, Sexe, DateNais\n" +
               $"  - Table {nameof(Classe)}: Id, Niveau, Num, filiere, idannee\n" +
               $"  - Table {nameof(Cours)}: Id, titre, niveau, matiere, idannee\n" +
               $"  - Table {nameof(Abscence)}: Id, idEleve, dated, datef\n" +
               $"Current Year ID: {anneId}\n" +
               $"Current Matiere: {Services.Tools.FirstMatieres ?? ""}";
    }

    // Local class to match schema retrieval
    private class TableSchemaInfo
    {
        /// <summary>
        /// Property name matches the selected "sql" column so that Query&lt;T&gt; can fill it.
        /// </summary>
        public string? sql { get; set; }
    }

    /// <summary>
    /// Response payload parsed from the SQL generation query.
    /// </summary>
    public class SqlQueryResponse
    {
        public string? Query { get; set; }
    }

    /// <summary>
    /// JSON names map the server's lower-case "title" and "html" fields. An absent title keeps the
    /// default.
    /// </summary>
    public class HtmlDocInfo
    {
        [System.Text.Json.Serialization.JsonPropertyName("title")]
        public string Title { get; set; } = "مستند بيداغوجي";
        [System.Text.Json.Serialization.JsonPropertyName("html")]
        public string Html { get; set; } = string.Empty;
    }

    public class ActionLinkInfo
    {
        [System.Text.Json.Serialization.JsonPropertyName("label")]
        public string Label { get; set; } = string.Empty;
        [System.Text.Json.Serialization.JsonPropertyName("action")]
        public string Action { get; set; } = string.Empty;
        [System.Text.Json.Serialization.JsonPropertyName("params")]
        public string Params { get; set; } = string.Empty;
    }

    /// <summary>
    /// Parsed answer from free_ask: display text, an optional printable HTML document and optional
    /// navigation links.
    /// </summary>
    public class TranslationResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("text")]
        public string? Text { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("html_document")]
        public HtmlDocInfo? HtmlDocument { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("action_links")]
        public List<ActionLinkInfo>? ActionLinks { get; set; }
    }

    /// <summary>
    /// One chat bubble. Any sender other than "user" is treated as the assistant.
    /// </summary>
    public class ChatObject
    {
        public ChatObject(string sender, string message, HtmlDocInfo? doc = null, IEnumerable<ActionLinkInfo>? links = null)
        {
            this.sender = sender;
            this.message = message;
            Document = doc;
            // ActionLinks is already created by its initializer before this body runs, so the
            // links can be added directly. A null list leaves it empty.
            if (links != null)
            {
                foreach (var l in links) ActionLinks.Add(l);
            }
        }

        public string sender { get; set; }
        public string message { get; set; }
        public bool IsUser => sender == "user";
        public bool IsBot => !IsUser;
        public string SenderDisplayName => IsUser ? "أنت" : "علي (المساعد الذكي)";
        public HtmlDocInfo? Document { get; set; }
        /// <summary>
        /// Drives whether an open-document control is shown. A document with only whitespace HTML
        /// counts as absent, as in OpenDocumentAsync.
        /// </summary>
        public bool HasDocument => Document != null && !string.IsNullOrWhiteSpace(Document.Html);
        public bool HasActionLinks => ActionLinks != null && ActionLinks.Count > 0;
        public ObservableCollection<ActionLinkInfo> ActionLinks { get; set; } = new();
    }
}
