/*
 * Combines the I/O, streamer and network mass notification device interfaces and adds one method
 * for assigning audio stream endpoints.
 */
using CommonLibrary.BaseTypes;
using MassNotificationLibrary.Protocol.Telvotec;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public interface ITelvotecMassNotificationStreamerIoDevice : ITelvotecMassNotificationIoDevice, ITelvotecMassNotificationStreamerDevice, ITelvotecMassNotificationNetworkDevice
    {
        #region Methods

        /// <summary>
        /// When nicIndex is omitted the call passes 0.
        /// </summary>
        void SetAudioStreamEndpoints(ReadOnlyCollection<string> audioStreamEndpoints, int nicIndex = 0);

        #endregion
    }
}
