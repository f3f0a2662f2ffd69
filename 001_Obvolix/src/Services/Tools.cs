/*
 * Holds app-wide static state and helpers for a MAUI app. The current Etablissement, the school
 * year AnneeEnCours, the Phase and the subject list are loaded from Settings and cached in static
 * properties. Loading the Etablissement also resizes the shared AllNiveau collection through
 * UpdateLevels, so the year loaders that end by loading it keep the level list in step with its
 * cycle code. The remaining helpers wrap views in pages, route back or to a login page, and
 * convert between numbers, display names, reflected properties and Markdown.
 */
using Obvolix.Models;
using Obvolix.ViewModels;
using Obvolix.Views;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using System.Net.Http.Json;
using CommunityToolkit.Maui.Core; // Import ToastDuration

namespace Obvolix.Services
{
    public static class Tools
    {

        /// <summary>
        /// True only once an Etablissement is loaded with cycle code 3; the same code limits
        /// AllNiveau to three levels in UpdateLevels.
        /// </summary>
        public static bool IsSecondaryCycle => Etablissement is not null && Etablissement.cycle_code == 3;

        // Simple list of filieres the user can select
        public class Filiere
        {
            public string id { get; set; }
            public string name { get; set; }
            public string abv { get; set; }
            // Which niveaux this filiere applies to
            public List<int> niveaux { get; set; }
        }

        // Provide default list
        public static List<Filiere> Filieres { get; set; } = new(
        [
            // جدع مشترك — سنة 1
            new Filiere
            {
                id = "sc1",
                name = "جدع مشترك علوم وتكنولوجيا",
                abv = "ع ت",
                niveaux = [1]
            },
            new Filiere
            {
                id = "l1",
                name = "جدع مشترك آداب",
                abv = "آ",
                niveaux = [1]
            },

            // سنوات 2 و 3
            new Filiere
            {
                id = "sc",
                name = "علوم تجريبية",
                abv = "ع ت",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "l",
                name = "آداب وفلسفة",
                abv = "آ ف",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "mtm",
                name = "تقني رياضي  هندسة ميكانيكية",
                abv = "ت ر ه م",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "mtg",
                name = "تقني رياضي  هندسة مدنية",
                abv = "ت ر ه م",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "mte",
                name = "تقني رياضي  هندسة كهربائية",
                abv = "ت ر ه ك",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "m",
                name = "رياضيات",
                abv = "ر",
                niveaux = [2, 3]
            },
            new Filiere
            {
                id = "lngi",
                name = "لغات أجنبية  إيطالية",
                abv = "إيطالية",
                niveaux = [2, 3]
            }
        ]);

        // Return filieres matching the given numeric niveau
        public static List<string> GetFilieresForNiveau(int niveau)
        {
            // Returns fixed name lists rather than filtering Filieres. A value of 1 gives the two
            // names below, and any other value, including 0 or 4, gives the six names in the
            // second list.
            if (niveau == 1)
            {
                return
                [
                    "جدع مشترك آداب",
                    "جدع مشترك علوم وتكنولوجيا",
                ];
            }
            return
            [
                "آداب وفلسفة",
                "لغات أجنبية",
                "علوم تجريبية",
                "تسيير واقتصاد",
                "تقني رياضي",
                "رياضيات"
            ];
        }

        /// <summary>
        /// Stays 1 until InitializeAsync reads the stored value.
        /// </summary>
        public static int Phase { get; set; } = 1;
        public static Etablissement Etablissement { get; set; } = null;
        public static Annee AnneeEnCours { get; set; } = null;

