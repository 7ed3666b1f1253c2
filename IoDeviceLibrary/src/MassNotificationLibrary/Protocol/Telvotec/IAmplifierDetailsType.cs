/*
 * Describes one amplifier's details: its number, signed attenuation, fault flags, mute state,
 * operational status and firmware version, which is held both as four bytes and as a string. The
 * interface also covers cloning, comparison, XML writing and Hashtable export.
 */
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML;
using MassNotificationLibrary.Protocol.Common;
using System;
using System.Runtime.InteropServices;
using System.Xml;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public interface IAmplifierDetailsType
    {
        #region Properties

        Byte AmplifierNumber { get; set; }
        SByte Attenuation { get; set; }
        AmplifierFaultFlagsValueType FaultDetail { get; set; }
        Byte FwVerBuild { get; set; }
        Byte FwVerMajor { get; set; }
        Byte FwVerMinor { get; set; }
        Byte FwVerRevision { get; set; }
        String FwVersion { get; set; }
        Byte MuteState { get; set; }
        OperationalStatusType Status { get; set; }

        #endregion

        #region Methods

        IAmplifierDetailsType Clone();
        Boolean Equals(IAmplifierDetailsType value);
        /// <summary>
        /// Any class meets Equals(Object), GetHashCode and ToString through its System.Object
        /// members, so these declarations do not by themselves force an override.
        /// </summary>
        Boolean Equals(Object obj);
        String FaultString();
        Int32 GetHashCode();
        String ToString();
        void WriteXml(XmlWriter writer);

        #endregion

        #region Methods

        System.Collections.Hashtable ToHashtable();

        #endregion
    }
}
