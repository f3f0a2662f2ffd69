/*
 * Backs up, restores and fills the app's SQLite database from files the user picks. Backup and
 * restore both close the shared connection before touching the database file and call App.Connect
 * afterwards, so later queries get a fresh connection. Pupil import is handed to
 * ImportElevesServices, and its count of imported pupils picks the message shown.
 */
using CommunityToolkit.Maui.Storage;

namespace Obvolix.Views;

public partial class SaveRestoreDataPave : ContentPage
{
	public SaveRestoreDataPave()
	{
		InitializeComponent();
	}
	private async void Button_Clicked(object sender, EventArgs e)
	{
		try
		{
			
			string sourceFilePath = App.Database._database.DatabasePath;
			// The connection is closed before the file is streamed out, so SQLite is not holding
			// the database while it is copied. App.Connect reopens it once the save has finished.
			// CloseAsync also takes it out of the shared pool, which would hand it back closed.
			await App.Database._database.CloseAsync();
			using (FileStream fileStream = File.OpenRead(sourceFilePath))
			{
				var result = await FileSaver.Default.SaveAsync("obvolix.save",fileStream);
				if (result.IsSuccessful)
				{
					await Application.Current.MainPage.DisplayAlert("حفظ المعلومات", "تم حفظ المعلومات بنجاح", "موافق");
				}
			}
				  // Runs whether or not the user finished the save, so a cancelled picker still
				  // leaves the database reconnected.
				  await App.Connect();
		}
		catch (Exception)
		{
			// The connection may already be closed when the exception is thrown, so it is reopened
			// here before the error alert.
			await App.Connect();
			await Application.Current.MainPage.DisplayAlert("حفظ المعلومات", "حدث خطأ عند حفظ المعلومات", "موافق");
		}
       
       
    }
	private async void Button_Clicked_1(object sender, EventArgs e)
	{
		try
		{
			var result=await FilePicker.Default.PickAsync(new PickOptions
			{
				PickerTitle = "يرجى اختيار الملف",
				
			});

			if(result is not null)
			{
			
				// Restore overwrites the live database file with the picked one, so the connection
				// is closed first. The finally block reconnects even when the copy fails, and then
				// the outer catch shows the error alert.
				string destinationFilePath = App.Database._database.DatabasePath;
				await App.Database._database.CloseAsync();
				try
				{
					File.Copy(result.FullPath, destinationFilePath, true);
				}
				finally
				{
					await App.Connect();
				}
				await Application.Current.MainPage.DisplayAlert("استرجاع المعلومات", "تم استرجاع المعلومات بنجاح", "موافق");
			}
		}
		catch (Exception)
		{
			await Application.Current.MainPage.DisplayAlert("استرجاع المعلومات", "حدث خطأ عند استرجاع المعلومات", "موافق");
		}
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        FileResult importedFile = await FilePicker.PickAsync();
        if (importedFile != null)
        {
            // A result of zero or less is reported as a file that does not match the expected
            // layout. This handler has no try block.
            var result=await   Services.ImportElevesServices.ImportEleves(importedFile.FullPath);
            if (result > 0)
            {
                await Shell.Current.DisplayAlert("تحميل التلاميذ", $"تم تحميل {result} تلميذ", "موافق", FlowDirection.RightToLeft);
            }
            else
            {
                await Shell.Current.DisplayAlert("تحميل التلاميذ", "لم يتم تحميل التلاميذ، قد يكون الملف المختار غير موافق للمواصفات", "موافق", FlowDirection.RightToLeft);
            }

        }
    }
}
