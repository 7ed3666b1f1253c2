/*
 * Declares an Arduino board contract over a serial port and the Firmata protocol. Open and Close
 * manage the port, Arduino-style calls set pin modes and read or write pins, and sysex and I2C
 * calls send wider commands. Pin reports, I2C replies, raw Firmata traffic and serial port errors
 * arrive as events.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace IoDeviceLibrary.Devices
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void AnalogPinUpdated(int pin, int value);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DidI2CDataReveive(byte address, byte register, byte[] data);
    /// <summary>
    /// Carries the pin and state as bytes while the methods take int pins, so a listener can only
    /// see pins 0 to 255.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DigitalPinUpdated(byte pin, byte state);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IArduinoDevice : IDisposable, INotifyPropertyChanged
    {
        bool IsOpen { get; }
        string PortName { get; }
        int _majorVersion { get; }
        int _minorVersion { get; }

        event SerialErrorReceivedEventHandler ErrorReceived;
        event SerialPinChangedEventHandler PinChanged;
        event DidI2CDataReveive didI2CDataReveive;
        event DigitalPinUpdated digitalPinUpdated;
        event AnalogPinUpdated analogPinUpdated;
        event EventHandler<FirmataDataEventArgs> FirmataRead;
        event EventHandler<FirmataDataEventArgs> FirmataWrite;

        void Open();
        void Close();
        void pinMode(int pin, byte mode);
        int digitalRead(int pin);
        int analogRead(int pin);
        void digitalWrite(int pin, byte value);
        void analogWrite(int pin, int value);
        void servoWrite(int pin, int angle);
        void SendSysexCommand(byte[] data);
        void wireBegin(short delay);
        void wireRequest(byte slaveAddress, short slaveRegister, short[] data, byte mode);
        void Reset();
        void SetDigitalPortCount(int value);
    }
}
