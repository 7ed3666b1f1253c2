using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC
{
    using PanTiltLibrary.Protocol.AMC.Registers;
    using CommonLibrary;

    /// <summary>
    /// Encapsulates the response message of a ReadControlLoopStatus AMC command.
    /// </summary>
    [ComVisible(false)]
    public class DriveStatus
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages, so renaming it changes log text and nothing else.
        /// </summary>
        private const string className = "DriveStatus";

        /// <summary>
        /// Holds exactly seven words once any constructor has run, in the fixed order the typed
        /// properties below index into.
        /// </summary>
        private List<Word> registers;

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the list of the control loop status registers.
        /// </summary>
        /// 
        /// <remarks>
        /// List is returned as read-only.  List index represents status register index.
        /// </remarks>
        /// 
        /// <seealso cref="ReadOnlyCollection"/>
        public ReadOnlyCollection<Word> Registers
        {
            get
            {
                // Wraps the live list rather than copying it, so callers cannot add or remove
                // entries but do see later changes to the words inside.
                return this.registers.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the DriveBridgeStatus register.
        /// </summary>
        /// 
        /// <seealso cref="DriveBridgeStatus"/>
        public AMC.Registers.DriveBridgeStatus DriveBridgeStatus
        {
            // Returns null rather than throwing if slot 0 was replaced by a Word of a different
            // type through the collection constructor.
            get { return this.Registers[0] as AMC.Registers.DriveBridgeStatus; }
        }

        /// <summary>
        /// Gets the DriveProtectionStatus register.
        /// </summary>
        /// 
        /// <seealso cref="DriveProtectionStatus"/>
        public AMC.Registers.DriveProtectionStatus DriveProtectionStatus
        {
            get { return this.Registers[1] as AMC.Registers.DriveProtectionStatus; }
        }

        /// <summary>
        /// Gets the SystemProtectionStatus register.
        /// </summary>
        /// 
        /// <seealso cref="SystemProtectionStatus"/>
        public AMC.Registers.SystemProtectionStatus SystemProtectionStatus
        {
            get { return this.Registers[2] as AMC.Registers.SystemProtectionStatus; }
        }

        /// <summary>
        /// Gets the DriveSystemStatus1 register.
        /// </summary>
        /// 
        /// <seealso cref="DriveSystemStatus1"/>
        public AMC.Registers.DriveSystemStatus1 DriveSystemStatus1
        {
            get { return this.Registers[3] as AMC.Registers.DriveSystemStatus1; }
        }

        /// <summary>
        /// Gets the DriveSystemStatus2 register.
        /// </summary>
        /// 
        /// <seealso cref="DriveSystemStatus2"/>
        public AMC.Registers.DriveSystemStatus2 DriveSystemStatus2
        {
            get { return this.Registers[4] as AMC.Registers.DriveSystemStatus2; }
        }

        /// <summary>
        /// Gets the DriveSystemStatus3 register.
        /// </summary>
        /// 
        /// <seealso cref="DriveSystemStatus3"/>
        public AMC.Registers.DriveSystemStatus3 DriveSystemStatus3
        {
            get { return this.Registers[5] as AMC.Registers.DriveSystemStatus3; }
        }

        /// <summary>
        /// Gets the ActiveConfigurationStatus register.
        /// </summary>
        /// 
        /// <seealso cref="ActiveConfigurationStatus"/>
        public AMC.Registers.ActiveConfigurationStatus ActiveConfigurationStatus
        {
            get { return this.Registers[6] as AMC.Registers.ActiveConfigurationStatus; }
        }

        #endregion Class properties

        #region Construction, initialization, and disposal

        /// <summary>
        /// Constructs and instance.
        /// </summary>
        /// 
        /// <remarks>
        /// Initializes a collection a completely empty registers collection.
        /// </remarks>
        /// 
        /// <seealso cref="DriveBridgeStatus"/>
        /// <seealso cref="DriveProtectionStatus"/>
        /// <seealso cref="DriveSystemStatus1"/>
        /// <seealso cref="DriveSystemStatus2"/>
        /// <seealso cref="DriveSystemStatus3"/>
        /// <seealso cref="SystemProtectionStatus"/>
        /// <seealso cref="ActiveConfigurationStatus"/>
        public DriveStatus()
        {
            var methodName = "::DriveStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // Order of the Add calls fixes each register's index; the typed properties and the
            // byte decoder both rely on this exact order.
            this.registers = new List<Word>();
            // Seven status registers, one per typed property, so the list never grows past its
            // first allocation.
            this.registers.Capacity = 7;

            this.registers.Add(new AMC.Registers.DriveBridgeStatus());
            this.registers.Add(new AMC.Registers.DriveProtectionStatus());
            this.registers.Add(new AMC.Registers.SystemProtectionStatus());
            this.registers.Add(new AMC.Registers.DriveSystemStatus1());
            this.registers.Add(new AMC.Registers.DriveSystemStatus2());
            this.registers.Add(new AMC.Registers.DriveSystemStatus3());
            this.registers.Add(new AMC.Registers.ActiveConfigurationStatus());
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="registers">
        /// List of control loop status registers.
        /// </param>
        /// 
        /// <remarks>
        /// Initializes a complete AMC ReadControlParameters response message.
        /// </remarks>
        /// 
        /// <seealso cref="DriveBridgeStatus"/>
        /// <seealso cref="DriveProtectionStatus"/>
        /// <seealso cref="DriveSystemStatus1"/>
        /// <seealso cref="DriveSystemStatus2"/>
        /// <seealso cref="DriveSystemStatus3"/>
        /// <seealso cref="SystemProtectionStatus"/>
        /// <seealso cref="ActiveConfigurationStatus"/>
        public DriveStatus(ReadOnlyCollection<Word> registers)
            : this()
        {
            var methodName = "::DriveStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // Loops over this instance's seven slots, not the argument's count, so a shorter
            // collection throws ArgumentOutOfRangeException and a longer one has its extras
            // ignored.
            for (int i = 0; i < this.registers.Count; i++)
            {
                // A null entry keeps the blank register created by the default constructor,
                // letting callers replace only some slots.
                if (registers[i] == null)
                {
                    continue;
                }

                // Stores the caller's object itself, so later changes made through the caller's
                // reference show up here.
                this.registers[i] = registers[i];
            }
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="data">
        /// ReadControlParameters message.
        /// </param>
        /// <param name="index">
        /// 'data' start index.
        /// </param>
        /// <param name="dataLength">
        /// 'data' length.
        /// </param>
        /// 
        /// <remarks>
        /// Initializes a complete AMC ReadControlParameters response message.
        /// </remarks>
        /// 
        /// <seealso cref="DriveBridgeStatus"/>
        /// <seealso cref="DriveProtectionStatus"/>
        /// <seealso cref="DriveSystemStatus1"/>
        /// <seealso cref="DriveSystemStatus2"/>
        /// <seealso cref="DriveSystemStatus3"/>
        /// <seealso cref="SystemProtectionStatus"/>
        /// <seealso cref="ActiveConfigurationStatus"/>
        public DriveStatus(byte[] data, int index, int dataLength)
            : this()
        {
            var methodName = "::DriveStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // A null buffer leaves all seven registers at their default values instead of
            // throwing.
            if (data == null)
            {
                return;
            }

            // dataLength is compared against an absolute index into data, so it must be an end
            // position in the buffer, not a byte count counted from index.
            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": DriveBridgeStatus");
                return;
            }

            // Each register is two bytes, low byte first. Bytes 0x34 0x12 give 0x1234.
            this.DriveBridgeStatus.Value = (ushort)((data[index + 1] << 8) | data[index]);
            // Seven registers of two bytes each take 14 bytes. A short buffer stops at the first
            // register that does not fit and leaves the rest at their defaults.
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": DriveProtectionStatus");
                return;
            }

            this.DriveProtectionStatus.Value = (ushort)((data[index + 1] << 8) | data[index]);
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": SystemProtectionStatus");
                return;
            }

            this.SystemProtectionStatus.Value = (ushort)((data[index + 1] << 8) | data[index]);
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": DriveSystemStatus1");
                return;
            }

            this.DriveSystemStatus1.Value = (ushort)((data[index + 1] << 8) | data[index]);
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": DriveSystemStatus2");
                return;
            }

            this.DriveSystemStatus2.Value = (ushort)((data[index + 1] << 8) | data[index]);
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": DriveSystemStatus3");
                return;
            }

            this.DriveSystemStatus3.Value = (ushort)((data[index + 1] << 8) | data[index]);
            index += 2;

            if (dataLength < index + 2)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                    className + methodName + ": ActiveConfigurationStatus");
                return;
            }

            // The last register is filled only when all 14 bytes are present.
            this.ActiveConfigurationStatus.Value = (ushort)((data[index + 1] << 8) | data[index]);
        }

        #endregion Construction, initialization, and disposal
    }
}
