/*
 * Backs the weekly timetable screen. RefreshAsync loads the current year's Emploie rows, lays them
 * over a fixed grid of 5 days by 8 hours of placeholders, and publishes one EmploieDayGroup per
 * day into EmploiesList for the view. The commands open NewEmploiePage to add an entry, delete
 * after a confirmation, or import a photo: the photo is resized, sent to the API service, and then
 * followed by a refresh. printEmpAsync builds a separate slot-by-day text table, serialises it to
 * JSON with the teacher and school details, and injects it into an embedded HTML template for
 * printing. OnAppearing reloads only when the model data changed after the last load.
 */
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;

using System.Linq.Expressions;
using System.Text.Json;

using Microsoft.Maui.Media;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using CommunityToolkit.Maui.Alerts;



namespace Obvolix.ViewModels
{
    public class EmploieViewModel : BaseViewModel
    {
        /// <summary>
        /// Data Structure Representing a Day grouping exactly 2 lists (Morning & Afternoon) 4 slots each
        /// </summary>
        public class EmploieDayGroup
        {
            public int Jour { get; }
            /// <summary>
            /// RefreshAsync fills this with heure 1 to 4 in ascending order. A slot with several
            /// stored entries adds one item per entry, so the list can hold more than four.
            /// </summary>
            public List<Emploie> MorningEmploies { get; }
            public List<Emploie> AfternoonEmploies { get; }

            public EmploieDayGroup(int jour, List<Emploie> morning, List<Emploie> afternoon)
            {
                Jour = jour;
                MorningEmploies = morning;
                AfternoonEmploies = afternoon;
            }
        }

        /// <summary>
        /// True when there are no day groups, or when every slot in every group has Guid.Empty as
        /// idclace. Because it is computed on each read, RefreshAsync raises its change
        /// notification by hand.
        /// </summary>
        public bool IsEmploieEmpty =>
            EmploiesList.Any() ? EmploiesList.All(g =>
            g.MorningEmploies.Concat(g.AfternoonEmploies)
                             .All(e => Guid.Empty.Equals(e.idclace))) : true;
        /// <summary>
        /// Has no change notification of its own, so TakeImageAIAsync calls OnPropertyChanged after
        /// each assignment.
        /// </summary>
        public bool IsAIWorking { get; set; } = false;

        public Command AddEmploieCommand { get; }
        public Command TakeImageAICommand { get; }
        public Command<string> AddEmploieAtCommand { get; }
        public Command<Emploie> DeleteEmploieCommand { get; }
        public Command RefreshCommand { get; }

        public Command PrintEmpCommand { get; }

        public ObservableCollection<EmploieDayGroup> EmploiesList { get; } = new();

        /// <summary>
        /// Static set of 40 placeholders (days 1 to 5 times hours 1 to 8). It is the left side of
        /// the join in RefreshAsync, so every cell appears even when nothing is stored for it. The
        /// same instances are reused on every refresh.
        /// </summary>
        public static List<Emploie> EmploiesListEmpty { get; } = Enumerable.Range(1, 5).SelectMany(jour =>
            Enumerable.Range(1, 8).Select(heure =>
                new Emploie { jour = jour, heure = heure })).ToList();



        public EmploieViewModel()
        {
            AddEmploieCommand = new Command(async () => await AddEmploieAsync());
            DeleteEmploieCommand = new Command<Emploie>(async e => await DeleteEmploieAsync(e));
            AddEmploieAtCommand = new Command<string>(async jh => await AddEmploieAtAsync(jh));
            RefreshCommand = new Command(async () => await RefreshAsync());
            TakeImageAICommand = new Command(async () => await TakeImageAIAsync());
            PrintEmpCommand = new Command(async () => await printEmpAsync());
        }

