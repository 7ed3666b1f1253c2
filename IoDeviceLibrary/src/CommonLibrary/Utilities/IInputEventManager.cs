/*
 * Gathers keyboard events, network interface and address change events and a general device-change
 * event behind one disposable source. ModuleHandle can be set directly or refreshed from an
 * Assembly through UpdateModuleHandle.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IInputEventManager : IDisposable
    {
        event KeyEventHandler KeyDown;
        event KeyEventHandler KeyUp;
        event EventHandler NetworkInterfaceListChanged;
        event EventHandler NetworkAddressListChanged;
        event System.ComponentModel.PropertyChangedEventHandler NetworkInterfacePropertyChanged;
        event EventHandler DeviceChange;
        IntPtr ModuleHandle { get; set; }
        void UpdateModuleHandle(Assembly assembly);
    }

}
