namespace Obvolix.ViewModels;

public class AiOptionItem : BaseViewModel
{
    public string Text { get; set; } = string.Empty;

    private bool _isSelected = false;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // The callback fires only when the value actually changes to true; deselecting stays
            // silent.
            if (SetProperty(ref _isSelected, value) && value)
            {
                // Notify the parent item that this one is selected
                OnSelectedAction?.Invoke(Text);
            }
        }
    }

    // Silent setter for UI-Driven Radio Button behavior
    public void SetIsSelectedSilently(bool value)
    {
        // Raises PropertyChanged for bindings but skips OnSelectedAction, so a parent can clear
        // siblings without triggering the callback.
        if (_isSelected != value)
        {
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    // This action allows the item to talk back to its parent QuestionViewModel
    public Action<string>? OnSelectedAction { get; set; }
}
