using SQLite;

namespace Obvolix.Services;

/// <summary>
/// The app's SQLite store (sqlite-net). Every BaseModel type has its table, named after the class,
/// since raw SQL in the models uses class names. Local writes mark rows dirty (SyncStatus) for
/// SyncService; rows from the server are stored as synced.
/// </summary>
public class Database
{
    public SQLiteAsyncConnection _database;

    /// <summary>
    /// Every model stored in a table: the classes that derive from BaseModel&lt;T&gt;.
    /// </summary>
    public static readonly Type[] TableTypes = typeof(Database).Assembly.GetTypes()
        .Where(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } && t.BaseType.GetGenericTypeDefinition() == typeof(BaseModel<>))
        .ToArray();

    /// <summary>
    /// The reference data (wilayas, communes, schools) is seeded on each device and not synced.
    /// </summary>
    public static readonly Type[] SyncableTypes = TableTypes
        .Where(t => t != typeof(Wilaya) && t != typeof(Commune) && t != typeof(Etablissement))
        .ToArray();

    public Database(string dbPath)
    {
        // Opened without FullMutex, so that sqlite-net locks the connection for each call: a local write then never
        // runs between a sync transaction's check of a row and its write (MarkItemsAsSyncedAsync, SaveServerDataAsync).
        _database = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
    }

    public async Task InitializeTables()
    {
        await _database.CreateTablesAsync(CreateFlags.None, TableTypes);
    }

    /// <summary>
    /// A new row gets a new Guid unless its Id is already set.
    /// </summary>
    public async Task<int> InsertItemAsync<T>(T item) where T : BaseModel<T>, new()
    {
        if (item.Id == Guid.Empty)
            item.Id = Guid.NewGuid();
        item.SyncStatus = SyncStatus.Created;
        var res = await _database.InsertAsync(item);
        BaseModel<T>.LastUpdate = DateTime.Now;
        return res;
    }

    /// <summary>
    /// A row the server has not seen yet stays Created.
    /// </summary>
    public async Task<int> UpdateItemAsync<T>(T item) where T : BaseModel<T>, new()
    {
        if (item.SyncStatus != SyncStatus.Created)
            item.SyncStatus = SyncStatus.Updated;
        var res = await _database.UpdateAsync(item);
        BaseModel<T>.LastUpdate = DateTime.Now;
        return res;
    }

    /// <summary>
    /// A row is kept as deleted until the deletion is pushed, also one the server never had: a later
    /// update of the same row (a generated annual plan saved over the stored weeks) brings it back.
    /// </summary>
    public async Task<int> DeleteItemAsync<T>(T item) where T : BaseModel<T>, new()
    {
        item.IsDeleted = true;
        item.SyncStatus = SyncStatus.Deleted;
        var res = await _database.UpdateAsync(item);
        BaseModel<T>.LastUpdate = DateTime.Now;
        return res;
    }

    public Task<List<T>> GetUnsyncedItemsAsync<T>() where T : BaseModel<T>, new()
    {
        return _database.QueryAsync<T>($"select * from {typeof(T).Name} where SyncStatus <> ?", (int)SyncStatus.Synced);
    }

    /// <summary>
    /// Pushed deletions leave the table; the other rows become Synced, unless changed since they were read.
    /// </summary>
    public async Task MarkItemsAsSyncedAsync<T>(List<T> items) where T : BaseModel<T>, new()
    {
        await _database.RunInTransactionAsync(conn =>
        {
            var columns = conn.GetMapping<T>().Columns.Where(c => c.Name != nameof(SyncStatus)).ToList();
            foreach (var item in items)
            {
                if (conn.Find<T>(item.Id) is { } current && columns.Any(c => !Equals(c.GetValue(current), c.GetValue(item))))
                    continue;
                if (item.IsDeleted)
                {
                    conn.Delete<T>(item.Id);
                }
                else
                {
                    item.SyncStatus = SyncStatus.Synced;
                    conn.Update(item);
                }
            }
        });
    }

    /// <summary>
    /// Rows from the server replace the local ones with the same Id; deleted ones are removed. A local
    /// row changed since it was last pushed is kept: the next push sends it.
    /// </summary>
    public async Task SaveServerDataAsync<T>(List<T> items) where T : BaseModel<T>, new()
    {
        await _database.RunInTransactionAsync(conn =>
        {
            foreach (var item in items)
            {
                if (conn.Find<T>(item.Id) is { SyncStatus: not SyncStatus.Synced })
                    continue;
                if (item.IsDeleted)
                {
                    conn.Delete<T>(item.Id);
                }
                else
                {
                    item.SyncStatus = SyncStatus.Synced;
                    conn.InsertOrReplace(item, typeof(T));
                }
            }
        });
        BaseModel<T>.LastUpdate = DateTime.Now;
    }

    /// <summary>
    /// Fills the wilayas, communes and schools from the app's seed file (Resources/Raw/education_data.json)
    /// once, when the wilaya table is empty.
    /// </summary>
    public async Task SeedEducationDataAsync()
    {
        if (await _database.Table<Wilaya>().CountAsync() > 0)
            return;

        using var stream = typeof(Database).Assembly.GetManifestResourceStream("Obvolix.Resources.Raw.education_data.json");
        var data = await System.Text.Json.JsonSerializer.DeserializeAsync<EducationData>(stream);

        await _database.RunInTransactionAsync(conn =>
        {
            foreach (var w in data.wilayas)
                conn.Insert(new Wilaya { Id = Guid.NewGuid(), code = w[0], name = w[1] });
            foreach (var c in data.communes)
                conn.Insert(new Commune { Id = Guid.NewGuid(), code = c[0], name = c[1], wilaya_id = c[2] });
            foreach (var e in data.etablissements)
                conn.Insert(new Etablissement
                {
                    Id = Guid.NewGuid(),
                    matricule = e[0],
                    name = e[1],
                    cycle_code = int.Parse(e[2]),
                    cycle_name = e[3],
                    commune_id = e[4]
                });
        });
        BaseModel<Wilaya>.LastUpdate = BaseModel<Commune>.LastUpdate = BaseModel<Etablissement>.LastUpdate = DateTime.Now;
    }

    /// <summary>
    /// Shape of the seed file: one array of strings per row.
    /// </summary>
    class EducationData
    {
        public List<string[]> wilayas { get; set; }
        public List<string[]> communes { get; set; }
        public List<string[]> etablissements { get; set; }
    }
}
