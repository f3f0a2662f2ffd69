using SQLite;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Obvolix.Models;

/// <summary>
/// One table per model, named after the class. Rows are soft-deleted (IsDeleted) once they have
/// reached the server, so the deletion can be pushed; the queries below skip deleted rows, except
/// GetAsync by Id. LastUpdate is stamped on every write of the type, so view models can tell
/// whether to reload.
/// </summary>
public class BaseModel<T> : INotifyPropertyChanged where T : BaseModel<T>, new()
{
    [PrimaryKey]
    public Guid Id { get; set; }
    public bool IsDeleted { get; set; }
    public SyncStatus SyncStatus { get; set; }

    public static DateTime LastUpdate { get; set; } = DateTime.Now;

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    static SQLiteAsyncConnection Connection => App.Database._database;

    public static Task<T> GetAsync(Guid id) => Connection.FindAsync<T>(id);

    public static Task<T> GetAsync(Expression<Func<T, bool>> predicate) => FindAsync(predicate);

    public static Task<T> FindAsync(Expression<Func<T, bool>> predicate) => Connection.Table<T>().Where(i => !i.IsDeleted).Where(predicate).FirstOrDefaultAsync();

    public static Task<List<T>> WhereAsync(Expression<Func<T, bool>> predicate) => Connection.Table<T>().Where(i => !i.IsDeleted).Where(predicate).ToListAsync();

    public static Task<List<T>> GetDataAsync() => Connection.Table<T>().Where(i => !i.IsDeleted).ToListAsync();

    public static Task<List<T>> QueryAsync(string sql, params object[] args) => Connection.QueryAsync<T>(sql, args);

    public Task<int> InsertAsync() => App.Database.InsertItemAsync((T)this);

    public Task<int> UpdateItemAsync() => App.Database.UpdateItemAsync((T)this);

    public Task<int> DeleteItemAsync() => App.Database.DeleteItemAsync((T)this);
}
