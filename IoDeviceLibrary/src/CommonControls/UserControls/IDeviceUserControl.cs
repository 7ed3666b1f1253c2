/*
 * Contracts for device controls. The base one holds a communications device. The configure variant
 * adds network identity fields, change-tracking flags and a cursor, with ApplyChanges and
 * UndoChanges to commit or revert edits.
 */
using CommonLibrary.Devices;
using System.Windows.Forms;

namespace CommonControls.UserControls
{
    public interface IDeviceUserControl : IUserControlBase
    {
        ICommunicationsDevice Device { get; set; }
    }

    public interface IDeviceUserControlConfigure : IDeviceUserControl
    {
        bool ChangesApplied { get; }
        bool ControlModified { get; }
        string DeviceName { get; set; }
        AddressConfigurationType DhcpConfiguration { get; set; }
        string GatewayIpAddress { get; set; }
        string IpAddress { get; set; }
        string MacAddress { get; set; }
        bool RemoveSelectedDeviceFromList { get; }
        string SubnetMask { get; set; }

        Cursor Cursor { get; set; }

        bool ApplyChanges();
        void UndoChanges();
    }
}
