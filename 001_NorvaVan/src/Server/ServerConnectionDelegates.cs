/*
 * Declares callback signatures; IServerConnection's handler properties use three of them to pass
 * on activity, devices and clips.
 */
using System.Collections.Generic;

using NorvaVan.Utilities;

namespace NorvaVan.Server
{
    public delegate void GlideActivityChangedDelegate(GlideActivity glideActivity);

    public delegate void DevicesChangedDelegate(List<PairedInfo> devices);

    public delegate void ClipsChangedDelegate(List<Clip> clips);

    public delegate void HubStatusChangedDelagate(IHubStatus hubStatus);

    public delegate void CurrentUserLinkedDelagate();
}
