/*
 * Registers the app's page routes, loads shared year and establishment data once the shell has
 * loaded, and serialises navigation. OnNavigating sets a flag that blocks any new request until
 * the matching OnNavigated clears it. After each navigation, the settings icon is shown only on
 * the root page. The view model of the page now shown is then told that its page is appearing.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Obvolix.Services;
using Obvolix.Views;
using Obvolix.Views.Classes;
using Obvolix.ViewModels;

namespace Obvolix;

public partial class AppShell : Shell
{
    /// <summary>
    /// True from an accepted OnNavigating until the following OnNavigated. While it is set, every
    /// new navigation request is cancelled, so a second tap during a transition is dropped rather
    /// than queued.
    /// </summary>
    private bool isNavigating;

    public AppShell()
    {
        InitializeComponent();

        // Each route name is the page's type name, so callers can pass nameof(SomePage) to
        // GoToAsync and the shell builds an instance of that type when the route is pushed.
        Routing.RegisterRoute(nameof(CahierNotePage), typeof(CahierNotePage));
        Routing.RegisterRoute(nameof(SiteElevesPage), typeof(SiteElevesPage));
        Routing.RegisterRoute(nameof(EmploiePage), typeof(EmploiePage));
        Routing.RegisterRoute(nameof(GrouperElevesPage), typeof(GrouperElevesPage));
        Routing.RegisterRoute(nameof(ClassesPage), typeof(ClassesPage));
        Routing.RegisterRoute(nameof(ClasseElevePage), typeof(ClasseElevePage));
        Routing.RegisterRoute(nameof(ElevePage), typeof(ElevePage));
        Routing.RegisterRoute(nameof(NewClassePage), typeof(NewClassePage));
        Routing.RegisterRoute(nameof(NewElevePage), typeof(NewElevePage));
        Routing.RegisterRoute(nameof(DetailElevePage), typeof(DetailElevePage));
        Routing.RegisterRoute(nameof(NewObsNotePage), typeof(NewObsNotePage));
        Routing.RegisterRoute(nameof(NotePage), typeof(NotePage));
        Routing.RegisterRoute(nameof(ListNotePage), typeof(ListNotePage));
        Routing.RegisterRoute(nameof(StatsPage), typeof(StatsPage));
        Routing.RegisterRoute(nameof(ImportCoursPage), typeof(ImportCoursPage));
        Routing.RegisterRoute(nameof(ExamsPage), typeof(ExamsPage));
        Routing.RegisterRoute(nameof(EditExamPage), typeof(EditExamPage));
        Routing.RegisterRoute(nameof(EmploiePageTab), typeof(EmploiePageTab));
        Routing.RegisterRoute(nameof(NewAnneePage), typeof(NewAnneePage));
        Routing.RegisterRoute(nameof(NewEmploiePage), typeof(NewEmploiePage));
        Routing.RegisterRoute(nameof(EditObsNoteStaticPage), typeof(EditObsNoteStaticPage));
        Routing.RegisterRoute(nameof(EditCoursPage), typeof(EditCoursPage));
        Routing.RegisterRoute(nameof(CoursViewPage), typeof(CoursViewPage));
        Routing.RegisterRoute(nameof(FiniCoursPage), typeof(FiniCoursPage));
        Routing.RegisterRoute(nameof(ObsNoteStaticPage), typeof(ObsNoteStaticPage));
        Routing.RegisterRoute(nameof(EnClassePage), typeof(EnClassePage));
        Routing.RegisterRoute(nameof(CoursResourcesPage), typeof(CoursResourcesPage));
        Routing.RegisterRoute(nameof(EleveAbsencesPage), typeof(EleveAbsencesPage));
        Routing.RegisterRoute(nameof(EditEleveAbsencePage), typeof(EditEleveAbsencePage));
        Routing.RegisterRoute(nameof(CahierJournalPage), typeof(CahierJournalPage));
        Routing.RegisterRoute(nameof(AbscencesPage), typeof(AbscencesPage));
        Routing.RegisterRoute(nameof(EditAbscencePage), typeof(EditAbscencePage));
        Routing.RegisterRoute(nameof(ObservationPedagoPage), typeof(ObservationPedagoPage));
        Routing.RegisterRoute(nameof(EditObservationPedagoPage), typeof(EditObservationPedagoPage));
        Routing.RegisterRoute(nameof(SpeechNotePage), typeof(SpeechNotePage));
        Routing.RegisterRoute(nameof(EditPlanAnnuelPage), typeof(EditPlanAnnuelPage));
        Routing.RegisterRoute(nameof(EditVacancePage), typeof(EditVacancePage));
        Routing.RegisterRoute(nameof(EditPlanAnnuelExamPage), typeof(EditPlanAnnuelExamPage));
        Routing.RegisterRoute(nameof(ExportNotePage), typeof(ExportNotePage));
        Routing.RegisterRoute(nameof(GeneratePlanAnnuelPage), typeof(GeneratePlanAnnuelPage));
        Routing.RegisterRoute(nameof(DownloadCoursPreviewPage), typeof(DownloadCoursPreviewPage));
        Routing.RegisterRoute(nameof(EditCahierJournalItemPage), typeof(EditCahierJournalItemPage));
        Routing.RegisterRoute(nameof(ExamViewPage), typeof(ExamViewPage));
        Routing.RegisterRoute(nameof(GenerateExamPage), typeof(GenerateExamPage));
        // These two routes use literal strings, so callers must pass exactly "AIChatPage" or
        // "HtmlTemplatesPage". The second one resolves to the page type in the Settings namespace.
        Routing.RegisterRoute("AIChatPage", typeof(AIChatPage));
        Routing.RegisterRoute("HtmlTemplatesPage", typeof(Obvolix.Views.Settings.HtmlTemplatesPage));
        Routing.RegisterRoute(nameof(GenerateObservationsPage), typeof(GenerateObservationsPage));
    }

    /// <summary>
    /// The year is loaded before the establishment. Any exception is caught here so that nothing
    /// escapes this async void method, where an unhandled exception would be rethrown with no
    /// caller to handle it.
    /// </summary>
    private async void Shell_Loaded(object sender, EventArgs e)
    {
        try
        {
            await Tools.GetAnneeAsync();
            await Tools.LoadEtablissementAsync();
        }
        catch (Exception)
        {
        }
    }

    protected override void OnNavigating(ShellNavigatingEventArgs args)
    {
        // A navigation is still in progress, so this request is cancelled and the flag stays set
        // for the one already under way.
        if (isNavigating)
        {
            args.Cancel();
            return;
        }
        // A request that leaves the shell where it is (".." on a root page, the current route)
        // comes with the source Unknown and completes with no OnNavigated, so it sets no flag.
        isNavigating = args.Source != ShellNavigationSource.Unknown;
    }

    /// <summary>
    /// The base handler runs first. Notifying the view model is awaited inside an async void
    /// override, so the shell does not wait for it.
    /// </summary>
    protected override async void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);

        try
        {
            // Hide settings icon if not on home page (navigation stack depth > 1)
            if (Navigation?.NavigationStack != null)
            {
                // A stack of one holds only the root page. For example, after pushing ElevePage
                // the count is 2 and the icon is hidden; returning to the root brings the count
                // back to 1 and shows it.
                var isHomePage = Navigation.NavigationStack.Count <= 1;
                if (SettingsIcon != null)
                    SettingsIcon.IsVisible = isHomePage;
            }

            // Notify current page that it's appearing
            var currentPage = CurrentPage;
            if (currentPage != null)
            {
                // Only pages whose BindingContext is a BaseViewModel are notified. Any other
                // binding context is skipped without error.
                var viewModel = currentPage.BindingContext as BaseViewModel;
                if (viewModel != null)
                {
                    await viewModel.OnAppearing();
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // This runs in finally so the flag is cleared even if OnAppearing throws. If it stayed
            // set, every later OnNavigating would cancel its request.
            isNavigating = false;
        }
    }
}
