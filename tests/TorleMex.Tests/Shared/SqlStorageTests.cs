/*
 * Checks the item storage against real files in a temporary folder made for each test. The folder
 * reaches SqlStorage through a proxy that implements the platform utilities and answers only
 * GetDatabasePath. Initialize selects the storage file for an item type, and the Insert, Update
 * and GetBlob calls that follow act on that file, so each test calls it first. Document files are
 * kept apart from the storage files, in a folder for each facility. Dispose disposes the storage
 * and then deletes the folder with everything in it.
 */
using System;
using System.IO;
using System.Reflection;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using Xunit;

namespace TorleMex.Tests.Shared
{
    public class SqlStorageTests : IDisposable
    {
        /// <summary>
        /// The "N" format writes the Guid without dashes, so each instance gets a folder name no
        /// other instance uses.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "sqlstorage-" + Guid.NewGuid().ToString("N"));
        readonly SqlStorage _storage;

        public SqlStorageTests()
        {
            Directory.CreateDirectory(_folder);
            // DispatchProxy.Create returns an object that implements the interface and sends every
            // call to DatabasePathProxy.Invoke; the cast through object reaches the proxy's Path
            // field.
            var utilities = DispatchProxy.Create<IPlatformUtilities, DatabasePathProxy>();
            ((DatabasePathProxy)(object)utilities).Path = _folder;
            _storage = new SqlStorage(utilities);
        }

        public void Dispose()
        {
            _storage.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void GetBlob_FindsTheRowByKey_AndNullWhenThereIsNone()
        {
            _storage.Initialize<PestActivityItem>("FD_a.sql");
            _storage.Insert(new PestActivityItem { Key = "a", Data = "{}", Hash = "h1" });

            var row = _storage.GetBlob<PestActivityItem>("a");

            Assert.Equal("h1", row.Hash);
            // A missing key gives null, not an exception.
            Assert.Null(_storage.GetBlob<PestActivityItem>("b"));
        }

        [Fact]
        public void Insert_OfAnExistingKey_ReplacesTheRow()
        {
            _storage.Initialize<ActionPlanItem>("FD_a.sql");
            _storage.Insert(new ActionPlanItem { Key = "a", Data = "[1]" });
            // A second insert with the same key replaces the first row, so only "[2]" can be read
            // back.
            _storage.Insert(new ActionPlanItem { Key = "a", Data = "[2]" });

            Assert.Equal("[2]", _storage.GetBlob<ActionPlanItem>("a").Data);
        }

        [Fact]
        public void Update_OfANewItemWithOnlyTheKey_ChangesTheStoredRow()
        {
            _storage.Initialize<SiteConditionItem>("FD_a.sql");
            _storage.Insert(new SiteConditionItem { Key = "a", Data = "[1]", Created = DateTime.UtcNow });

            // The new item has only its key set, with no Created value, yet updating it still
            // changes the stored row.
            var item = new SiteConditionItem { Key = "a" };
            // SerializeData writes the array as JSON, so the stored Data becomes "[5]".
            item.SerializeData(new[] { 5 });
            _storage.Update(item);

            Assert.Equal("[5]", _storage.GetBlob<SiteConditionItem>("a").Data);
        }

        [Fact]
        public void GetBlob_WithASecondaryKey_FindsOnlyThatRow()
        {
            _storage.Initialize<ServiceRequestDetailItem>("FD_a.sql");
            _storage.Insert(new ServiceRequestDetailItem { Key = "a", SecondaryKey = "r1", Data = "1" });
            _storage.Insert(new ServiceRequestDetailItem { Key = "a", SecondaryKey = "r2", Data = "2" });

            Assert.Equal("2", _storage.GetBlob<ServiceRequestDetailItem>("a", "r2").Data);
            // The key "a" alone finds neither row, even though both rows carry that key.
            Assert.Null(_storage.GetBlob<ServiceRequestDetailItem>("a"));
        }

        [Fact]
        public void EachStorageFile_KeepsItsOwnRows()
        {
            _storage.Initialize<PestActivityItem>("FD_a.sql");
            _storage.Insert(new PestActivityItem { Key = "k", Data = "a" });
            // Initializing the same type again with another file moves reads to that file, so the
            // row written to FD_a.sql cannot be seen.
            _storage.Initialize<PestActivityItem>("FD_b.sql");

            Assert.Null(_storage.GetBlob<PestActivityItem>("k"));
        }

        [Fact]
        public void GetStorageFiles_GivesFullPaths_AndDeleteStorageFileTakesTheBareName()
        {
            _storage.Initialize<PestActivityItem>("FD_a.sql");
            _storage.Initialize<FavoriteStorageItem>("usrsp.sql");

            // The pattern matches only FD_a.sql and not usrsp.sql, and each result is a full path
            // inside the folder.
            Assert.Equal(new[] { Path.Combine(_folder, "FD_a.sql") }, _storage.GetStorageFiles("FD_*.sql"));

            // Deleting takes the bare file name, not the full path returned above.
            _storage.DeleteStorageFile("FD_a.sql");
            Assert.Empty(_storage.GetStorageFiles("FD_*.sql"));
        }

        [Fact]
        public void Documents_AreKeptInTheFacilityFolder()
        {
            var facilityId = Guid.Parse("0A1B2C3D-0000-1111-2222-333344445555");
            var documentId = Guid.NewGuid();

            var path = _storage.GetDocumentPath(facilityId, documentId, ".pdf");
            _storage.SaveFile(path, new byte[] { 1, 2 });

            // Worked example: the facility folder is "FF" followed by the facility id in lower
            // case with its dashes turned into underscores, and the file name is the document id
            // plus the extension passed in.
            Assert.Equal(Path.Combine(_folder, "FF0a1b2c3d_0000_1111_2222_333344445555", documentId.ToString() + ".pdf"), path);
            Assert.True(_storage.DoesFileExist(path));
            Assert.Equal(new[] { path }, _storage.GetDocumentFiles("FF0a1b2c3d_0000_1111_2222_333344445555"));
            // Another facility's folder lists nothing, so documents do not leak between
            // facilities.
            Assert.Empty(_storage.GetDocumentFiles("FFother"));
        }

        public class DatabasePathProxy : DispatchProxy
        {
            public string Path;

            /// <summary>
            /// Only GetDatabasePath is answered; any other member throws with its name, so an
            /// unexpected platform call shows up plainly in the failing test.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == nameof(IPlatformUtilities.GetDatabasePath))
                    return Path;
                throw new NotSupportedException(targetMethod.Name);
            }
        }
    }
}
