/*
 * Record sync states. The explicit numbers keep each member's integer value fixed.
 */
namespace Obvolix.Models
{
    public enum SyncStatus
    {
        Synced = 0,
        Created = 1,
        Updated = 2,
        Deleted = 3
    }
}
