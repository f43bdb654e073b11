/*
 * Registers the MvvmCross Color plugin loader so MvvmCross loads the plugin during startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Color;

namespace com.dallanix.torlemex.logbook.Bootstrap
{
    public class ColorPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Color.PluginLoader>
    {
    }
}