        /// <summary>
        /// Reads stored entries directly rather than EmploiesList, so it does not depend on a prior
        /// refresh. It expects jour in 1..5 and heure in 1..8, because these index the days and
        /// slots arrays.
        /// </summary>
        private async Task printEmpAsync()
        {
            // Eight one-hour slots, four before and four after the midday gap, matching heure 1 to
            // 8 in order.
            var slots = new[] { "08:00 - 09:00", "09:00 - 10:00", "10:00 - 11:00", "11:00 - 12:00", "13:00 - 14:00", "14:00 - 15:00", "15:00 - 16:00", "16:00 - 17:00" };
            // Five day names, indexed by jour minus one.
            var days = new[] { "الأحد", "الاثنين", "الثلاثاء", "الأربعاء", "الخميس" };

            // Build a 2D dictionary mapping from slot to day mapping to class name
            var schedule = new Dictionary<string, Dictionary<string, string>>();
            foreach (var slot in slots)
            {
                schedule[slot] = new Dictionary<string, string>();
                foreach (var day in days)
                {
                    schedule[slot][day] = ""; // Empty
                }
            }
            // Fill it in from List
            var emplois = await Emploie.WhereAsync(e => e.idannee == Tools.AnneeEnCours.Id);
            foreach (var item in emplois)
            {
                string jour = days[item.jour - 1];
                string heure = slots[item.heure - 1];
                string classn = item.Classe?.ToString() ?? string.Empty;
                string groupe_p = item.Grouped ? $" ف{item.groupe}" : "";
                // Session badges are HTML fragments inserted into the cell text. Any other type
                // adds nothing.
                string session = item.EmploieType switch
                {
                    _ when item.EmploieType == EmploieType.Guided => "<br><span class='session-td'>أعمال موجهة</span>",
                    _ when item.EmploieType == EmploieType.Pratique => "<br><span class='session-td'>عمل تطبيقي</span>",
                    _ when item.EmploieType == EmploieType.Treatment => "<br><span class='session-remedial'>معالجة بيداغوجية</span>",
                    _ when item.EmploieType == EmploieType.Ratrapage => "<br><span class='session-remedial'>استدراك</span>",
                    _ => ""
                };
                // Trim removes the leading space of the group suffix when the class text is empty.
                string content = (classn + groupe_p + session).Trim();

                // When two entries share a cell, for example two groups at the same hour, they are
                // joined with an Arabic comma instead of the second overwriting the first.
                if (!string.IsNullOrEmpty(schedule[heure][jour]) && schedule[heure][jour] != "-X-")
                    schedule[heure][jour] += "، " + content;
                else
                    schedule[heure][jour] = content;
            }
            // Counts distinct (jour, heure) pairs. For example, entries at (1,1), (1,1) and (2,5)
            // give 2, because entries that share a slot count as one hour.
            int heure_fait = emplois.GroupBy(e => (e.jour, e.heure)).Count();
            int official_heures = 20;

            var classes = string.Join("، ", (await Tools.AnneeEnCours.getClasses()).Select(c => c.Text).ToArray());

            var data = new
            {
                Etab = await Settings.GetEtabNameAsync(),
                Annee = Tools.AnneeEnCours.ToString(),
                Matieres = Tools.FirstMatieres,
                Nom = await Settings.GetInfoAsync(Settings.InfoType.NomProf, ""),
                Qualite = await Settings.GetInfoAsync(Settings.InfoType.Qualite, ""),
                Classes = classes,
                OfficialHeures = official_heures,
                HeuresFait = heure_fait,
                Data = schedule
            };

            // The anonymous object's property names become the JSON keys, and Data serialises as
            // nested objects keyed first by slot and then by day name.
            var jsonString = System.Text.Json.JsonSerializer.Serialize(data);

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceName = "Obvolix.Resources.Others.print_emp.html";

            using Stream? stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                await Toast.Make("القالب غير موجود في الموارد", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                return;
            }

            using var reader = new StreamReader(stream);
            var templateContent = await reader.ReadToEndAsync();
            // The whole JSON object replaces the {{TIMETABLE_DATA}} marker in the template text;
            // nothing else is substituted.
            var htmlSource = templateContent.Replace("{{TIMETABLE_DATA}}", jsonString);

            await Shell.Current.Navigation.PushAsync(new Views.PrintPage(htmlSource, "طباعة جدول التوقيت"));

        }

        /// <summary>
        /// Makes a refresh requested while another is running return immediately instead of
        /// queueing.
        /// </summary>
        private bool isloading = false;
        private async Task RefreshAsync()
        {
            if (isloading) return;
            IsBusy = true;
            isloading = true;
            try
            {
                var empsExists = await Emploie.WhereAsync(e => e.idannee == Tools.AnneeEnCours.Id);
                // Heavy logic map off-thread safely
                // multiple days can have a same heure So i will use X and Y axis to build the table and add the items 
                // X is heure AND Y is jour 
                var groupedData = await Task.Run(() =>
                {
                    // Join inherently avoids the O(N^2) gridlock since dictionary indexing naturally evaluates in O(1)
                    var safeGrid = EmploiesListEmpty.GroupJoin(empsExists,
                        e => (e.jour, e.heure),
                        em => (em.jour, em.heure),
                        (e, gj) => new { e, gj })
                        .SelectMany(a => a.gj.DefaultIfEmpty(), (a, subEm) => subEm ?? a.e).ToList();

                    if (!safeGrid.Any()) return new List<EmploieDayGroup>();

                    // The join keeps only stored entries whose (jour, heure) matches a
                    // placeholder, so entries outside days 1 to 5 or hours 1 to 8 never reach the
                    // list. Days come out in ascending jour.
                    return safeGrid.GroupBy(e => e.jour)
                        .OrderBy(g => g.Key)
                        .Select(g => new EmploieDayGroup(
                            jour: g.Key,
                            morning: g.Where(h => h.heure <= 4).OrderBy(h => h.heure).ToList(),
                            afternoon: g.Where(h => h.heure > 4).OrderBy(h => h.heure).ToList()))
                        .ToList();
                });

                // These run after the await, outside the background task, so the
                // ObservableCollection is changed only from the caller's context.
                EmploiesList.Clear();
                foreach (var item in groupedData)
                    EmploiesList.Add(item);

                OnPropertyChanged(nameof(IsEmploieEmpty));

                // OnAppearing compares the model's LastUpdate against this value to decide whether
                // to reload.
                LastLoad = DateTime.Now;


            }
            catch (Exception ex)
            {
                // Failures are only written to the console. The finally block still resets both
                // flags, so later refreshes are not blocked.
                Console.WriteLine($"Failed to refresh emploies: {ex.Message}");
            }
            finally
            {
                IsBusy = false;
                isloading = false;
            }
        }

