/*
 * Shows the user's subscription plan and lets them redeem an activation code. LoadStatusAsync runs
 * from the constructor without being awaited, and again from RefreshCommand. It takes the API
 * router's current user, or else the first stored UserProfile, and maps its subscription type to a
 * label and the pro flag. It also copies any non-blank profile fields into the form. Redemption
 * checks the code, makes sure the user is logged in, and sends the trimmed form values to the API.
 * On success it updates the display, writes the result to the first stored profile, and reports
 * the outcome in right-to-left alerts. The store command opens the app's store page and shows an
 * alert if that fails.
 */
using Obvolix.Models;
using Obvolix.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Controls;

namespace Obvolix.ViewModels
{
    public class SubscriptionViewModel : BaseViewModel
    {
        /// <summary>
        /// Each setter in this block raises a change notification on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        private string _activationCode = string.Empty;
        public string ActivationCode
        {
            get => _activationCode;
            set
            {
                _activationCode = value;
                OnPropertyChanged(nameof(ActivationCode));
            }
        }

        private string _subscriptionPlanText = "حساب مجاني (FREE)";
        public string SubscriptionPlanText
        {
            get => _subscriptionPlanText;
            set
            {
                _subscriptionPlanText = value;
                OnPropertyChanged(nameof(SubscriptionPlanText));
            }
        }

        private string _expirationDateText = "غير محدد";
        public string ExpirationDateText
        {
            get => _expirationDateText;
            set
            {
                _expirationDateText = value;
                OnPropertyChanged(nameof(ExpirationDateText));
            }
        }

        private string _fullName = string.Empty;
        public string FullName
        {
            get => _fullName;
            set
            {
                _fullName = value;
                OnPropertyChanged(nameof(FullName));
            }
        }

        private string _matiere = string.Empty;
        public string Matiere
        {
            get => _matiere;
            set
            {
                _matiere = value;
                OnPropertyChanged(nameof(Matiere));
            }
        }

        private string _etab = string.Empty;
        public string Etab
        {
            get => _etab;
            set
            {
                _etab = value;
                OnPropertyChanged(nameof(Etab));
            }
        }

        private string _phoneNumber = string.Empty;
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// IsFreeUser is computed from IsProUser, so its notification is raised here too.
        /// </summary>
        private bool _isProUser;
        public bool IsProUser
        {
            get => _isProUser;
            set
            {
                _isProUser = value;
                OnPropertyChanged(nameof(IsProUser));
                OnPropertyChanged(nameof(IsFreeUser));
            }
        }

        public bool IsFreeUser => !IsProUser;

        public ICommand RedeemCodeCommand { get; }
        public ICommand GooglePlaySubscribeCommand { get; }
        public ICommand RefreshCommand { get; }

        public SubscriptionViewModel()
        {
            Title = "الاشتراك والترقية";

            RedeemCodeCommand = new Command(async () => await ExecuteRedeemCodeAsync());
            GooglePlaySubscribeCommand = new Command(async () => await ExecuteGooglePlaySubscribeAsync());
            RefreshCommand = new Command(async () => await LoadStatusAsync());

            // The constructor does not wait for this task. The properties show their initial texts
            // until it completes.
            _ = LoadStatusAsync();
        }

