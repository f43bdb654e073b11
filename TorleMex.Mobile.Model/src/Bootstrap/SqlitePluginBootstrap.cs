/*
 * Registers the MvvmCross community SQLite plugin's PluginLoader so that MvvmCross loads the
 * plugin when it runs its plugin bootstrap actions.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;

namespace TorleMex.Mobile.Model.Bootstrap
{
    public class SqlitePluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Community.Plugins.Sqlite.PluginLoader>
    {
    }
}
