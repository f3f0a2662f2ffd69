/*
 * Builds the MAUI application. It registers App as the root and enables the UI libraries:
 * Community Toolkit, PancakeView, Syncfusion, UraniumUI, Mopups, user dialogs, SkiaSharp and
 * LiveCharts. It also adds the bundled fonts under aliases and registers view models, pages and
 * services for dependency injection. Singleton registrations give one shared instance for the
 * app's lifetime, while transient ones give a new instance on each resolution. Everything has to
 * be registered before Build, which returns the finished app.
 */
using CommunityToolkit.Maui;
using Controls.UserDialogs.Maui;
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Hosting;
using Mopups.Hosting;
using PancakeView;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Syncfusion.Maui.Core.Hosting;
using UraniumUI;
using Obvolix.Views;

namespace Obvolix
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .UsePancakeViewCompat()
                .ConfigureSyncfusionCore()
                .UseUraniumUI()
                .UseUraniumUIMaterial()
                .ConfigureMopups()
                .UseUserDialogs()
                .UseSkiaSharp()
                .UseLiveCharts()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that XAML uses as FontFamily; for example,
                    // "Tajawal Bold" resolves to Tajawal-Bold.ttf.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");

                    fonts.AddFont("Tajawal-Medium.ttf", "Tajawal");
                    fonts.AddFont("Tajawal-Bold.ttf", "Tajawal Bold");
                    fonts.AddFont("Tajawal-Black.ttf", "Tajawal Black");

                    fonts.AddFontAwesomeIconFonts();
                });

            builder.ConfigureSyncfusionCore();

            builder.Services.AddSingleton<ViewModels.VacancesViewModel>();
            builder.Services.AddSingleton<Views.VacancesView>();
            builder.Services.AddSingleton<ViewModels.CahierNoteViewModel>();
            builder.Services.AddSingleton<Views.CahierNotePage>();
            // The speech-note view model and page are transient, so each resolution gets fresh
            // state instead of sharing one instance.
            builder.Services.AddTransient<ViewModels.SpeechNoteViewModel>();
            builder.Services.AddTransient<Views.SpeechNotePage>();
            builder.Services.AddSingleton<Views.NotePage>();
            builder.Services.AddSingleton<ViewModels.NoteViewModel>();
            builder.Services.AddSingleton<Obvolix.Services.SyncService>();
            builder.Services.AddSingleton<Obvolix.ViewModels.SettingsViewModel>();
            builder.Services.AddSingleton<Obvolix.ViewModels.ClassesViewModel>();
            // The student view model and class-student page are also transient, unlike the
            // surrounding singleton registrations.
            builder.Services.AddTransient<Obvolix.ViewModels.ElevesViewModel>();
            builder.Services.AddTransient<Obvolix.Views.ClasseElevePage>();
            builder.Services.AddSingleton<Obvolix.Views.ClassesPage>();
            builder.Services.AddSingleton<NewSettingsPage>();
            builder.Services.AddSingleton<Obvolix.ViewModels.NewSettingsViewModel>();
            builder.Services.AddSingleton<Obvolix.ViewModels.SiteViewModel>();
            builder.Services.AddSingleton<Obvolix.Views.SiteElevesPage>();
            builder.Services.AddSingleton<Obvolix.ViewModels.EmploieViewModel>();
            builder.Services.AddSingleton<ViewModels.CoursViewModel>();
            builder.Services.AddSingleton<Views.CoursPage>();
            // Constructors that request IDialogService receive this one shared
            // DefaultDialogService instance.
            builder.Services.AddSingleton<UraniumUI.Dialogs.IDialogService, UraniumUI.Dialogs.DefaultDialogService>();
            // The named mapping runs for every SearchBar handler after its default mappings.
            Microsoft.Maui.Handlers.SearchBarHandler.Mapper.AppendToMapping("NoUnderline", (handler, view) =>
            {
            });

            // Build fixes the service container; any registration made after this point is not
            // seen.
            return builder.Build();
        }
    }
}
