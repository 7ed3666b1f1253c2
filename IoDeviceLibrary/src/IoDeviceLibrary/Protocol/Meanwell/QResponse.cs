/*
 * Reads a status reply into numeric properties: voltages, temperature, frequency, load and charge
 * percentages, plus a flags object. The base constructor first copies the reply and rejects it
 * unless it ends in a carriage return. Only after that are all properties reset to zero and the
 * text parsed. Parsing works on the Message of the argument rather than on the copy the base
 * built, splitting it at single spaces and reading each field by its fixed position. Problems in
 * the text never throw to the caller: they are traced as warnings and leave zeros, or whatever was
 * parsed before the failure.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Parses a status reply of space-separated fields that starts with '('.
    /// </summary>
    class QResponse : MeanwellResponse
    {
        const string
        className = "QResponse";

        /// <summary>
        /// This and the other values are set only by the constructor or a derived type. Each is 0
        /// when the reply was rejected or its own field did not parse.
        /// </summary>
        public double
        UtilityVoltage
        {
            get;
            protected set;
        }
        public double
        SolarVoltage
        {
            get;
            protected set;
        }
        public double
        BatteryVoltage
        {
            get;
            protected set;
        }
        public double
        InternalTemperature
        {
            get;
            protected set;
        }
        public double
        OutputFrequency
        {
            get;
            protected set;
        }
        public double
        OutputVoltage
        {
            get;
            protected set;
        }
        public uint
        LoadPercent
        {
            get;
            protected set;
        }
        public uint
        BatteryPercentFull
        {
            get;
            protected set;
        }
        public double
        DcBusVoltage
        {
            get;
            protected set;
        }
        /// <summary>
        /// Starts as an empty QFlagsType and is replaced only when the tenth field is present and
        /// non-empty.
        /// </summary>
        public QFlagsType
        Flags
        {
            get;
            protected set;
        }

        public QResponse(
            IDeviceMessage response
            ) :
            base(response)
        {
            const string
            METHOD = "::QResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // Everything is zeroed first, so a rejected or partly parsed reply leaves zeros rather
            // than stale values.
            UtilityVoltage = 0;
            SolarVoltage = 0;
            BatteryVoltage = 0;
            InternalTemperature = 0;
            OutputFrequency = 0;
            OutputVoltage = 0;
            LoadPercent = 0;
            DcBusVoltage = 0;
            BatteryPercentFull = 0;

            Flags = new QFlagsType();

            // Each rejected case below only traces a warning, so the object is still built, with
            // every value at zero.
            if (response == null)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                    className + METHOD + ": response == null"
                    );
            }
            else if (string.IsNullOrEmpty(response.Message))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                    className + METHOD + ": response.Message == null"
                    );
            }
            else if (response.Message[0] != '(')
            {
                // A reply whose text does not begin with '(' is not parsed at all, even when it
                // has the right number of fields.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                    className + METHOD + ": response.Message[0] != 'I'"
                    );
            }
            else
            {
                try
                {
                    // Expected field order: output voltage (after '('), solar, battery, battery
                    // percent, temperature, utility, frequency, DC bus, load percent, flags. A
                    // field that fails TryParse keeps 0. If there are fewer than ten fields, the
                    // resulting exception is caught and the values parsed so far are kept.
                    string[] responseFields = response.Message.Split(' ');
                    // Split(' ') keeps empty entries, so two spaces in a row give an empty field.
                    // That field fails TryParse and keeps its property at 0, and every later value
                    // moves one slot on.
                    int iField = 0;
                    double value = 0;

                    // For text starting "(230.0 13.1", the first field is "(230.0", so
                    // OutputVoltage becomes 230.0. A lone "(" leaves an empty string that fails to
                    // parse.
                    if (!string.IsNullOrEmpty(responseFields[iField]))
                    {
                        // Drops the leading '(' before parsing.
                        if (double.TryParse(responseFields[iField].Substring(1, responseFields[iField].Length - 1), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                            OutputVoltage = value;
                    }

                    iField++;
                    // Each number is read with the invariant culture, so '.' is the decimal point
                    // whatever the machine's locale; for example, "26.4" gives 26.4.
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        SolarVoltage = value;

                    iField++;
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        BatteryVoltage = value;

                    iField++;
                    // The cast truncates, so 87.9 becomes 87.
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        BatteryPercentFull = (uint)value;

                    iField++;
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        InternalTemperature = value;

                    iField++;
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        UtilityVoltage = value;

                    iField++;
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        OutputFrequency = value;

                    iField++;
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        DcBusVoltage = value;

                    iField++;
                    // As with BatteryPercentFull, the fraction is dropped, so a field of "45.6"
                    // stores 45.
                    if (double.TryParse(responseFields[iField], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        LoadPercent = (uint)value;

                    iField++;
                    // If the last field is eight flag characters followed by the two characters of
                    // the "\r" text, that ten-character field is cut back to its first eight.
                    if (!string.IsNullOrEmpty(responseFields[iField]))
                    {
                        // Removes the last two characters, which is the "\r" text that Message
                        // uses for the carriage return. A field shorter than two characters throws
                        // and is caught below.
                        string flags = responseFields[iField].Substring(0, responseFields[iField].Length - 2);
                        Flags = new QFlagsType(flags);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception's message is traced, at warning level, and construction
                    // then finishes normally.
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                        className + METHOD + ": " + ex.Message
                        );
                }
            }
        }
    }
}
