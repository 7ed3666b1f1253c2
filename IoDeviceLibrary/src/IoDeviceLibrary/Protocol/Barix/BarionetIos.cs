using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Barix
{
    /// <summary>
    /// BarioNet IO addresses
    /// </summary>
    [ComVisible(false)]
    public enum BarionetIos
    {
        /// <summary>
        /// Relay1
        /// </summary>
        Relay1 = 1,
        /// <summary>
        /// Relay2
        /// </summary>
        Relay2 = 2,
        /// <summary>
        /// Rs232 RTS Output
        /// </summary>
        Rs232RtsOutput = 9,
        /// <summary>
        /// Relay max IO address
        /// </summary>
        RelayMaxAddress = 100,

        /// <summary>
        /// Digital Output1
        /// </summary>
        DigitalOutput1 = 101,

        /// <summary>
        /// Digital Output2
        /// </summary>
        DigitalOutput2,

        /// <summary>
        /// Digital Output3
        /// </summary>
        DigitalOutput3,

        /// <summary>
        /// Digital Output4
        /// </summary>
        DigitalOutput4,

        /// <summary>
        /// Digital output max IO address
        /// </summary>
        DigitalOutputMaxAddress = 200,

        /// <summary>
        /// Digital inputs start at 201 and count up one per input, so DigitalInput8 is 208, below
        /// DigitalInputMaxAddress.
        /// </summary>
        DigitalInput1 = 201,

        DigitalInput2,

        DigitalInput3,

        DigitalInput4,

        DigitalInput5,

        DigitalInput6,

        DigitalInput7,

        DigitalInput8,

        /// <summary>
        /// Digital input max address
        /// </summary>
        DigitalInputMaxAddress = 500,

        /// <summary>
        /// Analog inputs start at 501, so AnalogInput4 is 504, below AnalogInputMaxAddress.
        /// </summary>
        AnalogInput1 = 501,

        AnalogInput2,

        AnalogInput3,

        AnalogInput4,

        AnalogInputMaxAddress = 600,

        /// <summary>
        /// Temperature sensors 1 to 50 occupy 601 to 650.
        /// </summary>
        TemperatureSensor1 = 601,

        TemperatureSensor50=650,

        /// <summary>
        /// This shares the value 601 with TemperatureSensor1, so parsing 601 may yield either name.
        /// </summary>
        TemperatureSensorAddress1 = 601,

        /// <summary>
        /// The address range runs from 601 to 700, wider than the 50 sensor readings above.
        /// </summary>
        TemperatureSensorAddress50 = 700,

        /// <summary>
        /// Sensor hardware IDs run from 1001 to 1200.
        /// </summary>
        TemperatureSensorHardwareId1 = 1001,

        TemperatureSensorHardwareId50 = 1200,

        /// <summary>
        /// Hardware type identifier(ro)
        /// </summary>
        HardwareTypeIdentifier = 60000,

        /// <summary>
        /// The number of serial ports(ro)
        /// </summary>
        NumberOfSerialPorts,

        /// <summary>
        /// The number of relays(ro)
        /// </summary>
        NumberOfRelays,

        /// <summary>
        /// The number of digital outputs(ro)
        /// </summary>
        NumberOfDigitalOutputs,

        /// <summary>
        /// The number of digital inputs(ro)
        /// </summary>
        NumberOfDigitalInputs,

        /// <summary>
        /// The number of analog outputs(ro)
        /// </summary>
        NumberOfAnalogOutputs,

        /// <summary>
        /// The number of analog inputs(ro)
        /// </summary>
        NumberOfAnalogInputs

    }
}
