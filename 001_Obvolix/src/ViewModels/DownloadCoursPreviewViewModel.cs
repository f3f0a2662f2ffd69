/*
 * Takes the subject, level and stream from the navigation query. DownloadCommand fetches a preview
 * list of lessons into PreviewCourses. SaveAllCommand inserts each lesson and then its steps, and
 * navigates back. IsBusy keeps either command from starting while the other runs.
 */
using static Obvolix.Services.ApiRouterService;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Lessons of a subject and level fetched from the server (/api/get-courses/) for review; saving
    /// stores them, with their steps, in the current school year.
    /// </summary>
    [QueryProperty(nameof(Matiere), "matiere")]
    [QueryProperty(nameof(Niveau), "niveau")]
    [QueryProperty(nameof(Filiere), "filiere")]
    public class DownloadCoursPreviewViewModel : BaseViewModel
    {
        string matiere = string.Empty;
        public string Matiere
        {
            get => matiere;
            // Query values arrive URL-escaped and are unescaped here; a null becomes an empty
            // string.
            set => SetProperty(ref matiere, Uri.UnescapeDataString(value ?? ""));
        }

        int niveau = 1;
        public int Niveau
        {
            get => niveau;
            set
            {
                SetProperty(ref niveau, value);
                // NiveauText is derived from Niveau, so its change is raised by hand.
                OnPropertyChanged(nameof(NiveauText));
            }
        }

        /// <summary>
        /// Filiere is stored as it came from the query and is only unescaped when the lessons are
        /// fetched.
        /// </summary>
        public string Filiere { get; set; } = string.Empty;
        public string NiveauText => Tools.StrNiveau(Niveau);

        List<CoursePreviewItem> previewCourses = new();
        public List<CoursePreviewItem> PreviewCourses
        {
            get => previewCourses;
            set => SetProperty(ref previewCourses, value);
        }

        public Command DownloadCommand { get; }
        public Command SaveAllCommand { get; }

        public DownloadCoursPreviewViewModel()
        {
            Title = "تحميل الدروس";
            DownloadCommand = new Command(async () => await DownloadAsync());
            SaveAllCommand = new Command(async () => await SaveAllAsync());
        }

        async Task DownloadAsync()
        {
            // When the login check fails, the method returns before IsBusy is set.
            if (IsBusy || !await Tools.EnsureUserLoggedInAsync())
                return;
            IsBusy = true;
            try
            {
                var items = await Instance.FetchCoursesPreviewAsync(Matiere, Niveau, Uri.UnescapeDataString(Filiere ?? ""));
                // A null result means the fetch failed. The alert is shown, and the list is then
                // emptied rather than left with the earlier preview.
                if (items == null)
                    await Shell.Current.DisplayAlertAsync(Title, "تعذر تحميل الدروس من الخادم", "موافق");
                PreviewCourses = items ?? new List<CoursePreviewItem>();
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SaveAllAsync()
        {
            if (IsBusy || PreviewCourses.Count == 0)
                return;
            IsBusy = true;
            try
            {
                foreach (var item in PreviewCourses)
                {
                    // InsertAsync gives the lesson a new Guid when its Id is empty. The lesson
                    // must therefore be inserted before its steps are linked to its Id.
                    await item.Course.InsertAsync();
                    foreach (var detail in item.Details)
                    {
                        detail.idcours = item.Course.Id;
                        await detail.InsertAsync();
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
            // Navigation back runs only when every insert succeeded. An exception skips it, and
            // the rows already inserted stay stored.
            await Shell.Current.GoToAsync("..");
        }
    }
}
