/*
 * Contract for synchronising one facility's data, identified by its id, returning a bool.
 */
using System;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage.Items;

namespace TorleMex.Mobile.Shared.Data.Sync
{
	public interface IDataSync
	{
		bool SyncData(Guid facilityId);
	}
}
