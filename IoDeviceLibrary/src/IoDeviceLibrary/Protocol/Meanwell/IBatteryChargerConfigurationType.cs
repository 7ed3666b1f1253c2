using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Maps Meanwell command responses into this object
    /// </summary>
    [ComVisible(false)]
    public interface IBatteryChargerConfigurationType
    {

        /// <summary>
        /// Gets the utility voltage and frequency (KEY COMMAND: W7)
        /// </summary>
        /// <value>The utility voltage and frequency.</value>
        UtilityVoltageAndFrequencyType UtilityVoltageAndFrequency { get; }

        /// <summary>
        /// Gets the type of the io type (KEY COMMAND: W7)
        /// </summary>
        /// <value>The type of the io type.</value>
        MeanwellIoType IoType { get; }

        /// <summary>
        /// Gets the stand by saving mode (KEY COMMAND: W1)
        /// </summary>
        /// <value>The stand by saving mode.</value>
        bool StandBySavingMode { get; }

        /// <summary>
        /// Gets the equalization voltage. (KEY COMMAND: W8)
        /// </summary>
        /// <value>The equalization voltage.</value>
        float EqualizationVoltage { get; }

        /// <summary>
        /// Gets the equalization voltage minimum.
        /// </summary>
        /// <value>The equalization voltage minimum.</value>
        float EqualizationVoltageMinimum { get; }

        /// <summary>
        /// Gets the equalization voltage maximum.
        /// </summary>
        /// <value>The equalization voltage maximum.</value>
        float EqualizationVoltageMaximum { get; }

        /// <summary>
        /// Gets the floating voltage. (KEY COMMAND: W9)
        /// </summary>
        /// <value>The floating voltage.</value>
        float FloatingVoltage { get; }

        /// <summary>
        /// Gets the floating voltage minimum.
        /// </summary>
        /// <value>The floating voltage minimum.</value>
        float FloatingVoltageMinimum { get; }

        /// <summary>
        /// Gets the floating voltage maximum.
        /// </summary>
        /// <value>The floating voltage maximum.</value>
        float FloatingVoltageMaximum { get; }

        /// <summary>
        /// Gets the alarm voltage. (KEY COMMAND: W3)
        /// </summary>
        /// <value>The alarm voltage.</value>
        float AlarmVoltage { get; }

        /// <summary>
        /// Gets the alarm voltage minimum.
        /// </summary>
        /// <value>The alarm voltage minimum.</value>
        float AlarmVoltageMinimum { get; }

        /// <summary>
        /// Gets the alarm voltage maximum.
        /// </summary>
        /// <value>The alarm voltage maximum.</value>
        float AlarmVoltageMaximum { get; }

        /// <summary>
        /// Gets the shutdown voltage. (KEY COMMAND: W2)
        /// </summary>
        /// <value>The shutdown voltage.</value>
        float ShutdownVoltage { get; }

        /// <summary>
        /// Gets the shutdown voltage minimum.
        /// </summary>
        /// <value>The shutdown voltage minimum.</value>
        float ShutdownVoltageMinimum { get; }

        /// <summary>
        /// Gets the shutdown voltage maximum.
        /// </summary>
        /// <value>The shutdown voltage maximum.</value>
        float ShutdownVoltageMaximum { get; }

        /// <summary>
        /// Gets the transfer voltage. (KEY COMMAND: W5)
        /// </summary>
        /// <value>The transfer voltage.</value>
        float TransferVoltage { get; }

        /// <summary>
        /// Gets the transfer voltage minimum.
        /// </summary>
        /// <value>The transfer voltage minimum.</value>
        float TransferVoltageMinimum { get; }

        /// <summary>
        /// Gets the transfer voltage maximum.
        /// </summary>
        /// <value>The transfer voltage maximum.</value>
        float TransferVoltageMaximum { get; }

        /// <summary>
        /// Gets the manufacturer. (KEY COMMAND: W22)
        /// </summary>
        /// <value>The manufacturer.</value>
        string Manufacturer { get; }

        /// <summary>
        /// Gets a value indicating whether [energy saving mode]. (KEY COMMAND: W4)
        /// </summary>
        /// <value><c>true</c> if [energy saving mode]; otherwise, <c>false</c>.</value>
        bool EnergySavingMode { get; }

        /// <summary>
        /// Gets a value indicating whether [ups mode]. (KEY COMMAND: W3)
        /// </summary>
        /// <value><c>true</c> if [ups mode]; otherwise, <c>false</c>.</value>
        bool UpsMode { get; }
    }
}
