/*
 * Because unknown is -1, the default value 0 means Static.
 */
namespace CommonLibrary.Devices
{
    public enum AddressConfigurationType
    {
        unknown = -1,
        Static = 0,
        DHCP = 1
    }
}
