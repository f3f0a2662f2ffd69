/*
 * Shows and edits a classroom seating chart for the class picked in Classe. Setting Classe queues
 * RefreshCommand on the main thread. refresh loads that class's pupils, moves any pupil whose
 * (row, column, side) is already taken, fills Eleves and grows the row and column counts to fit.
 * RebuildGrid then turns Eleves into GridColumns: columns of rows, each row holding two seats. A
 * first tap selects an occupied seat. A second tap on another seat moves that pupil there,
 * swapping with any occupant, saves both and reloads. OnAppearing reloads classes or pupils only
 * when their LastUpdate is at or after LastLoad.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Storage;
using Obvolix.Models;

namespace Obvolix.ViewModels;

public class SiteViewModel : BaseViewModel
{
    public ObservableCollection<Eleve> Eleves { get; set; } = new();
    public ObservableCollection<ClassroomColumn> GridColumns { get; set; } = new();

    // نصبح نستخدم الدروب داون للصنف الحالي
    private Classe classe;
    public Classe Classe
    {
        get => classe;
        set
        {
            classe = value;
            OnPropertyChanged(nameof(Classe));

            // يتم الريفريش تلقائياً عند تغيير الصنف من الدروب داون
            MainThread.BeginInvokeOnMainThread(() => RefreshCommand.Execute(null));
        }
    }

    /// <summary>
    /// Filled by OnAppearing from the current year's classes, as the choices for Classe.
    /// </summary>
    public List<Classe> Classes { get; set; }

    /// <summary>
    /// Highest occupied index plus one, so pupils in rows 0 and 4 give 5. With no pupils it is 1.
    /// </summary>
    public int MinRowsCount => Eleves?.Any() == true ? Eleves.Max(e => e.row) + 1 : 1;
    public int MinColumnsCount => Eleves?.Any() == true ? Eleves.Max(e => e.column) + 1 : 1;

    private int rowsCount = 5;
    public int RowsCount
    {
        get => rowsCount;
        set
        {
            int minR = MinRowsCount;
            // A request below the minimum is raised to it. Asking for 3 rows while a pupil sits in
            // row 4 gives 5.
            if (value < minR) value = minR; // منع تقليل الصفوف في الواجهة إذا كان هناك طالب في الشرق عليها

            if (rowsCount != value)
            {
                rowsCount = value;
                OnPropertyChanged(nameof(RowsCount));
                RebuildGrid();
            }
            else
            {
                // Notifies even when nothing changed, so a bound control still showing the
                // rejected value re-reads the kept one.
                OnPropertyChanged(nameof(RowsCount));
            }
        }
    }

    private int columnsCount = 3;
    public int ColumnsCount
    {
        get => columnsCount;
        set
        {
            int minC = MinColumnsCount;
            if (value < minC) value = minC; // منع تقليل الأعمدة في الواجهة إذا كان هناك طالب في الشرق عليها

            if (columnsCount != value)
            {
                columnsCount = value;
                OnPropertyChanged(nameof(ColumnsCount));
                RebuildGrid();
            }
            else
            {
                OnPropertyChanged(nameof(ColumnsCount));
            }
        }
    }

    private Seat selectedSeat;
    public Seat SelectedSeat
    {
        get => selectedSeat;
        set
        {
            selectedSeat = value;
            OnPropertyChanged(nameof(SelectedSeat));
        }
    }

    public Command<Seat> SeatTappedCommand { get; set; }
    public Command RefreshCommand { get; set; }  

    /// <summary>
    /// Both commands run their async work without the caller awaiting it.
    /// </summary>
    public SiteViewModel()
    {
        // فقط بعد تغيير الصنف من القيمة، أو عند الضغط على زر التحديث
        RefreshCommand = new Command(async () => { await refresh(); });
        SeatTappedCommand = new Command<Seat>(async s => await HandleSeatTapped(s));
    }

    /// <summary>
    /// Two-tap move. The first tap must hit an occupied seat, tapping the selected seat again
    /// clears the selection, and any other seat is the destination.
    /// </summary>
    private async Task HandleSeatTapped(Seat tappedSeat)
    {
        if (tappedSeat == null) return;

        if (SelectedSeat == null)
        {
            if (tappedSeat.Student != null)
            {
                SelectedSeat = tappedSeat;
                tappedSeat.IsSelected = true;
            }
        }
        else
        {
            if (SelectedSeat == tappedSeat)
            {
                SelectedSeat.IsSelected = false;
                SelectedSeat = null;
            }
            else
            {
                IsBusy = true;

                // Both occupants are read before any position is written, so the second pupil
                // still knows it was at the destination.
                var firstStudent = SelectedSeat.Student;
                var secondStudent = tappedSeat.Student;

                firstStudent.row = tappedSeat.Row;
                firstStudent.column = tappedSeat.Column;
                firstStudent.rightsit = tappedSeat.RightSit;
                await firstStudent.UpdateItemAsync(); // حفظ أول طالب في الجدول

                if (secondStudent != null)
                {
                    // SelectedSeat still holds the origin coordinates here, because refresh, which
                    // clears it, runs only afterwards.
                    secondStudent.row = SelectedSeat.Row;
                    secondStudent.column = SelectedSeat.Column;
                    secondStudent.rightsit = SelectedSeat.RightSit;
                    await secondStudent.UpdateItemAsync(); // حفظ ثاني طالب في الجدول
                }

                // The reload builds new Seat objects and sets SelectedSeat to null, so the old
                // highlight is not cleared by hand.
                await refresh();
                IsBusy = false;
            }
        }
    }

    private async Task refresh()
    {
        IsBusy = true;
        Eleves.Clear();
        // Seat objects are rebuilt below, so a selection kept across a reload would point at a
        // seat no longer shown.
        SelectedSeat = null;

        // في حال لم يتم اختيار صنف بعد
        if (Classe == null)
        {
            GridColumns.Clear();
            IsBusy = false;
            return;
        }

        var elevesList = await Classe.GetElevesAsync();
        // Positions already given to earlier pupils in this load. The first pupil in list order
        // keeps a contested spot.
        HashSet<(int, int, int)> usedCombinations = new HashSet<(int, int, int)>();

        // Relocated pupils are written inside one database transaction.
        await App.Database._database.RunInTransactionAsync((connection) =>
        {
            foreach (var item in elevesList)
            {
                int r = item.row, c = item.column, s = item.rightsit;

                // Searches for the first free spot starting at (0,0,0). It tries side 0 then side
                // 1, moves to the next row, and after row 10 goes to row 0 of the next column. If
                // (0,0,0) and (0,0,1) are taken, the result is (1,0,0).
                if (usedCombinations.Contains((r, c, s)))
                {
                    r = 0; c = 0; s = 0;
                    while (usedCombinations.Contains((r, c, s)))
                    {
                        if (++s > 1)
                        {
                            s = 0;
                            if (++r > 10)  // 11 الصفوف
                            {
                                r = 0;
                                s = 0;
                                ++c;
                            }
                        }
                    }

                    item.row = r;
                    item.column = c;
                    item.rightsit = s;
                    // Only pupils that had to move are written back, marked for the next sync as
                    // UpdateItemAsync marks them.
                    if (item.SyncStatus != SyncStatus.Created)
                        item.SyncStatus = SyncStatus.Updated;
                    connection.Update(item);
                    // Bumping the pupil timestamp makes a later OnAppearing treat the pupil data
                    // as changed.
                    BaseModel<Eleve>.LastUpdate = DateTime.Now;
                }

                usedCombinations.Add((r, c, s));
                Eleves.Add(item);
            }
        });

        if (Eleves.Any())
        {
            int maxR = Eleves.Max(e => e.row) + 1;
            int maxC = Eleves.Max(e => e.column) + 1;

            // Writes the backing fields so the setters don't rebuild the grid. Counts only grow
            // here, and the grid is built once below.
            if (maxR > RowsCount) rowsCount = maxR; 
            if (maxC > ColumnsCount) columnsCount = maxC;

            OnPropertyChanged(nameof(RowsCount));
            OnPropertyChanged(nameof(ColumnsCount));
            OnPropertyChanged(nameof(MinRowsCount));
            OnPropertyChanged(nameof(MinColumnsCount));
        }

        RebuildGrid();
        LastLoad = DateTime.Now;
        IsBusy = false;
    }

    private void RebuildGrid()
    {
        // 1. تحضير التجميعة النهائية
        var newGridColumns = new ObservableCollection<ClassroomColumn>();

        // Columns are the outer loop, and each column gets RowsCount rows of two seats.
        for (int c = 0; c < ColumnsCount; c++)
        {
            // D2 pads the one-based number, so column 0 is labelled with 01.
            var column = new ClassroomColumn { ColumnName = $"الصف {c + 1:D2}" };
            var rows = new List<ClassroomRow>();

            for (int r = 0; r < RowsCount; r++)
            {
                // In every row the RightSit 1 seat is listed before the RightSit 0 seat.
                var leftStudent = Eleves.FirstOrDefault(e => e.row == r && e.column == c && e.rightsit == 1);
                var rightStudent = Eleves.FirstOrDefault(e => e.row == r && e.column == c && e.rightsit == 0);

                rows.Add(new ClassroomRow
                {
                    Seats = new List<Seat>
                    {
                        new Seat { Row = r, Column = c, RightSit = 1, Student = leftStudent },
                        new Seat { Row = r, Column = c, RightSit = 0, Student = rightStudent }
                    }
                });
            }

            column.Rows = rows;
            newGridColumns.Add(column);
        }

        // Replaces the whole collection and raises one change, instead of editing the bound
        // collection item by item.
        GridColumns = newGridColumns;

        OnPropertyChanged(nameof(GridColumns));
    }

    public override async Task OnAppearing()
    {
        // A reload happens whenever the data changed at or after the last load. Equal times also
        // count as changed.
        if(LastLoad <= BaseModel<Classe>.LastUpdate)
        {
            Classes = await Obvolix.Services.Tools.AnneeEnCours.getClasses();
            OnPropertyChanged(nameof(Classes));
        }
        if (LastLoad <= BaseModel<Eleve>.LastUpdate)
            await refresh();
    }
}

/// <summary>
/// One labelled column of the chart, holding its rows in order.
/// </summary>
public class ClassroomColumn
{
    public string ColumnName { get; set; }
    public List<ClassroomRow> Rows { get; set; }
}

/// <summary>
/// RebuildGrid always gives each row two seats.
/// </summary>
public class ClassroomRow
{
    public List<Seat> Seats { get; set; }
}

/// <summary>
/// One seat's position and occupant. It stays selectable as a tap target even when empty.
/// </summary>
public class Seat : BaseViewModel
{
    public int Row { get; set; }
    public int Column { get; set; }
    public int RightSit { get; set; }

    private Eleve student;
    public Eleve Student
    {
        get => student;
        set
        {
            student = value;
            OnPropertyChanged(nameof(Student));
            // IsEmpty is computed from Student, so its change is raised from Student's setter.
            OnPropertyChanged(nameof(IsEmpty));
        }
    }

    public bool IsEmpty => Student == null;

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }
}
