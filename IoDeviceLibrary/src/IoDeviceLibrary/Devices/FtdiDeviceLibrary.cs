/*
 * Declares FTDI device contracts: a base device that lists attached devices as info nodes, tracks
 * a selection, opens a chosen node and saves its options. It also declares an I2C variant built on
 * MPSSE primitives and a DLP-IO20 variant with digital inputs and relays.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections.ObjectModel;

namespace IoDeviceLibrary.Devices
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IFtdiDevice : IDisposable, System.ComponentModel.INotifyPropertyChanged, IJsonSerializable
    {
        bool IsOpen { get; }
        ReadOnlyCollection<IFtdiDeviceInfoNode> DeviceList { get; }
        IFtdiDeviceInfoNode SelectedDevice { get; set; }
        int DeviceCount { get; set; }
        void Open(IFtdiDeviceInfoNode device);
        int IndexOf(IFtdiDeviceInfoNode device);
        void RefreshFtdiDevices();
        void PerformLoopbackTest();
        void LoadOptionSettings();
        void SaveOptionSettings();
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IFtdiDeviceI2c : IFtdiDevice
    {
        /// <summary>
        /// Each of these calls covers a single I2C bus step, so callers must order start, address,
        /// data and stop themselves; the interface enforces no order.
        /// </summary>
        void I2C_ConfigureMpsse();
        byte I2C_ReadByte(bool ack);
        byte[] I2C_Read2BytesWithAddr(byte Address);
        /// <summary>
        /// On the I2C bus, a 7-bit address is sent as one byte with the read/write flag in its
        /// lowest bit, and the addressed device answers with an acknowledge bit.
        /// </summary>
        void I2C_SendDeviceAddrAndCheckACK(byte Address, bool Read);
        void I2C_SendByteAndCheckACK(byte DataByteToSend);
        void I2C_SetStart();
        void I2C_SetStop();
        void I2C_SetLineStatesIdle();
        void I2C_GetGPIOValuesLow();
        void I2C_SetGPIOValuesHigh(byte ACbusDir, byte ACbusVal);
        void I2C_GetGPIOValuesHigh();
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IFtdiDeviceInfoNode
    {
        string Description { get; }
        uint Flags { get; }
        /// <summary>
        /// Holds the native handle for the listed device, alongside its identifying fields.
        /// </summary>
        IntPtr ftHandle { get; }
        uint ID { get; }
        uint LocId { get; }
        string SerialNumber { get; }
        FtdiDeviceTypes Type { get; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IFtdiDlpIo20 : IFtdiDevice
    {
        ReadOnlyCollection<IFtdiDeviceInfoNode> DlpIo20List { get; }
        bool ReadDigitalInput(int input);
        void SetRelayState(int relay, bool state);
    }
}
