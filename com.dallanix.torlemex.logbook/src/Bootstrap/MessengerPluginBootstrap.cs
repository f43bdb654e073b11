/*
 * Registers the MvvmCross Messenger plugin loader so that MvvmCross loads the plugin during
 * application startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;

namespace com.dallanix.torlemex.logbook.Bootstrap
{
    public class MessengerPluginBootstrap
        : MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }
}
