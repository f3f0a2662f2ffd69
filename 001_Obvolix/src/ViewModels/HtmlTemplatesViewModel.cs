/*
 * Lists HTML print templates, filters them by type, renders a sample-filled preview of the
 * selected one and stores it as the default for its type. Loading fills Templates, and ApplyFilter
 * copies the matching items into FilteredTemplates and keeps a selection inside that subset.
 * Setting SelectedTemplate always regenerates PreviewHtml and then rechecks IsCurrentDefault
 * against the saved Preferences id for that type. SetAsDefaultAsync writes the template's HTML and
 * Id under per-type Preferences keys, and CheckIfCurrentDefault reads back only the Id keys.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using Preferences = Microsoft.Maui.Storage.Preferences;

namespace Obvolix.ViewModels
{
    public class HtmlTemplatesViewModel : BaseViewModel
    {
        private readonly ApiRouterService _apiRouterService;

        /// <summary>
        /// Full result of the last load. It is cleared and refilled on each call to
        /// LoadTemplatesAsync and is never bound to a filter.
        /// </summary>
        public ObservableCollection<HtmlPrintTemplateDto> Templates { get; } = new ObservableCollection<HtmlPrintTemplateDto>();
        /// <summary>
        /// Subset of Templates that ApplyFilter rebuilds whenever the filter type or the loaded
        /// data changes.
        /// </summary>
        public ObservableCollection<HtmlPrintTemplateDto> FilteredTemplates { get; } = new ObservableCollection<HtmlPrintTemplateDto>();

        private HtmlPrintTemplateDto _selectedTemplate;
        public HtmlPrintTemplateDto SelectedTemplate
        {
            get => _selectedTemplate;
            // There is no equality check, so assigning the same template still rebuilds the
            // preview and the default flag.
            set
            {
                _selectedTemplate = value;
                OnPropertyChanged(nameof(SelectedTemplate));
                // The preview is rebuilt before the default check. Both read the new selection.
                UpdatePreview();
                CheckIfCurrentDefault();
            }
        }

        private string _previewHtml = string.Empty;
        public string PreviewHtml
        {
            get => _previewHtml;
            set
            {
                _previewHtml = value;
                OnPropertyChanged(nameof(PreviewHtml));
            }
        }

        private string _selectedFilterType = "all";
        public string SelectedFilterType
        {
            get => _selectedFilterType;
            // Changing the filter can replace SelectedTemplate through ApplyFilter, which in turn
            // refreshes the preview.
            set
            {
                _selectedFilterType = value;
                OnPropertyChanged(nameof(SelectedFilterType));
                ApplyFilter();
            }
        }

        private bool _isCurrentDefault;
        public bool IsCurrentDefault
        {
            get => _isCurrentDefault;
            set
            {
                _isCurrentDefault = value;
                OnPropertyChanged(nameof(IsCurrentDefault));
                // CanSetAsDefault is derived from this flag, so bindings to it are notified here
                // too.
                OnPropertyChanged(nameof(CanSetAsDefault));
            }
        }

        public bool CanSetAsDefault => !IsCurrentDefault;
        
        public ICommand LoadTemplatesCommand { get; }
        public ICommand SetAsDefaultCommand { get; }
        public ICommand FilterCommand { get; }

        public HtmlTemplatesViewModel()
        {
            Title = "قوالب الطباعة (HTML)";
            _apiRouterService = ApiRouterService.Instance;
            
            LoadTemplatesCommand = new Command(async () => await LoadTemplatesAsync());
            SetAsDefaultCommand = new Command(async () => await SetAsDefaultAsync());
            // The command parameter string becomes the filter type, for example "exam" or "all".
            FilterCommand = new Command<string>((type) => SelectedFilterType = type);
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            await LoadTemplatesAsync();
        }

        public async Task LoadTemplatesAsync()
        {
            // The IsBusy guard stops overlapping loads, such as OnAppearing firing while a load is
            // still running.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                string matiere = Tools.FirstMatieres ?? "";
                // The first request is narrowed to the first subject, or to an empty subject when
                // none is set.
                var data = await _apiRouterService.GetHtmlTemplatesAsync(matiere: matiere);
                
                // If no templates found for this matiere, try to load all templates
                if (data == null || data.Count == 0)
                {
                    // Falls back to the request without a subject when the narrowed request
                    // returns null or an empty list.
                    data = await _apiRouterService.GetHtmlTemplatesAsync();
                }

                Templates.Clear();
                if (data != null)
                {
                    foreach (var t in data)
                    {
                        Templates.Add(t);
                    }
                }

                // Filtering runs after Templates is refilled so the current filter type also
                // applies to the new data.
                ApplyFilter();
                if (FilteredTemplates.Count > 0 && SelectedTemplate == null)
                {
                    SelectedTemplate = FilteredTemplates.FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // IsBusy is reset in every case, including after an exception, so later loads are
                // not blocked.
                IsBusy = false;
            }
        }

        private void ApplyFilter()
        {
            FilteredTemplates.Clear();
            var filtered = Templates.AsEnumerable();

            // A null, empty or "all" filter type (in any case) shows every template.
            if (!string.IsNullOrEmpty(SelectedFilterType) && !SelectedFilterType.Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                // Matching ignores case, so the filter "EXAM" keeps templates whose TemplateType
                // is "exam".
                filtered = filtered.Where(t => t.TemplateType.Equals(SelectedFilterType, StringComparison.OrdinalIgnoreCase));
            }

            foreach (var item in filtered)
            {
                FilteredTemplates.Add(item);
            }

            // Contains uses the DTO's equality. After a reload, the old selection is kept only if
            // it equals one of the new items. Otherwise the first filtered item is selected, or
            // null when the filter leaves nothing.
            if (SelectedTemplate != null && !FilteredTemplates.Contains(SelectedTemplate))
            {
                SelectedTemplate = FilteredTemplates.FirstOrDefault();
            }
            else if (SelectedTemplate == null && FilteredTemplates.Count > 0)
            {
                SelectedTemplate = FilteredTemplates[0];
            }
        }

        private void UpdatePreview()
        {
            // A missing selection or blank HTML shows a centred hint instead of an empty preview.
            if (SelectedTemplate == null || string.IsNullOrWhiteSpace(SelectedTemplate.HtmlContent))
            {
                PreviewHtml = "<div style='text-align:center;padding:40px;color:#64748b;font-family:sans-serif;'>اختر قالباً لمعاينته</div>";
                return;
            }

            string html = SelectedTemplate.HtmlContent;

            // Dynamically inject some sample values for live preview
            html = html.Replace("{{ annee }}", Tools.AnneeEnCours?.StringValue ?? "2024/2025");
            // Each placeholder matches only as the exact token with one space inside each brace
            // pair. For example, "{{annee}}" is not replaced here and is stripped by the regex
            // below.
            html = html.Replace("{{ etab }}", "متوسطة النور النموذجية");
            html = html.Replace("{{ prof_name }}", "الأستاذ الفاضل");
            // Subject, level and stream come from the template itself when set, and otherwise fall
            // back to fixed sample text.
            html = html.Replace("{{ matiere }}", SelectedTemplate.Matiere ?? "اللغة العربية");
            html = html.Replace("{{ niveau }}", SelectedTemplate.Niveau ?? "4 متوسط");

            // Cours specific sample fields
            html = html.Replace("{{ cours_title }}", "درس نموذجي: المفعول المطلق وأحكامه");
            html = html.Replace("{{ duree }}", "1 ساعة");
            html = html.Replace("{{ materiel }}", "الكتاب المدرسي، السبورة، عارض البيانات");
            html = html.Replace("{{ objectif }}", "<ul><li>أن يتعرف التلميذ على المفعول المطلق</li><li>أن يوظفه في وضعيات تواصلية صحيحة</li></ul>");

            // Exam specific sample fields
            html = html.Replace("{{ exam_title }}", "اختبار الثلاثي الأول في مادة اللغة العربية");
            html = html.Replace("{{ exam_content }}", "<h3>السند:</h3><p>العلم نور يبدد ظلمات الجهل ويرفع الأمم إلى أعلى المراتب...</p><h3>الأسئلة:</h3><p>1. اشرح الفكرة العامة للسند.</p><p>2. استخرج محسناً بديعياً وبين نوعه.</p>");

            // General sample content
            html = html.Replace("{{ content }}", "محتوى المستند النموذجي المنسق والمطابق للطباعة.");

            // Plan annuel specific sample fields
            html = html.Replace("{{ plan_title }}", $"التوزيع السنوي لمادة {SelectedTemplate.Matiere ?? "اللغة العربية"}");
            html = html.Replace("{{ plan_rows }}", "<tr><td style='text-align:center;'>الأسبوع 1</td><td>المقطع 1: أنشطة تمهيدية وتقويم تشخيصي</td></tr><tr><td style='text-align:center;'>الأسبوع 2</td><td>المقطع 2: بناء المفاهيم والموارد التعلمية</td></tr>");
            html = html.Replace("{{ filiere }}", SelectedTemplate.Filiere ?? "علوم تجريبية");

            // Remove any unhandled placeholders
            html = System.Text.RegularExpressions.Regex.Replace(html, @"\{\{.*?\}\}", "");

            PreviewHtml = html;
        }

        private void CheckIfCurrentDefault()
        {
            if (SelectedTemplate == null)
            {
                IsCurrentDefault = false;
                return;
            }

            // The type comparison here is exact and case-sensitive, unlike the filter, so "Exam"
            // falls through to the final branch.
            if (SelectedTemplate.TemplateType == "cours")
            {
                // The stored id defaults to 0 when the key has never been written.
                int savedId = Preferences.Get("SelectedCoursTemplateId", 0);
                IsCurrentDefault = savedId == SelectedTemplate.Id;
            }
            else if (SelectedTemplate.TemplateType == "exam")
            {
                int savedId = Preferences.Get("SelectedExamTemplateId", 0);
                IsCurrentDefault = savedId == SelectedTemplate.Id;
            }
            else if (SelectedTemplate.TemplateType == "plan_annuel")
            {
                int savedId = Preferences.Get("SelectedPlanAnnuelTemplateId", 0);
                IsCurrentDefault = savedId == SelectedTemplate.Id;
            }
            else
            {
                // Types other than these three always report false here, even after
                // SetAsDefaultAsync has stored them under the general keys.
                IsCurrentDefault = false;
            }
        }

        private async Task SetAsDefaultAsync()
        {
            if (SelectedTemplate == null) return;

            try
            {
                if (SelectedTemplate.TemplateType == "cours")
                {
                    Preferences.Set("SelectedCoursTemplateHtml", SelectedTemplate.HtmlContent);
                    Preferences.Set("SelectedCoursTemplateId", SelectedTemplate.Id);
                }
                else if (SelectedTemplate.TemplateType == "exam")
                {
                    Preferences.Set("SelectedExamTemplateHtml", SelectedTemplate.HtmlContent);
                    Preferences.Set("SelectedExamTemplateId", SelectedTemplate.Id);
                }
                else if (SelectedTemplate.TemplateType == "plan_annuel")
                {
                    Preferences.Set("SelectedPlanAnnuelTemplateHtml", SelectedTemplate.HtmlContent);
                    Preferences.Set("SelectedPlanAnnuelTemplateId", SelectedTemplate.Id);
                }
                else
                {
                    // Other types get keys suffixed with the type name. For example, a type
                    // "report" is stored under SelectedGeneralTemplateId_report.
                    Preferences.Set($"SelectedGeneralTemplateHtml_{SelectedTemplate.TemplateType}", SelectedTemplate.HtmlContent);
                    Preferences.Set($"SelectedGeneralTemplateId_{SelectedTemplate.TemplateType}", SelectedTemplate.Id);
                }

                // Set after both Preferences writes succeed. A throw in either write skips this
                // line and shows the error alert instead.
                IsCurrentDefault = true;
                await Shell.Current.DisplayAlert("تم بنجاح", $"تم تعيين القالب \"{SelectedTemplate.Name}\" كقالب طباعة افتراضي.", "موافق");
            }
            catch (Exception ex)
            {
                // The error alert also catches a failure of the success alert itself.
                await Shell.Current.DisplayAlert("خطأ", "تعذر حفظ القالب: " + ex.Message, "موافق");
            }
        }
    }
}
