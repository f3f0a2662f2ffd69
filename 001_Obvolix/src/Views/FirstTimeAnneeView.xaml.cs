/*
 * Lets the user set the current school year's term dates. The constructor puts default dates into
 * the shared Tools.AnneeEnCours and shows them in four date pickers. Either save path copies the
 * picked dates back and stores them with InsertAsync. Save first checks months, order and years;
 * at the first failed rule it shows a short toast and returns false. The command-bound save writes
 * without checks.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Obvolix.Services;

namespace Obvolix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstTimeAnneeView : ContentView
    {
        public Command SaveCommand { get; }

        public FirstTimeAnneeView()
        {
            this.InitializeComponent();
            // Defaults depend on today's year: if today is in 2024, terms start 1 Sep 2024, 2 Jan
            // 2025 and 1 Apr 2025, and the year ends 30 Jul 2025. This replaces any object already
            // held in Tools.AnneeEnCours.
            Tools.AnneeEnCours = new Obvolix.Models.Annee { trim1 = new DateTime(DateTime.Today.Year, 9, 1), trim2 = new DateTime(DateTime.Today.Year + 1, 1, 2), trim3 = new DateTime(DateTime.Today.Year + 1, 4, 1), datef = new DateTime(DateTime.Today.Year + 1, 7, 30) };
            pickerTrim1.Date = Tools.AnneeEnCours.trim1;
            pickerTrim2.Date = Tools.AnneeEnCours.trim2;
            pickerTrim3.Date = Tools.AnneeEnCours.trim3;
            pickerFin.Date = Tools.AnneeEnCours.DateFin;
            this.SaveCommand = new Command(save);
        }
        async void save()
        {
            // Date is nullable here, so .Value needs each picker to hold a date.
            Tools.AnneeEnCours.trim1 = pickerTrim1.Date.Value;
            Tools.AnneeEnCours.trim2 = pickerTrim2.Date.Value;
            Tools.AnneeEnCours.trim3 = pickerTrim3.Date.Value;
            Tools.AnneeEnCours.datef = pickerFin.Date.Value;
            await Tools.AnneeEnCours.InsertAsync();
        }
        public async Task<bool> Save()
        {
            var date1 = pickerTrim1.Date.Value;
            var date2 = pickerTrim2.Date.Value;
            var date3 = pickerTrim3.Date.Value;
            var date4 = pickerFin.Date.Value;
            // Each month check accepts only the months listed, so a first term starting in
            // November fails here.
            if (date1.Month != 9 && date1.Month != 10 && date1.Month != 12)
            {
                await Toast.Make("السنة الدراسية يجب تبدأ في شهر 9 او 10 او 12", ToastDuration.Short).Show(); return false;
            }
            if (date2.Month != 1 && date2.Month != 2 && date2.Month != 3)
            {
                await Toast.Make("السنة الدراسية يجب أن تنتهي في شهر 1 او 2 او 3", ToastDuration.Short).Show(); return false;
            }
            if (date3.Month != 4 && date3.Month != 5 && date3.Month != 6)
            {
                await Toast.Make("السنة الدراسية يجب أن تنتهي في شهر 4 او 5 او 6", ToastDuration.Short).Show(); return false;
            }
            if (date4.Month != 7 && date4.Month != 8)
            {
                await Toast.Make("السنة الدراسية يجب أن تنتهي في شهر 7 او 8", ToastDuration.Short).Show(); return false;
            }
            // Only a strictly earlier later date fails, so two equal dates pass.
            if (date1 > date2 || date2 > date3 || date3 > date4)
            {
                await Toast.Make("التواريخ غير صحيحة", ToastDuration.Short).Show(); return false;
            }
            // A first term starting in September 2024 needs the second term to start in 2025.
            if (date1.Year + 1 != date2.Year)
            {
                await Toast.Make("يجب أن يكون تاريخ بداية الفصل الأول في السنة الحالية وتاريخ بداية الفصل الثاني في السنة التالية", ToastDuration.Short).Show(); return false;
            }
            if (date2.Year != date3.Year || date2.Year != date3.Year || date2.Year != date4.Year)
            {
                await Toast.Make("يجب أن يكون تاريخ بداية الفصل الثاني والفصل الثالث وتاريخ نهاية السنة الدراسية في نفس السنة", ToastDuration.Short).Show(); return false;
            }
            // Reached only after every check has passed.
            Tools.AnneeEnCours.trim1 = date1;
            Tools.AnneeEnCours.trim2 = date2;
            Tools.AnneeEnCours.trim3 = date3;
            Tools.AnneeEnCours.datef = date4;
            await Tools.AnneeEnCours.InsertAsync();
            return true;
        }
    }
}
