using System;
using Newtonsoft.Json;
using SQLite;

namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// One stored row: the data of one item type for a key (the facility key or the user name) and
    /// an optional secondary key, kept as the JSON text the server sent, with the server's hash
    /// and the UTC time it was fetched.
    /// </summary>
    public abstract class DbStorageBase
    {
        /// <summary>
        /// The row is identified by Key and SecondaryKey together, so a new item carrying only
        /// the keys updates or replaces the stored row.
        /// </summary>
        [PrimaryKey]
        public string RowKey
        {
            get { return Key + "|" + SecondaryKey; }
            set { }
        }

        public string Key { get; set; }
        public string SecondaryKey { get; set; }
        public string Data { get; set; }
        public string Hash { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// Named in RepositoryChangeMessage after a write: the name of the stored element type.
        /// </summary>
        [Ignore]
        public abstract string DataType { get; }

        /// <summary>
        /// The server route of this item's data, relative to the base address; each "=name" in
        /// the query takes the value of the query value called name. Null for items kept only on
        /// the device.
        /// </summary>
        [Ignore]
        public virtual string Route
        {
            get { return null; }
        }

        /// <summary>
        /// Nulls are left out, as the server leaves them out: a setter such as
        /// AuditWrapper.SelectedPartner throws when null is read back into it.
        /// </summary>
        public void SerializeData(object data)
        {
            Data = JsonConvert.SerializeObject(data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public T DeserializeData<T>()
        {
            if (Data == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(Data);
        }
    }
}
