/*
 * Builds the daily teaching journal in two ways: as a list of calendar entries for the screen, and
 * as a printable HTML page. LoadData merges finished lessons, holidays, absences and custom items
 * into TotalCours, newest first. openCours sends a tapped entry to the course viewer or to the
 * custom-item editor. print asks for a range, gathers sessions for that range, groups them into
 * day and holiday cards, and fills an embedded HTML template through {{key}} placeholders before
 * opening PrintPage. Both paths read the current school year from Tools, and LoadData must run
 * again after any deletion so the list stays current.
 */
using CommunityToolkit.Maui.Alerts;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using System.Globalization;
using System.Text;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Exposes the merged journal list plus commands for opening an entry, printing and adding a
    /// custom item.
    /// </summary>
    public class CahierJournalViewModel : BaseViewModel
    {
        /// <summary>
        /// Has a private setter and no change notification of its own, so LoadData raises
        /// OnPropertyChanged by hand after replacing the whole list.
        /// </summary>
        public List<CahierJournalModel> TotalCours { get; private set; }
        public Command<CahierJournalModel> OpenCoursCommand { get; }

        public Command PrintCommand { get; }
        public Command AddJournalItemCommand { get; }

        public CahierJournalViewModel()
        {
            // Binds each tapped CahierJournalModel to openCours, which ignores null and entries
            // with an empty Id.
            OpenCoursCommand = new Command<CahierJournalModel>(openCours);
            PrintCommand = new Command(print);
            AddJournalItemCommand = new Command(async () =>
            {
                // A relative route with no query string, so the edit page opens with no item
                // selected.
                await Shell.Current.GoToAsync("EditCahierJournalItemPage");
            });
        }

        /// <summary>
        /// Declared async void, so any exception would escape to the UI thread; the outer try/catch
        /// turns every failure in the pipeline into a toast instead.
        /// </summary>
        private async void print()
        {
            try
            {
                // The three choices select two modes: the first two plan upcoming sessions from
                // the timetable, and the third lists what was recorded for the whole year.
                var printMode = await Shell.Current.DisplayActionSheet(
                    "اختر محتوى الطباعة للدفتر اليومي",
                    "إلغاء",
                    null,
                    "اليوم الموالي",
                    "الأسبوع القادم",
                    "الدفتر اليومي المنجز)"
                );

                // Dismissing the sheet without a choice yields null or empty, and the cancel
                // button yields its own label; both end the command before any data is read.
                if (string.IsNullOrEmpty(printMode) || printMode == "إلغاء")
                    return;

                // The HTML template ships as an embedded resource in this assembly, so its name
                // must match the project's default namespace and folder path.
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var resourceName = "Obvolix.Resources.Others.cj_template.html";
                string templateHtml;

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    // A null stream means the resource name did not match; the user gets a toast
                    // and nothing is printed.
                    if (stream == null)
                    {
                        await Toast.Make("القالب غير موجود في الموارد").Show();
                        return;
                    }
                    using (var reader = new StreamReader(stream))
                        templateHtml = await reader.ReadToEndAsync();
                }

                // الحصول على المعلومات الشخصية
                string nom = await Settings.GetInfoAsync(Settings.InfoType.NomProf, "");
                // Each setting falls back to an empty string, so a missing value leaves its
                // placeholder blank rather than failing.
                string prenom = await Settings.GetInfoAsync(Settings.InfoType.PrenomProf, "");
                string wilaya = await Settings.GetInfoAsync(Settings.InfoType.Wilaya, "");
                string dateNais = await Settings.GetInfoAsync(Settings.InfoType.DateNais, "");
                string lieuNais = await Settings.GetInfoAsync(Settings.InfoType.LieuNais, "");
                string sitFam = await Settings.GetInfoAsync(Settings.InfoType.SitFam, "");
                string nbEnf = await Settings.GetInfoAsync(Settings.InfoType.NBEnfant, "");
                string diplome = await Settings.GetInfoAsync(Settings.InfoType.Diplome, "");
                string dateE = await Settings.GetInfoAsync(Settings.InfoType.DateE, "");
                string poste = await Settings.GetInfoAsync(Settings.InfoType.Poste, "");
                string qualite = await Settings.GetInfoAsync(Settings.InfoType.Qualite, "");

                // Only the first subject returned by Tools.getMatieres is printed; with no
                // subjects the field stays empty.
                string etab = Tools.Etablissement?.name ?? "";
                await Tools.getMatieres();
                string subject = (Tools.Matieres?.Length > 0) ? Tools.Matieres[0] : "";

                // الحصول على معلومات السنة الدراسية، الأقسام
                var annee = Tools.AnneeEnCours ?? await Tools.GetAnneeAsync();
                // The cached year is used when present, and the fetch runs only when
                // Tools.AnneeEnCours is null.
                string schoolYear = annee?.ToString() ?? "";
                var classes = (await annee.getClasses());
                // Keyed by class Id so that timetable rows and finished courses can look up their
                // class in constant time.
                var classesDict = classes.ToDictionary(c => c.Id, c => c);

                // التواريخ المحورية للصفحة
                var emplois = await Emploie.WhereAsync(e => e.idannee == annee.Id);
                // A null year gives an empty holiday list here instead of a null-reference
                // failure.
                var vacances = await (annee?.GetVacancesAsync() ?? Task.FromResult(new List<Vacance>()));
                var finishedCourses = await CoursFini.GetDataAsync();
                // Keys have the form class_group_course. A course finished with group 0 (the whole
                // class) is also stored under groups 1 and 2, so neither sub-group is offered that
                // course again.
                var finishedIdsByClassGroup = new HashSet<string>();
                foreach (var finished in finishedCourses)
                {
                    finishedIdsByClassGroup.Add($"{finished.idclasse}_{finished.groupe}_{finished.idcours}");
                    if (finished.groupe == 0)
                    {
                        finishedIdsByClassGroup.Add($"{finished.idclasse}_1_{finished.idcours}");
                        finishedIdsByClassGroup.Add($"{finished.idclasse}_2_{finished.idcours}");
                    }
                }

                // جلب دروس السنة (لاستخدامها في ملء الحصص الفارغة بمحتوى منهجي)
                var allCourses = await Cours.WhereAsync(c => c.idannee == annee.Id);

                // تجميع الجلسات المنتقاة للطباعة
                var sessionsList = new List<(DateTime Date, string NomClasse, string Groupe, string CONTENU, string REMARQUE)>();
                // Holds only the holidays that touch the printed dates in the planning modes; the
                // finished mode replaces it with every holiday of the year.
                var targetVacances = new List<Vacance>();

                if (printMode == "اليوم الموالي" || printMode == "الأسبوع القادم")
                {
                    var targetDates = new List<DateTime>();
                    var todayDate = DateTime.Today;

                    if (printMode == "اليوم الموالي")
                    {
                        // Friday and Saturday are skipped. If tomorrow is Friday, two days are
                        // added to reach Sunday; if tomorrow is Saturday, one day is added. For
                        // example, on a Thursday the next date printed is the following Sunday.
                        var nextDate = todayDate.AddDays(1);
                        if (nextDate.DayOfWeek == DayOfWeek.Friday) nextDate = nextDate.AddDays(2);
                        else if (nextDate.DayOfWeek == DayOfWeek.Saturday) nextDate = nextDate.AddDays(1);
                        targetDates.Add(nextDate);
                    }
                    else
                    {
                        // Walks forward to the first Sunday. If today is already Sunday the loop
                        // does not run, so the week printed starts today.
                        var currentWeekStart = todayDate;
                        while (currentWeekStart.DayOfWeek != DayOfWeek.Sunday)
                            currentWeekStart = currentWeekStart.AddDays(1);
                        // Five consecutive days starting on Sunday give Sunday through Thursday,
                        // matching the jour indexes 1 to 5.
                        for (int i = 0; i < 5; i++)
                            targetDates.Add(currentWeekStart.AddDays(i));
                    }

                    // Keeps the courses already planned during this print run, so that two
                    // sessions of the same class and group in the range get successive courses
                    // rather than the same one.
                    var assignedInRun = new HashSet<string>();

                    foreach (var date in targetDates)
                    {
                        // The range check compares dates only and includes both ends; a date
                        // inside a holiday gets no sessions at all.
                        var vac = vacances.FirstOrDefault(v => date.Date >= v.start.Date && date.Date <= v.end.Date);
                        if (vac != null)
                        {
                            // Deduplicated by Id, so a holiday that covers several planned days
                            // becomes a single card.
                            if (!targetVacances.Any(tv => tv.Id == vac.Id))
                                targetVacances.Add(vac);
                        }
                        else
                        {
                            // Day indexes 1 to 5 run Sunday to Thursday. This must match
                            // Emploie.jour and the row order in BuildWeeklyScheduleHtml.
                            int jourIndex = date.DayOfWeek switch
                            {
                                DayOfWeek.Sunday => 1,
                                DayOfWeek.Monday => 2,
                                DayOfWeek.Tuesday => 3,
                                DayOfWeek.Wednesday => 4,
                                DayOfWeek.Thursday => 5,
                                _ => -1
                            };

                            // Friday and Saturday map to -1 and produce no sessions, which would
                            // only matter for a date the earlier skipping did not remove.
                            if (jourIndex >= 0)
                            {
                                // Sorting by slot number lets the course assignment follow the
                                // order of the day, so an earlier slot takes the lower-numbered
                                // course.
                                var dayEmploiS = emplois.Where(e => e.jour == jourIndex).OrderBy(e => e.heure).ToList();
                                foreach (var emp in dayEmploiS)
                                {
                                    // Leaves cls null when the timetable refers to a class outside
                                    // this year; that session then gets an empty class name and no
                                    // course.
                                    classesDict.TryGetValue(emp.idclace, out var cls);
                                    // The long class label is preferred, and the short label is
                                    // used only when the long one is null.
                                    string clsName = cls?.LongText ?? cls?.Text ?? "";
                                    string groupText = emp.groupe > 0 ? $"ف {emp.groupe}" : "";

                                    // Picks the lowest-numbered course of the class level and
                                    // subject that is neither finished nor already assigned in
                                    // this run. Example: courses 1 and 2 are unfinished and two
                                    // sessions of the same class and group fall in the week, so
                                    // the first session gets 1, the second gets 2, and any third
                                    // gets the fallback title.
                                    var cours = allCourses
                                        .Where(c => cls != null && c.niveau == cls.Niveau && c.matiere == emp.matiere)
                                        .Where(c => !finishedIdsByClassGroup.Contains($"{emp.idclace}_{emp.groupe}_{c.Id}")
                                                 && !assignedInRun.Contains($"{emp.idclace}_{emp.groupe}_{c.Id}"))
                                        .OrderBy(c => c.num)
                                        .FirstOrDefault();

                                    // When every course is used up or the class is unknown, a
                                    // generic review or activity label fills the slot.
                                    string coursTitle = cours != null ? cours.titre : "مراجعة / نشاط تعليمي";
                                    if (cours != null)
                                    {
                                        assignedInRun.Add($"{emp.idclace}_{emp.groupe}_{cours.Id}");
                                    }

                                    // The session start is the date at midnight plus HeureJour
                                    // hours, which also fixes the session's place when a day's
                                    // sessions are sorted later.
                                    DateTime opStart = date.Date.AddHours(emp.HeureJour);
                                    sessionsList.Add((opStart, clsName, groupText, coursTitle, ""));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Finished-journal mode: it covers the year from trim1 through DateFin, and
                    // every holiday of the year is shown.
                    targetVacances = vacances;
                    var finishedCoursesList = await CoursFini.WhereAsync(cf => cf.date >= annee.trim1 && cf.date <= annee.DateFin);
                    foreach (var cours in finishedCoursesList)
                    {
                        // Class and course names come from the finished record's own navigation
                        // properties, each falling back to an empty string when null.
                        string clsName = cours.Classe?.LongText ?? cours.Classe?.Text ?? "";
                        string groupText = cours.groupe > 0 ? $"ف {cours.groupe}" : "";
                        string coursTitle = cours.Cours?.titre ?? "";
                        sessionsList.Add((cours.date, clsName, groupText, coursTitle, ""));
                    }

                    // تضمين الغيابات للمدة
                    var abscences = await (annee?.GetAbscences() ?? Task.FromResult(new List<Abscence>()));
                    // Each absence adds one row at its start date and time, under a fixed class
                    // label, with its reason as the content or a default teacher-absence text.
                    foreach (var ab in abscences)
                    {
                        sessionsList.Add((ab.dated, "غياب", "", ab.motif ?? "غياب أستاذ", ""));
                    }

                    // Custom journal items of this year inside the same date window; an item with
                    // no class name gets a generic activity label.
                    var customItemsList = await CahierJournalItem.WhereAsync(ci => ci.idannee == annee.Id && ci.date >= annee.trim1 && ci.date <= annee.DateFin);
                    foreach (var ci in customItemsList)
                    {
                        string cName = !string.IsNullOrWhiteSpace(ci.classe) ? ci.classe : "نشاط خاص";
                        sessionsList.Add((ci.date, cName, "", ci.title + ": " + ci.content, ""));
                    }
                }

                // The ar-DZ culture supplies Arabic day and month names for every date printed on
                // the cards.
                var arCulture = new CultureInfo("ar-DZ");
                // Each block is either one calendar day holding its sorted sessions, or one
                // holiday holding a null session list together with its end date.
                var chronologicalBlocks = new List<(DateTime SortDate, bool IsVacance, string VacanceNom, DateTime VacanceEnd, List<(DateTime Date, string NomClasse, string Groupe, string CONTENU, string REMARQUE)> Seances)>();

                // Sessions are grouped by calendar day, so absences and custom items on the same
                // date share a card with the lessons.
                var sessionGroups = sessionsList.GroupBy(s => s.Date.Date);
                foreach (var grp in sessionGroups)
                {
                    var sortedSeances = grp.OrderBy(s => s.Date).ToList();
                    // DateTime.MinValue marks that a day block has no end date.
                    chronologicalBlocks.Add((grp.Key, false, "", DateTime.MinValue, sortedSeances));
                }

                foreach (var vac in targetVacances)
                {
                    // A holiday block is placed at its start date, and a missing name is replaced
                    // by a generic holiday label.
                    chronologicalBlocks.Add((vac.start, true, vac.nom ?? "عطلة مدرسية", vac.end, null));
                }

                // LINQ OrderBy is stable, so blocks with the same SortDate keep their insertion
                // order, with day blocks ahead of holiday blocks.
                var sortedBlocks = chronologicalBlocks.OrderBy(t => t.SortDate).ToList();

                var cardsBuilder = new StringBuilder();
                foreach (var block in sortedBlocks)
                {
                    if (block.IsVacance)
                    {
                        string startStr = block.SortDate.ToString("dd MMMM yyyy", arCulture);
                        // An end date of MinValue prints as an empty string instead of a year-one
                        // date.
                        string endStr = block.VacanceEnd != DateTime.MinValue ? block.VacanceEnd.ToString("dd MMMM yyyy", arCulture) : "";
                        cardsBuilder.AppendLine($@"
                <div class=""vacance-card"">
                    <div class=""vacance-title"">🏖️ {System.Net.WebUtility.HtmlEncode(block.VacanceNom)}</div>
                    <div class=""vacance-dates"">من: {startStr} &nbsp;&nbsp; إلى: {endStr}</div>
                </div>");
                    }
                    else
                    {
                        // The header shows the weekday and full date together with the number of
                        // sessions in that block.
                        string dayDateStr = block.SortDate.ToString("dddd dd MMMM yyyy", arCulture);
                        cardsBuilder.AppendLine($@"
                <div class=""day-card"">
                    <div class=""day-card-header"">
                        <span>📅 {System.Net.WebUtility.HtmlEncode(dayDateStr)}</span>
                        <span>{block.Seances.Count} حصة</span>
                    </div>
                    <div class=""day-card-body"">");

                        foreach (var session in block.Seances)
                        {
                            // Every session is shown as exactly one hour long; for example, a
                            // 09:00 start prints as 09:00 - 10:00.
                            string timeRange = $"{session.Date:HH:mm} - {session.Date.AddHours(1):HH:mm}";
                            // Each text field is HTML-encoded so that names or content containing
                            // markup characters cannot break the page layout.
                            cardsBuilder.AppendLine($@"
                        <div class=""session-row"">
                            <span class=""session-time"">{System.Net.WebUtility.HtmlEncode(timeRange)}</span>
                            <span class=""session-class"">{System.Net.WebUtility.HtmlEncode(session.NomClasse)}</span>
                            <span class=""session-group"">{System.Net.WebUtility.HtmlEncode(session.Groupe)}</span>
                            <span class=""session-content"">{System.Net.WebUtility.HtmlEncode(session.CONTENU)}</span>
                            <span class=""session-remarks"">{System.Net.WebUtility.HtmlEncode(session.REMARQUE)}</span>
                        </div>");
                        }

                        // Closes the body div and the card div opened for this day.
                        cardsBuilder.AppendLine("    </div>\n</div>");
                    }
                }

                // When there are no sessions and no holidays, a single centered notice takes the
                // place of the cards.
                if (sortedBlocks.Count == 0)
                {
                    cardsBuilder.AppendLine(@"<div style=""text-align:center; padding:25px; color:#64748b;"">لا توجد حصص أو عطل مسجلة في هذا المجال الزمني</div>");
                }

                // Uses the short class labels with duplicates removed, so two classes sharing a
                // label are listed once.
                var assignedClassesNames = classes.Select(c => c.Text).Distinct();
                string assignedClasses = string.Join(" – ", assignedClassesNames);

                // بناء الجداول المعتادة (البرنامج الأسبوعي العادي والعطل)
                string weeklyScheduleHtml = BuildWeeklyScheduleHtml(emplois, classesDict);
                // Lists every holiday of the year, whatever print range was chosen.
                string holidaysTableHtml = BuildHolidaysTableHtml(vacances);

                // حقن القيم داخل القالب
                var placeholderRegex = new System.Text.RegularExpressions.Regex(@"{{\s*([^}]+?)\s*}}", System.Text.RegularExpressions.RegexOptions.Compiled);
                // The pattern matches {{ key }} with optional spaces inside the braces, and the
                // lazy group keeps two placeholders on one line from being captured as one.
                var html = placeholderRegex.Replace(templateHtml, match =>
                {
                    // The captured key is trimmed again because the lazy group can still end in
                    // spaces before the closing braces.
                    string key = match.Groups[1].Value.Trim();
                    switch (key)
                    {
                        case "journal_cards":
                            // The card and table fragments are already HTML and return unencoded;
                            // all plain text values below are encoded.
                            return cardsBuilder.ToString();
                        case "weekly_schedule_table":
                            return weeklyScheduleHtml;
                        case "holidays_table":
                            return holidaysTableHtml;
                        case "teacher_fullname":
                            // The trim removes the joining space when either name is empty.
                            return System.Net.WebUtility.HtmlEncode((nom + " " + prenom).Trim());
                        case "teacher_lastname":
                            return System.Net.WebUtility.HtmlEncode(nom);
                        case "teacher_firstname":
                            return System.Net.WebUtility.HtmlEncode(prenom);
                        case "birth_date":
                            return System.Net.WebUtility.HtmlEncode(dateNais);
                        case "birth_place":
                            return System.Net.WebUtility.HtmlEncode(lieuNais);
                        case "marital_status":
                            return System.Net.WebUtility.HtmlEncode(sitFam);
                        case "children_count":
                            return System.Net.WebUtility.HtmlEncode(nbEnf);
                        case "qualification":
                            return System.Net.WebUtility.HtmlEncode(diplome);
                        case "first_appointment_date":
                            return System.Net.WebUtility.HtmlEncode(dateE);
                        case "teacher_framework":
                            return System.Net.WebUtility.HtmlEncode(poste);
                        case "teacher_status":
                            return System.Net.WebUtility.HtmlEncode(qualite);
                        case "wilaya":
                            return System.Net.WebUtility.HtmlEncode(wilaya);
                        case "school_name":
                            return System.Net.WebUtility.HtmlEncode(etab);
                        case "school_year":
                            return System.Net.WebUtility.HtmlEncode(schoolYear);
                        case "subject":
                            return System.Net.WebUtility.HtmlEncode(subject);
                        case "assigned_classes":
                            return System.Net.WebUtility.HtmlEncode(assignedClasses);
                        // An unknown placeholder is replaced with nothing, so a template typo
                        // shows as a gap instead of raw braces.
                        default:
                            return "";
                    }
                });

                // The page title includes the chosen option label, which tells the three print
                // modes apart.
                var printPage = new PrintPage(html, $"الكراس اليومي - {printMode}");
                await Shell.Current.Navigation.PushAsync(printPage);
            }
            catch (Exception ex)
            {
                // Any failure in loading, querying or templating ends here, and the exception
                // message is shown in a toast.
                await Toast.Make("خطأ أثناء التحضير للطباعة: " + ex.Message).Show();
            }
        }

        /// <summary>
        /// Builds a grid with one row per school day and eight slot columns. The row index jour+1
        /// must equal Emploie.jour, and h must equal Emploie.heure. Example: jour=3 and heure=5
        /// lands in the Tuesday row under the fifth header, 13-14, since there is no column for
        /// 12-13.
        /// </summary>
        private static string BuildWeeklyScheduleHtml(List<Emploie> emplois, Dictionary<Guid, Classe> classesDict)
        {
            var sb = new StringBuilder();
            sb.AppendLine("<table class=\"custom-table\">");
            sb.AppendLine("<thead><tr><th>الأيام</th><th>08-09</th><th>09-10</th><th>10-11</th><th>11-12</th><th>13-14</th><th>14-15</th><th>15-16</th><th>16-17</th></tr></thead>");
            sb.AppendLine("<tbody>");

            var joursNoms = new[] { "الأحد", "الإثنين", "الثلاثاء", "الأربعاء", "الخميس" };
            for (int jour = 0; jour < 5; jour++)
            {
                sb.AppendLine("<tr>");
                sb.AppendLine($"<th style=\"background:#f8fafc; font-weight:bold;\">{joursNoms[jour]}</th>");
                for (int h = 1; h <= 8; h++)
                {
                    // Several timetable rows can share a slot, for example two sub-groups, and
                    // they are then joined with line breaks in one cell.
                    var sess = emplois.Where(e => e.jour == jour + 1 && e.heure == h).ToList();
                    if (sess.Count == 0)
                    {
                        sb.AppendLine("<td></td>");
                    }
                    else
                    {
                        var cellItems = string.Join("<br/>", sess.Select(s =>
                        {
                            classesDict.TryGetValue(s.idclace, out var cls);
                            string cName = cls?.Text ?? "";
                            // A group above zero adds a small sub-group badge; group 0 adds
                            // nothing after the class name.
                            string gText = s.groupe > 0 ? $" <span class=\"sub-group\">ف{s.groupe}</span>" : "";
                            return $"{System.Net.WebUtility.HtmlEncode(cName)}{gText}";
                        }));
                        sb.AppendLine($"<td>{cellItems}</td>");
                    }
                }
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Sorts holidays by start date and prints each one's date range; a null or empty list
        /// gives one row spanning both columns with a no-holidays notice.
        /// </summary>
        private static string BuildHolidaysTableHtml(List<Vacance> vacances)
        {
            var sb = new StringBuilder();
            sb.AppendLine("<table class=\"custom-table\">");
            sb.AppendLine("<thead><tr><th style=\"width: 35%;\">العطلة</th><th>الفترة</th></tr></thead>");
            sb.AppendLine("<tbody>");

            if (vacances != null && vacances.Count > 0)
            {
                var arCulture = new CultureInfo("ar-DZ");
                foreach (var v in vacances.OrderBy(v => v.start))
                {
                    string startStr = v.start.ToString("dd MMMM yyyy", arCulture);
                    string endStr = v.end.ToString("dd MMMM yyyy", arCulture);
                    string vName = v.nom ?? "عطلة";

                    sb.AppendLine($"<tr><th style=\"background:#f8fafc;\">{System.Net.WebUtility.HtmlEncode(vName)}</th><td>من {startStr} إلى {endStr}</td></tr>");
                }
            }
            else
            {
                sb.AppendLine("<tr><td colspan=\"2\" style=\"text-align:center; color:#64748b;\">لا توجد عطل مسجلة</td></tr>");
            }

            sb.AppendLine("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Custom items are handled first and return early. Their Id belongs to a CahierJournalItem
        /// and not to a CoursFini, so they must never reach the CoursFini lookup below.
        /// </summary>
        private async void openCours(CahierJournalModel cahier)
        {
            if (cahier == null)
                return;

            if (cahier.IsCustomItem && cahier.CustomItem != null)
            {
                var action = await Shell.Current.DisplayActionSheet(cahier.CustomItem.title, "إلغاء", null, "تعديل", "حذف");
                if (action == "تعديل")
                {
                    // The item Id goes through the ItemIdStr query parameter so the edit page can
                    // load that item.
                    await Shell.Current.GoToAsync($"{nameof(EditCahierJournalItemPage)}?ItemIdStr={cahier.CustomItem.Id}");
                }
                else if (action == "حذف")
                {
                    if (await Shell.Current.DisplayAlert("تأكيد الحذف", "هل تريد حذف هذا النشاط من الدفتر اليومي؟", "نعم، احذف", "إلغاء"))
                    {
                        // After deleting, the whole list is rebuilt so the removed entry
                        // disappears from TotalCours.
                        await cahier.CustomItem.DeleteItemAsync();
                        await LoadData();
                    }
                }
                return;
            }

            // Holidays and absences keep Guid.Empty, so tapping them does nothing; only
            // finished-course entries go on to the course viewer.
            if (cahier.Id != Guid.Empty)
            {
                var coursFini = await CoursFini.GetAsync(cahier.Id);
                if (coursFini != null)
                {
                    var cours = await coursFini.GetCours();
                    if (cours != null)
                    {
                        await Shell.Current.GoToAsync($"{nameof(CoursViewPage)}?{nameof(CoursViewPage.idCoursStr)}={cours.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Builds every calendar entry for the current school year and replaces TotalCours in one
        /// step. It assumes Tools.AnneeEnCours is already set.
        /// </summary>
        public async Task LoadData()
        {
            var classes = await Tools.AnneeEnCours.getClasses();
            var courses = await Cours.WhereAsync(c => c.idannee == Tools.AnneeEnCours.Id);
            var classesIds = classes.Select(c => c.Id).ToArray();
            var customItems = await CahierJournalItem.WhereAsync(c => c.idannee == Tools.AnneeEnCours.Id);

            // The two cross products with Where filters act as inner joins: a finished record
            // appears only if both its class and its course belong to this year. Each entry lasts
            // the course's duree in hours and uses its class colour.
            var result1 = (await CoursFini.GetDataAsync())
                .SelectMany(cf => classes, (cf, classe) => new { cf, classe })
                .Where(a => a.classe.Id == a.cf.idclasse)
                .SelectMany(a => courses, (a, cours) => new { a, cours })
                .Where(a => a.cours.Id == a.a.cf.idcours)
                .Select(a => new CahierJournalModel
                {
                    Id = a.a.cf.Id,
                    objet = $"{a.a.classe.Text}{((a.a.cf.groupe > 0) ? " ف" + a.a.cf.groupe.ToString() : "")} - {a.cours.titre}",
                    startAt = a.a.cf.date,
                    endAt = a.a.cf.date.AddHours(a.cours.duree),
                    background = (Brush)a.a.classe.Color
                });

            var abscences = await Tools.AnneeEnCours.GetAbscences();
            var vacances = await Tools.AnneeEnCours.GetVacancesAsync();

            // A holiday entry runs from midnight of its first day to 23:59 of its last day, so it
            // covers the whole end day.
            var result2 = vacances.Select(v => new CahierJournalModel
            {
                objet = v.nom,
                startAt = v.start.Date,
                endAt = v.end.Date.AddHours(23).AddMinutes(59),
                background = Brush.DarkGray,
            }
            );

            // An absence entry runs from its dated to its datef and keeps an empty Id, so
            // openCours ignores it.
            var totalResultsAbscences = abscences.Select(a => new CahierJournalModel
            {
                Id = Guid.Empty,
                objet = $"غياب:{a.motif}",
                startAt = a.dated,
                endAt = a.datef,
                background = Brush.DarkRed,
            }
            );

            // Each custom item is shown as one hour long. The class prefix and the content suffix
            // appear only when those fields hold visible text.
            var customResultsUnion = customItems.Select(ci => new CahierJournalModel
            {
                Id = ci.Id,
                objet = (!string.IsNullOrWhiteSpace(ci.classe) ? $"[{ci.classe}] " : "") + "نشاط: " + ci.title + (!string.IsNullOrWhiteSpace(ci.content) ? " - " + ci.content : ""),
                startAt = ci.date,
                endAt = ci.date.AddHours(1),
                background = Brush.DarkOrange,
                IsCustomItem = true,
                CustomItem = ci
            });

            // CahierJournalModel does not override Equals, so Union compares by reference; these
            // are all fresh objects, so nothing is merged away. The result is sorted newest first.
            TotalCours = result1.Union(result2).Union(totalResultsAbscences).Union(customResultsUnion).OrderByDescending(c => c.startAt).ToList();
            OnPropertyChanged(nameof(TotalCours));
        }

        /// <summary>
        /// Reloads every time the page appears, which picks up items added or edited on other
        /// pages.
        /// </summary>
        public override async Task OnAppearing()
        {
            await LoadData();
        }

        /// <summary>
        /// One row of the journal list. Its Id is a CoursFini Id for finished lessons, a
        /// CahierJournalItem Id for custom items, and empty for holidays and absences.
        /// </summary>
        public class CahierJournalModel
        {
            public Guid Id { get; set; } = Guid.Empty;
            public string objet { get; set; }
            public DateTime startAt { get; set; }
            public DateTime endAt { get; set; }
            public Brush background { get; set; }
            /// <summary>
            /// When true, openCours uses CustomItem for the edit and delete actions instead of
            /// looking up a finished course.
            /// </summary>
            public bool IsCustomItem { get; set; }
            public CahierJournalItem CustomItem { get; set; }
        }
    }
}
