/*
 * Sends the JSON command named "reset" with no params and wraps the reply as a NullResponse. It
 * declares no constructor, so it uses TeensyCommand's parameterless one.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

    internal class ResetCommand : TeensyCommand
    {

        protected override string CommandName
        {
            get { return "reset"; }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new NullResponse(responseMessage);

        }

    }
}
