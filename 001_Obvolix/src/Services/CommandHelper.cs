/*
 * Static, shared navigation and import commands for the app's views, most of them bound from XAML.
 * Pages reach the screen in one of two ways: Shell.GoToAsync with a route name and query string,
 * or openView, which resolves or creates a view, wraps a ContentView in a titled ContentPage,
 * pushes it, and then calls the view model's OnAppearing. Class navigation accepts a Classe, a
 * ClassesItem, or an object array carrying a class and a group number, and all of these end in a
 * ClasseElevePage route with strId and Groupe parameters.
 */
using Obvolix.Models;
using Obvolix.ViewModels;
using System.Threading.Tasks;

namespace Obvolix.Services
{
	public static class CommandHelper
	{
		/// <summary>
		/// Lets the user pick a file and hands its full path to ImportElevesServices, returning the
		/// count that call reports.
		/// </summary>
		public static async Task<int> ImportElevesAsync()
		{
			var result = await FilePicker.PickAsync();
			// A cancelled picker gives null, which ends with 0 and imports nothing.
			if (result is not null)
			{
				int count = await ImportElevesServices.ImportEleves(result.FullPath);
                return count;
			}
            return 0;
		}
		#region Navigation Commands

		/// <summary>
		/// Each command is created once when the type is first used, and every binding shares that
		/// instance.
		/// </summary>
		public static Command OpenClassesCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.ClassesPage));
		});

		public static Command OpenGroupingElevesCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.GrouperElevesPage));
		});

		public static Command OpenCoursesCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.CoursPage>("الدروس");
		});

		public static Command OpenExamsCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ExamsPage>("التقويمات");
		});

		public static Command OpenElevesCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ClasseElevePage>("قوائم التلاميذ");
		});

		public static Command OpenGroupsCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ClasseElevePage>("التفويج");
		});

		public static Command OpenEmploieCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.EmploiePage));
		});

		public static Command OpenNoteCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.ListNotePage));
		});

		public static Command OpenSpeechNoteCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.SpeechNotePage>("إملاء النقاط");
		});

		public static Command OpenStatsCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.StatsPage>("الاحصائيات");
		});

		public static Command OpenListNoteCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ListNotePage>("دفتر التنقيط");
		});

		public static Command OpenExportNoteCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ExportNotePage>("الأرضية");
		});

		public static Command OpenObsNoteStaticCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.ObsNoteStaticPage>("نشاطات التقويم");
		});

		public static Command OpenSiteCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync("SiteElevesPage");
		});

		public static Command OpenEnClasseCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.EnClassePage));
		});

		public static Command OpenEleveAbsencesCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync("EleveAbsencesPage");
		});

		public static Command OpenPlanAnnuelCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.PlanAnnuelView>("التوزيع السنوي");
		});

		public static Command OpenCahierJournalCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.CahierJournalPage>("الدفتر اليومي");
		});

		public static Command OpenRessourcesCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.RessourcesPage>("الموارد التعليمية");
		});

		public static Command OpenCahierNoteCommand { get; } = new(async () =>
		{
			await Shell.Current.GoToAsync(nameof(Obvolix.Views.CahierNotePage));
		});

		public static Command OpenAbscencesCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.AbscencesPage>("الغيابات");
		});

		public static Command OpenVacancesCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.VacancesView>("العطل");
		});

		public static Command OpenPlanExamCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.PlanAnnuelExamView>("رزنامة الاختبارات");
		});

		public static Command OpenAIChatCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.AIChatPage>("دردشة");
		});

		#endregion

		#region Classe Navigation

		/// <summary>
		/// The Group1 and Group2 variants below differ only in the group number they pass to
		/// openClasse.
		/// </summary>
		public static Command OpenClasseCommand { get; } = new Command<object>(async (c) => { await openClasse(c, 0); });

		public static Command OpenClasseGroup1Command { get; } = new Command<object>(async (c) => await openClasse(c, 1));

		public static Command OpenClasseGroup2Command { get; } = new Command<object>(async (c) => await openClasse(c, 2));

		/// <summary>
		/// Expects an array holding a class id in element 0 and a group number in element 1.
		/// </summary>
		public static Command OpenClasseGroupCommand { get; } = new Command<object[]>(async (data) => await openClasseGroupe(data));

		public static Command OpenClasseActionsCommand { get; } = new Command<Classe>(async (c) => await openClasseActions(c));

		/// <summary>
		/// Shows an action sheet for one class and branches on the chosen label; cancelling or
		/// dismissing matches no case, so nothing happens.
		/// </summary>
		private static async Task openClasseActions(Classe item)
		{
			if (item is null)
				return;

			string[] options = { "قائمة التلاميذ", "تلاميذ الفوج 1", "تلاميذ الفوج 2", "دفتر النصوص", "تفويج التلاميذ" };
			string ch = await Shell.Current.DisplayActionSheet("اختر إجراء", "إلغاء", null, options);
			switch (ch)
			{
				case "قائمة التلاميذ":
					await openClasse(item);
					break;
				case "تعديل القسم":
					await updateClasse(item);
					break;
				case "تلاميذ الفوج 1":
					// The id is passed as a string and the group as a boxed int, matching what
					// openClasseGroupe reads by position.
					await openClasseGroupe([item.Id.ToString(), 1]);
					break;
				case "تلاميذ الفوج 2":
					await openClasseGroupe([item.Id.ToString(), 2]);
					break;
				case "دفتر النصوص":
					await openView<Obvolix.Views.CahierJournalPage>("دفتر النصوص");
					break;
				case "تفويج التلاميذ":
					await Shell.Current.GoToAsync(nameof(Obvolix.Views.GrouperElevesPage));
					break;
			}
			return;
		}

		private static async Task openClasseGroupe(object[] data)
		{
			if (data is null)
				return;
			// For id 7 and group 2 this builds the route ClasseElevePage?strId=7&Groupe=2.
			await Shell.Current.GoToAsync($"{nameof(Obvolix.Views.ClasseElevePage)}?strId={data[0].ToString()}&{nameof(Obvolix.Views.ClasseElevePage.Groupe)}={data[1]}");
		}

		/// <summary>
		/// When given an array, a second element overrides the groupe argument; the default 0 is
		/// what the action sheet's first option passes.
		/// </summary>
		public static async Task openClasse(object item, int groupe = 0)
		{
			// ClassesItem wraps the Classe model.
			// Accept it directly so callers don't need to unwrap manually.
			if (item is Obvolix.ViewModels.ClassesItem ci)
				item = ci.Classe;

			if (item is Classe classe)
			{
				await Shell.Current.GoToAsync($"{nameof(Obvolix.Views.ClasseElevePage)}?strId={classe.Id}&{nameof(Obvolix.Views.ClasseElevePage.Groupe)}={groupe}");
			}
			else
			{
				// Anything that is not a Classe, a ClassesItem or a non-empty array is ignored
				// without navigating.
				if (item is not object[] data || data.Length == 0)
					return;

				var model = data[0] is Classe c ? c :
							(data[0] is Obvolix.ViewModels.ClassesItem ci2 ? ci2.Classe : null);

				if (model is null)
					return;

				// With data = [classe whose Id is 5, "1"], Convert.ToInt32 turns "1" into 1 and
				// the route becomes ClasseElevePage?strId=5&Groupe=1; with a one-element array,
				// the groupe argument is used instead.
				int actualGroupe = data.Length > 1 ? Convert.ToInt32(data[1]) : groupe;

				await Shell.Current.GoToAsync($"{nameof(Obvolix.Views.ClasseElevePage)}?strId={model.Id}&{nameof(Obvolix.Views.ClasseElevePage.Groupe)}={actualGroupe}");
			}
		}

		/// <summary>
		/// Opens the class edit page, passing the class id through the StrId query parameter; any
		/// other argument type is ignored.
		/// </summary>
		public static async Task updateClasse(object item)
		{
			if (item is Classe classe)
			{
				await Shell.Current.GoToAsync($"{nameof(Obvolix.Views.NewClassePage)}?{nameof(Obvolix.ViewModels.NewClasseViewModel.StrId)}={classe.Id.ToString()}");
			}
		}

		#endregion 

		#region View Navigation

		/// <summary>
		/// Navigate to a view, wrapping a ContentView in a ContentPage.
		/// </summary>
		/// <typeparam name="T">View type to navigate to</typeparam>
		/// <param name="title">Title for the wrapping ContentPage</param>
		private static async Task openView<T>(string title = "")
		{
			// Try to resolve the view from DI, fallback to Activator if not registered.
			object viewObj = null;
			// The null-conditional chain yields null when there is no current application, handler
			// or context, and any exception from the lookup counts as not registered.
			try
			{
				viewObj = Application.Current?.Handler?.MauiContext?.Services.GetService(typeof(T));
			}
			catch
			{
				viewObj = null;
			}
			if (viewObj == null)
			{
				try
				{
					// Requires a public parameterless constructor; if construction fails, viewObj
					// stays null and, like any type that is neither a ContentView nor a
					// ContentPage, nothing is pushed.
					viewObj = Activator.CreateInstance(typeof(T));
				}
				catch
				{
					viewObj = null;
				}
			}
			if (viewObj is ContentView view)
			{
				// Tools.GeneratePageFromView supplies the ContentPage host, because the navigation
				// stack only accepts pages.
				var contentPage = Tools.GeneratePageFromView(view, title);

				await Shell.Current.Navigation.PushAsync(contentPage, true);

				// OnAppearing runs only after the push completes, and only when the binding
				// context derives from BaseViewModel.
				if (view.BindingContext is BaseViewModel viewModel)
				{
					viewModel.OnAppearing();
				}
			}
			else if (viewObj is ContentPage page)
			{
				await Shell.Current.Navigation.PushAsync(page, true);
				if (page.BindingContext is BaseViewModel viewModel)
				{
					viewModel.OnAppearing();
				}
			}
		}

		#endregion

		#region Settings

		public static Command OpenSettingsCommand { get; } = new(async () =>
		{
			await openView<Obvolix.Views.NewSettingsPage>("رزنامة الاختبارات");
		});

        /// <summary>
        /// The imported count returned by ImportElevesAsync is not used here.
        /// </summary>
        public static Command ImportElevesCommand { get; } = new(async () =>
        {
            await ImportElevesAsync();
        });

		#endregion
	}
}
