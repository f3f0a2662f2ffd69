/*
 * Keeps the local database and the server in step: SyncDataAsync checks connectivity and
 * authentication, then pushes locally changed rows in batches and pulls server changes page by
 * page. Both directions reach the generic Database methods through reflection, looping over
 * Database.SyncableTypes and wrapping each row in a SyncEntityDto tagged with its type's name.
 * Rows from a push batch the server accepts are written back as synced, except rows edited while
 * the batch was in flight. Each pulled page is saved per type, and the newest server timestamp
 * among saved pages becomes the next LastSync. The shared instance holds the HttpClient, the
 * IsSyncing flag that blocks overlapping runs, and LastSync, which is cached in memory and
 * persisted in Preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Obvolix.Models;

namespace Obvolix.Services
{
    /// <summary>
    /// Raises PropertyChanged for IsSyncing, LastSync and LastSyncDate so bound views can show sync
    /// progress and the time of the last sync.
    /// </summary>
    public class SyncService : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared instance whose client, sync flag and cached timestamp are seen by every caller
        /// that goes through Instance.
        /// </summary>
        public static SyncService Instance { get; private set; } = new SyncService();

        /// <summary>
        /// Null until Initialize runs or EnsureAuthHeader adopts App.Client.
        /// </summary>
        private HttpClient _httpClient;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        private bool _isSyncing;
        private static readonly System.Text.Json.JsonSerializerOptions jsonOptions = new System.Text.Json.JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All)
        };
        /// <summary>
        /// Set to true only inside SyncDataAsync and reset in its finally block; SyncDataAsync also
        /// reads it to refuse a second run while one is in progress.
        /// </summary>
        public bool IsSyncing
        {
            get => _isSyncing;
            set { _isSyncing = value; OnPropertyChanged(); }
        }

        private const string LastSyncKey = "Last_Sync_Timestamp";

        /// <summary>
        /// Sets the stored timestamp to the MinDateTimeOffset floor in round-trip form, so the next
        /// pull sends that value as last_sync.
        /// </summary>
        public void ResetLastSync()
        {
            LastSync = MinDateTimeOffset.ToString("o");
        }

        /// <summary>
        /// "-" marks a value not yet loaded; the getter replaces it from Preferences on first read.
        /// </summary>
        private string lastSync = "-";

        public string LastSync
        {
            // While the cached value is null or "-", each read asks Preferences again, so a key
            // that was never saved yields null and PullAsync then leaves out the last_sync
            // parameter. A failing Preferences read caches an empty string, which LastSyncDate
            // turns into DateTime.MinValue.
            get
            {
                try
                {
                    if (lastSync == null || lastSync.Equals("-"))
                        lastSync = Preferences.Get(LastSyncKey, null);
                }
                catch (Exception)
                {

                    lastSync = "";
                }
                return lastSync;
            }
            // Writes through to Preferences and raises change events for both properties, since
            // LastSyncDate is derived from this string.
            set
            {
                lastSync = value;
                Preferences.Set(LastSyncKey, lastSync);
                OnPropertyChanged(nameof(LastSync));
                OnPropertyChanged(nameof(LastSyncDate));
            }
        }
        /// <summary>
        /// A round-trip value is converted to device local time; null, empty or unparsable text
        /// gives DateTime.MinValue.
        /// </summary>
        public DateTime LastSyncDate => DateTimeOffset.TryParse(LastSync, out var dt)
            ? dt.LocalDateTime
            : DateTime.MinValue;

        /// <summary>
        /// Floor for pulled timestamps: PullAsync starts its running maximum here and saves
        /// LastSync only when a pulled record is newer.
        /// </summary>
        private DateTimeOffset MinDateTimeOffset = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Stores the client and, when it has no Authorization header yet, copies the scheme and
        /// parameter from App.Client so both send the same credentials; any error while copying is
        /// ignored.
        /// </summary>
        public void Initialize(HttpClient client)
        {
            _httpClient = client;
            try
            {
                var auth = App.Client?.DefaultRequestHeaders?.Authorization;
                if (auth != null && _httpClient != null && _httpClient.DefaultRequestHeaders.Authorization == null)
                {
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(auth.Scheme, auth.Parameter);
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs before each sync stage. Without a client it adopts App.Client, and if that is null
        /// too it returns with the client still null. A non-empty token from ApiRouterService
        /// replaces the Authorization header, with scheme Token, on this client and on App.Client;
        /// an empty token leaves existing headers untouched.
        /// </summary>
        private void EnsureAuthHeader()
        {
            try
            {
                if (_httpClient == null)
                {
                    if (App.Client != null) _httpClient = App.Client;
                    else return;
                }

                var token = ApiRouterService.Instance.AuthToken;
                if (!string.IsNullOrEmpty(token))
                {
                    var authHeader = new AuthenticationHeaderValue("Token", token);
                    _httpClient.DefaultRequestHeaders.Authorization = authHeader;

                    // Also update App.Client just in case (optional, but safer for other services using App.Client)
                    if (App.Client != null)
                    {
                        App.Client.DefaultRequestHeaders.Authorization = authHeader;
                    }
                }
            }
            catch
            {
                // Ignore header errors
            }
        }

        /// <summary>
        /// Runs the full push and pull of SyncDataAsync over all syncable types, without alerts,
        /// and discards its bool result.
        /// </summary>
        public async Task SyncTableAsync<T>() where T : BaseModel<T>, new()
        {
            await SyncDataAsync();
        }

        /// <summary>
        /// Returns false without syncing when a sync is already running, the device lacks internet
        /// access, or no authentication can be obtained. With showFeedback, every outcome except
        /// the overlap shows an alert, marshalled to the main thread where UI calls must run.
        /// </summary>
        public async Task<bool> SyncDataAsync(bool showFeedback = false)
        {


            // Checked before any await, so a call made during a run returns at once instead of
            // waiting for it.
            if (_isSyncing) return false;

            if (Microsoft.Maui.Networking.Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                if (showFeedback)
                {
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (Application.Current?.MainPage != null)
                            await Application.Current.MainPage.DisplayAlert("خطأ في المزامنة", "لا يوجد اتصال بالإنترنت", "حسنا");
                    });
                }
                return false;
            }
            
            // One attempt to restore a token; the second check decides whether the sync goes
            // ahead.
            if (!ApiRouterService.Instance.IsAuthenticated())
            {
                await ApiRouterService.Instance.InitializeTokenAsync();
            }

            if (!ApiRouterService.Instance.IsAuthenticated())
            {
                if (showFeedback)
                {
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (Application.Current?.MainPage != null)
                            await Application.Current.MainPage.DisplayAlert("خطأ في المزامنة", "يجب تسجيل الدخول أولاً لتفعيل المزامنة", "حسنا");
                    });
                }
                return false;
            }

            // Raised only after the early exits, so those returns never have to clear it; the
            // finally block resets it on success and on failure alike.
            IsSyncing = true;
            try
            {
                EnsureAuthHeader();
                
                // Push ALL dirty items in a single batch-based pass per type
                await PushAsync();
                
                // Pull changes
                await PullAsync();

                if (showFeedback)
                {
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (Application.Current?.MainPage != null)
                            await Application.Current.MainPage.DisplayAlert("المزامنة", "تمت مزامنة البيانات بنجاح", "حسنا");
                    });
                }
                // True means PushAsync and PullAsync finished without throwing; a rejected push
                // batch or a failed pull page is only logged inside them and still leads here.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions that reach this point come from work outside the per-batch and
                // per-page handlers, such as the reflection calls that gather dirty rows.
                System.Diagnostics.Debug.WriteLine($"Sync Error: {ex}");
                if (showFeedback)
                {
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (Application.Current?.MainPage != null)
                            await Application.Current.MainPage.DisplayAlert("خطأ في المزامنة", ex.Message, "حسنا");
                    });
                }
                return false;
            }
            finally
            {
                IsSyncing = false;
            }
        }

        /// <summary>
        /// Maximum rows per push request; for example, 120 dirty rows go out as batches of 50, 50
        /// and 20.
        /// </summary>
        private const int BATCH_SIZE = 50;

        /// <summary>
        /// Collects every unsynced row of every syncable type before sending, so one request can
        /// mix tables. A batch is marked synced only after a success status. The first batch that
        /// is rejected or throws stops the loop, leaving it and all later batches dirty for the
        /// next sync while earlier batches stay marked.
        /// </summary>
        private async Task PushAsync()
        {
            EnsureAuthHeader();

            System.Diagnostics.Debug.WriteLine("=== SYNC PUSH START ===");

            // 1. Gather ALL dirty items across all syncable types into a single list
            var allDirtyItems = new List<SyncEntityDto>();

            foreach (var type in Database.SyncableTypes)
            {
                // Use reflection to call generic GetUnsyncedItemsAsync<T>
                var method = typeof(Database).GetMethod(nameof(Database.GetUnsyncedItemsAsync)).MakeGenericMethod(type);
                // Because the generic method is invoked by reflection, its Task is awaited as a
                // plain Task and the value is read back through the Result property, which is
                // complete once the await has finished.
                var task = (Task)method.Invoke(App.Database, null);
                await task.ConfigureAwait(false);

                var resultProperty = task.GetType().GetProperty("Result");
                var items = resultProperty.GetValue(task) as System.Collections.IEnumerable;

                if (items != null)
                {
                    foreach (var item in items)
                    {
                        var idProp = type.GetProperty("Id");
                        var deletedProp = type.GetProperty("IsDeleted");
                        // Each syncable type must expose a Guid Id and a bool IsDeleted; otherwise
                        // these lines throw and the whole sync ends in SyncDataAsync's catch.
                        var id = (Guid)idProp.GetValue(item);
                        var isDeleted = (bool)deletedProp.GetValue(item);

                        // Serialized with jsonOptions so MarkBatchAsSyncedAsync can compare this
                        // exact text with the row's state after the upload.
                        var jsonElement = System.Text.Json.JsonSerializer.SerializeToElement(item, type, jsonOptions);

                        // TableName holds the type's full name, which MarkBatchAsSyncedAsync
                        // matches to find the type again.
                        var dto = new SyncEntityDto
                        {
                            Id = id,
                            TableName = type.FullName,
                            IsDeleted = isDeleted,
                            Data = jsonElement
                        };
                        allDirtyItems.Add(dto);
                    }
                }
            }

            if (allDirtyItems.Count == 0)
            {
                System.Diagnostics.Debug.WriteLine("=== SYNC PUSH === No dirty items to push.");
                return;
            }

            System.Diagnostics.Debug.WriteLine($"=== SYNC PUSH === Total dirty items: {allDirtyItems.Count}");

            // 2. Chunk into batches of BATCH_SIZE and send each batch
            int total = allDirtyItems.Count;
            for (int i = 0; i < total; i += BATCH_SIZE)
            {
                var batch = allDirtyItems.Skip(i).Take(BATCH_SIZE).ToList();

                // Batch numbers count from 1: with 120 rows, i = 100 is batch 3 of Ceiling(120 /
                // 50) = 3 and holds 20 items.
                System.Diagnostics.Debug.WriteLine($"=== SYNC PUSH === Sending batch {(i / BATCH_SIZE) + 1} of {(int)Math.Ceiling((double)total / BATCH_SIZE)} ({batch.Count} items)");

                try
                {
                    var json = System.Text.Json.JsonSerializer.Serialize(batch);
                    var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                    var url = "/api/sync/push/";

                    var response = await _httpClient.PostAsync(url, content);
                    // Only a success status lets the batch be marked; the response body is read
                    // only on failure, for the log.
                    if (response.IsSuccessStatusCode)
                    {
                        await MarkBatchAsSyncedAsync(batch);
                        System.Diagnostics.Debug.WriteLine($"=== SYNC PUSH === Batch {(i / BATCH_SIZE) + 1} OK");
                    }
                    else
                    {
                        var error = await response.Content.ReadAsStringAsync();
                        System.Diagnostics.Debug.WriteLine($"=== SYNC PUSH === Batch {(i / BATCH_SIZE) + 1} FAILED: {response.StatusCode} - {error}");
                        // Stop pushing remaining batches if one fails — avoid cascading errors
                        break;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"=== SYNC PUSH === Batch {(i / BATCH_SIZE) + 1} EXCEPTION: {ex.Message}");
                    break;
                }
            }

            System.Diagnostics.Debug.WriteLine("=== SYNC PUSH === Complete");
        }

        /// <summary>
        /// Records the sync state of a batch the server accepted, with one
        /// Database.MarkItemsAsSyncedAsync call per table in the batch. Each row is reloaded
        /// through the static GetAsync of BaseModel&lt;T&gt; so the update carries its current
        /// fields. For example, a row renamed during the POST serializes differently from its
        /// pushed text and is left dirty. Table names that match no syncable type are skipped.
        /// </summary>
        private async Task MarkBatchAsSyncedAsync(List<SyncEntityDto> batch)
        {
            // Group by TableName to reconstruct the list for each table
            var groups = batch.GroupBy(x => x.TableName);

            foreach (var group in groups)
            {
                // Only the full name is matched here, because PushAsync always writes FullName.
                var type = Database.SyncableTypes.FirstOrDefault(t => t.FullName == group.Key);
                if (type == null) continue;

                var listType = typeof(List<>).MakeGenericType(type);
                var list = Activator.CreateInstance(listType) as System.Collections.IList;

                foreach (var dto in group)
                {
                    object item = null;
                    try
                    {
                        // Fetch the actual item so its data is kept when it is marked as synced
                        var method = typeof(BaseModel<>).MakeGenericType(type).GetMethod("GetAsync", new[] { typeof(Guid) });
                        // GetMethod returns null if BaseModel<T> has no public GetAsync(Guid); the
                        // row then goes through the fallback below.
                        if (method != null)
                        {
                            var task = (Task)method.Invoke(null, new object[] { dto.Id });
                            await task.ConfigureAwait(false);
                            var resultProp = task.GetType().GetProperty("Result");
                            item = resultProp?.GetValue(task);
                        }
                    }
                    catch
                    {
                        item = null;
                    }

                    // A row changed while its batch was sent stays to be pushed: the server has not seen the change.
                    if (item != null && dto.Data is System.Text.Json.JsonElement pushed
                        && System.Text.Json.JsonSerializer.Serialize(item, type, jsonOptions) != pushed.GetRawText())
                        continue;

                    // When the row could not be loaded, a new object that carries only the pushed
                    // Id is used so its status can still be recorded; its other fields keep their
                    // defaults.
                    if (item == null)
                    {
                        item = Activator.CreateInstance(type);
                        type.GetProperty("Id").SetValue(item, dto.Id);
                    }

                    // Just update status properties
                    var syncStatusProp = type.GetProperty("SyncStatus");
                    // A pushed deletion is marked Deleted rather than Synced; a type without
                    // SyncStatus is passed on without a status change.
                    if (syncStatusProp != null)
                        syncStatusProp.SetValue(item, dto.IsDeleted ? Obvolix.Models.SyncStatus.Deleted : Obvolix.Models.SyncStatus.Synced);

                    list.Add(item);
                }

                // Call generic MarkSynced
                var markMethod = typeof(Database).GetMethod(nameof(Database.MarkItemsAsSyncedAsync)).MakeGenericMethod(type);
                // Runs once per table group, even when every row of the group was left out and the
                // list is empty.
                await (Task)markMethod.Invoke(App.Database, new object[] { list });
            }
        }

        /// <summary>
        /// Requests server changes since LastSync and follows next links until a page is empty,
        /// unreadable, failing or last. Rows are saved per type with Database.SaveServerDataAsync.
        /// The newest ServerUpdatedAt among fully saved pages becomes the new LastSync. If page 1
        /// tops out at 10:00 and page 2 throws, LastSync becomes 10:00, and the next pull asks for
        /// changes from 10:00 again.
        /// </summary>
        private async Task PullAsync()
        {
            EnsureAuthHeader();
            
            var url = "/api/sync/pull/";
            
            var queryParams = new System.Collections.Generic.List<string>();
            // The value is escaped because round-trip timestamps contain characters such as + and
            // : that must be encoded in a query string; an unescaped + would be read as a space.
            if (LastSync != null)
            {
                queryParams.Add($"last_sync={Uri.EscapeDataString(LastSync)}");
            }
            // Asks for as many rows as possible per request; next links still drive any further
            // pages.
            queryParams.Add("page_size=9999");
            
            if (queryParams.Count > 0)
            {
                url += "?" + string.Join("&", queryParams);
            }
            
            System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Request URL: {url}");
            
            // Starting at the floor means a run that saves no timestamped rows leaves LastSync
            // untouched.
            System.DateTimeOffset maxTimestamp = MinDateTimeOffset;

            while (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // The first, relative URL resolves against the client's base address; next
                    // links from the server are used as given.
                    var response = await _httpClient.GetAsync(url);

                    if (!response.IsSuccessStatusCode)
                    {
                        System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Error: {response.StatusCode} on {url}");
                        break;
                    }

                    List<SyncEntityDto> serverItems = null;
                    string nextCandidate = null;

                    var json = await response.Content.ReadAsStringAsync();

                    System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Response length: {json?.Length ?? 0}");

                    if (string.IsNullOrWhiteSpace(json))
                    {
                        System.Diagnostics.Debug.WriteLine("=== SYNC PULL === Empty body");
                        break;
                    }

                    try
                    {
                        // The body may be a paged object or a bare array. The paged shape is tried
                        // first, and a result without results, or a parse error, falls through to
                        // the list parse below.
                        var paginatedResponse = System.Text.Json.JsonSerializer.Deserialize<PaginatedSyncResponse>(json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                        if (paginatedResponse?.results != null)
                        {
                            serverItems = paginatedResponse.results;
                            nextCandidate = paginatedResponse.next;
                            System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Parsed as Paginated: {serverItems.Count} items");
                        }
                    }
                    catch (Exception jsonEx)
                    {
                        System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Paginated parse failed (might be List): {jsonEx.Message}");
                    }

                    if (serverItems == null)
                    {
                        try
                        {
                            serverItems = System.Text.Json.JsonSerializer.Deserialize<List<SyncEntityDto>>(json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                            System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Parsed as List: {serverItems?.Count ?? 0} items");
                        }
                        catch (Exception jsonEx2)
                        {
                            System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === List parse failed (critical): {jsonEx2.Message}");
                        }
                    }

                    if (serverItems == null || serverItems.Count == 0)
                    {
                        break; // No more items on this page or parse failed
                    }

                    // Group by TableName to reconstruct the list for each table
                    var groups = serverItems.GroupBy(x => x.TableName);
                    
                    // Common deserialization options
                    var deserializationOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                    // Newest timestamp on this page, kept only once every table on the page is saved
                    System.DateTimeOffset pageMaxTimestamp = maxTimestamp;

                    foreach (var group in groups)
                    {
                        // Try to match full name first, then just Name if needed
                        var type = Database.SyncableTypes.FirstOrDefault(t => t.FullName == group.Key || t.Name == group.Key);
                        // The skip happens before the row loop, so an unknown table's timestamps
                        // never move LastSync.
                        if (type == null)
                        {
                             System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Warning: Skipping unknown type '{group.Key}'");
                             continue;
                        }

                        var listType = typeof(List<>).MakeGenericType(type);
                        var list = Activator.CreateInstance(listType) as System.Collections.IList;

                        foreach (var dto in group)
                        {
                            // Deserialize 'Data' from dto to object of type T
                            if (dto.Data is System.Text.Json.JsonElement element)
                            {
                                // Data may arrive as a JSON object or as a string holding JSON
                                // text; a string is unwrapped once so both forms deserialize into
                                // the type.
                                var rawJson = element.ValueKind == System.Text.Json.JsonValueKind.String 
                                    ? element.GetString() 
                                    : element.GetRawText();

                                if (!string.IsNullOrEmpty(rawJson))
                                {
                                    // An exception here leaves the page loop through the outer
                                    // catch. This group is not saved, and no timestamp from
                                    // this page advances LastSync.
                                    var item = System.Text.Json.JsonSerializer.Deserialize(rawJson, type, deserializationOptions);
                                    
                                    if (item != null)
                                    {
                                        if (type.GetProperty("Id") != null)
                                        {
                                            // The envelope's Id overrides any Id inside Data, so
                                            // the saved row is keyed on the server's identifier.
                                            type.GetProperty("Id").SetValue(item, dto.Id);
                                        }
                                        
                                        // A deleted envelope forces IsDeleted to true; a
                                        // non-deleted one keeps whatever Data carried.
                                        if (dto.IsDeleted)
                                        {
                                            if (type.GetProperty("IsDeleted") != null)
                                                type.GetProperty("IsDeleted").SetValue(item, true);
                                        }

                                        list.Add(item);
                                    }
                                }
                            }

                            // Counted even when Data is absent or empty, so such a
                            // record still moves LastSync forward once the page is saved.
                            if (dto.ServerUpdatedAt.HasValue && dto.ServerUpdatedAt.Value > pageMaxTimestamp)
                            {
                                pageMaxTimestamp = dto.ServerUpdatedAt.Value;
                            }
                        }

                        // Call generic SaveServerData
                        var saveMethod = typeof(Database).GetMethod(nameof(Database.SaveServerDataAsync)).MakeGenericMethod(type);
                        // Each type's rows are saved before the next group is read. A later group
                        // that throws leaves the page's earlier groups saved while the page's
                        // timestamp is dropped, so those rows are pulled again next time.
                        await (Task)saveMethod.Invoke(App.Database, new object[] { list });
                    }

                    // Committed only after every group on the page was saved without throwing.
                    maxTimestamp = pageMaxTimestamp;

                    // Prepare for next loop
                    url = nextCandidate;
                    // Only the scheme is swapped; a next link that is null, empty or already https
                    // is used unchanged, and an empty one ends the loop.
                    if (!string.IsNullOrEmpty(url) && url.StartsWith("http://") && Constants.BaseUrl.StartsWith("https://"))
                    {
                        // Ensure HTTPS upgrade locally if server returns HTTP link due to proxy
                        url = "https://" + url.Substring("http://".Length);
                    }

                    // Cleanup
                    serverItems = null;
                    nextCandidate = null;
                }
                catch (Exception ex)
                {
                    // Any exception on a page ends paging; pages already finished keep their
                    // progress through maxTimestamp.
                    System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Exception: {ex}");
                    break;
                }
            }

            // Update LastSync if we found newer timestamps
            if (maxTimestamp > MinDateTimeOffset)
            {
               // Written through the LastSync setter, so Preferences and bound views update. The
               // value is the newest server timestamp seen, not the device clock.
               LastSync = maxTimestamp.ToString("o"); // ISO 8601 Round-trip
               System.Diagnostics.Debug.WriteLine($"=== SYNC PULL === Updated Last Sync: {LastSync}");
            }
        }
    }

    /// <summary>
    /// Paged pull response; its property names match the server's lowercase JSON keys, and
    /// PullAsync takes rows from results and the following page's address from next.
    /// </summary>
    public class PaginatedSyncResponse
    {
        public int count { get; set; }
        public string? next { get; set; }
        public string? previous { get; set; }
        public List<SyncEntityDto> results { get; set; }
    }
}
