/*
 * Base class for a component on a Teensy board: it keeps a link to its parent device and its own
 * property store, and each subclass decides which command responses it handles.
 */
using CommonLibrary;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.BoardComponents
{
    [ComVisible(false)]
    public abstract class BoardComponent
    {
        protected PropertyDictionary properties = new PropertyDictionary();

        /// <summary>
        /// Anyone can set the parent, but only subclasses can read it.
        /// </summary>
        public TeensyDevice ParentDevice { protected get; set; }

        public BoardComponent(TeensyDevice parentDevice)
        {
            this.ParentDevice = parentDevice;
        }

        /// <summary>
        /// Return true when this component handled the command's response, and false otherwise.
        /// </summary>
        internal abstract bool ProcessCommandResponse(TeensyCommand command);
    }
}
