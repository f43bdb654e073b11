/*
 * Read-only device description: model, version and platform, each as text.
 */
using System;

namespace TorleMex.Mobile.Shared
{
    public interface IDeviceInfo
    {
        string Model { get; }

        string Version { get; }
        string Platform { get; }
    }
}
