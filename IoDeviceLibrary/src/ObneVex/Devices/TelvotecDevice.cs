using System;
using System.Diagnostics;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary;
using MassNotificationLibrary.Protocol.Telvotec;
using AudioStreamerLibrary.Protocol.Barix;
using CommonLibrary.Devices;
using PanTiltLibrary.Devices;
using VideoStreamerLibrary.Devices;

namespace ObneVex.Devices
{
    /// <summary>
    /// Maintains information about each discovered TELVOTEC device.
    /// </summary>
    [XmlRoot("TelvotecRxDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDevice : TelvotecRxDevice
    {
        #region Construction

        /// <summary>
        /// Implement the parameterless constructor for serialization.
        /// </summary>
        public TelvotecDevice()
            : base()
        {
            // XmlSerializer needs a public parameterless constructor to create the object before
            // filling it. The class's XmlRoot makes the serialized root element
            // "TelvotecRxDevice", the base type's name.
            String title = TelvotecDevice.className + "::TelvotecRxDevice()";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize a TELVOTEC device of a specific model type.
        /// </summary>
        /// <param name="telvotecDeviceType">TELVOTEC communications device type.</param>
        public TelvotecDevice(TelvotecDeviceTypes telvotecDeviceType)
            : base(telvotecDeviceType)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(TelvotecDeviceTypes)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize by parsing a MikroTik DiscoveryResponse.
        /// </summary>
        /// <param name="mikroTikDiscoveryResponse">MikroTik discovery response.</param>
        public TelvotecDevice(RouterLibrary.Protocol.MikroTik.MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
            : base(mikroTikDiscoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(MikroTikDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize by parsing a Barix DiscoveryResponse.
        /// </summary>
        /// <param name="barixDiscoveryResponse">Barix discovery response.</param>
        public TelvotecDevice(BarixDiscoveryResponse barixDiscoveryResponse)
            : base(barixDiscoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(BarixDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize by parsing a Axis DiscoveryResponse.
        /// </summary>
        /// <param name="axisDiscoveryResponse">Axis discovery response.</param>
        public TelvotecDevice(VideoStreamerLibrary.Protocol.Axis.AxisDiscoveryResponse axisDiscoveryResponse)
            : base(axisDiscoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(AxisDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize by parsing a Lantronix DiscoveryResponse.
        /// </summary>
        /// <param name="lantronixDiscoveryResponse">Lantronix discovery response.</param>
        public TelvotecDevice(IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse)
            : base(lantronixDiscoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(LantronixDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize by parsing a Moxa TELVOTEC DiscoveryResponse.
        /// </summary>
        /// <param name="moxaDiscoveryResponse">Moxa TELVOTEC discovery response.</param>
        public TelvotecDevice(PanTiltLibrary.Protocol.Telvotec.MoxaDiscoveryResponse moxaDiscoveryResponse)
            : base(moxaDiscoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(MoxaDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }

        /// <summary>
        /// Initialize unknown device type from parsed discovery response.
        /// </summary>
        /// <param name="discoveryResponse">parsed discovery response.</param>
        public TelvotecDevice(CommonLibrary.Protocol.DiscoveryResponse discoveryResponse)
            : base(discoveryResponse)
        {
            String title = TelvotecDevice.className + "::TelvotecRxDevice(DiscoveryResponse)";

			// Overloads are chosen by the static type at compile time. A reply typed only as this
			// general DiscoveryResponse at the call site lands here whatever its runtime type, and
			// a warning is traced.
			Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceEventType.Warning, title + ": creating TELVOTEC from unknown discovery response.");
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="telvotec">TELVOTEC device to copy</param>
        public TelvotecDevice(TelvotecDevice telvotec)
            : base((ITelvotecBase)telvotec)
        {
            // The cast to ITelvotecBase selects the base constructor taking that interface.
            // Without it, the compiler picks among the base overloads using TelvotecDevice's own
            // type.
            String title = TelvotecDevice.className + "::TelvotecRxDevice(TelvotecDevice)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);
        }
        #endregion

        /// <summary>
        /// Initialize the properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            String title = TelvotecDevice.className + "::InitializeProperties";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            base.InitializeProperties();

            // This is set after base.InitializeProperties, so it stands even if the base assigns
            // the property. It uses the inherited className, while the XmlRoot name is the literal
            // "TelvotecRxDevice".
            this.ReadXmlEndElementName = TelvotecDevice.className;
        }
    }
}
