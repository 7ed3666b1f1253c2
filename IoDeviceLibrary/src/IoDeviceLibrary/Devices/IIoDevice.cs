/*
 * Declares the I/O device family: an empty Barionet contract that merges the general, discrete and
 * control device contracts, plus battery charger, battery monitor and Meanwell inverter readings.
 * It also declares a discrete I/O contract covering analog, digital, IR, relay and temperature
 * channels. Every property declared here is read-only; changes go through the set, update, reset
 * and power methods.
 */
using CommonLibrary.Devices;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBarionetIoDevice : IIoDevice, IDiscreteIoDevice, CommonLibrary.Devices.IControlDevice
    {

    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBatteryCharger : IIoDevice
    {
        double AbsorptionVoltage { get; }
        double BatteryVoltage { get; }
        double EqualizationVoltage { get; }
        double FloatVoltage { get; }
        double OutputVoltage { get; }
        double SolarVoltage { get; }
        double Temperature { get; }
        IoDeviceLibrary.Protocol.Meanwell.IBatteryChargerConfigurationType Configuration { get; }
        bool IsFaulted { get; }
        /// <summary>
        /// Takes a whole configuration object, while Configuration only reads the current one.
        /// </summary>
        void UpdateConfiguration(IoDeviceLibrary.Protocol.Meanwell.IBatteryChargerConfigurationType configuration);
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum BatteryMonitorTypes
    {
        Bogart_Engineering_TRI_METRIC
    }

    /// <summary>
    /// Battery monitor class interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBatteryMonitorDevice : IIoDevice
    {
        double Voltage { get; }
        double FilteredVoltage { get; }
        double V2 { get; }
        double Current { get; }
        double FilteredCurrent { get; }
        double PW { get; }
        double AmpHoursFromFullBattery { get; }
        uint PercentFull { get; }
        double Power { get; }
        double DaysSinceBatteryWasFullyCharged { get; }
        double DaysSinceBatteryWasEqualized { get; }
        string X { get; }
        uint R { get; }
        double PD { get; }
        IoDeviceLibrary.Protocol.Bogart.BatteryMonitorStateType State { get; }
        bool IsFaulted { get; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDiscreteIoDevice : System.ComponentModel.INotifyPropertyChanged
    {
        ReadOnlyCollection<int> AnalogInputs { get; }
        int AnalogInputCount { get; }
        ReadOnlyCollection<bool> DigitalInputs { get; }
        int DigitalInputCount { get; }
        ReadOnlyCollection<int> AnalogOutputs { get; }
        int AnalogOutputCount { get; }
        ReadOnlyCollection<bool> DigitalOutputs { get; }
        int DigitalOutputCount { get; }
        ReadOnlyCollection<int> IrOutputs { get; }
        int IrOutputCount { get; }
        ReadOnlyCollection<bool> Relays { get; }
        int RelayCount { get; }
        ReadOnlyCollection<int> TemperatureSensors { get; }
        int TemperatureSensorCount { get; }
        void SetDigitalOutput(int outputNumber, bool value);
        void SetRelay(int relayNumber, bool value);
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IMeanwellInverter : IBatteryCharger
    {
        double UtilityVoltage { get; }
        double OutputFrequency { get; }
        uint LoadPercent { get; }
        uint BatteryPercentFull { get; }
        IoDeviceLibrary.Protocol.Meanwell.QFlagsType Flags { get; }
        /// <summary>
        /// Sits beside the inherited Configuration, which is typed as the charger configuration
        /// interface rather than this inverter type.
        /// </summary>
        IoDeviceLibrary.Protocol.Meanwell.MeanwellInverterConfigurationType MeanwellInverterConfiguration { get; }
        void Reset();
        /// <summary>
        /// Overloads the inherited UpdateConfiguration with an extra modelOffset argument, so an
        /// implementer must provide both versions.
        /// </summary>
        void UpdateConfiguration(IoDeviceLibrary.Protocol.Meanwell.IBatteryChargerConfigurationType configuration, int modelOffset);
        void SetPower(bool powerState);
    }
}
