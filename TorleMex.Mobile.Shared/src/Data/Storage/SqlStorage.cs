using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared.Data.Storage
{
    /// <summary>
    /// Keeps each storage file (a facility's "FD_*.sql" or the user file) as a SQLite database in
    /// the platform's database folder, one table per item type with one row per key, and each
    /// facility's documents in a folder "FF" plus the facility key with '_' for '-'.
    /// </summary>
    public class SqlStorage : IStorage
    {
        private readonly IPlatformUtilities _utilities;
        private readonly Dictionary<string, SQLiteConnection> _connections = new Dictionary<string, SQLiteConnection>();
        private SQLiteConnection _connection;

        public SqlStorage(IPlatformUtilities utilities)
        {
            _utilities = utilities;
        }

        public string GetStoragePath()
        {
            return _utilities.GetDatabasePath();
        }

        public string GetDocumentPath(Guid facilityId, Guid documentId, string type)
        {
            return Path.Combine(GetStoragePath(), "FF" + facilityId.ToKey().Replace("-", "_"), documentId.ToKey() + type);
        }

        public bool DoesFileExist(string filePath)
        {
            return File.Exists(filePath);
        }

        public void SaveFile(string filePath, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, data);
        }

        /// <summary>
        /// Takes a file name in the storage folder or a full path; an open database is closed first.
        /// </summary>
        public void DeleteStorageFile(string storeName)
        {
            var path = Path.Combine(GetStoragePath(), storeName);
            SQLiteConnection connection;
            if (_connections.TryGetValue(path, out connection))
            {
                connection.Close();
                _connections.Remove(path);
                if (_connection == connection)
                {
                    _connection = null;
                }
            }
            File.Delete(path);
        }

        public void DeleteFile(string file)
        {
            File.Delete(file);
        }

        /// <summary>
        /// Full paths of the storage files that match the pattern.
        /// </summary>
        public string[] GetStorageFiles(string pattern)
        {
            return Directory.GetFiles(GetStoragePath(), pattern);
        }

        /// <summary>
        /// Full paths of the documents in a facility's folder; none when the folder does not exist.
        /// </summary>
        public string[] GetDocumentFiles(string facilityFolder)
        {
            var folder = Path.Combine(GetStoragePath(), facilityFolder);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        /// <summary>
        /// Opens (or creates) the storage file named key and the table of T in it; the following
        /// calls work on that file.
        /// </summary>
        public void Initialize<T>(string key)
        {
            var path = Path.Combine(GetStoragePath(), key);
            SQLiteConnection connection;
            if (!_connections.TryGetValue(path, out connection))
            {
                connection = new SQLiteConnection(path);
                _connections[path] = connection;
            }
            connection.CreateTable(typeof(T));
            _connection = connection;
        }

        public T GetBlob<T>(string dbKey) where T : DbStorageBase, new()
        {
            return GetBlob<T>(dbKey, null);
        }

        public T GetBlob<T>(string dbKey, string sbSecondaryKey) where T : DbStorageBase, new()
        {
            var rowKey = new T { Key = dbKey, SecondaryKey = sbSecondaryKey }.RowKey;
            return _connection.Find<T>(rowKey);
        }

        /// <summary>
        /// Replaces a stored row with the same keys.
        /// </summary>
        public void Insert<T>(T t)
        {
            _connection.InsertOrReplace(t);
        }

        public void Update<T>(T t)
        {
            _connection.Update(t);
        }

        public void Dispose()
        {
            foreach (var connection in _connections.Values)
            {
                connection.Close();
            }
            _connections.Clear();
            _connection = null;
        }
    }
}
