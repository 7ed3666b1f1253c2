/*
 * Startup discovery settings; When_device_list_is_empty is 0, the default value.
 */
namespace CommonControls.UserControls
{
    public enum StartupDiscoveryOptionsType
    {

        When_device_list_is_empty,
        Never,
        Always,
    }

}