        public static async Task InitializeAsync()
        {
            try
            {
                // Any failure, reading the setting or converting it (for example non-numeric
                // text), leaves Phase at 1.
                Phase = Convert.ToInt32(await Settings.GetInfoAsync(Settings.InfoType.Phase, "1"));
            }
            catch
            {
                Phase = 1;
            }
        }
        /// <summary>
        /// A new Command is built on every get; the ".." route makes Shell go back one level.
        /// </summary>
        public static Microsoft.Maui.Controls.Command BackCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    await Shell.Current.GoToAsync("..");
                });
            }
        }
        /// <summary>
        /// Pops the Shell navigation stack directly, which suits pages pushed with PushAsync, such
        /// as the login page in EnsureUserLoggedInAsync.
        /// </summary>
        public static Microsoft.Maui.Controls.Command PopCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    // Go to previous page in the drill-in stack
                    await Shell.Current.Navigation.PopAsync();
                });
            }
        }
        /// <summary>
        /// Starts with four levels. The getter-only instance is never replaced; UpdateLevels clears
        /// and refills it in place, so holders of this collection see the change through its
        /// notifications.
        /// </summary>
        public static ObservableCollection<Niveau> AllNiveau { get; } =
        [
            new Niveau{Value= 1 },
            new Niveau{Value= 2 },
            new Niveau{Value= 3 },
            new Niveau{Value= 4 },
        ];
        public static ContentPage GeneratePageFromView(ContentView view, string title)
        {
            var page = new ContentPage
            {
                Content = view,
                Title = title
            };
            Shell.SetNavBarIsVisible(page, false);

            // BindingContext is read each time the page appears, not when it is built, so a view
            // model assigned later is still picked up. A view whose context is not a BaseViewModel
            // gets no call.
            page.Appearing += async (s, e) =>
            {
                var vm = view.BindingContext as BaseViewModel;
                if (vm != null)
                {
                    await vm.OnAppearing();
                }
            };
            return page;
        }
        /// <summary>
        /// Resolves the stored setting to an Etablissement by trying, in order, a GUID, a JSON
        /// object's Id, its name, and finally the raw text as a name. The first match is cached in
        /// the static property and returned.
        /// </summary>
        public static async Task<Etablissement> LoadEtablissementAsync()
        {
            try
            {
                var etabSetting = await Settings.GetInfoAsync(Settings.InfoType.Etablissement, "");
                // An empty setting clears the cached value without running UpdateLevels, so
                // AllNiveau keeps its previous size.
                if (string.IsNullOrWhiteSpace(etabSetting))
                {
                    Etablissement = null;
                    return null;
                }

                // Try parse as GUID first
                if (Guid.TryParse(etabSetting, out var etabId))
                {
                    Etablissement = await Etablissement.FindAsync(e => e.Id == etabId);
                    if (Etablissement is not null) { UpdateLevels(); return Etablissement; }
                }

                // If it's a JSON object string, try to extract Id or name
                try
                {
                    // Parse throws for plain text, and indexing a node that is not an object
                    // throws too. Both land in the catch below and fall through to the raw-name
                    // lookup.
                    var node = System.Text.Json.Nodes.JsonNode.Parse(etabSetting);
                    if (node is not null)
                    {
                        if (node["Id"] != null && Guid.TryParse(node["Id"].ToString(), out var idFromJson))
                        {
                            Etablissement = await Etablissement.FindAsync(e => e.Id == idFromJson);
                            if (Etablissement is not null) { UpdateLevels(); return Etablissement; }
                        }

                        if (node["name"] != null)
                        {
                            var name = node["name"].ToString();
                            Etablissement = await Etablissement.FindAsync(e => e.name == name);
                            if (Etablissement is not null) { UpdateLevels(); return Etablissement; }
                        }
                    }
                }
                catch
                {
                    // not JSON or parse failed - continue
                }

                // As a last resort, try found by the raw string as name
                Etablissement = await Etablissement.FindAsync(e => e.name == etabSetting);
                // Every successful path, including this last-resort one, refills AllNiveau.
                UpdateLevels();
                return Etablissement;
            }
            catch (Exception)
            {
                // Errors from Settings or the database reset the cached value to null and skip
                // UpdateLevels.
                Etablissement = null;
                return null;
            }
        }

        // This is to ensure the UI updates based on the Etablissement
        public static void LoadEtablissement()
        {
            // Starts the async load without waiting for it, so Etablissement and AllNiveau may
            // change after this method returns.
            LoadEtablissementAsync();
        }

        public static Annee? GetAnnee()
        {
            var now = DateTime.Now;
            // 1. Find current annee by date range
            var annees = Annee.GetDataAsync().Result;
            // A year counts as current when now lies between its trim1 and its DateFin.
            var anneeCourante = annees
                .Where(aa => aa.trim1 <= now && aa.DateFin >= now)
                .FirstOrDefault();
            if (anneeCourante is not null)
            {
                AnneeEnCours = anneeCourante;
            }
            else
            {
                // 2. Use last created annee if available
                Annee? lastAnnee = null;
                if (annees.Count() > 0)
                {
                    // Last() is the final element in whatever order GetDataAsync returns.
                    lastAnnee = annees.Last();
                }
                // With no stored years, a default year is built in memory only and never inserted.
                // Its trim1 is 1 September of the current calendar year and its datef is 30 June
                // of the next, whatever the current month.
                if (lastAnnee is null)
                {
                    // 3. Build a new annee in memory with the default structure
                    AnneeEnCours = new Annee
                    {
                        trim1 = new DateTime(now.Year, 9, 1),
                        trim2 = new DateTime(now.Year + 1, 1, 15),
                        trim3 = new DateTime(now.Year + 1, 5, 30),
                        datef = new DateTime(now.Year + 1, 6, 30)
                    };
                }
                else
                {
                    AnneeEnCours = lastAnnee;
                }
            }
            // Runs in every case, including the in-memory default. GetAnneeAsync instead returns
            // early when no year exists.
            LoadEtablissement();
            return AnneeEnCours;
        }

        public static async Task<Annee?> GetAnneeAsync()
        {
            var now = DateTime.Now;
            var annees = await Annee.GetDataAsync();

            var anneeCourante = annees
                .FirstOrDefault(a => a.trim1 <= now && a.DateFin >= now);

            if (anneeCourante is not null)
            {
                AnneeEnCours = anneeCourante;
            }
            else if (annees.Count > 0)
            {
                AnneeEnCours = annees.Last();
            }
            else
            {
                // No annee entries in DB — do not auto-create; leave null so
                // EnsureAnneeAsync() can create the first annee later.
                AnneeEnCours = null;
                // Returns before LoadEtablissementAsync, so the cached Etablissement and AllNiveau
                // are not refreshed in this case.
                return null;
            }

            await LoadEtablissementAsync();

            return AnneeEnCours;
        }

        /// <summary>
        /// Unlike GetAnnee, creates and inserts a stored record when none exists, then loads the
        /// Etablissement.
        /// </summary>
        public static async Task<Annee> EnsureAnneeAsync()
        {
            var existing = await GetAnneeAsync();
            if (existing is not null)
            {
                return existing;
            }

            // No annee exists yet — create the first one with default dates.
            var now = DateTime.Now;
            // Month 8 or later counts from this year. For example, in month 3 of year Y the start
            // is Y−1, giving trim1 of 1 September Y−1 and datef of 1 July Y.
            var defaultStart = now.Month >= 8 ? now.Year : now.Year - 1;
            var defaultAnnee = new Annee
            {
                Id = Guid.NewGuid(),
                trim1 = new DateTime(defaultStart, 9, 1),
                trim2 = new DateTime(defaultStart, 12, 1),
                trim3 = new DateTime(defaultStart + 1, 3, 1),
                datef = new DateTime(defaultStart + 1, 7, 1)
            };
            // If InsertAsync throws, AnneeEnCours keeps the null that GetAnneeAsync set.
            await defaultAnnee.InsertAsync();
            AnneeEnCours = defaultAnnee;
            await LoadEtablissementAsync();
            return defaultAnnee;
        }


        /// <summary>
        /// Ordinal words cover 1 to 5, the widest range UpdateLevels can produce; other values fall
        /// back to their digits.
        /// </summary>
        public static string NumToString(int num)
        {
            return num switch
            {
                1 => "أولى",
                2 => "ثانية",
                3 => "ثالثة",
                4 => "رابعة",
                5 => "خامسة",
                _ => num.ToString(),
            };
        }

        public static string StrNiveau(int niveau)
        {
            // Appends the ordinal to the fixed prefix with no space between them.
            return "السنة ال"+NumToString(niveau);
        }
        public static void UpdateLevels()
        {
            // No Etablissement, or a cycle code other than 1, 2 or 3, keeps the default of four
            // levels.
            var count = 4;
            if (Etablissement is not null)
            {
                if (Etablissement.cycle_code == 1)
                {
                    count = 5;
                }
                else if (Etablissement.cycle_code == 2)
                {
                    count = 4;
                }
                else if (Etablissement.cycle_code == 3)
                {
                    count = 3;
                }
            }

            void RefillLevels()
            {
                AllNiveau.Clear();
                for (int i = 1; i <= count; i++)
                {
                    AllNiveau.Add(new Niveau { Value = i });
                }
            }

            try
            {
                // AllNiveau is changed on the main thread. From a background thread the refill is
                // queued, so it happens after UpdateLevels returns.
                if (MainThread.IsMainThread)
                {
                    RefillLevels();
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(RefillLevels);
                }
            }
            catch
            {
                // Fallback for environments where MainThread is not available
                RefillLevels();
            }
        }

        public static string FirstMatieres { get; private set; } = null;
        public static string[] Matieres { get; set; } = null;

        public static async Task<string[]> getMatieres()
        {
            var matieresSetting = await Settings.GetInfoAsync(Settings.InfoType.Matiere, "");

            // Both branches give a one-element array when there is no comma, since Split would
            // return the whole string as well. Entries are not trimmed, so "a, b" yields "a" and "
            // b".
            if (matieresSetting.Contains(","))
            {
                Matieres = matieresSetting.Split(",");
            }
            else
            {
                Matieres = [matieresSetting];
            }

            // Set FirstMatiere from the first element if available
            if (Matieres.Length > 0)
            {
                // Split always returns at least one element, so FirstMatieres is set on every
                // call.
                FirstMatieres = Matieres[0];
            }

            return Matieres;
        }
        /// <summary>
        /// True only after getMatieres has found at least one comma; for example "a,b" gives two
        /// entries.
        /// </summary>
        public static bool IsMultiMatiere => Matieres != null && Matieres.Length > 1;

        /// <summary>
        /// Looks up a public property by its exact, case-sensitive name on the runtime type. A
        /// missing or read-only property throws ArgumentException instead of being skipped.
        /// </summary>
        public static void SetProperty(object obj, string propertyName, object value)
        {
            var type = obj.GetType();
            var property = type.GetProperty(propertyName);

            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, value);
            }
            else
            {
                throw new ArgumentException($"Property '{propertyName}' does not exist or is not writable.");
            }
        }
        /// <summary>
        /// Uses the same lookup as SetProperty; a property with no getter throws.
        /// </summary>
        public static object GetProperty(object obj, string propertyName)
        {
            var type = obj.GetType();
            var property = type.GetProperty(propertyName);

            if (property != null && property.CanRead)
            {
                return property.GetValue(obj);
            }
            else
            {
                throw new ArgumentException($"Property '{propertyName}' does not exist or is not readable.");
            }
        }

        public static string MarkdownToHtml(string markdown)
        {
            if (string.IsNullOrWhiteSpace(markdown))
                return string.Empty;

            try
            {
                // The pipeline is rebuilt on every call; UseAdvancedExtensions turns on Markdig's
                // table and other extension syntax.
                var pipeline = new Markdig.MarkdownPipelineBuilder()
                    .UseAdvancedExtensions()
                    .Build();

                return Markdig.Markdown.ToHtml(markdown, pipeline);
            }
            catch
            {
                // If conversion throws, the raw Markdown text is returned unchanged.
                return markdown ?? string.Empty;
            }
        }
        /// <summary>
        /// Returns true at once when authenticated. Otherwise it shows a toast, pushes a login page
        /// and returns false without waiting for the user to log in.
        /// </summary>
        public static async Task<bool> EnsureUserLoggedInAsync()
        {
            if (ApiRouterService.Instance.IsAuthenticated())
                return true;

            try 
            {
                // Toast errors are swallowed, so a failure to show the toast does not stop the
                // navigation to the login page.
                await Toast.Make("يجب عليكم تسجيل الدخول أولاً لاستعمال هذه الخاصية", ToastDuration.Long, 14).Show();
            } 
            catch { }

            // With no Shell, no page is pushed and the caller just gets false.
            if (Shell.Current != null)
            {
                await Shell.Current.Navigation.PushAsync(GeneratePageFromView(new LoginView(), "تسجيل الدخول"));
            }

            return false;
        }

    }
}
