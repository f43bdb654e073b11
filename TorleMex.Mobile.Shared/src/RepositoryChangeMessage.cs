/*
 * A messenger notice, published when stored data changes, that names the item's data type and
 * whether it was inserted, updated or deleted; Data is an extra payload that neither constructor
 * sets.
 */
using MvvmCross.Plugins.Messenger;

namespace TorleMex.Mobile.Shared
{
    public class RepositoryChangeMessage : MvxMessage
    {
        public RepositoryChangeMessage(object sender, string dataType, MessageChangeType changeType)
            : base(sender)
        {
            DataType = dataType;
            ChangeType = changeType;
        }

        /// <summary>
        /// With this constructor DataType stays null and ChangeType stays Insert, the enum's zero
        /// value.
        /// </summary>
        public RepositoryChangeMessage(object sender)
            : base(sender)
        {
        }

        public string DataType { get; set; }
        public MessageChangeType ChangeType { get; set; }
        public object Data { get; set; }

        public enum MessageChangeType
        {
            Insert = 0,
            Update = 1,
            Delete = 2
        }
    }
}
