namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// The signed-in user's profile (UserDetail), keyed by user name.
    /// </summary>
    public class UserInfoItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "UserDetail"; }
        }

        public override string Route
        {
            get { return "api/UserV1/Detail"; }
        }
    }
}
