/*
 * Talks to the backend through the shared App.Client HttpClient for login, school-year data,
 * courses, timetable and student imports from images, AI queries, resources, print templates and
 * subscription codes. A single lazily created instance holds the auth token and the current user
 * profile. LoginAsync saves the token to SecureStorage and puts it on the client's Authorization
 * header, and IsAuthenticated gates several calls on that token being non-empty. Server JSON is
 * read into private DTO classes with case-insensitive names, then copied into local models that
 * are inserted, updated or deleted through BaseModel calls. GetAnneeInfoAsync sets
 * Tools.AnneeEnCours, and saving courses or importing a timetable depends on that value being set.
 * Most methods catch exceptions and report failure as null, an empty list, or a wrapper or tuple
 * carrying an Arabic message instead of throwing.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using Obvolix.Models;

namespace Obvolix.Services
{
    public class ApiRouterService
    {
        /// <summary>
        /// Backing field for Instance; it is created on first access and reused afterwards.
        /// </summary>
        private static ApiRouterService _instance;

        /// <summary>
        /// Shape of the api/get-annee-data/ response; keys match these properties regardless of
        /// case because the deserializer options are case-insensitive.
        /// </summary>
        private class AnneeInfoDto
        {
            /// <summary>
            /// Server id of the year; GetAnneeInfoAsync also uses it as the local key to choose
            /// between insert and update.
            /// </summary>
            public Guid Id { get; set; }
            public DateTime trim1 { get; set; }
            public DateTime trim2 { get; set; }
            public DateTime trim3 { get; set; }
            public DateTime datef { get; set; }

            /// <summary>
            /// Either list may be null when the JSON omits it; GetAnneeInfoAsync then inserts
            /// nothing for it, but the old rows have already been deleted.
            /// </summary>
            public List<VacanceDto> vacances { get; set; }
            public List<PlanExamDto> planAnnuelExams { get; set; }
        }

        /// <summary>
        /// One holiday period; idannee is read from JSON, but the local row gets the id of the year
        /// being synced instead.
        /// </summary>
        private class VacanceDto
        {
            public Guid idannee { get; set; }
            public string nom { get; set; }
            public DateTime start { get; set; }
            public DateTime end { get; set; }
        }

        /// <summary>
        /// One exam period for a trimester; GetAnneeInfoAsync copies trim, start and end into a
        /// PlanAnnuelExam row.
        /// </summary>
        private class PlanExamDto
        {
            public Guid idannee { get; set; }
            public int trim { get; set; }
            public string nom { get; set; }
            public DateTime start { get; set; }
            public DateTime end { get; set; }
        }


        /// <summary>
        /// Lazily creates the singleton; the private constructor then starts loading the saved
        /// token and profile.
        /// </summary>
        public static ApiRouterService Instance
        {
            get { return _instance ??= new ApiRouterService(); }
        }

        // الاحتفاظ بالتوكن في الذاكرة لسرعة الوصول (اختياري)
        public string AuthToken = string.Empty;

        /// <summary>
        /// Filled from the local UserProfile table by InitializeTokenAsync, replaced by the user
        /// object returned at login, and null after Logout.
        /// </summary>
        public UserProfile CurrentUser { get; private set; }
        /// <summary>
        /// Downloads the current school year, upserts the Annee row by server id, and rebuilds its
        /// holidays and exam plans from the response. Returns null when there is no client, the
        /// status is not successful, the body is a JSON null, or anything throws; if the exception
        /// comes midway, local changes made before it are kept.
        /// </summary>
        public async Task<Annee> GetAnneeInfoAsync()
        {
            string path = "api/get-annee-data/";
            if (App.Client == null)
                return null;
            try
            {
                // No token check is made here, unlike the course methods, so this call runs with
                // whatever Authorization header the client currently carries.
                var response = await App.Client.GetAsync(path);
                if (!response.IsSuccessStatusCode)
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return null;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                // With case-insensitive matching, keys such as "Trim1" and "trim1" both fill the
                // same DTO property.
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                var dto = JsonSerializer.Deserialize<AnneeInfoDto>(responseString, options);

                // A body that is the literal null deserializes to null and counts as a failure
                // before any local change is made.
                if (dto == null)
                    return null;

                // try to find existing Annee by Id
                var existing = await BaseModel<Annee>.GetAsync(dto.Id);

                Annee annee = existing;
                // No local row has the server id: a new one is created with that same id, so later
                // syncs find it and update it in place.
                if (annee == null)
                {
                    annee = new Annee
                    {
                        Id = dto.Id,
                        trim1 = dto.trim1,
                        trim2 = dto.trim2,
                        trim3 = dto.trim3,
                        datef = dto.datef
                    };
                    // The year is stored before the holidays and plans are rebuilt, so their
                    // idannee refers to a saved year.
                    await annee.InsertAsync();
                }
                else
                {
                    // update dates
                    annee.trim1 = dto.trim1;
                    annee.trim2 = dto.trim2;
                    annee.trim3 = dto.trim3;
                    annee.datef = dto.datef;
                    // Existing row: all four dates are overwritten and persisted, and other
                    // columns are left as they were.
                    await annee.UpdateItemAsync();
                }

                // Set early so code that runs during the awaits below already sees the synced
                // year; it is set again just before returning.
                Tools.AnneeEnCours = annee;

                // Ensure vacances: remove existing for this annee, then insert from dto
                var oldVacances = await BaseModel<Vacance>.WhereAsync(v => v.idannee == annee.Id);
                foreach (var v in oldVacances)
                {
                    await v.DeleteItemAsync();
                }

                // Exam plans for the year are cleared the same way as holidays, so repeated syncs
                // replace rows instead of adding duplicates.
                var oldPlans = await BaseModel<PlanAnnuelExam>.WhereAsync(p => p.idannee == annee.Id);
                foreach (var p in oldPlans)
                {
                    await p.DeleteItemAsync();
                }

                // A null list means no holidays are inserted, and the old ones are already
                // deleted.
                if (dto.vacances != null)
                {
                    foreach (var vdt in dto.vacances)
                    {
                        // Each insert has its own try, so one bad row neither stops the others nor
                        // fails the whole sync.
                        try
                        {
                            var newVac = new Vacance
                            {
                                idannee = annee.Id,
                                nom = vdt.nom,
                                start = vdt.start,
                                end = vdt.end
                            };
                            await newVac.InsertAsync();
                        }
                        catch (Exception)
                        {
                            // ignore individual failures
                        }
                    }
                }

                if (dto.planAnnuelExams != null)
                {
                    foreach (var pdt in dto.planAnnuelExams)
                    {
                        try
                        {
                            // The plan is tied to the local year id, not to pdt.idannee from the
                            // JSON.
                            var np = new PlanAnnuelExam
                            {
                                idannee = annee.Id,
                                trim = pdt.trim,
                                start = pdt.start,
                                end = pdt.end
                            };
                            await np.InsertAsync();
                        }
                        catch (Exception)
                        {
                            // ignore individual failures
                        }
                    }
                }

                Tools.AnneeEnCours = annee;
                return annee;
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or a database error, is reported only as null.
                return null;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get the service. InitializeTokenAsync is started
        /// without being awaited, so AuthToken and CurrentUser fill in after construction rather
        /// than before Instance returns.
        /// </summary>
        private ApiRouterService()
        {
            InitializeTokenAsync();
        }
        /// <summary>
        /// One course as sent by the courses endpoint; the numeric fields arrive as strings and the
        /// callers parse them, with fallbacks when parsing fails.
        /// </summary>
        private class CourseDto
        {
            public string niveau { get; set; }
            public string num { get; set; }
            public string courDivision { get; set; }
            public string titre { get; set; }
            public string duree { get; set; }
            public string materiel { get; set; }
            public string objectif { get; set; }
            /// <summary>
            /// The capitalised name still matches a "details" key because deserialization is
            /// case-insensitive.
            /// </summary>
            public List<CourseDetailDto> Details { get; set; }
        }

        private class CourseDetailDto
        {
            public string titre { get; set; }
            public string stategie { get; set; }
            public string duree { get; set; }
            public string detail { get; set; }
        }

        /// <summary>
        /// Pairs an unsaved Cours with its unsaved DetailCours rows so the UI can show them before
        /// anything is written.
        /// </summary>
        public class CoursePreviewItem
        {
            public Cours Course { get; set; }
            public List<DetailCours> Details { get; set; } = new List<DetailCours>();
            /// <summary>
            /// Count of details followed by an Arabic word: three details give "3 عناصر", and a
            /// null list shows 0.
            /// </summary>
            public string DetailsCountText => $"{Details?.Count ?? 0} عناصر";
        }

        /// <summary>
        /// Fetches courses from server but does not persist them. Returns list of CoursePreviewItem for UI review.
        /// </summary>
        public async Task<List<CoursePreviewItem>> FetchCoursesPreviewAsync(string matiere, int niveau, string filiere = "", string endpoint = "/api/get-courses/")
        {
            // Null here (no client or no token) differs from the empty list returned when the
            // server sends a JSON null.
            if (App.Client == null)
                return null;
            if (!IsAuthenticated())
                return null;

            try
            {
                // A null filiere is sent as an empty string, and niveau goes out as a JSON number.
                var body = new { matiere = matiere, niveau = niveau, filiere = filiere ?? "" };
                var jsonBody = JsonSerializer.Serialize(body);
                var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                var url = endpoint ?? "";
                var response = await App.Client.PostAsync(url, content);
                if (!response.IsSuccessStatusCode)
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return null;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var items = JsonSerializer.Deserialize<List<CourseDto>>(responseString, options);

                // A JSON null body gives an empty list; malformed JSON throws and ends in the
                // catch below, which returns null.
                if (items == null)
                    return new List<CoursePreviewItem>();

                var result = new List<CoursePreviewItem>();

                foreach (var dto in items)
                {
                    int niv = 1; int.TryParse(dto.niveau, out niv);
                    int num = 0; int.TryParse(dto.num, out num);

                    // Built in memory only. duree falls back to 1 when its string does not parse:
                    // "50" gives 50 and "" gives 1. idannee is Guid.Empty when no current year is
                    // set.
                    var courseObj = new Cours
                    {
                        niveau = niv,
                        num = num,
                        matiere = matiere,
                        titre = dto.titre,
                        duree = int.TryParse(dto.duree, out var d) ? d : 1,
                        materiel = dto.materiel,
                        objectif = dto.objectif,
                        courDivision = dto.courDivision ?? string.Empty,
                        idannee = Tools.AnneeEnCours != null ? Tools.AnneeEnCours.Id : Guid.Empty
                    };

                    var detailsList = new List<DetailCours>();
                    if (dto.Details != null)
                    {
                        foreach (var d2 in dto.Details)
                        {
                            // Detail duration falls back to 0 rather than 1, and idcours is not
                            // set on preview details.
                            var detailObj = new DetailCours
                            {
                                titre = d2.titre,
                                stategie = d2.stategie,
                                duree = int.TryParse(d2.duree, out var dd) ? dd : 0,
                                detail = d2.detail
                            };
                            detailsList.Add(detailObj);
                        }
                    }

                    // The result keeps the order of the server list.
                    result.Add(new CoursePreviewItem { Course = courseObj, Details = detailsList });
                }

                return result;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches courses from the server, saves them locally and returns the saved Cours objects.
        /// </summary>
        public async Task<List<Cours>> GetCoursesFromServerAsync(string matiere, int niveau, string filiere = "", string endpoint = "/api/get-courses/")
        {
            // Same guards as the preview: null when there is no client or no token.
            if (App.Client == null)
                return null;
            if (!IsAuthenticated())
                return null;

            try
            {
                // The request body matches the preview call, so the same server filter chooses the
                // courses that are saved here.
                var body = new { matiere = matiere, niveau = niveau, filiere = filiere ?? "" };
                var jsonBody = JsonSerializer.Serialize(body);
                var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                var response = await App.Client.PostAsync(endpoint, content);

                if (!response.IsSuccessStatusCode)
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return null;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var items = JsonSerializer.Deserialize<List<CourseDto>>(responseString, options);

                if (items == null)
                    return new List<Cours>();

                List<Cours> saved = new List<Cours>();

                foreach (var dto in items)
                {
                    // Per-course try: a failure on one course skips it and its details, keeps
                    // earlier saves, and moves on to the next course.
                    try
                    {
                        int niv = 1; int.TryParse(dto.niveau, out niv);
                        int num = 0; int.TryParse(dto.num, out num);

                        // Needs Tools.AnneeEnCours. When it is null this lookup throws, and the
                        // per-item catch drops the course without adding it to saved. An existing
                        // course is matched on matiere, niveau, num and year.
                        var existing = await BaseModel<Models.Cours>.GetAsync(c => c.matiere == matiere && c.niveau == niv && c.num == num && c.idannee == Tools.AnneeEnCours.Id);

                        Cours course;
                        if (existing == null)
                        {
                            // New course: the same defaults as the preview, so an unparsable duree
                            // gives 1.
                            course = new Cours
                            {
                                niveau = niv,
                                num = num,
                                matiere = matiere,
                                titre = dto.titre,
                                duree = int.TryParse(dto.duree, out var d) ? d : 1,
                                materiel = dto.materiel,
                                objectif = dto.objectif,
                                courDivision = dto.courDivision ?? string.Empty,
                                idannee = Tools.AnneeEnCours.Id
                            };
                            await course.InsertAsync();
                        }
                        else
                        {
                            // The update keeps the stored duree when the server value does not
                            // parse, and keeps courDivision when the server sends null. titre,
                            // materiel and objectif are overwritten even with null.
                            existing.niveau = niv;
                            existing.num = num;
                            existing.matiere = matiere;
                            existing.titre = dto.titre;
                            existing.duree = int.TryParse(dto.duree, out var d) ? d : existing.duree;
                            existing.materiel = dto.materiel;
                            existing.objectif = dto.objectif;
                            existing.courDivision = dto.courDivision ?? existing.courDivision;
                            await existing.UpdateItemAsync();
                            course = existing;
                        }

                        // Replace DetailCours for this course
                        var oldDetails = await BaseModel<DetailCours>.WhereAsync(d => d.idcours == course.Id);
                        // Details are replaced wholesale: every old DetailCours of the course is
                        // deleted before the server's list is inserted, so a second sync does not
                        // double them.
                        foreach (var det in oldDetails)
                        {
                            await det.DeleteItemAsync();
                        }

                        if (dto.Details != null)
                        {
                            foreach (var det_dto in dto.Details)
                            {
                                try
                                {
                                    // Duration falls back to 0, and an insert failure drops only
                                    // this detail.
                                    var det = new DetailCours
                                    {
                                        idcours = course.Id,
                                        titre = det_dto.titre,
                                        stategie = det_dto.stategie,
                                        duree = int.TryParse(det_dto.duree, out var dd) ? dd : 0,
                                        detail = det_dto.detail
                                    };
                                    await det.InsertAsync();
                                }
                                catch (Exception)
                                {
                                    // ignore individual failures
                                }
                            }
                        }

                        // Added after the detail step, so a course whose detail deletion threw is
                        // missing from the returned list even though its own row was saved.
                        saved.Add(course);
                    }
                    catch (Exception)
                    {
                        // ignore individual item failure
                    }
                }

                // Holds the courses that were inserted or updated, in server order; null is
                // returned only when the request or parsing failed as a whole.
                return saved;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// One timetable slot the server read from the image: day and hour become jour and heure,
        /// group becomes groupe, and classroom names the class.
        /// </summary>
        private class ImageResultDto
        {
            public int day { get; set; }
            public int hour { get; set; }
            public string classroom { get; set; }
            public int group { get; set; }
        }

        /// <summary>
        /// Uploads a timetable image, turns each returned slot into an Emploie row and inserts it,
        /// and asks the user whether to create any class it cannot match. Returns null on a missing
        /// file, missing client, error status or exception, and an empty list when the server
        /// returns no slots.
        /// </summary>
        public async Task<List<Emploie>> SendImageAndSaveEmploisAsync(string imagePath, string uploadEndpoint = "/api/ai/ask-image/")
        {
            var url = !string.IsNullOrEmpty(uploadEndpoint) ? uploadEndpoint : "";
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                return null;

            if (App.Client == null)
                return null;

            try
            {
                // The form and the file stream are disposed when the try block ends, after the
                // request has been sent and its body read.
                using var form = new MultipartFormDataContent();
                using var fs = File.OpenRead(imagePath);
                var streamContent = new StreamContent(fs);

                // try to set a reasonable content type by extension
                var ext = Path.GetExtension(imagePath)?.ToLowerInvariant();
                // Only .png is labelled image/png; every other extension, including .jpg, .gif or
                // none, is labelled image/jpeg.
                if (ext == ".png")
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("image/png");
                else
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");

                // The file is sent under the form field name "image" with its local file name.
                form.Add(streamContent, "image", Path.GetFileName(imagePath));

                var response = await App.Client.PostAsync(url, form);

                if (!response.IsSuccessStatusCode)
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return null;
                }

                string responseString = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var items = JsonSerializer.Deserialize<List<ImageResultDto>>(responseString, options);
                // A null or empty slot list returns an empty list before the class list or
                // Tools.AnneeEnCours is touched.
                if (items == null || !items.Any())
                    return new List<Emploie>();

                var saved = new List<Emploie>();

                // Needs Tools.AnneeEnCours; when it is null this line throws and the outer catch
                // returns null before any row is saved.
                var classes = await Tools.AnneeEnCours.getClasses();

                foreach (var it in items)
                {
                    // Slots with an empty classroom are skipped without a prompt.
                    if (!string.IsNullOrEmpty(it.classroom))
                    {
                        // Spaces are removed from both sides before an exact, case-sensitive
                        // comparison, so "1 M 2" matches a class whose Text is "1M2".
                        var classe = classes.FirstOrDefault(c => c.Text.Replace(" ", "").Equals(it.classroom.Replace(" ", "")));
                        if (classe == null)
                        {
                            // ask to add
                            var add = await Shell.Current.DisplayAlert("إضافة القسم", $"القسم '{it.classroom}' غير موجود، هل تريدون إضافته؟", "نعم", "لا");
                            if (!add)
                                continue;

                            var newClasse = new Classe();

                            // Level is the first character and number the last, so "3M1" gives
                            // niveau 3 and num 1. If either is not a digit, the slot is skipped
                            // and no class is created.
                            var niveauText = it.classroom.Substring(0, 1);
                            var numText = it.classroom.Substring(it.classroom.Length - 1, 1);
                            
                            if (!int.TryParse(niveauText, out int niveau) || !int.TryParse(numText, out int num))
                                continue;
                            newClasse.Niveau = niveau;
                            newClasse.Num = num;

                            await newClasse.InsertAsync();
                            // refresh classes list so subsequent matching can find it
                            classes.Add(newClasse);
                           
                            classe = newClasse;
                        }

                        // salle is set to empty, and the class id comes from either the matched
                        // class or the one just created.
                        Emploie emp = new Emploie()
                        {
                            jour = it.day,
                            heure = it.hour,
                            salle = string.Empty,
                            groupe = it.group,
                            idclace = classe.Id
                        };
                        // An insert failure skips this slot only, and just the slots that were
                        // inserted are returned.
                        try
                        {
                            await emp.InsertAsync();
                            saved.Add(emp);
                        }
                        catch (Exception)
                        {
                            // ignore individual failures
                        }

                    }
                }
                return saved;

            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Uploads an image of a class list and inserts one Eleve per returned student into the
        /// given classe. A JSON array response is read using flexible key names; any other body is
        /// tried as comma-separated lines. Returns the inserted students, or null on a missing
        /// file, missing client, error status or unexpected exception.
        /// </summary>
        public async Task<List<Eleve>> SendImageAndSaveElevesAsync(string imagePath, Classe classe , string uploadEndpoint = "/api/ai/ask-image-eleves/")
        {
            var url = !string.IsNullOrEmpty(uploadEndpoint) ? uploadEndpoint : "";
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                return null;

            if (App.Client == null)
                return null;

            try
            {
                using var form = new MultipartFormDataContent();
                using var fs = File.OpenRead(imagePath);
                var streamContent = new StreamContent(fs);

                // try to set a reasonable content type by extension
                var ext = Path.GetExtension(imagePath)?.ToLowerInvariant();
                if (ext == ".png")
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("image/png");
                else
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");

                form.Add(streamContent, "image", Path.GetFileName(imagePath));

                var response = await App.Client.PostAsync(url, form);

                if (!response.IsSuccessStatusCode)
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return null;
                }

                string responseString = await response.Content.ReadAsStringAsync();

                // res collects students from whichever parser runs; handled records that the JSON
                // array path ran, even if it inserted nobody.
                var res = new List<Eleve>();
                bool handled = false;
                try
                {
                    // A parse failure throws JsonException, which is caught below so the line
                    // parser can try the same text.
                    using var doc = JsonDocument.Parse(responseString);
                    if (doc.RootElement.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var el in doc.RootElement.EnumerateArray())
                        {
                            // Keys are trimmed and compared without regard to case, so " Nom" and
                            // "nom" land on the same entry; a repeated key keeps its last value.
                            var map = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);
                            foreach (var prop in el.EnumerateObject())
                            {
                                map[prop.Name.Trim()] = prop.Value;
                            }

                            // Each field tries the Arabic header name first, then Latin spellings;
                            // a missing field becomes an empty string.
                            var numIns = ElementStringValue(map, "رقم التعريف", "NumInsNat", "numinsnat", "رقم_التعريف");
                            var nom = ElementStringValue(map, "اللقب", "Nom", "nom", "lastName", "lastname");
                            var prenom = ElementStringValue(map, "الاسم", "Prenom", "prenom", "firstName", "firstname");
                            var sexeRaw = ElementStringValue(map, "الجنس", "Sexe", "sex", "gender");
                            var dateraw = ElementStringValue(map, "تاريخ الميلاد", "DateNais", "datenais", "birthdate", "birth_date");
                            var groupeRaw = ElementStringValue(map, "الفوج الفرعي", "Groupe", "groupe", "group", "subgroup");

                            // A missing date leaves DateNais at DateTime.MinValue.
                            DateTime dateNais = DateTime.MinValue;
                            if (!string.IsNullOrWhiteSpace(dateraw))
                            {
                                DateTime.TryParse(dateraw, out dateNais);
                            }

                            int groupe = 1;
                            if (!string.IsNullOrWhiteSpace(groupeRaw))
                            {
                                int.TryParse(groupeRaw, out groupe);
                            }

                            // Sexe defaults to Femelle; "1", "male" or "m" in any case gives Male,
                            // and any other value keeps Femelle.
                            Sexe sexe = Sexe.Femelle;
                            if (!string.IsNullOrWhiteSpace(sexeRaw))
                            {
                                var v = sexeRaw.Trim();
                                if (v == "1" || v.Equals("male", StringComparison.OrdinalIgnoreCase) || v.Equals("m", StringComparison.OrdinalIgnoreCase))
                                    sexe = Sexe.Male;
                                else
                                    sexe = Sexe.Femelle;
                            }

                            // classe is dereferenced here, so with a null classe the first student
                            // throws and the outer catch returns null.
                            var eleve = new Eleve
                            {
                                idClasse = classe.Id,
                                NumInsNat = numIns,
                                Nom = nom,
                                Prenom = prenom,
                                Sexe = sexe,
                                DateNais = dateNais,
                                Groupe = groupe
                            };

                            try
                            {
                                await eleve.InsertAsync();
                                // Only students whose insert succeeded are returned.
                                res.Add(eleve);
                            }
                            catch (Exception ex)
                            {
                                // ignore individual inserts
                            }
                        }
                        // Set after the loop, so any JSON array, even an empty one, keeps the line
                        // parser from running.
                        handled = true;
                    }
                }
                catch (JsonException)
                {
                    // not a JSON array — will try custom parser next
                }

                // Reached for bodies that are not JSON and for JSON that is not an array, such as
                // an object, which the line parser then reads as plain text.
                if (!handled)
                {
                    // fallback: parse lines where first line is header and the rest are comma-separated values
                    var lines = responseString.Replace("\r", "").Split('\n');
                    if (lines.Length > 1)
                    {
                        // Starts at 1 to skip the header line; lines that do not split into
                        // exactly 8 fields are ignored.
                        for (int i = 1; i < lines.Length; i++)
                        {
                            var parts = lines[i].Trim().Split(',');
                            if (parts.Length == 8)
                            {
                                // Columns: 0 NumInsNat, 1 Nom, 2 Prenom, 3 sex code, 4 birth date,
                                // 6 group; columns 5 and 7 are not read. An unparsable date or
                                // group leaves DateTime.MinValue or 0.
                                DateTime.TryParse(parts[4], out DateTime dn);
                                int.TryParse(parts[6], out int groupe);

                                var eleve = new Eleve
                                {
                                    idClasse = classe.Id,
                                    NumInsNat = parts[0],
                                    Nom = parts[1],
                                    Prenom = parts[2],
                                    Sexe = parts[3] == "1" ? Sexe.Femelle : Sexe.Male,
                                    DateNais = dn,
                                    Groupe = groupe
                                };
                                try
                                {
                                    await eleve.InsertAsync();
                                    res.Add(eleve);
                                }
                                catch (Exception e)
                                {
                                }
                            }
                        }
                    }
                }

                return res;

            }
            catch (Exception e)
            {
                return null;
            }
        }

        // helper to pick first non-empty value from a dictionary of JsonElements by trying multiple keys
        internal static string ElementStringValue(Dictionary<string, JsonElement> m, params string[] keys)
        {
            // Keys are tried in the order given and the first one present wins, even if its value
            // is empty; blank keys are skipped.
            foreach (var k in keys)
            {
                if (string.IsNullOrWhiteSpace(k)) continue;
                if (m.TryGetValue(k, out var el))
                {
                    if (el.ValueKind == JsonValueKind.String)
                        return el.GetString() ?? string.Empty;
                    // Numbers keep their JSON text, so 12345 gives "12345" and 1.50 gives "1.50".
                    if (el.ValueKind == JsonValueKind.Number)
                        return el.GetRawText();
                    if (el.ValueKind == JsonValueKind.Null)
                        return string.Empty;
                    
                    try
                    {
                        // Other kinds, such as booleans, objects or arrays, fall back to ToString.
                        return el.ToString();
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }
            // When no key is present, the result is an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Loads the token saved at login and puts it on the client's Authorization header with the
        /// "Token" scheme when both are present. Then it loads the first locally stored UserProfile
        /// into CurrentUser. Failures are swallowed, leaving whatever was set before the exception.
        /// </summary>
        public async Task InitializeTokenAsync()
        {
            try
            {
                // Reads under App.TokenKey, the same key LoginAsync writes and Logout removes.
                var token = await SecureStorage.GetAsync(App.TokenKey);
                // A missing token is stored as an empty string, so IsAuthenticated reports false.
                AuthToken = token ?? string.Empty;

                if (!string.IsNullOrEmpty(AuthToken) && App.Client != null)
                {
                    App.Client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Token", AuthToken);
                }

                // CurrentUser is refreshed from the local table even when no token was found.
                var userprofile = await BaseModel<UserProfile>.GetDataAsync();
                CurrentUser = userprofile.FirstOrDefault();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks only that a token is present; the server is not asked whether it still accepts
        /// it.
        /// </summary>
        public bool IsAuthenticated() => !string.IsNullOrEmpty(AuthToken);

        /// <summary>
        /// Posts the credentials to /api-token-auth/. When the JSON reply has "token", it saves the
        /// token, replaces the stored profile with the returned "user" and sets the auth header.
        /// Returns true only in that case; error statuses, a reply without "token" or any exception
        /// give false.
        /// </summary>
        public async Task<bool> LoginAsync(string username, string password)
        {
            try
            {
                var payload = new { username, password };
                var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

                var response = await App.Client.PostAsync("/api-token-auth/", content);

                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(json);
                    var root = doc.RootElement;
                    if (doc.RootElement.TryGetProperty("token", out var tk))
                    {
                        // The token is saved to SecureStorage before the profile is written, so a
                        // failure in the profile step leaves the token persisted but the header
                        // unset, and the method returns false.
                        AuthToken = tk.GetString();
                        
                        await SecureStorage.SetAsync(App.TokenKey, AuthToken);
                        // Without a "user" property, CurrentUser and the stored profile stay as
                        // they were.
                        if (root.TryGetProperty("user", out var user))
                        {
                            var userJson = user.GetRawText();
                            // Deserialized with default case-sensitive options, so the user JSON
                            // names must match UserProfile's property names exactly.
                            CurrentUser = JsonSerializer.Deserialize<UserProfile>(userJson);

                            var oldProfile = await BaseModel<UserProfile>.GetDataAsync();
                            UserProfile userprofile = oldProfile.FirstOrDefault();

                            // Only one profile row is kept: the first existing one is deleted
                            // before the new one is inserted.
                            if (userprofile != null)
                            {
                                await userprofile.DeleteItemAsync();
                            }

                            await CurrentUser.InsertAsync();
                        }
                        App.Client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Token", AuthToken);

                        // Both calls run without being awaited, so true is returned before the
                        // token reload and the data sync finish.
                        InitializeTokenAsync();
                        SyncService.Instance.SyncDataAsync();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Clears the saved token, the in-memory token, the local profile row, the sync service's
        /// last-sync state and the auth header. Being async void, it cannot be awaited by callers.
        /// </summary>
        public async void Logout()
        {
            SecureStorage.Remove(App.TokenKey);
            // AuthToken is emptied before the first await, so IsAuthenticated is already false
            // when control returns to the caller.
            AuthToken = string.Empty;
            if (CurrentUser != null)
                await CurrentUser.DeleteItemAsync();
            CurrentUser = null;

            SyncService.Instance.ResetLastSync();
            App.Client.DefaultRequestHeaders.Authorization = null;
        }

        /// <summary>
        /// Picks a readable message from an error body: the first non-blank of "message", "error"
        /// and "detail" in a JSON object, otherwise the raw body cut to 250 characters. A blank
        /// body gives the fallback.
        /// </summary>
        private static string ParseAiErrorMessage(string errorBody, string fallback = "حدث خطأ أثناء معالجة الطلب")
        {
            if (string.IsNullOrWhiteSpace(errorBody))
                return fallback;

            try
            {
                using var doc = JsonDocument.Parse(errorBody);
                var root = doc.RootElement;

                // If the property is not a string, or the root is not an object, GetString or
                // TryGetProperty throws and the catch moves on to the raw-body rule.
                if (root.TryGetProperty("message", out var messageEl) && !string.IsNullOrWhiteSpace(messageEl.GetString()))
                    return messageEl.GetString();

                if (root.TryGetProperty("error", out var errorEl) && !string.IsNullOrWhiteSpace(errorEl.GetString()))
                    return errorEl.GetString();

                if (root.TryGetProperty("detail", out var detailEl) && !string.IsNullOrWhiteSpace(detailEl.GetString()))
                    return detailEl.GetString();
            }
            catch
            {
                // Use raw response body as fallback.
            }

            // A 100-character body is returned whole; a 300-character body becomes its first 250
            // characters plus "...".
            if (errorBody.Length <= 250)
                return errorBody;

            return errorBody.Substring(0, 250) + "...";
        }

        /// <summary>
        /// Makes an authenticated query to the /api/ai/ask/ endpoint
        /// </summary>
        /// <typeparam name="T">The type of object expected in the response</typeparam>
        /// <param name="askType">Type of ask (e.g., 'lesson_plan', 'evaluation', 'announcement')</param>
        /// <param name="context">Context object with lesson information</param>
        /// <param name="userPrompt">User's prompt/question</param>
        /// <returns>Wrapper holding the parsed response of type T, or an error message if failed</returns>
        public async Task<AiResponseWrapper<T>> MakeAuthenticatedQueryAsync<T>(string askType, object context, string userPrompt, List<AiQuestionAnswer> answers = null)
        {
            // Only the local token is checked; the request then relies on the Authorization header
            // set at login or startup.
            if (!IsAuthenticated())
            {
                return new AiResponseWrapper<T>
                {
                    IsSuccess = false,
                    ErrorMessage = "المستخدم غير مسجل الدخول. يرجى تسجيل الدخول أولاً."
                };
            }

            try
            {
                var requestData = new
                {
                    askType = askType,
                    context = context,
                    userPrompt = userPrompt,
                    answers = answers
                };

                // Camel case also applies to nested objects, so a context property Matiere is sent
                // as "matiere"; the top-level names are already lower camel, and a null answers
                // list is sent as null.
                var options = new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                };

                var jsonPayload = JsonSerializer.Serialize(requestData, options);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                var response = await App.Client.PostAsync("/api/ai/ask/", content);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var deserializeOptions = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    };

                    // T must match the whole response body; a JSON null gives a successful wrapper
                    // with a default Response.
                    var result = JsonSerializer.Deserialize<T>(responseString, deserializeOptions);

                    return new AiResponseWrapper<T>
                    {
                        Response = result,
                        IsSuccess = true
                    };
                }
                else
                {
                    var errorResponse = await response.Content.ReadAsStringAsync();
                    // Error text comes from the response body through ParseAiErrorMessage, with
                    // the generic Arabic message when the body is blank.
                    var message = ParseAiErrorMessage(errorResponse, "حدث خطأ أثناء معالجة الطلب");
                    return new AiResponseWrapper<T>
                    {
                        IsSuccess = false,
                        ErrorMessage = message
                    };
                }
            }
            catch (Exception ex)
            {
                // Network and deserialization errors show the exception message instead of Arabic
                // text.
                return new AiResponseWrapper<T>
                {
                    IsSuccess = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Asks /api/plan-annuel/ for a yearly plan and returns the parsed list in the same wrapper
        /// shape as MakeAuthenticatedQueryAsync; nothing is saved locally.
        /// </summary>
        public async Task<AiResponseWrapper<List<PlanAnnuel>>> GeneratePlanAsync(string matiere, int niveau, string userPrompt, string filiere = "")
        {
            if (!IsAuthenticated())
            {
                return new AiResponseWrapper<List<PlanAnnuel>>
                {
                    IsSuccess = false,
                    ErrorMessage = "المستخدم غير مسجل الدخول. يرجى تسجيل الدخول أولاً."
                };
            }

            try
            {
                var requestData = new
                {
                    matiere = matiere,
                    niveau = niveau,
                    userPrompt = userPrompt,
                    filiere = filiere ?? ""
                };

                // Default options keep the anonymous property names as written, and they are
                // already lower case.
                var jsonPayload = JsonSerializer.Serialize(requestData);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                var url = "/api/plan-annuel/";
                var response = await App.Client.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var deserializeOptions = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    };

                    var result = JsonSerializer.Deserialize<List<PlanAnnuel>>(responseString, deserializeOptions);

                    return new AiResponseWrapper<List<PlanAnnuel>>
                    {
                        Response = result,
                        IsSuccess = true
                    };
                }
                else
                {
                    var errorResponse = await response.Content.ReadAsStringAsync();
                    var message = ParseAiErrorMessage(errorResponse, "حدث خطأ أثناء معالجة الطلب");
                    return new AiResponseWrapper<List<PlanAnnuel>>
                    {
                        IsSuccess = false,
                        ErrorMessage = message
                    };
                }
            }
            catch (Exception ex)
            {
                return new AiResponseWrapper<List<PlanAnnuel>>
                {
                    IsSuccess = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Fetches educational resources for a specific matiere, niveau, and optionally cours.
        /// Defaults to empty list on failure.
        /// </summary>
        public async Task<(List<CoursResourceDto> Resources, string ErrorMessage, bool IsSubscriptionError)> GetCoursResourcesAsync(string matiere, string niveau, string coursTitle = "", string filiere = "")
        {
            // Sends a GET with escaped query values and maps statuses to messages: 403 sets the
            // subscription flag, 401 asks for login, and other errors report the status code.
            // Every path returns a non-null list, empty on failure.
            if (App.Client == null)
                return (new List<CoursResourceDto>(), "تعذر الاتصال بالخادم.", false);

            try
            {
                // A null matiere or niveau is sent as an empty value; escaping turns a space into
                // %20, so "sciences naturelles" becomes "sciences%20naturelles".
                var url = $"/api/cours-resources/?matiere={Uri.EscapeDataString(matiere ?? "")}&niveau={Uri.EscapeDataString(niveau ?? "")}";
                if (!string.IsNullOrWhiteSpace(coursTitle))
                    url += $"&cours_title={Uri.EscapeDataString(coursTitle)}";
                if (!string.IsNullOrWhiteSpace(filiere))
                    url += $"&filiere={Uri.EscapeDataString(filiere)}";

                var response = await App.Client.GetAsync(url);

                // Checked before IsSuccessStatusCode; 403 is the only case that sets
                // IsSubscriptionError to true.
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    return (new List<CoursResourceDto>(), "يجب أن تكون مشتركاً للوصول إلى الموارد التعليمية.", true);
                }

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return (new List<CoursResourceDto>(), "يرجى تسجيل الدخول للوصول إلى الموارد التعليمية.", false);
                }

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    // A JSON null body becomes an empty list.
                    var resources = JsonSerializer.Deserialize<List<CoursResourceDto>>(responseString, options) ?? new List<CoursResourceDto>();
                    return (resources, string.Empty, false);
                }

                // The error body is read, but the message shows only the status code name, such as
                // InternalServerError.
                var body = await response.Content.ReadAsStringAsync();
                return (new List<CoursResourceDto>(), $"خطأ من الخادم: {response.StatusCode}", false);
            }
            catch (Exception ex)
            {
                return (new List<CoursResourceDto>(), $"خطأ في الاتصال: {ex.Message}", false);
            }
        }

        /// <summary>
        /// Fetches print templates, filtered by an optional matiere and template type. Any failure,
        /// including a non-success status, gives an empty list.
        /// </summary>
        public async Task<List<HtmlPrintTemplateDto>> GetHtmlTemplatesAsync(string matiere = null, string templateType = null)
        {
            try
            {
                var queryParts = new List<string>();

                if (!string.IsNullOrWhiteSpace(matiere))
                    queryParts.Add($"matiere={Uri.EscapeDataString(matiere)}");

                if (!string.IsNullOrWhiteSpace(templateType))
                    queryParts.Add($"template_type={Uri.EscapeDataString(templateType)}");

                var url = "/api/html-templates/";

                // With both filters the URL is
                // "/api/html-templates/?matiere=...&template_type=..."; with none it has no query
                // string.
                if (queryParts.Count > 0)
                    url += "?" + string.Join("&", queryParts);

                // App.Client is not checked for null; if it is null this line throws and the catch
                // returns an empty list.
                var response = await App.Client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    return JsonSerializer.Deserialize<List<HtmlPrintTemplateDto>>(responseString, options) ?? new List<HtmlPrintTemplateDto>();
                }

                return new List<HtmlPrintTemplateDto>();
            }
            catch (Exception ex)
            {
                return new List<HtmlPrintTemplateDto>();
            }
        }

        // ==================== AI DYNAMIC QUESTIONS ====================

        /// <summary>
        /// Get dynamic questions based on askType and context
        /// </summary>
        /// <param name="askType">Type of content (lesson_plan, evaluation, announcement, competency_evaluation)</param>
        /// <param name="context">Context object with matiere, titre, niveau, filiere</param>
        /// <param name="userPrompt">Optional user prompt to include in context</param>
        /// <returns>List of questions or empty list on failure</returns>
        public async Task<List<AiQuestionItem>> GetAiQuestionsAsync(string askType, object context, string userPrompt = "")
        {
            if (App.Client == null)
                return new List<AiQuestionItem>();

            try
            {
                // A null context is sent as an empty JSON object and a null prompt as an empty
                // string; names go out as written because default options are used.
                var requestPayload = new
                {
                    askType = askType,
                    context = context ?? new { },
                    userPrompt = userPrompt ?? ""
                };

                var json = JsonSerializer.Serialize(requestPayload);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var url = "/api/ai/get-questions/";
                var response = await App.Client.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    var questionsResponse = JsonSerializer.Deserialize<AiQuestionsResponseDto>(responseString, options);

                    // Questions are returned only when the server sets HasQuestions to true and
                    // supplies a list; otherwise the empty list at the end is returned.
                    if (questionsResponse?.HasQuestions == true && questionsResponse.Questions != null)
                    {
                        return questionsResponse.Questions;
                    }
                }
            }
            catch (Exception ex)
            {
                // Silently fail - questions are optional
            }

            return new List<AiQuestionItem>();
        }

        /// <summary>
        /// Check if questions exist and prompt user for answers
        /// </summary>
        /// <param name="askType">Type of content</param>
        /// <param name="context">Context with matiere, titre, etc.</param>
        /// <param name="userPrompt">Optional user prompt</param>
        /// <returns>List of answered questions or empty list if cancelled</returns>
        public async Task<List<AiQuestionAnswer>> PromptForQuestionsIfNeededAsync(string askType, object context, string userPrompt = "")
        {
            // Get questions from API
            var questions = await GetAiQuestionsAsync(askType, context, userPrompt);

            // No questions means no page is shown and an empty answer list is returned at once.
            if (questions == null || questions.Count == 0)
                return new List<AiQuestionAnswer>();

            // Show modal page for questions
            var tcs = new TaskCompletionSource<List<AiQuestionAnswer>>();
            // The view model receives tcs, and this method returns only once that task completes,
            // so answering or cancelling on the page has to complete it.
            var viewModel = new ViewModels.AiQuestionsViewModel(questions, tcs);
            var page = new Views.Common.AiQuestionsPage(viewModel);

            // Show as modal
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var modalPage = new NavigationPage(page)
                {
                    BarBackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#0284c7"),
                    BarTextColor = Microsoft.Maui.Graphics.Colors.White
                };

                // Pushed on the main thread because navigation touches the UI; this await ends
                // once the page is shown, not when it closes.
                await Shell.Current.Navigation.PushModalAsync(modalPage);
            });

            // Wait for user to answer or cancel
            var answers = await tcs.Task;

            return answers;
        }

        /// <summary>
        /// Redeems a subscription code with optional profile fields. Returns a success flag and a
        /// message, plus the subscription type and end date sent by the server on success.
        /// </summary>
        public async Task<(bool Success, string Message, string SubscriptionType, string EndDate)> RedeemSubscriptionCodeAsync(
            string code, string fullName = "", string matiere = "", string etab = "", string phoneNumber = "")
        {
            // The type and end date entries are null on every failure path.
            if (App.Client == null)
                return (false, "تعذر الاتصال بالخادم.", null, null);

            try
            {
                // Multi-word fields use snake_case names, written directly in the anonymous type
                // because default options keep names as written.
                var payload = new
                {
                    code = code,
                    full_name = fullName,
                    matiere = matiere,
                    etab = etab,
                    phone_number = phoneNumber
                };

                var json = JsonSerializer.Serialize(payload);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var url = "/api/subscription/redeem/";
                var response = await App.Client.PostAsync(url, content);
                // The body is read before the status is checked because both branches parse it.
                var responseString = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                if (response.IsSuccessStatusCode)
                {
                    var result = JsonSerializer.Deserialize<RedeemResultDto>(responseString, options);
                    return (true, result?.Message ?? "تم تفعيل الاشتراك بنجاح!", result?.SubscriptionType, result?.SubscriptionEndDate);
                }
                else
                {
                    // Error text prefers "error", then "message", then the Arabic invalid-code
                    // text; an error body that is not JSON throws and is reported through the
                    // catch as a connection error.
                    var error = JsonSerializer.Deserialize<RedeemResultDto>(responseString, options);
                    return (false, error?.Error ?? error?.Message ?? "رمز التفعيل غير صالح.", null, null);
                }
            }
            catch (Exception ex)
            {
                return (false, $"خطأ في الاتصال: {ex.Message}", null, null);
            }
        }
    }
}
