/*
 * Extends the event logger with subscribe and unsubscribe calls that accept any
 * INotifyPropertyChanged source, not only device types.
 */
using System.ComponentModel;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDeviceEventLogger : IEventLogger, INotifyPropertyChanged
    {
        void SubscribeDeviceEvents(INotifyPropertyChanged value);
        void UnsubscribeDeviceEvents(INotifyPropertyChanged value);
    }
}
