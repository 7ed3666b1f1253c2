/*
 * Adds joystick buttons to the program's key input. A lazily created shared instance subscribes to
 * the shared DirectInput device manager and keeps a copy of the last button array. Each state
 * change it hears is compared against that copy, and JoystickButtonsChanged fires once per changed
 * button, with the index as the property name. Dispose unsubscribes and clears the shared
 * instance, so the next read of Instance builds a fresh one.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DirectInputDeviceManager = CommonControls.Utilities.DirectInputDeviceManager;
using CommonLibrary;
using CommonLibrary.Utilities;
using Microsoft.DirectX.DirectInput;

namespace AudioStreamerControls.Utilities
{
    /// <summary>
    /// The audio controls' input manager: the program's keys (InputEventManager) and the joystick
    /// buttons of the shared DirectInputDeviceManager. JoystickButtonsChanged names the button
    /// (its zero-based index as text) whose state changed; CurrentJoystickState gives the state.
    /// </summary>
    [ComVisible(false)]
    public class LocalInputEventManager : InputEventManager
    {
        private const string className = "LocalInputEventManager";

        /// <summary>
        /// Typed as the interface and created under instanceLock, so concurrent first reads of
        /// Instance build only one manager.
        /// </summary>
        private static IInputEventManager instance;
        private static readonly object instanceLock = new object();

        public event PropertyChangedEventHandler JoystickButtonsChanged;

        private readonly DirectInputDeviceManager directInputDeviceManager;
        private readonly PropertyChangedEventHandler eventHandlerJoystickStateChanged;
        /// <summary>
        /// Baseline for the next comparison; every "Buttons" or empty-named state change replaces
        /// it.
        /// </summary>
        private byte[] lastButtons;

        public JoystickState CurrentJoystickState
        {
            get { return directInputDeviceManager.CurrentJoystickState; }
        }

        public static new IInputEventManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new LocalInputEventManager();
                    }
                    return instance;
                }
            }
        }

        protected LocalInputEventManager()
        {
            string methodName = "::LocalInputEventManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            directInputDeviceManager = DirectInputDeviceManager.Instance;
            // The snapshot is taken before subscribing, so the first event reports only buttons
            // changed since this manager was built.
            lastButtons = directInputDeviceManager.CurrentJoystickState.GetButtons();
            eventHandlerJoystickStateChanged = new PropertyChangedEventHandler(directInputDeviceManager_JoystickStateChanged);
            directInputDeviceManager.JoystickStateChanged += eventHandlerJoystickStateChanged;
        }

        /// <summary>
        /// "Buttons" (or an empty name: the whole state may have changed) raises
        /// JoystickButtonsChanged once for each button that differs from the last state.
        /// </summary>
        private void directInputDeviceManager_JoystickStateChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::directInputDeviceManager_JoystickStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            // Other named properties are ignored; a null, empty or "Buttons" name goes on.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != "Buttons") { return; }

            byte[] buttons = CurrentJoystickState.GetButtons();
            byte[] last = lastButtons;
            // Swapped in before any event is raised, so even if a subscriber throws, the next
            // change is compared with this state.
            lastButtons = buttons;
            for (int index = 0; index < buttons.Length; index++)
            {
                // Example: last {0, 128, 0} and now {0, 0, 0, 128} raises "1" (value differs) and
                // "3" (beyond the old length). Buttons past the new length are not reported.
                if (index >= last.Length || buttons[index] != last[index])
                {
                    JoystickButtonsChanged?.Invoke(this, new PropertyChangedEventArgs(index.ToString()));
                }
            }
        }

        public override void Dispose()
        {
            directInputDeviceManager.JoystickStateChanged -= eventHandlerJoystickStateChanged;
            lock (instanceLock)
            {
                // Only the current instance is cleared, so disposing an older one leaves a newer
                // shared instance in place.
                if (instance == this)
                {
                    instance = null;
                }
            }
            base.Dispose();
        }
    }
}
