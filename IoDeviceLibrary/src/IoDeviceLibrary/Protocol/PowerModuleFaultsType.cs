/*
 * Holds a power module's 32-bit fault word and offers it three ways: as a raw unsigned number, as
 * a PowerModuleFaultFlagsValueType enum value, and as one Boolean property per bit. Every view
 * reads and writes the single flagsRaw field, so a change made through one is seen at once through
 * the others. Constructors zero the word and then may copy a value in. Equality and hash code
 * depend only on the raw word. The setters pair ChargerDevice with ChargerCom and
 * BatteryMonitorCom with BatteryMonitorDevice: setting one bit of a pair true clears the other.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol
{
	/// <summary>
	/// Meanwell fault flags and parsing meanwell faults value element
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PowerModuleFaultsType
	{
		#region Constructors / initializers
		/// <summary>
		/// PowerModuleFaultsType constructor
		/// </summary>
		public PowerModuleFaultsType ()
		{
			const string THIS_METHOD = "::PowerModuleFaultsType()";
			
			// Each member logs a verbose trace with event id 16, made of the class name and a
			// method tag.
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			// Start from an empty fault word, with no flags set.
			initializeProperties();
		}
		
		/// <summary>
		/// PowerModuleFaultsType constructor
		/// </summary>
		/// <param name="flags"></param>
		public PowerModuleFaultsType (UInt32 flags)
		{
			const string THIS_METHOD = "::PowerModuleFaultsType(uint)";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			initializeProperties();
			
			// The value is stored unchanged, so bits with no Boolean property are kept and still
			// count in equality and the hash code.
			flagsRaw = flags;
		}
		
		/// <summary>
		///	MeanwellFlagsType constructor
		/// </summary>
		/// <param name="flags"></param>
		public PowerModuleFaultsType (PowerModuleFaultsType flags)
		{
			const string THIS_METHOD = "::PowerModuleFaultsType(MeanwellFlagsType)";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			initializeProperties();
			
			// A null source leaves the word at zero instead of throwing, so the result equals one
			// from the parameterless constructor.
			if (flags != null)
			{
				this.flagsRaw = flags.FaultsRaw;
			}
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// convert MeanwellFlagType to a string
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			const string THIS_METHOD = "::ToString";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			// Formatting is left to the enum conversion of the current raw word.
			return Faults.ToString();
		}
		
		/// <summary>
		/// Compare  MeanwellFlagsType values
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals (object obj)
		{
			const string THIS_METHOD = "::Equals";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			if (obj == null)
			{
				return false;
			}
			
			// The as operator gives null for unrelated types, so they compare unequal, while
			// derived instances are compared by their raw word.
			PowerModuleFaultsType newObj = obj as PowerModuleFaultsType;
			
			if (newObj == null)
			{
				return false;
			}
			
			return equals (this, newObj);
		}

        /// <summary>
        /// Compare  MeanwellFlagType values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool Equals(PowerModuleFaultsType value)
        {
            const string THIS_METHOD = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            if (value == null)
            {
                return false;
            }

            // The null check comes first, so only the raw-word comparison in equals decides the
            // result.
            return equals(this, value);
        }

		/// <summary>
		/// GetHashCode for a MeanwellFlagType
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode ()
		{
			const string THIS_METHOD = "::GetHashCode";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			// This agrees with equals because both use only the raw word; for example, a word of
			// 0x1000 hashes to 4096. The hash changes whenever a setter changes the flags.
			return FaultsRaw.GetHashCode();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// initializeProperties
		/// </summary>
		void initializeProperties()
		{
			const string THIS_METHOD = "::initializeProperties";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			flagsRaw = 0;
		}

		/// <summary>
		/// equals
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		bool equals(PowerModuleFaultsType a, PowerModuleFaultsType b)
		{
			const string THIS_METHOD = "::equals";
			
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + THIS_METHOD);
			
			// Both public Equals overloads reject null before calling this, so for them only the
			// final comparison of FaultsRaw matters.
			if (a == null && b == null)
			{
				return true;
			}

			else if (a == null || b == null)
			{
				return false;
			}
			
			else
			if (a.FaultsRaw != b.FaultsRaw)
			{
				return false;
			}
			
			return true;
		}
		#endregion
		
		#region Properties
		/// <summary>
		///	raw power module fault flags
		/// </summary>
		[XmlIgnore()]
		public UInt32  FaultsRaw
		{
			get
			{
				return this.flagsRaw;
			}
			
			set
			{
				this.flagsRaw = value;
			}
		}

		/// <summary>
		///	meanwell fault flags
		/// </summary>
		[XmlIgnore()]
		public PowerModuleFaultFlagsValueType Faults
		{
			get
			{
				// The cast reinterprets the bits without checking them, so any word gives an enum
				// value, even one with no named member.
				return (PowerModuleFaultFlagsValueType)this.flagsRaw;
			}
			
			set
			{
				this.flagsRaw = (uint)value;
			}
		}
		
		/// <summary>
		/// power off flag
		/// </summary>
		public Boolean PowerOff
		{
			get
			{
				// The getter tests the enum member while the setter uses a literal mask, so the
				// two must stay the same value for a stored flag to be read back.
				return ((this.Faults & PowerModuleFaultFlagsValueType.Power_Off) == PowerModuleFaultFlagsValueType.Power_Off);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x1;
				}
				else
				{
					// ~0x1U is 0xFFFFFFFE. The AND clears only bit 0 and keeps every other bit,
					// and the U suffix keeps the mask unsigned to match the UInt32 field.
					this.flagsRaw &= ~0x1U;
				}
			}
		}
		
		/// <summary>
		/// abnormal shutdown flag
		/// </summary>
		public Boolean AbnormalShutdown
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Abnormal_Shutdown) == PowerModuleFaultFlagsValueType.Abnormal_Shutdown);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x2;
				}
				else
				{
					this.flagsRaw &= ~0x2U;
				}
			}
		}

		/// <summary>
		/// reserved02 flag
		/// </summary>
		public Boolean Reserved02
		{
			get
			{
				// This bit has no meaning of its own here but can still be read and written, so it
				// survives a round trip.
				return ((this.Faults & PowerModuleFaultFlagsValueType.Reserved02) == PowerModuleFaultFlagsValueType.Reserved02);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x4;
				}
				else
				{
					this.flagsRaw &= ~0x4U;
				}
			}
		}

		/// <summary>
		/// charger device flag
		/// </summary>
		public Boolean ChargerDevice
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Charger_Device) == PowerModuleFaultFlagsValueType.Charger_Device);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x8;
					// Setting ChargerDevice clears ChargerCom through its setter. Called with
					// false, that setter only clears 0x10, so the calls do not loop. Example: 0x10
					// becomes 0x18, then 0x08.
					this.ChargerCom = false;
				}
				else
				{
					// Clearing this bit leaves the paired ChargerCom bit as it is.
					this.flagsRaw &= ~0x8U;
				}
			}
		}
		
		/// <summary>
		/// charger com flag
		/// </summary>
		public Boolean ChargerCom
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Charger_Com) == PowerModuleFaultFlagsValueType.Charger_Com);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x10;
					// This mirrors ChargerDevice: 0x08 becomes 0x18, then 0x10, so at most one
					// charger bit is left set by these setters.
					this.ChargerDevice = false;
				}
				else
				{
					this.flagsRaw &= ~0x10U;
				}
			}
		}
		
		/// <summary>
		/// battery monitor com flag
		/// </summary>
		public Boolean BatteryMonitorCom
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Battery_Monitor_Com) == PowerModuleFaultFlagsValueType.Battery_Monitor_Com);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x20;
					// Setting BatteryMonitorCom clears BatteryMonitorDevice. Example: 0x40 becomes
					// 0x60, then 0x20.
					this.BatteryMonitorDevice = false;
				}
				else
				{
					this.flagsRaw &= ~0x20U;
				}
			}
		}
		
		/// <summary>
		/// battery monitor device flag
		/// </summary>
		public Boolean BatteryMonitorDevice
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Battery_Monitor_Device) == PowerModuleFaultFlagsValueType.Battery_Monitor_Device);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x40;
					// Setting BatteryMonitorDevice clears BatteryMonitorCom. Example: 0x20 becomes
					// 0x60, then 0x40.
					this.BatteryMonitorCom = false;
				}
				else
				{
					this.flagsRaw &= ~0x40U;
				}
			}
		}
		
		/// <summary>
		/// reserved07 flag
		/// </summary>
		public Boolean Reserved07
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Reserved07) == PowerModuleFaultFlagsValueType.Reserved07);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x80;
				}
				else
				{
					this.flagsRaw &= ~0x80U;
				}
			}
		}

		/// <summary>
		/// reserved08 flag
		/// </summary>
		public Boolean Reserved08
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Reserved08) == PowerModuleFaultFlagsValueType.Reserved08);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x100;
				}
				else
				{
					this.flagsRaw &= ~0x100U;
				}
			}
		}

		/// <summary>
		/// remote off flag
		/// </summary>
		public Boolean RemoteOff
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Remote_Off) == PowerModuleFaultFlagsValueType.Remote_Off);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x200;
				}
				else
				{
					this.flagsRaw &= ~0x200U;
				}
			}
		}

		/// <summary>
		/// reserved10 flag
		/// </summary>
		public Boolean Reserved10
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Reserved10) == PowerModuleFaultFlagsValueType.Reserved10);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x400;
				}
				else
				{
					this.flagsRaw &= ~0x400U;
				}
			}
		}

		/// <summary>
		/// battery_used_up flag
		/// </summary>
		public Boolean BatteryUsedUp
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Battery_used_up) == PowerModuleFaultFlagsValueType.Battery_used_up);
			}
			
			set
			{
				if (value == true)
				{
					// BatteryUsedUp and BatteryLow are independent bits; setting one does not
					// clear the other.
					this.flagsRaw |= 0x800;
				}
				else
				{
					this.flagsRaw &= ~0x800U;
				}
			}
		}

		/// <summary>
		/// battery_low flag
		/// </summary>
		public Boolean BatteryLow
		{
			get
			{
				return ((this.Faults & PowerModuleFaultFlagsValueType.Battery_low) == PowerModuleFaultFlagsValueType.Battery_low);
			}
			
			set
			{
				if (value == true)
				{
					this.flagsRaw |= 0x1000;
				}
				else
				{
					this.flagsRaw &= ~0x1000U;
				}
			}
		}
		#endregion

		#region Private Data Members
		/// <summary>
		/// This name is prefixed to each method tag in the trace messages.
		/// </summary>
		const string			className = "PowerModuleFaultsType";
		/// <summary>
		/// This is the only store behind FaultsRaw, Faults and every Boolean flag. Bits above
		/// 0x1000 have no property of their own but are kept through the raw and enum views.
		/// </summary>
		UInt32					flagsRaw;
		#endregion
	}
}
