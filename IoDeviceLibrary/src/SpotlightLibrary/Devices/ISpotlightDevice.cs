/*
 * Declares the spotlight device contract by combining the shared control, communications, XML and
 * JSON serialization, disposal and property-change interfaces, and adding a single
 * power-off-on-close flag.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Devices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// ComVisible(false) keeps this interface out of COM type libraries.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ISpotlightDevice : IControlInterfaceDevice, ICommunicationsDevice, IXmlSerializable, IDisposable,
        IJsonSerializable, INotifyPropertyChanged, IControlDevice, IControlStatistics
    {
        #region Properties

        /// <summary>
        /// Controller Power Off On Close 
        /// </summary>
        bool PowerOffOnClose { get; set; }
        #endregion
    }
}
