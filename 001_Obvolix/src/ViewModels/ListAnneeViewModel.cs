/*
 * Lists school years and lets the user add, delete or switch to a year as the current one. Each
 * action ends by reloading Annees from storage, and the list also reloads on construction and on
 * every appearance. Switching replaces Tools.AnneeEnCours and then uses reflection to stamp the
 * current time into each model type's static LastUpdate.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;

namespace Obvolix.ViewModels
{
    public class ListAnneeViewModel : BaseViewModel
    {
        public List<Annee> Annees { get; set; }
        public Annee SelectedAnnee { get; set; }
        public Command RefreshCommand { get; }
        public Command AddAnneeCommand { get; }
        public Command ChangeAnneeCommand { get; }
        public Command<Annee> DeleteAnneeCommand { get; }
        

        public ListAnneeViewModel()
        {
            RefreshCommand = new Command(refresh);
            AddAnneeCommand = new Command(addAnnee);
            DeleteAnneeCommand = new Command<Annee>(deleteAnnee);
            ChangeAnneeCommand = new Command(changeAnnee);
            // Loads the list as soon as the view model is built, before any page appears.
            RefreshCommand.Execute(null);
            
        }

        private async void changeAnnee()
        {
            
            // The checks run in this order: same as the current year, then nothing selected, then
            // the switch.
            if (SelectedAnnee == Tools.AnneeEnCours) 
                await Shell.Current.DisplayAlert("تغيير السنة", "السنة الدراسية المختارة هي نفسها السنة الحالية", "موافق"); 
            else if (SelectedAnnee == null) 
                await Shell.Current.DisplayAlert("تغيير السنة", "يرجى إختيار السنة الدراسية", "موافق"); 
            else
            { 
                Tools.AnneeEnCours = SelectedAnnee;
                Tools.AnneeEnCours.OnPropertyChanged(nameof(changeAnnee));
                // After a switch, every non-abstract class under the Obvolix.Models namespace prefix
                // (sub-namespaces included) gets the current time written to a writable static
                // LastUpdate, whether declared on it or inherited.
                UpdateLastUpdateProperty(System.Reflection.Assembly.GetExecutingAssembly(), "Obvolix.Models", DateTime.Now);
                refresh();
            }
        }
        /// <summary>
        /// Finds model classes by namespace prefix and writes newValue through their static
        /// LastUpdate setter.
        /// </summary>
        static void UpdateLastUpdateProperty(System.Reflection.Assembly assembly, string targetNamespace, DateTime newValue)
        {
           
            var models = assembly.GetTypes()
                .Where(t => t.IsClass && t.Namespace != null && t.Namespace.StartsWith(targetNamespace));

            foreach (var modelType in models)
            {
                // An open generic type (BaseModel<T>) has no static value to set.
                if (modelType.IsAbstract || modelType.ContainsGenericParameters) continue;
                // Looks on the type first and then up its base chain, so an inherited LastUpdate
                // is found as well. On a closed generic base, each constructed base type holds its
                // own static value.
                var staticProp = FindStaticProperty(modelType, "LastUpdate");
                // Properties without a setter are skipped.
                if (staticProp != null && staticProp.CanWrite)
                {
                    staticProp.SetValue(null, newValue);
                    continue;
                }

            }
        }

        private static System.Reflection.PropertyInfo FindStaticProperty(Type type, string propertyName)
        {
            while (type != null && type != typeof(object))
            {
                // DeclaredOnly limits each lookup to one level, so the nearest declaration wins
                // when the property is redeclared. NonPublic also finds private or internal
                // properties.
                var p = type.GetProperty(propertyName,
                                         System.Reflection.BindingFlags.Public |
                                         System.Reflection.BindingFlags.NonPublic |
                                         System.Reflection.BindingFlags.Static |
                                         System.Reflection.BindingFlags.DeclaredOnly);
                if (p != null) return p;
                // Stepping to object ends the loop at the root of the chain.
                type = type.BaseType ?? typeof(object);
            }
            return null;
        }
        private async void deleteAnnee(Annee annee)
        {
            if (annee == null) return;
            // Only the confirming button of the two-button alert returns true and leads to
            // deletion.
            if (await Shell.Current.DisplayAlert("حذف", "هل تؤكدون حذف السن الدراسية؟\nسيتم حذف كل المعلومات الخاصة بهذه السنة", "حذف", "إلغاء"))
            {
                await annee.DeleteItemAsync();
                refresh();
            }
        }

        private async void refresh()
        {
            // Replaces the whole list and raises one change notification rather than updating
            // items one by one.
            Annees = await Annee.GetDataAsync();
            OnPropertyChanged(nameof(Annees)); // Notify UI that the collection has changed
            // IsBusy is cleared once the reload completes, including when the reload was started
            // outside the refresh command.
            IsBusy = false;
            
        }       // Navigate to a new page to add a new annee
        private async void addAnnee()
        {
            // Uses Shell navigation when a Shell exists, and otherwise the main page's navigation
            // stack.
            if (Shell.Current != null)
                await Shell.Current.Navigation.PushModalAsync(new NewAnneePage());
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new NewAnneePage());
        }
        public void apear()
        {
            RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Reloads each time the page shows, so a year added in the modal page appears in the list.
        /// The reload runs without being awaited, so the completed task returns at once.
        /// </summary>
        public override Task OnAppearing()
        {
            apear();
            return Task.CompletedTask;
        }
    }
}
