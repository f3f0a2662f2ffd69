/*
 * Holds the login form and the signed-in profile on top of the ApiRouterService singleton.
 * LoginCommand is enabled only while username and password are non-blank and no work is running. A
 * successful login stores the profile, clears the password and then starts a data sync, which runs
 * SyncService and then Tools.EnsureAnneeAsync. Errors from either step are shown as one connection
 * message through ErrorMessage and HasError.
 */
using Obvolix.Models;
using Obvolix.Services;
using System.Windows.Input;

namespace Obvolix.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string _username;
        private string _password;
        private string _errorMessage;
        private bool _isBusy;
        private UserProfile _currentUserProfile;

        public UserProfile CurrentUserProfile
        {
            get => _currentUserProfile;
            set
            {
                _currentUserProfile = value;
                OnPropertyChanged(nameof(CurrentUserProfile));
                OnPropertyChanged(nameof(IsLoggedIn));
            }
        }

        /// <summary>
        /// True whenever a profile is held, including one restored from the service at
        /// construction.
        /// </summary>
        public bool IsLoggedIn => _currentUserProfile != null;

        public string Username
        {
            get => _username;
            // Each change re-evaluates whether LoginCommand may run.
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
                ((Command)LoginCommand).ChangeCanExecute();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
                ((Command)LoginCommand).ChangeCanExecute();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
                OnPropertyChanged(nameof(HasError));
            }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Declared with new, so it hides the base member: code that uses IsBusy through a
        /// BaseViewModel reference reads and writes the base property, not this field. Setting it
        /// also re-evaluates LoginCommand.
        /// </summary>
        public new bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                ((Command)LoginCommand).ChangeCanExecute();
            }
        }

        public ICommand LoginCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand SyncCommand { get; }

        public LoginViewModel()
        {
            Title = "تسجيل الدخول";
            
            LoginCommand = new Command(async () => await PerformLoginAsync(), CanExecuteLogin);
            LogoutCommand = new Command(PerformLogout);
            SyncCommand = new Command(PerformSync);

            // Picks up a session already held by the service; assigning the field raises no change
            // notification.
            _currentUserProfile = ApiRouterService.Instance.CurrentUser;
        }

        private bool CanExecuteLogin()
        {
            return !string.IsNullOrWhiteSpace(Username) && 
                   !string.IsNullOrWhiteSpace(Password) && 
                   !IsBusy;
        }

        private async Task PerformLoginAsync()
        {
            IsBusy = true;
            // Clearing the message also clears HasError.
            ErrorMessage = string.Empty;
            bool success = false;

            try
            {
                success = await ApiRouterService.Instance.LoginAsync(Username, Password);

                if (success)
                {
                    CurrentUserProfile = ApiRouterService.Instance.CurrentUser;
                    // The password is cleared only after a successful login; a failed attempt
                    // keeps it for a retry.
                    Password = string.Empty;
                }
                else
                {
                    ErrorMessage = "اسم المستخدم أو كلمة المرور غير صحيحة";
                }
            }
            catch (Exception)
            {
                ErrorMessage = "حدث خطأ في الاتصال بالخادم";
            }
            finally
            {
                IsBusy = false;
            }

            // The sync starts after finally has cleared IsBusy, because PerformSync returns at
            // once while IsBusy is true.
            if (success)
                SyncCommand.Execute(null);
        }

        private void PerformLogout()
        {
            ApiRouterService.Instance.Logout();
            // Clearing the profile also makes IsLoggedIn false; the username stays filled in.
            CurrentUserProfile = null;
        }

        private async void PerformSync()
        {
            // Skips a new sync while any busy work, login or sync, is running.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // The year is ensured only after the sync finishes, and is skipped if the sync
                // throws.
                await SyncService.Instance.SyncDataAsync(true);
                await Tools.EnsureAnneeAsync();
            }
            catch (Exception)
            {
                ErrorMessage = "حدث خطأ في الاتصال بالخادم";
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
