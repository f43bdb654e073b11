namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The signed-in user's favourite locations (List&lt;Location&gt;), keyed by user name.
    /// </summary>
    public class FavoriteStorageItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "Location"; }
        }
    }
}
