/*
 * Declares an empty class with only a parameterless constructor and no members.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    class ApbVersionResponseFilterItem
    {
        public ApbVersionResponseFilterItem()
        {

        }
    }
}
