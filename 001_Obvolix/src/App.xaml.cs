/*
 * Sets up app-wide state at startup: the culture, a crash logger and the first page. It also holds
 * static shared services (HttpClient, database, sync) for other code to use. Connect must finish
 * before Database is read, because the property stays null until then. CheckAuthAndSyncAsync
 * expects Client to be set before it applies the stored token.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Markup;
using Callaza.Scripting.Maui;
using Indiko.Maui.Controls.Markdown;
using Microsoft.Extensions.Logging;
using Mopups.Hosting;
using Obvolix.ViewModels;
using Obvolix.Views.Common;
using Obvolix.Views.Common.Home;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Syncfusion.Licensing;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Microsoft.Maui.Controls;
using Obvolix.Services;

namespace Obvolix
{
	public partial class App : Application
	{
		public const string
		TokenKey = "auth_token";

		public const string UrlPrefix = "";
		/// <summary>
		/// The OBVOLIX_SERVER environment variable, if set, takes priority over the built-in server
		/// address.
		/// </summary>
		public static readonly string BaseUrl = Environment.GetEnvironmentVariable("OBVOLIX_SERVER") ?? "https://notes-server.example/";		public static string USERID = "00000000-0000-0000-0000-000000000000";

		public const string GeminiApiKey = "YOUR_GEMINI_API_KEY";

		public static HttpClient Client { get; set; }
		public static SyncService Sync { get; private set; }
		private static Services.Database database;
		public static Services.Database Database
		{
			get { return database; }
			set { database = value; }
		}

		public App()
		{
			SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            
            // Fix: Force Arabic culture as the app is now locked to Arabic
            var cultureInfo = new System.Globalization.CultureInfo("ar-DZ"); // Using Algeria as a safe default for Arabic
            // Set before InitializeComponent so that resources and formatting load under ar-DZ.
            // This affects only the current thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

			InitializeComponent();


			
			// Global Crash Logger
			AppDomain.CurrentDomain.UnhandledException += (s, args) => {
				// Only the message is written to the console, not the stack trace.
				var ex = (Exception)args.ExceptionObject;
				System.Console.WriteLine($"FATAL: {ex.Message}");
			};

			MainPage = new LoadingPage();
		}

		protected override async void OnStart()
		{
			
		}

		protected override Window CreateWindow(IActivationState? activationState)
		{
			// MainPage is the LoadingPage set in the constructor.
			return new Window(MainPage);
		}

		public static async System.Threading.Tasks.Task Connect() 
		{
			// The database file lives in the per-user local application data folder, and the same
			// path is used on every launch.
			Database = new Services.Database(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "obvolix.db"));
			await Database.InitializeTables();
		}

		protected override async void OnResume()
		{
			base.OnResume();

		}

		private async Task CheckAuthAndSyncAsync()
		{
			try
			{
				// The header scheme is "Token", not "Bearer". The sync runs without being awaited,
				// so its errors are not caught here.
				if (ApiRouterService.Instance.IsAuthenticated())
				{
					// التأكد من تعيين Token في هيدر HttpClient
					Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", ApiRouterService.Instance.AuthToken);
					
					// المزامنة في الخلفية
					_ = SyncService.Instance.SyncDataAsync(false);
				}
			}
			catch (Exception)
			{
				
			}

		}
		public static Command NavigationBackCommand
		{
			get
			{
				// Each read builds a new Command. The ".." route goes back one Shell level, with
				// animation.
				return new Command(async () =>
				{
					await Shell.Current.GoToAsync("..", true);
				});
			}
		}
	}
}
