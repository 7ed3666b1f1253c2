/*
 * Sends the JSON command named "event" with params ["beamwidth", "wide"] or ["beamwidth",
 * "narrow"]. A CLI text for the same choice is built before the base constructor runs. The
 * device's reply is wrapped as a NullResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class BeamWidthCommand : TeensyCommand
    {
        private const string className = nameof(BeamWidthCommand);

        public BeamWidthCommandParameterType BeamWidth { get; private set; }

        /// <summary>
        /// getCommandString is static because it runs inside the base-constructor call, before
        /// BeamWidth is assigned.
        /// </summary>
        public BeamWidthCommand(BeamWidthCommandParameterType beamWidth)
            : base(getCommandString(beamWidth))
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            BeamWidth = beamWidth;
        }


        protected override string CommandName
        {
            get { return "event"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // Chooses by the enum's integer value: 0 gives "wide" and any other value gives
                // "narrow".
                return new List<string>() { "beamwidth", (int)BeamWidth == 0 ? "wide" : "narrow" };
            }
        }


        private static string getCommandString(BeamWidthCommandParameterType beamWidth)
        {
            const string mn = "::" + "getCommandString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            // Chooses by comparing against BEAMWIDTH_WIDE; every other value, including undefined
            // casts, gives the narrow text.
            if (beamWidth == BeamWidthCommandParameterType.BEAMWIDTH_WIDE)
                return "apb event beamwidth wide";
            else
                return "apb event beamwidth narrow";
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            return new NullResponse(responseMessage);
        }

    }
}
