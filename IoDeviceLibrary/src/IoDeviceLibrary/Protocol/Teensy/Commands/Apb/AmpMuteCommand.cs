/*
 * Sends the JSON command named "amplifier" with params ["mute", "on"] when constructed with true,
 * or ["mute", "off"] when constructed with false. An empty string is passed to the base as the
 * command's CLI text. The reply is wrapped as a NullResponse, and TeensyCommand.CreateResponse
 * then checks its CRC.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class AmpMuteCommand : TeensyCommand
    {
        private const string className = "AmpMuteCOmmand";

        public bool AmpMute { get; private set; }

        public AmpMuteCommand(bool ampMute) : base("")
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            AmpMute = ampMute;
        }

        protected override string CommandName
        {
            get { return "amplifier"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // This list is built fresh on each read from AmpMute, which is set once in the
                // constructor. For example, new AmpMuteCommand(false) yields ["mute", "off"].
                return new List<string>() { "mute", AmpMute ? "on" : "off" };
            }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            return new NullResponse(responseMessage);
        }
    }
}
