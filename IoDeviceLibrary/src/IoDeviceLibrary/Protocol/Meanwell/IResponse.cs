/*
 * Wraps a device reply whose text starts with '#' and decodes its bytes into a
 * MeanwellInverterConfigurationType. The constructor checks the reply step by step, and at the
 * first failed check it traces a warning and leaves InverterConfiguration unset. After an
 * attempted decode it logs a hex dump of the data. WResponse builds on this class, so these checks
 * also run for its replies.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class IResponse : MeanwellResponse
    {
        const string
        className = "IResponse";

        /// <summary>
        /// Assigned only by constructors; stays unset when the reply is rejected or decoding
        /// throws.
        /// </summary>
        public MeanwellInverterConfigurationType
        InverterConfiguration
        {
            get;
            protected set;
        }

        public IResponse(
            IDeviceMessage response
            ) :
            base(response)
        {
            const string
            METHOD = "::IResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );
            
            // Each rejected case only traces a warning and returns normally, so callers must check
            // InverterConfiguration rather than catch an exception.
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
            else if (response.Message[0] != '#')
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                    className + METHOD + ": response.Message[0] != '#'"
                    );
            }
            else
            {
                try
                {
                    // Decodes the inherited Data buffer, not the message text.
                    InverterConfiguration = new MeanwellInverterConfigurationType(Data, false);
                }
                catch (Exception ex)
                {
                    // A decoding failure is logged and swallowed, so the hex dump below still
                    // runs.
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                        className + METHOD + ": " + ex.Message
                        );
                }

                string temp = string.Empty;
                // Renders DataLength bytes as space-separated hex, e.g. bytes 0x23 0x41 give "23
                // 41 ".
                for (int i = 0; i < DataLength; i++)
                {
                    temp += Data[i].ToString("X02") + " ";
                }
                Debugging.TRACE_EVENT(
                    TraceEventType.Critical, Debugging.DETAILED_LEVEL,
                    "IResponse: " + temp
                    );
            }
        }
    }
}