        public async Task LoadStatusAsync()
        {
            try
            {
                // The in-memory user takes priority. The first stored profile is only a fallback,
                // the same profile that redemption later updates.
                var user = ApiRouterService.Instance.CurrentUser;
                if (user == null)
                {
                    var profiles = await BaseModel<UserProfile>.GetDataAsync();
                    user = profiles.FirstOrDefault();
                }

                if (user != null)
                {
                    // The type is compared in lower case, and a null type counts as free. "Plus"
                    // becomes "plus", so both pro and plus set IsProUser to true.
                    string type = user.SubscriptionType?.ToLower() ?? "free";
                    IsProUser = type == "pro" || type == "plus";

                    SubscriptionPlanText = type switch
                    {
                        "pro" => "اشتراك احترافي (PRO)",
                        "plus" => "اشتراك بلس (PLUS)",
                        _ => "حساب مجاني (FREE)"
                    };

                    // Blank profile fields do not overwrite what is already in the form, so text
                    // the user typed survives a refresh.
                    ExpirationDateText = !string.IsNullOrWhiteSpace(user.SubscriptionEndDate) ? user.SubscriptionEndDate : "غير محدد";
                    if (!string.IsNullOrWhiteSpace(user.FullName)) FullName = user.FullName;
                    if (!string.IsNullOrWhiteSpace(user.Matiere)) Matiere = user.Matiere;
                    if (!string.IsNullOrWhiteSpace(user.Etab)) Etab = user.Etab;
                    if (!string.IsNullOrWhiteSpace(user.PhoneNumber)) PhoneNumber = user.PhoneNumber;
                }
                else
                {
                    // With no user at all, the expiration text becomes "-" rather than the initial
                    // placeholder.
                    SubscriptionPlanText = "حساب مجاني (FREE)";
                    ExpirationDateText = "-";
                    IsProUser = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task ExecuteRedeemCodeAsync()
        {
            // The blank-code check comes before the login check, so empty input never triggers a
            // login prompt.
            if (string.IsNullOrWhiteSpace(ActivationCode))
            {
                await Shell.Current.DisplayAlert("تنبيه", "يرجى إدخال رمز التفعيل أولاً.", "حسناً", FlowDirection.RightToLeft);
                return;
            }

            // If login does not succeed, the method returns without an alert, and IsBusy has not
            // been set yet.
            bool isLoggedIn = await Tools.EnsureUserLoggedInAsync();
            if (!isLoggedIn)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // Null form fields are sent as empty strings, and all values are trimmed. The
                // tuple's message is shown to the user on both success and failure.
                var (success, msg, subType, expDate) = await ApiRouterService.Instance.RedeemSubscriptionCodeAsync(
                    ActivationCode.Trim(),
                    FullName?.Trim() ?? "",
                    Matiere?.Trim() ?? "",
                    Etab?.Trim() ?? "",
                    PhoneNumber?.Trim() ?? "");

                if (success)
                {
                    // The code field is cleared only after a successful redemption. A failed code
                    // stays in place for correction.
                    ActivationCode = string.Empty;
                    IsProUser = true;
                    // The type is matched in upper case. An unknown type shows a generic label
                    // followed by the raw type text, and a null type takes this branch with
                    // nothing appended.
                    SubscriptionPlanText = subType?.ToUpper() switch
                    {
                        "PRO" => "اشتراك احترافي (PRO)",
                        "PLUS" => "اشتراك بلس (PLUS)",
                        _ => "اشتراك " + subType
                    };
                    // A null expiry date shows a fixed activated text instead.
                    ExpirationDateText = expDate ?? "مفعّل";

                    // The server's type and date are saved to the first stored profile. Only
                    // non-blank form fields replace the saved profile fields, and nothing is saved
                    // if no profile exists.
                    var profiles = await BaseModel<UserProfile>.GetDataAsync();
                    var user = profiles.FirstOrDefault();
                    if (user != null)
                    {
                        user.SubscriptionType = subType;
                        user.SubscriptionEndDate = expDate;
                        if (!string.IsNullOrWhiteSpace(FullName)) user.FullName = FullName.Trim();
                        if (!string.IsNullOrWhiteSpace(Matiere)) user.Matiere = Matiere.Trim();
                        if (!string.IsNullOrWhiteSpace(Etab)) user.Etab = Etab.Trim();
                        if (!string.IsNullOrWhiteSpace(PhoneNumber)) user.PhoneNumber = PhoneNumber.Trim();
                        await user.UpdateItemAsync();
                    }

                    await Shell.Current.DisplayAlert("مبروك! 🎉", msg, "رائع", FlowDirection.RightToLeft);
                }
                else
                {
                    await Shell.Current.DisplayAlert("خطأ في التفعيل", msg, "حسناً", FlowDirection.RightToLeft);
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", "حدث خطأ أثناء التفعيل: " + ex.Message, "حسناً", FlowDirection.RightToLeft);
            }
            finally
            {
                // The busy flag is cleared whether redemption succeeded, failed, or threw.
                IsBusy = false;
            }
        }        private async Task ExecuteGooglePlaySubscribeAsync()
        {
            // Any exception from building the URI or launching it becomes an informational alert.
            try
            {
                // Open the Google Play Store directly to our app page
                string playStoreLink = "https://play.google.com/store/apps/details?id=com.obvolix.app";
                await Microsoft.Maui.ApplicationModel.Launcher.Default.OpenAsync(new Uri(playStoreLink));
            }
            catch
            {
                await Shell.Current.DisplayAlert("Google Play", "يمكنك الاشتراك مباشرة عبر تطبيق متجر Google Play عند توفر النسخة على المتجر.", "موافق", FlowDirection.RightToLeft);
            }
        }
    }
}
