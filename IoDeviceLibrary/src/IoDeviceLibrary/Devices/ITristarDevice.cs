using System.Runtime.InteropServices;
using IoDeviceLibrary.Protocol.TriStar;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Interface for TriStar device
    /// </summary>
    [ComVisible(false)]
    public interface ITristarDevice : IBatteryCharger
    {
		/// <summary>
		/// Gets the battery terminal voltage.
		/// </summary>
		double BatteryTerminalVoltage { get; }

		/// <summary>
		/// Gets the battery current.
		/// </summary>
		double BatteryCurrent { get; }

		/// <summary>
		/// Gets the battery temperature.
		/// </summary>
		int BatteryTemperature { get; }

		/// <summary>
		/// Gets the battery voltage filtered.
		/// </summary>
		double BatteryVoltageFiltered { get; }

		/// <summary>
		/// Gets the battery current filtered.
		/// </summary>
		double BatteryCurrentFiltered { get; }

		/// <summary>
		/// Gets the battery temperature compensation.
		/// </summary>
		double BatteryTemperatureCompensation { get; }

		/// <summary>
		/// Gets the battery battery time between service alerts.
		/// </summary>
		int BatteryTimeBetweenServiceAlerts { get; }

		/// <summary>
		/// Gets the battery battery regulation voltage limit.
		/// </summary>
		double BatteryRegulationVoltageLimit { get; }

		/// <summary>
		/// Gets the battery battery current limit.
		/// </summary>
		double BatteryCurrentLimit { get; }

		/// <summary>
		/// Gets the solar array voltage.
		/// </summary>
		double SolarArrayVoltage { get; }

		/// <summary>
		/// Gets the solar array current.
		/// </summary>
		double SolarArrayCurrent { get; }

		/// <summary>
		/// Gets the solar array total charge.
		/// </summary>
		double SolarArrayTotalCharge { get; }

		/// <summary>
		/// Gets the solar array cumulative total charge.
		/// </summary>
		double SolarArrayCumulativeTotalCharge { get; }

		/// <summary>
		/// Gets the solar array total charge in kW/h.
		/// </summary>
		int SolarArrayTotalChargeInkWh { get; }

		/// <summary>
		/// Gets the solar array total cumulative charge in kW/h.
		/// </summary>
		int SolarArrayTotalCumulativeChargeInkWh { get; }

		/// <summary>
		/// Gets the voltage scaling.
		/// </summary>
		double VoltageScaling { get; }

		/// <summary>
		/// Gets the current scaling.
		/// </summary>
		double CurrentScaling { get; }

		/// <summary>
		/// Gets the rail12 V.
		/// </summary>
		double Rail12V { get; }

		/// <summary>
		/// Gets the rail3 V.
		/// </summary>
		double Rail3V { get; }

		/// <summary>
		/// Gets the rail1 8V.
		/// </summary>
		double Rail1_8V { get; }

		/// <summary>
		/// Gets the heatsink temperature.
		/// </summary>
		int HeatsinkTemperature { get; }

		/// <summary>
		/// Gets the hourmeter.
		/// </summary>
		uint Hourmeter { get; }

		/// <summary>
		/// Gets the self-diagnostic faults.
		/// </summary>
		TristarFaultsType SelfDiagnosticFaults { get; }

		/// <summary>
		/// Gets the alarms.
		/// </summary>
		TristarAlarmsType Alarms { get; }

		/// <summary>
		/// Gets the number of dip switch positions.
		/// </summary>
		int DipSwitchPositions { get; }

		/// <summary>
		/// Gets the LED indicators state.
		/// </summary>
		TristarLedStateType LedIndicatorsState { get; }

		/// <summary>
		/// Gets the charge state.
		/// </summary>
		TristarChargeAndDiversionModesType ChargeState { get; }

		/// <summary>
		/// Gets the output power (Read Only Memory).
		/// </summary>
		double OutputPower { get; }

		/// <summary>
		/// Gets the input power (Read Only Memory).
		/// </summary>
		double InputPower { get; }

		/// <summary>
		/// Gets the controller identifier.
		/// </summary>
		string ControllerId { get; }

		/// <summary>
		/// Gets the absorption time.
		/// </summary>
		int AbsorptionTime { get;}

		/// <summary>
		/// Gets the absorption extension time.
		/// </summary>
		int AbsorptionExtensionTime { get;}

		/// <summary>
		/// Gets the absorption extension voltage threshold.
		/// </summary>
		double AbsorptionExtensionVoltageThreshold { get;}

		/// <summary>
		/// Gets the float state cancel voltage.
		/// </summary>
		double FloatStateCancelVoltage { get;}

		/// <summary>
		/// Gets the max time in float state before cancel voltage is honored.
		/// </summary>
		int FloatStateCancelTime { get; }

		/// <summary>
		/// Gets the time between equalization cycles.
		/// </summary>
		int TimeBetweenEqualizationCycles { get; }

		/// <summary>
		/// Gets the high voltage disconnect threshold.
		/// </summary>
		double HighVoltageDisconnectThreshold { get; }

		/// <summary>
		/// Gets the high voltage reconnect threshold.
		/// </summary>
		double HighVoltageReconnectThreshold { get; }

		/// <summary>
		/// Gets the temperature Compensation Maximum Limit.
		/// </summary>
		int TemperatureCompensationMaxLimit { get; }

		/// <summary>
		/// Gets the temperature Compensation Minimum Limit.
		/// </summary>
		int TemperatureCompensationMinLimit { get; }

		/// <summary>
		/// Gets the led Threshold Green.
		/// </summary>
		double LedThresholdGreen { get; }

		/// <summary>
		/// Gets the led Threshold - Green-Yellow.
		/// </summary>
		double LedThresholdGreenYellow { get; }

		/// <summary>
		/// Gets the led Threshold - Yellow (High Temp).
		/// </summary>
		double LedThresholdYellow { get; }

		/// <summary>
		/// Gets the led Threshold - Yellow/Red.
		/// </summary>
		double LedThresholdYellowRed { get; }


		/// <summary>
		/// Gets the serial number.
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// Gets the model.
		/// </summary>
		string Model { get; }

		/// <summary>
		/// Gets the hardware version.
		/// </summary>
		string HardwareVersion { get; }

	}
}
