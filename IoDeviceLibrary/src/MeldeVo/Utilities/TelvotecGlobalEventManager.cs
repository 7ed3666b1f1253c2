/*
 * A single TelvotecGlobalEventManager, built through Instance, subscribes to the
 * DirectInputDeviceManager singleton and re-raises its events with itself as sender. The
 * constructor snapshots the joystick buttons before it subscribes, and Dispose detaches the same
 * three handlers and clears the singleton. Every joystick state change is passed on unchanged
 * through JoystickStateChanged. It is then routed by property name to at most one narrower event,
 * except "Buttons", which is compared against the previous snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using CommonControls.Utilities;
using CommonLibrary;
using Microsoft.DirectX.DirectInput;

namespace MeldeVo.Utilities
{
    /// <summary>
    /// The program's global input events: keys and network changes (InputEventManager) plus the
    /// joystick, whose polled state changes (DirectInputDeviceManager) are passed on as the
    /// joystick events of IInputEventManager. Button changes are raised once per changed button,
    /// with the zero-based button index as the property name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecGlobalEventManager : CommonLibrary.Utilities.InputEventManager, IInputEventManager
    {
        private const string className = "TelvotecGlobalEventManager";

        /// <summary>
        /// Guards lazy creation in Instance and clearing in Dispose.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static TelvotecGlobalEventManager instance;

        private readonly DirectInputDeviceManager directInputDeviceManager;
        private readonly PropertyChangedEventHandler eventHandlerJoystickStateChanged;
        private readonly EventHandler eventHandlerDeviceAcquiredChanged;
        private readonly EventHandler eventHandlerDeviceListChanged;
        /// <summary>
        /// Button array seen at the last "Buttons" change, or at construction; never null, because
        /// buttons() replaces null with an empty array.
        /// </summary>
        private byte[] lastButtons;

        public event PropertyChangedEventHandler JoystickStateChanged;
        public event EventHandler DirectInputDeviceAcquiredChanged;
        public event EventHandler DirectInputDeviceListChanged;
        public event PropertyChangedEventHandler JoystickAngularAccelerationChanged;
        public event PropertyChangedEventHandler JoystickAccelerationChanged;
        public event PropertyChangedEventHandler JoystickTorqueChanged;
        public event PropertyChangedEventHandler JoystickForceChanged;
        public event PropertyChangedEventHandler JoystickRotationChanged;
        public event PropertyChangedEventHandler JoystickAngularVelocityChanged;
        public event PropertyChangedEventHandler JoystickVelocityChanged;
        public event PropertyChangedEventHandler JoystickAxisChanged;
        public event PropertyChangedEventHandler JoystickButtonsChanged;
        public event PropertyChangedEventHandler JoystickAdditionalAxesChanged;
        public event PropertyChangedEventHandler JoystickAdditionalAxisVelocitiesChanged;
        public event PropertyChangedEventHandler JoystickAxisAccelerationsChanged;
        public event PropertyChangedEventHandler JoystickAxisForcesChanged;
        public event PropertyChangedEventHandler JoystickPointOfViewChanged;

        /// <summary>
        /// Calling Instance through this class returns the one TelvotecGlobalEventManager; the base
        /// class's own Instance is hidden, not replaced.
        /// </summary>
        public static new CommonLibrary.Utilities.IInputEventManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new TelvotecGlobalEventManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Protected so that instances come from Instance or from a subclass.
        /// </summary>
        protected TelvotecGlobalEventManager()
        {
            string methodName = "::TelvotecGlobalEventManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            eventHandlerJoystickStateChanged = new PropertyChangedEventHandler(directInput_JoystickStateChanged);
            // The forwarding lambdas are kept in fields because detaching needs the same delegate;
            // a new lambda written in Dispose would not match.
            eventHandlerDeviceAcquiredChanged = (sender, e) => DirectInputDeviceAcquiredChanged?.Invoke(this, e);
            eventHandlerDeviceListChanged = (sender, e) => DirectInputDeviceListChanged?.Invoke(this, e);

            directInputDeviceManager = DirectInputDeviceManager.Instance;
            // Taken before subscribing, so the first "Buttons" change has a baseline to compare
            // with.
            lastButtons = buttons();
            directInputDeviceManager.JoystickStateChanged += eventHandlerJoystickStateChanged;
            directInputDeviceManager.DirectInputDeviceAcquiredChanged += eventHandlerDeviceAcquiredChanged;
            directInputDeviceManager.DirectInputDeviceListChanged += eventHandlerDeviceListChanged;
        }

        /// <summary>
        /// The joystick state last polled.
        /// </summary>
        public JoystickState CurrentJoystickState
        {
            get { return directInputDeviceManager.CurrentJoystickState; }
        }

        public override void Dispose()
        {
            directInputDeviceManager.JoystickStateChanged -= eventHandlerJoystickStateChanged;
            directInputDeviceManager.DirectInputDeviceAcquiredChanged -= eventHandlerDeviceAcquiredChanged;
            directInputDeviceManager.DirectInputDeviceListChanged -= eventHandlerDeviceListChanged;
            lock (instanceLock)
            {
                if (instance == this)
                {
                    instance = null;
                }
            }
            base.Dispose();
        }

        private byte[] buttons()
        {
            byte[] state = directInputDeviceManager.CurrentJoystickState.GetButtons();
            // A null button array becomes an empty one, so the comparison loop never sees null.
            return state ?? new byte[0];
        }

        private void directInput_JoystickStateChanged(object sender, PropertyChangedEventArgs e)
        {
            string name = e == null ? String.Empty : e.PropertyName;
            // Raised first and for every name, including names that no narrower event covers.
            JoystickStateChanged?.Invoke(this, e);

            PropertyChangedEventHandler handler;
            switch (name)
            {
                // Each group of three names, for example "Rx", "Ry" and "Rz", shares one event;
                // the subscriber tells them apart by PropertyName.
                case "ARx": case "ARy": case "ARz": handler = JoystickAngularAccelerationChanged; break;
                case "AX": case "AY": case "AZ": handler = JoystickAccelerationChanged; break;
                case "FRx": case "FRy": case "FRz": handler = JoystickTorqueChanged; break;
                case "FX": case "FY": case "FZ": handler = JoystickForceChanged; break;
                case "Rx": case "Ry": case "Rz": handler = JoystickRotationChanged; break;
                case "VRx": case "VRy": case "VRz": handler = JoystickAngularVelocityChanged; break;
                case "VX": case "VY": case "VZ": handler = JoystickVelocityChanged; break;
                case "X": case "Y": case "Z": handler = JoystickAxisChanged; break;
                case "Slider": handler = JoystickAdditionalAxesChanged; break;
                case "VSlider": handler = JoystickAdditionalAxisVelocitiesChanged; break;
                case "ASlider": handler = JoystickAxisAccelerationsChanged; break;
                case "FSlider": handler = JoystickAxisForcesChanged; break;
                case "PointOfView": handler = JoystickPointOfViewChanged; break;
                // JoystickButtonsChanged is never raised with the name "Buttons";
                // raiseButtonChanges raises it once per changed index instead.
                case "Buttons":
                    raiseButtonChanges();
                    return;
                // Unknown names, and the empty name from null args, get only JoystickStateChanged.
                default: return;
            }

            handler?.Invoke(this, e);
        }

        private void raiseButtonChanges()
        {
            byte[] current = buttons();
            byte[] previous = lastButtons;
            // The snapshot is replaced before the subscriber check, so a handler attached later
            // compares against the latest state rather than an old one.
            lastButtons = current;

            PropertyChangedEventHandler handler = JoystickButtonsChanged;
            if (handler == null)
            {
                return;
            }

            // Arrays of different lengths are compared as if padded with zeros. Example: previous
            // {0, 128} and current {128, 128, 128} differ at index 0 and, against the padded 0, at
            // index 2, so events named "0" and "2" are raised. Any change of the byte counts, not
            // only pressed versus released.
            int count = Math.Max(current.Length, previous.Length);
            for (int i = 0; i < count; i++)
            {
                byte now = i < current.Length ? current[i] : (byte)0;
                byte before = i < previous.Length ? previous[i] : (byte)0;
                if (now != before)
                {
                    handler(this, new PropertyChangedEventArgs(i.ToString()));
                }
            }
        }
    }
}
