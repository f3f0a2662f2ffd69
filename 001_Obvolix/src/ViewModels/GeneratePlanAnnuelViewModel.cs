/*
 * Builds the annual teaching plan, a set of PlanAnnuel rows by week, for one subject, level and
 * optional filière in the current year. It loads the stored plan, asks the AI service to generate
 * a new one or to rework the one on screen from typed instructions, and replaces the stored rows
 * on save. Subject, level and filière arrive as navigation query parameters and drive the same
 * filter in refresh, generateAI and save. Generated plans live only in PlansAnnuels until save
 * deletes the matching stored rows, writes the list and navigates back. Both AI commands return at
 * once while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Obvolix.Models;
using Obvolix.Services;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;
using UraniumUI;

namespace Obvolix.ViewModels;

/// <summary>
/// Each query key maps to the property of the same name; the filière key is lower-case "filiere".
/// </summary>
[QueryProperty("Matiere", "Matiere")]
[QueryProperty("Niveau", "Niveau")]
[QueryProperty("Filiere", "filiere")]

public class GeneratePlanAnnuelViewModel : BaseViewModel
{
    private int niveau = 1;
    private string _busyMessage = "جاري معالجة التوزيع السنوي...";
    public string BusyMessage
    {
        get => _busyMessage;
        set => SetProperty(ref _busyMessage, value);
    }

    /// <summary>
    /// Only NiveauIndex is announced on change, so bindings to NiveauIndex refresh whenever Niveau
    /// is set.
    /// </summary>
    public int Niveau
    {
        get => niveau;
        set
        {
            niveau = value;
            OnPropertyChanged(nameof(NiveauIndex));
        }
    }
    /// <summary>
    /// Zero-based view of Niveau for a picker: level 3 is index 2, and setting index 0 stores level
    /// 1.
    /// </summary>
    public int NiveauIndex
    {
        get => Niveau - 1;
        set => Niveau = value + 1;
    }
    public string UserPromptAiUpdate { get; set; } = "";
    public string UserPrompt { get; set; } = "";
    /// <summary>
    /// Starts as the first subject from Tools unless navigation supplies one.
    /// </summary>
    public string Matiere { get; set; } = Tools.FirstMatieres;
    public string Filiere { get; set; } = "";
    public Command UpdatePlanWithAiCommand { get; }
    public Command GenerateCommand { get; }
    public Command SaveCommand { get; }
    public Command RefreshCommand { get; }
    /// <summary>
    /// Replaced as a whole rather than edited in place, with a change notification raised by hand
    /// after each replacement.
    /// </summary>
    public List<PlanAnnuel> PlansAnnuels { get; set; } = new();

    public GeneratePlanAnnuelViewModel()
    {
        UpdatePlanWithAiCommand = new Command(updatePlanWithAi);
        GenerateCommand = new Command(generateAI);
        SaveCommand = new Command(save);
        RefreshCommand = new Command(refresh);
    }

    /// <summary>
    /// async void, so callers cannot await it; errors are swallowed and leave PlansAnnuels as it
    /// was.
    /// </summary>
    private async void refresh()
    {
        try
        {
            if (Tools.AnneeEnCours == null)
            {
                await Tools.EnsureAnneeAsync();
            }
            if (Tools.AnneeEnCours != null)
            {
                // An empty Filiere matches plans of every filière; otherwise only plans of that
                // exact filière match.
                PlansAnnuels = await BaseModel<PlanAnnuel>.WhereAsync(p =>
                    p.idannee == Tools.AnneeEnCours.Id &&
                    p.niveau == Niveau &&
                    p.matiere == Matiere &&
                    (string.IsNullOrEmpty(Filiere) || p.filiere == Filiere));
                OnPropertyChanged(nameof(PlansAnnuels));
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async void generateAI()
    {
        // The command does nothing while another run is busy.
        if (IsBusy) return;

        var loggedIn = await Tools.EnsureUserLoggedInAsync();
        if (!loggedIn)
        {
            return;
        }

        BusyMessage = "جاري قراءة التوزيع الحالي واستشارة الذكاء الاصطناعي...";
        IsBusy = true;

        try
        {
            if (Tools.AnneeEnCours == null)
            {
                await Tools.EnsureAnneeAsync();
            }

            // The current plan is read fresh from the database rather than from PlansAnnuels, so
            // unsaved changes on screen are not sent as currentPlan.
            var existingPlans = await BaseModel<PlanAnnuel>.WhereAsync(p =>
                p.idannee == Tools.AnneeEnCours.Id &&
                p.niveau == Niveau &&
                p.matiere == Matiere &&
                (string.IsNullOrEmpty(Filiere) || p.filiere == Filiere));

            var contextData = new
            {
                matiere = Matiere,
                niveau = Niveau,
                filiere = Filiere ?? "",
                currentPlan = existingPlans.Select(p => new { semaine = p.semaine, activite = p.activite }).ToList(),
                userOptions = this.UserPrompt ?? ""
            };

            var apiRouterService = ApiRouterService.Instance;

            BusyMessage = "جاري فحص خيارات التوزيع مع النموذج...";
            var questions = await apiRouterService.PromptForQuestionsIfNeededAsync("plan_annuel", contextData, UserPrompt);

            BusyMessage = "جاري معالجة وتوليد التوزيع السنوي بالذكاء الاصطناعي...";
            // An empty prompt falls back to a fixed request for the full plan as JSON; otherwise
            // the user's own text is the request.
            var request = string.IsNullOrWhiteSpace(UserPrompt) 
                ? "قم بإعداد التوزيع السنوي الرسمي الكامل للمنهاج الجزائري بصيغة JSON."
                : UserPrompt;

            var aiResponse = await apiRouterService.MakeAuthenticatedQueryAsync<List<PlanAnnuel>>("plan_annuel", contextData, request, questions);

            // A null reply and a failed reply get different messages.
            if (aiResponse == null)
            {
                await Application.Current!.MainPage!.DisplayAlert("خطأ", "حدث خطأ عند الإتصال بالخادم", "Ok");
                return;
            }

            if (aiResponse.IsSuccess && aiResponse.Response != null && aiResponse.Response.Count > 0)
            {
                // The reply replaces the list on screen only; nothing is stored until save.
                PlansAnnuels = aiResponse.Response;
                OnPropertyChanged(nameof(PlansAnnuels));

                // Toast errors are ignored, so a display problem is not reported as a failed
                // generation.
                try { await Toast.Make("تم تجهيز التوزيع السنوي بنجاح").Show(); } catch { }
            }
            else
            {
                var err = !string.IsNullOrWhiteSpace(aiResponse.ErrorMessage)
                    ? aiResponse.ErrorMessage
                    : "حدث خطأ عند الإتصال بالخادم أو رفض النموذج الطلب";
                await Application.Current!.MainPage!.DisplayAlert("خطأ", err, "Ok");
            }
        }
        catch (Exception ex)
        {
            await Application.Current!.MainPage!.DisplayAlert("خطأ", "حدث خطأ: " + ex.Message, "موافق");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async void updatePlanWithAi()
    {
        // طلب التأكد من تسجيل الدخول
        var loggedIn = await Tools.EnsureUserLoggedInAsync();
        // Login is checked before the busy flag, so the login prompt can appear even while a run
        // is active.
        if (!loggedIn)
        {
            return;
        }
        if (IsBusy) return;

        if (string.IsNullOrWhiteSpace(UserPromptAiUpdate))
        {
            await Application.Current!.MainPage!.DisplayAlert("تنبيه", "يرجى كتابة تعليمات التعديل أولاً", "موافق");
            return;
        }

        BusyMessage = "جاري تعديل التوزيع السنوي بالذكاء الاصطناعي...";
        IsBusy = true;

        try
        {
            var apiRouterService = ApiRouterService.Instance;
            // Unlike generateAI, the context carries the plan now on screen, unsaved AI output
            // included, serialized to a JSON string.
            var contextData = new
            {
                matiere = Matiere,
                niveau = Niveau,
                filiere = Filiere ?? "",
                existingPlans = System.Text.Json.JsonSerializer.Serialize(PlansAnnuels)
            };

            var questions = await apiRouterService.PromptForQuestionsIfNeededAsync("plan_annuel", contextData, UserPromptAiUpdate);

            // The instructions are embedded in a request for a JSON list with the same structure,
            // which is deserialized straight into PlanAnnuel rows.
            var request = $"المطلوب: قم بتعديل هذا التوزيع السنوي الحالي وفق هذه التعليمات: {UserPromptAiUpdate}. أعد قائمة JSON فقط بنفس هيكل البيانات الأصلي.";

            var aiResponse = await apiRouterService.MakeAuthenticatedQueryAsync<List<PlanAnnuel>>("plan_annuel", contextData, request, questions);

            if (aiResponse != null && aiResponse.IsSuccess && aiResponse.Response != null && aiResponse.Response.Count > 0)
            {
                PlansAnnuels = aiResponse.Response;
                OnPropertyChanged(nameof(PlansAnnuels));
                try { await Toast.Make("تم تعديل التوزيع السنوي بنجاح").Show(); } catch { }
            }
            else
            {
                var err = !string.IsNullOrWhiteSpace(aiResponse?.ErrorMessage)
                    ? aiResponse.ErrorMessage
                    : "لم يتم تعديل التوزيع، يرجى المحاولة مرة أخرى أو تدقيق التعليمات.";
                await Application.Current!.MainPage!.DisplayAlert("تنبيه", err, "موافق");
            }
        }
        catch (Exception ex)
        {
            await Application.Current!.MainPage!.DisplayAlert("خطأ", "حدث خطأ: " + ex.Message, "موافق");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async void save()
    {
        try
        {
        if (Tools.AnneeEnCours == null)
        {
            await Tools.EnsureAnneeAsync();
        }
        // Every stored plan that matches the filter is deleted before the list is written, so the
        // list on screen becomes the whole stored plan.
        var exist = await BaseModel<PlanAnnuel>.WhereAsync(p =>
                            p.idannee == Tools.AnneeEnCours.Id &&
                            p.niveau == Niveau &&
                            p.matiere == Matiere &&
                            (string.IsNullOrEmpty(Filiere) || p.filiere == Filiere));

        foreach (var item in exist)
        {
            await item.DeleteItemAsync();
        }

        //save the plans
        foreach (var plan in PlansAnnuels)
        {
            // Year, subject, level and filière are stamped from the page, whatever the AI reply carried.
            plan.idannee = Tools.AnneeEnCours.Id;
            // The matiere setter gives an unsaved plan blank activities, so the reply's are put back.
            var activites = plan.Activites;
            plan.matiere = Matiere;
            plan.Activites = activites;
            plan.niveau = Niveau;
            plan.filiere = Filiere ?? "";
            // An empty Id marks a plan that was never stored, such as a fresh AI reply, and it is
            // inserted; all others go through UpdateItemAsync.
            if (plan.Id == Guid.Empty)
            {
                await plan.InsertAsync();
            }
            else
            {
                await plan.UpdateItemAsync();
            }
        }
        // go back
        await Shell.Current.GoToAsync("..");
        }
        catch (Exception ex)
        {
            // A failure part way can leave the old rows deleted and only some of the new rows
            // written.
            await Application.Current!.MainPage!.DisplayAlert("خطأ", "حدث خطأ: " + ex.Message, "موافق");
        }
    }

    public override async Task OnAppearing()
    {
        // refresh is async void and is not awaited, so the page shows before the plans are loaded.
        refresh();
        await Task.CompletedTask;
    }

    private class JsonPlan
    {
        public int semaine { get; set; }
        public List<NameValuePair> activite { get; set; }
    }
}
