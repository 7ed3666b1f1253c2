/*
 * Exposes settable detail records for the MPB board, the PMB board and two APB boards, plus
 * methods to query status detail for all boards and to switch a named power output on or off.
 */
using CommonLibrary.BaseTypes;
using ObneVex.Protocol.Teensy.BaseClasses;
using MassNotificationLibrary.Devices;
using ObneVex.Protocol.NxtBoards.Commands;
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public interface INxtBoardControlledDevice
    {
        MpbBoardDetailsType MpbDetails { get; set; }
        PmbBoardDetailsType PmbDetails { get; set; }
        ApbBoardDetailsType Apb1Details { get; set; }
        ApbBoardDetailsType Apb2Details { get; set; }

        void QueryAllBoardsStatusDetail();
        void SetPowerOutput(SetNxtBoardPowerOutStateCommand.PowerOutIdParameterType outputId, bool newState);
    }
}
