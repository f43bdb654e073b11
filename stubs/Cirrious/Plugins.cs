// Stand-in for MvvmCross 3 (Cirrious): the plugin bootstrap base and the community SQLite plugin's loader,
// the two types that 002's SqlitePluginBootstrap names. Nothing else of MvvmCross 3 is used.
namespace Cirrious.CrossCore.Plugins
{
    public abstract class MvxPluginBootstrapAction<TPluginLoader>
    {
    }
}

namespace Cirrious.MvvmCross.Community.Plugins.Sqlite
{
    public class PluginLoader
    {
    }
}
