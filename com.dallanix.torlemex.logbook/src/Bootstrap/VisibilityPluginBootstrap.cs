/*
 * Registers the MvvmCross Visibility plugin loader so MvvmCross loads the plugin at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Visibility;

namespace com.dallanix.torlemex.logbook.Bootstrap
{

	public class VisibilityPluginBootstrap
		: MvxPluginBootstrapAction<MvvmCross.Plugins.Visibility.PluginLoader>
	{
    }
}
