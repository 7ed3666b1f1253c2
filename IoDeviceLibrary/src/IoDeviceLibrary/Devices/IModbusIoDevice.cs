using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using CommonLibrary.Devices;
using IoDeviceLibrary.Protocol;
using IoDeviceLibrary.Protocol.Modbus;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Interface for a Modbus IO device.
    /// </summary>
    [ComVisible(false)]
    public interface IModbusIoDevice : IIoDevice
    {
        /// <summary>
        /// Gets or sets the Modbus protocol
        /// </summary>
        ModbusProtocolType ModbusProtocol { get; set; }

        /// <summary>
        /// Gets the analog inputs.
        /// </summary>
        ReadOnlyCollection<int> AnalogInputs { get; }

        /// <summary>
        /// Gets the analog input count.
        /// </summary>
        int AnalogInputCount { get; }

        /// <summary>
        /// Gets the digital inputs.
        /// </summary>
        ReadOnlyCollection<bool> DigitalInputs { get; }

        /// <summary>
        /// Gets the digital input count.
        /// </summary>
        int DigitalInputCount { get; }

        /// <summary>
        /// Gets the analog outputs.
        /// </summary>
        ReadOnlyCollection<int> AnalogOutputs { get; }

        /// <summary>
        /// Gets the analog output count.
        /// </summary>
        int AnalogOutputCount { get; }

        /// <summary>
        /// Gets the digital outputs.
        /// </summary>
        ReadOnlyCollection<bool> DigitalOutputs { get;}

        /// <summary>
        /// Gets the digital output count.
        /// </summary>
        int DigitalOutputCount { get; }

        /// <summary>
        /// Gets the IR outputs.
        /// </summary>
        ReadOnlyCollection<int> IrOutputs { get; }

        /// <summary>
        /// Gets the IR output count.
        /// </summary>
        int IrOutputCount { get; }

        /// <summary>
        /// Gets the relays.
        /// </summary>
        ReadOnlyCollection<bool> Relays { get;}

        /// <summary>
        /// Gets the relay count.
        /// </summary>
        int RelayCount { get; }

        /// <summary>
        /// Gets the temperature sensors.
        /// </summary>
        ReadOnlyCollection<int> TemperatureSensors { get; }

        /// <summary>
        /// Gets the temperature sensor count.
        /// </summary>
        int TemperatureSensorCount { get; }

        /// <summary>
        /// Sets the relay to a state.
        /// </summary>
        /// <param name="relayNumber">Relay number</param>
        /// <param name="value">True/False value</param>
        void SetRelay(int relayNumber, bool value);
    }
}
