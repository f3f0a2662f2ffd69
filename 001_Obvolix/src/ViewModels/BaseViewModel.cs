/*
 * Base for the view models. SetProperty stores a value and notifies bindings, and OnAppearing is
 * an empty hook that subclasses override to reload.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Obvolix.ViewModels;

/// <summary>
/// LastLoad starts at DateTime.MinValue, so the first OnAppearing of a view model always loads.
/// </summary>
public class BaseViewModel : INotifyPropertyChanged
{
    bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    string title = string.Empty;
    public string Title
    {
        get => title;
        set => SetProperty(ref title, value);
    }

    public DateTime LastLoad { get; set; } = DateTime.MinValue;

    public virtual Task OnAppearing() => Task.CompletedTask;

    protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
    {
        // An equal value, by the type's default comparer, neither runs onChanged nor raises
        // PropertyChanged, and the method returns false.
        if (EqualityComparer<T>.Default.Equals(backingStore, value))
            return false;

        backingStore = value;
        // onChanged runs before the event is raised, so handlers already see its effects.
        onChanged?.Invoke();
        OnPropertyChanged(propertyName);
        return true;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
