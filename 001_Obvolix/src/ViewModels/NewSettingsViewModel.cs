/*
 * Builds the fixed list of settings entries for the settings screen and opens whichever entry the
 * user picks. Each SettingItem holds a display name, description, icon and the Type to
 * instantiate. OpenSettingCommand creates that type with Activator, wraps a ContentView in a page
 * through Tools.GeneratePageFromView, and pushes the result onto the Shell navigation stack. One
 * entry has no target type and runs the student import instead. The import reads students through
 * CommandHelper, recomputes their display positions and reports the outcome in a dialog, with
 * IsBusy set for the whole run.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using Obvolix.Views.Settings;
using UraniumUI.Dialogs;

namespace Obvolix.ViewModels;

public class NewSettingsViewModel : BaseViewModel
{
    public Command<SettingItem> OpenSettingCommand => new Command<SettingItem>(async (settingItem) =>
    {
        if (settingItem != null)
        {
            // Exception specifically handled here for import students because it is not a page
            if (settingItem.Name == "تحميل المعلومات")
            {
                // The import runs fire-and-forget: the discarded task lets the command return at
                // once, and importEleves shows its own failures in a dialog.
                _ = importEleves();
                return;
            }
            // Instanciate the page content dynamically
            var obj = Activator.CreateInstance(settingItem.TargetViewModelType);
            ContentPage page;
            // A ContentView needs a host page, which gets the entry's Name as its title. Anything
            // else is cast directly to ContentPage, so a type that is neither throws
            // InvalidCastException here.
            if (obj is ContentView)
            {
                page = Tools.GeneratePageFromView((ContentView)obj, settingItem.Name);
            }
            else
            {
                page = (ContentPage)obj;
            }
              // Open page
           await Shell.Current.Navigation.PushAsync(page);
        }
    });

    public Command ImportElevesCommand => new Command(async () => await importEleves());

    /// <summary>
    /// Filled once in the constructor, and the order of the Add calls is the order shown on screen.
    /// </summary>
    public ObservableCollection<SettingItem> SettingItems { get; } = new ObservableCollection<SettingItem>();

    public NewSettingsViewModel()
    {
        SettingItems.Add(new SettingItem { Name = "المعلومات الشخصية", Description = "تحديث المعلومات الشخصية مثل الاسم، المؤسسة ...", Icon = "info.png", TargetViewModelType = typeof(InfoWithSaveView) });
        SettingItems.Add(new SettingItem { Name = "مواد التدريس", Description = "اختيار مادة أو مواد التدريس", Icon = "matieres.png", TargetViewModelType = typeof(MatieresWithSaveView) });
        SettingItems.Add(new SettingItem { Name = "السنة الدراسية", Description = "تغيير السنة الدراسية أو تعديل التواريخ", Icon = "annee.png", TargetViewModelType = typeof(ListAnneesView) });
        SettingItems.Add(new SettingItem { Name = "ملاحظات التقويم", Description = " اختيار أو تغيير الملاحظات التقويم لحساب نقطة التقويم", Icon = "obs.png", TargetViewModelType = typeof(ObsNoteStaticPage) });
        SettingItems.Add(new SettingItem { Name = "الملاحظات البيداغوجية", Description = " اختيار أو تغيير الملاحظات البيداغوجية التي تظهر في كشف النقاط", Icon = "obs.png", TargetViewModelType = typeof(ObservationPedagoPage) });
        SettingItems.Add(new SettingItem { Name = "الأرضية الرقمية", Description = "إرسال النقاط إلى ملف أكسل الخاص بالرقمنة", Icon = "numerisation.png", TargetViewModelType = typeof(ExportNotePage) });
     
        // This entry has no TargetViewModelType. OpenSettingCommand intercepts it by comparing
        // Name, so this Name string and the one compared there must stay identical.
        SettingItems.Add(new SettingItem { Name = "تحميل المعلومات", Description = "تحميل معلومات التلاميذ من ملف اكسل الرقمنة", Icon = "save_restore.png"});
        SettingItems.Add(new SettingItem { Name = "قوالب الطباعة (HTML)", Description = "تخصيص قوالب طباعة المذكرات ومواضيع الاختبارات", Icon = "cours.png", TargetViewModelType = typeof(HtmlTemplatesPage) });

        SettingItems.Add(new SettingItem { Name = "قفل التطبيق (PIN)", Description = "حماية التطبيق برمز سري عند كل فتح", Icon = "account.png", TargetViewModelType = typeof(AppLockPage) });
        SettingItems.Add(new SettingItem { Name = "الاشتراك والترقية", Description = "تفعيل أو تجديد الاشتراك عبر Google Play أو رمز التفعيل", Icon = "account.png", TargetViewModelType = typeof(SubscriptionPage) });
        SettingItems.Add(new SettingItem { Name = "حول التطبيق", Description = "معلومات عن تطبيق Obvolix، الإصدار، وحقوق المطور", Icon = "info.png", TargetViewModelType = typeof(AboutAppPage) });
        SettingItems.Add(new SettingItem { Name = "الحساب", Description = "تسجيل الدخول و الخروج من الحساب", Icon = "account.png", TargetViewModelType = typeof(LoginView) });

    }


    /// <summary>
    /// Runs the student import. A positive count recomputes display positions before the success
    /// alert. A count of zero or below shows the nothing-loaded alert. Any exception shows its
    /// message instead, and the finally block clears IsBusy on every path.
    /// </summary>
    private async Task importEleves()
    {
        try
        {
            IsBusy = true;
            var nb = await CommandHelper.ImportElevesAsync();
            if (nb > 0)
            {
                await ImportElevesServices.UpdateStudentDisplayPositions();
                await Shell.Current.DisplayAlert("تحميل التلاميذ", $"تم تحميل {nb} تلميذ وتوزيع أماكن الجلوس على 3 صفوف بنجاح.", "موافق", FlowDirection.RightToLeft);
            }
            else
            {
                await Shell.Current.DisplayAlert("تحميل التلاميذ", "لم يتم تحميل أي تلميذ", "موافق", FlowDirection.RightToLeft);
            }
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("خطأ", "حدث خطأ أثناء تحميل التلاميذ: " + ex.Message, "موافق", FlowDirection.RightToLeft);
        }
        finally
        {
            IsBusy = false;
        }
    }


    public override async Task OnAppearing()
    {
        await base.OnAppearing();

        // Reassigned each time the page appears, after the base handler has run.
        Title = "الإعدادات";
      
    }

    /// <summary>
    /// Despite its name, TargetViewModelType holds a view or page type, not a view model. It is
    /// null for the import entry.
    /// </summary>
    public class SettingItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public Type TargetViewModelType { get; set; }
    }
}