        /// <summary>
        /// A file is written only when capture is supported and a photo is chosen. Otherwise
        /// filename stays empty and the upload is skipped.
        /// </summary>
        private async Task TakeImageAIAsync()
        {
            await Permissions.RequestAsync<Permissions.Camera>();
            string filename = string.Empty;
            if (MediaPicker.Default.IsCaptureSupported)
            {
                FileResult? photo = await MediaPicker.Default.PickPhotoAsync(null);

                if (photo != null)
                {

                    // The cached copy reuses the picked name with a _gemini.jpg suffix, so picking
                    // the same photo again overwrites the earlier file.
                    string newFileName = Path.GetFileNameWithoutExtension(photo.FileName) + "_gemini.jpg";
                    filename = Path.Combine(FileSystem.CacheDirectory, newFileName);

                    using Stream sourceStream = await photo.OpenReadAsync();
                    var image = PlatformImage.FromStream(sourceStream);
                    if (image != null)
                    {
                        float maxSize = 1024f;
                        float width = image.Width;
                        float height = image.Height;

                        // Images within 1024 on both sides keep their size; for larger ones the
                        // longer side becomes 1024. For example, 4000x3000 gives width 1024 and
                        // height 0.75 × 1024 = 768.
                        if (image.Width > maxSize || image.Height > maxSize)
                        {
                            // Calculate the aspect ratio to ensure we don't stretch the image
                            if (image.Width > image.Height)
                            {
                                width = maxSize;
                                height = (image.Height / image.Width) * maxSize;
                            }
                            else
                            {
                                // Height is larger (e.g., Portrait Mode)
                                height = maxSize;
                                width = (image.Width / image.Height) * maxSize;
                            }
                        }


                        // Resize is called even when the size is unchanged, and the result is
                        // saved as JPEG at quality 0.8.
                        var resizedImage = image.Resize(width, height, ResizeMode.Fit, true);

                        using var fileStream = File.Create(filename);
                        resizedImage.Save(fileStream, ImageFormat.Jpeg, 0.8f);
                    }
                }
            }
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                IsAIWorking = true;
                OnPropertyChanged(nameof(IsAIWorking));
                // Awaited before RefreshAsync so that the reload sees whatever this call stored.
                await ApiRouterService.Instance.SendImageAndSaveEmploisAsync(filename, "/api/ai/ask-image/");
                await RefreshAsync();
                await Shell.Current.DisplayAlert("تم التحميل", $"لقم تم التحميل.\nقد يرتكب الذكاء الإصطناعي أخطاء، يرجى التأكد من المعلومات!!", "موافق");
            }
            // Runs on every path, including when no photo was taken, so the busy flags are reset
            // each time.
            IsAIWorking = false;
            OnPropertyChanged(nameof(IsAIWorking));
            IsBusy = false;
        }


        private async Task AddEmploieAsync()
        {
            await Shell.Current.GoToAsync("NewEmploiePage");
        }

        private async Task DeleteEmploieAsync(Emploie emploie)
        {
            var confirmed = await Application.Current.MainPage.DisplayAlert("حذف حصة", "هل تؤكدون حذف الحصة؟", "حذف", "إلغاء", FlowDirection.RightToLeft);
            // Refreshes only after a confirmed delete, so the grid drops the removed entry.
            if (confirmed) { await emploie.DeleteItemAsync(); await RefreshAsync(); }
        }
        /// <summary>
        /// this function for manual add only. ai has diffrent flow
        /// </summary>
        /// <param name="jourheure">required schema [5-4] for [jour-heure]</param>
        /// <returns></returns>
        private async Task AddEmploieAtAsync(string jourheure)
        {
            if (string.IsNullOrEmpty(jourheure))
                return;
            // For example, "5-4" gives jour 5 and heure 4 and navigates to
            // NewEmploiePage?jour=5&heure=4. A part that is not numeric makes Convert.ToInt32
            // throw, and a string without '-' has no a[1].
            var a = jourheure.Split('-');
            var jour = Convert.ToInt32(a[0]);
            var heure = Convert.ToInt32(a[1]);

            await Shell.Current.GoToAsync($"{nameof(Views.NewEmploiePage)}?{nameof(Emploie.jour)}={jour}&{nameof(Emploie.heure)}={heure}");

        }

        public override async Task OnAppearing()
        {
            // The comparison uses >=, so an update with the same timestamp as LastLoad still
            // triggers a reload.
            if (Models.BaseModel<Emploie>.LastUpdate >= LastLoad) await RefreshAsync();
        }
    }


}
