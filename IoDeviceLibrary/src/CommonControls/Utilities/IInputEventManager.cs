/*
 * Extends the CommonLibrary.Utilities input event manager with IDisposable and declares its
 * joystick and DirectInput change events with the new modifier, so each one hides any base member
 * of the same name. Code typed to this interface binds to these declarations, while code typed to
 * the base binds to the base ones. A class implementing both must handle both sets, for example
 * through explicit implementation, if the two should behave alike.
 */
using CommonLibrary.Utilities;
using System;
using System.ComponentModel;

namespace CommonControls.Utilities
{
    public interface IInputEventManager : CommonLibrary.Utilities.IInputEventManager, IDisposable
    {
        new event PropertyChangedEventHandler JoystickStateChanged;
        /// <summary>
        /// Device acquisition and device list changes use a plain EventHandler. The joystick events
        /// use PropertyChangedEventHandler, whose arguments carry a property name.
        /// </summary>
        new event EventHandler DirectInputDeviceAcquiredChanged;
        new event EventHandler DirectInputDeviceListChanged;
        new event PropertyChangedEventHandler JoystickAngularAccelerationChanged;
        new event PropertyChangedEventHandler JoystickAccelerationChanged;
        new event PropertyChangedEventHandler JoystickTorqueChanged;
        new event PropertyChangedEventHandler JoystickForceChanged;
        new event PropertyChangedEventHandler JoystickRotationChanged;
        new event PropertyChangedEventHandler JoystickAngularVelocityChanged;
        new event PropertyChangedEventHandler JoystickVelocityChanged;
        new event PropertyChangedEventHandler JoystickAxisChanged;
        new event PropertyChangedEventHandler JoystickButtonsChanged;
        new event PropertyChangedEventHandler JoystickAdditionalAxesChanged;
        new event PropertyChangedEventHandler JoystickAdditionalAxisVelocitiesChanged;
        new event PropertyChangedEventHandler JoystickAxisAccelerationsChanged;
        new event PropertyChangedEventHandler JoystickAxisForcesChanged;
        new event PropertyChangedEventHandler JoystickPointOfViewChanged;
    }

}
