/*
 * Identifies the device platform. ServerCalls sends its name, iOS or Android, as the Platform
 * field of the login form.
 */
using Mivoza.Pdf;
using TorleMex.PDF;
using Newtonsoft.Json;
using MvvmCross.Platform;
using TorleMex.Mobile.Shared.Data.Sync;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;

using MvvmCross.Platform.IoC;

namespace TorleMex.Mobile.Shared
{
    public enum PlatformType
    {
        iOS,
        Android
    }
}
