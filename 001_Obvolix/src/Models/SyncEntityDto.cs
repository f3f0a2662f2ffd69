namespace Obvolix.Models;

/// <summary>
/// One row in a sync push or pull. TableName is the model's full type name; Data is the row as JSON.
/// </summary>
public class SyncEntityDto
{
    public Guid Id { get; set; }
    public string TableName { get; set; }
    public bool IsDeleted { get; set; }
    public object Data { get; set; }
    public DateTimeOffset? ServerUpdatedAt { get; set; }
}
