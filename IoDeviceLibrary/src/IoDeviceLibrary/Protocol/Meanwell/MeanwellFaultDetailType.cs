/*
 * Holds a 32-bit fault and status word from a Meanwell unit and exposes each bit as a boolean
 * property. Every flag setter sets or clears its own bit by writing FaultDetailRaw. Each real
 * change of FaultDetailRaw builds a QFlagsType from the new word and copies thirteen of its fault
 * flags back through those same setters. The uint constructor keeps only the bits in FAULT_MASK
 * before any of this runs.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
	[ComVisible(false)]
	public class MeanwellFaultDetailType
	{
		private const string className = "MeanwellFaultDetailType";

		private const uint FAULT_MASK_OLD = 0x00001803;
		/// <summary>
		/// Keeps bits 0, 2 to 13 and 23. Example: 0x00040003 &amp; 0x00803FFD = 0x00000001, so the
		/// inverter-mode and abnormal-shutdown bits of the input are dropped and only PowerOff
		/// survives.
		/// </summary>
		private const uint FAULT_MASK = 0x00803FFD;

		private uint faultDetailRaw;  
		public uint FaultDetailRaw
		{ 
			get { return faultDetailRaw; }
			protected set 
			{
				// The equality check turns writing the current value into a no-op, so
				// UpdateFaultDetails runs only on an actual change.
				if (faultDetailRaw != value)
				{
					faultDetailRaw = value;
					// Re-derives the flags from the new word; the setters it calls write back into
					// FaultDetailRaw, which re-enters this setter whenever one of them changes a
					// bit.
					UpdateFaultDetails(new QFlagsType(value));
				}
			}
		}

		/// <summary>
		/// Typed view of the same word, kept out of XML serialization; reading casts the raw uint
		/// and writing goes through FaultDetailRaw.
		/// </summary>
		[XmlIgnore]
		public QFlagValuesType FaultDetail 
		{ 
			get { return (QFlagValuesType)FaultDetailRaw; }
			protected set
			{
				FaultDetailRaw = (uint)(value);
			}
		}
           
		public bool InverterMode
		{
			// Getters test against QFlagValuesType members while setters use literal masks, so the
			// enum value and the mask must be the same bit for a set flag to read back true.
			get { return ((FaultDetail & QFlagValuesType.Inverter_mode) == QFlagValuesType.Inverter_mode); }
			set
			{
				// OR sets only bit 18, and the AND with the complement clears only that bit and
				// leaves the rest untouched; every other flag setter follows this pattern with its
				// own bit.
				if (value) FaultDetailRaw |= 0x00040000U; 
				else FaultDetailRaw &=  unchecked(~0x00040000U);
			}
		}

	    	
		public bool BypassMode
		{
			get { return ((FaultDetail & QFlagValuesType.Bypass_mode) == QFlagValuesType.Bypass_mode); }
			set
			{
				if (value) FaultDetailRaw |= 0x00020000U; 
				else FaultDetailRaw &=  unchecked(~0x00020000U);
			}
		}
	   

		public bool AcInputPresent
		{
			get { return ((FaultDetail & QFlagValuesType.Ac_In) == QFlagValuesType.Ac_In); }
			set
			{
				if (value) FaultDetailRaw |= 0x00010000U; 
				else FaultDetailRaw &=  unchecked(~0x00010000U);
			}
		}

		public bool AcChargingBatteries
		{ 
			get { return ((FaultDetail & QFlagValuesType.Ac_Charging) == QFlagValuesType.Ac_Charging); }
			set
			{
				if (value) FaultDetailRaw |= 0x00008000U; 
				else FaultDetailRaw &=  unchecked(~0x00008000U);
			}
		}
	   
		public bool SolarChargingBatteries
		{ 
			get { return ((FaultDetail & QFlagValuesType.Solar_Charging) == QFlagValuesType.Solar_Charging); }
			set
			{
				if (value) FaultDetailRaw |= 0x00004000U; 
				else FaultDetailRaw &=  unchecked(~0x00004000U);
			}
		}
	   
		public bool SavingMode
		{ 
			get { return ((FaultDetail & QFlagValuesType.Saving_Mode) == QFlagValuesType.Saving_Mode); }
			set
			{
				if (value) FaultDetailRaw |= 0x00002000U; 
				else FaultDetailRaw &=  unchecked(~0x00002000U);
			}
		}
	    
		public bool BatteryLow
		{ 
			get { return ((FaultDetail & QFlagValuesType.Battery_low) == QFlagValuesType.Battery_low); }
			set
			{
				if (value) FaultDetailRaw |= 0x00001000U; 
				else FaultDetailRaw &=  unchecked(~0x00001000U);
			}
		}
	   

		public bool BatteryUsedUp
		{ 
			get { return ((FaultDetail & QFlagValuesType.Battery_used_up) == QFlagValuesType.Battery_used_up); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000800U; 
				else FaultDetailRaw &=  unchecked(~0x00000800U);
			}
		}

		public bool BatteryOverVoltageProtection
		{ 
			get { return ((FaultDetail & QFlagValuesType.Battery_over_voltage_protection) == QFlagValuesType.Battery_over_voltage_protection); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000400U; 
				else FaultDetailRaw &=  unchecked(~0x00000400U);
			}
		}
	   
		public bool RemoteOff
		{ 
			get { return ((FaultDetail & QFlagValuesType.Remote_Off) == QFlagValuesType.Remote_Off); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000200U; 
				else FaultDetailRaw &=  unchecked(~0x00000200U);
			}
		}
	   
		public bool OverloadProtection100
		{ 
			get { return ((FaultDetail & QFlagValuesType.Overload_protection_100) == QFlagValuesType.Overload_protection_100); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000100U; 
				else FaultDetailRaw &=  unchecked(~0x00000100U);
			}
		}

		public bool OverloadProtection115
		{ 
			get { return ((FaultDetail & QFlagValuesType.Overload_protection_115) == QFlagValuesType.Overload_protection_115); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000080U; 
				else FaultDetailRaw &=  unchecked(~0x00000080U);
			}
		}
	   
		public bool OverloadProtection150
		{ 
			get { return ((FaultDetail & QFlagValuesType.Overload_protection_150) == QFlagValuesType.Overload_protection_150); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000040U; 
				else FaultDetailRaw &=  unchecked(~0x00000040U);
			}
		}
	   
		public bool InverterOverTemperatureProtection
		{ 
			get { return ((FaultDetail & QFlagValuesType.Inverter_over_temperature_protection) == QFlagValuesType.Inverter_over_temperature_protection); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000020U; 
				else FaultDetailRaw &=  unchecked(~0x00000020U);
			}
		}
	   
		public bool FanLockProtection
		{ 
			get { return ((FaultDetail & QFlagValuesType.Fan_lock_protection) == QFlagValuesType.Fan_lock_protection); }
			set
			{
				// This bit, 0x00800000 (bit 23), sits apart from the contiguous low bits used by
				// the other fault flags.
				if (value) FaultDetailRaw |= 0x00800000U; 
				else FaultDetailRaw &=  unchecked(~0x00800000U);
			}
		}

	    
		public bool InverterUnderVoltageProtection
		{ 
			get { return ((FaultDetail & QFlagValuesType.Inverter_under_voltage_protection) == QFlagValuesType.Inverter_under_voltage_protection); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000010U; 
				else FaultDetailRaw &=  unchecked(~0x00000010U);
			}
		}


		public bool InverterOverVoltageProtection
		{ 
			get { return ((FaultDetail & QFlagValuesType.Inverter_over_voltage_protection) == QFlagValuesType.Inverter_over_voltage_protection); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000008U; 
				else FaultDetailRaw &=  unchecked(~0x00000008U);
			}
		}
	    

		public bool InverterFault
		{ 
			get { return ((FaultDetail & QFlagValuesType.Inverter_fault) == QFlagValuesType.Inverter_fault); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000004U; 
				else FaultDetailRaw &=  unchecked(~0x00000004U);
			}
		}
	   
		public bool AbnormalShutdown
		{ 
			get { return ((FaultDetail & QFlagValuesType.Abnormal_Shutdown) == QFlagValuesType.Abnormal_Shutdown); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000002U; 
				else FaultDetailRaw &=  unchecked(~0x00000002U);
			}
		}
	    
		public bool PowerOff
		{ 
			get { return ((FaultDetail & QFlagValuesType.Power_Off) == QFlagValuesType.Power_Off); }
			set
			{
				if (value) FaultDetailRaw |= 0x00000001U; 
				else FaultDetailRaw &=  unchecked(~0x00000001U);
			}
		}
	   
		public MeanwellFaultDetailType()
		{ 
			// The field already starts at 0, so the setter's change check skips UpdateFaultDetails
			// here.
			FaultDetailRaw = 0x00000000; 
		}

		public MeanwellFaultDetailType(uint faultDetailRaw)
		{ 
			// Masking happens before the setter, so the QFlagsType built there sees only bits
			// inside FAULT_MASK.
			FaultDetailRaw = FAULT_MASK & faultDetailRaw; 
		}

		/// <summary>
		/// Copies thirteen fault flags from qFlags; InverterMode, BypassMode, AcInputPresent,
		/// AcChargingBatteries, SolarChargingBatteries, SavingMode and RemoteOff are not touched
		/// and keep their current bits. Each assignment goes through a setter, so it can change
		/// FaultDetailRaw in turn.
		/// </summary>
		public void UpdateFaultDetails(QFlagsType qFlags)
		{
			AbnormalShutdown = qFlags.AbnormalShutdown;
			BatteryLow = qFlags.BatteryLow;
			BatteryOverVoltageProtection = qFlags.BatteryOverVoltageProtection;
			BatteryUsedUp = qFlags.BatteryUsedUp;
			FanLockProtection = qFlags.FanLockProtection;
			InverterFault = qFlags.InverterFault;
			// The source flag here is named OverTemperatureProtection, not
			// InverterOverTemperatureProtection.
			InverterOverTemperatureProtection = qFlags.OverTemperatureProtection;
			InverterOverVoltageProtection = qFlags.InverterOverVoltageProtection;
			InverterUnderVoltageProtection = qFlags.InverterUnderVoltageProtection;
			OverloadProtection100 = qFlags.OverloadProtection100;
			OverloadProtection115 = qFlags.OverloadProtection115;
			OverloadProtection150 = qFlags.OverloadProtection150;
			PowerOff = qFlags.PowerOff;
		}
	}
}
