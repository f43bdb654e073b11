/*
 * Names the two kinds of storage file: favourites and facility data.
 */
using SQLite;

namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    public enum StorageFile
    {
        Favorite,
        Facility
    }
}
