using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Speech.Synthesis;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Utilities;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Protocol.Lantronix;
using IoDeviceLibrary.Devices;
using PanTiltLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using RouterLibrary.Devices;
using CommonLibrary.Devices;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Collections.Concurrent;

namespace ObneVex.Devices
{
    /// <summary>
    /// Description of TelvotecIoDevice.
    /// </summary>
    [XmlRoot("TelvotecIoDevice")]
    [ComVisible(false)]
    public class TelvotecIoDevice : TelvotecNetworkDevice, ITelvotecIoDevice
    {
        #region Constants
        /// <summary>
        /// Prefixed to every trace message from this class. InitializeProperties() also stores it
        /// as ReadXmlEndElementName, which is the same text as the XmlRoot name on the class.
        /// </summary>
        public const string className = "TelvotecIoDevice";
        /// <summary>
        /// Description that InitializeTelvotecDeviceType gives to TELVOTEC_IO units.
        /// </summary>
        public const string DEFAULT_TELVOTEC_IO_DEVICE_DESCRIPTION = "TELVOTEC I/O";
        /// <summary>
        /// Description that InitializeTelvotecDeviceType gives to Custom units.
        /// </summary>
        public const string DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION = "Custom TELVOTEC";       
        public const string DEFAULT_TELVOTEC_LANTRONIX_DEVICE_DESCRIPTION = "TELVOTEC Serial Port Server";
        #endregion Constants

        #region Private Members
        /// <summary>
        /// Set by UpdateConfiguration when the requested address differs from the router's current
        /// one. router_PropertyChanged clears it once the router drops, which triggers the close,
        /// adopt-new-address and reopen sequence. UpdateConfiguration also clears it when the
        /// request fails, and InitializeProperties() resets it on construction.
        /// </summary>
        private bool ipAddressUpdated;
        #endregion Private Members

        #region Public Properties

        [System.Xml.Serialization.XmlIgnore]
        public override bool IsConfigurable
        {
            get
            {
                // TELVOTEC_IO, TELVOTEC_360X and TELVOTEC_Streamer units are configurable whatever
                // parts they hold. A Custom unit is configurable only when its lead part (index 0)
                // is a Barix streamer, a MikroTik router or a Moxa device. For example, a Custom
                // unit whose first part is a serial port server reports false, even if a router
                // sits at index 1.
                if( ( TelvotecType == TelvotecDeviceTypes.TELVOTEC_IO ) ||
                    ( TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ) ||
                    ( TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer ) )
                {
                    return true;
                }
                else
                {
                    // GetDevice(0) is the same lead-part lookup used by the property-changed
                    // handlers and UpdateConfigureConnections, so reordering parts with
                    // SetDeviceIndex can change this answer.
                    ICommunicationsDevice device0 = GetDevice(0);

                    if( ( TelvotecType == TelvotecDeviceTypes.Custom ) && 
                        ( ( device0 is BarixStreamingDevice ) || 
                          ( device0 is MikroTikRouterDevice ) ||
                          ( device0 is MoxaDevice ) ) )
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override bool HasPowerControl
        {
            get
            {
                // Power control follows the router's AC-unit flag. It applies to TELVOTEC_RX
                // units, and to Custom units whose first part is any IRouterDevice; every other
                // type reports false.
                if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
                {
                    return Router.IsAcUnit;
                }
                else if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    ICommunicationsDevice device = GetDevice(0);

                    if( device is IRouterDevice )
                    {
                        return Router.IsAcUnit;
                    }
                }

                return false;
            }
        } // HasPowerControl

        /// <summary>
        /// The MikroTik part. Only AddDevice and RemoveDevice change it, and they also keep
        /// HasRouter and deviceList in step with it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MikroTikRouterDevice Router
        {
            get;
            private set;
        } // Router
        
        /// <summary>
        /// Turns true in AddDevice(MikroTik_Router). It turns false in RemoveDevice and in the
        /// resets done by ReadXml, FromHashtable and InitializeTelvotecDeviceType. ReadXml relies
        /// on that reset to tell which parts the restore brought back.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool HasRouter
        {
            get;
            private set; 
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool RouterConnected
        {
            get
            {
                // True only when a router exists and its state is exactly Connected; a router
                // still Connecting counts as not connected. UpdateConfiguration uses this as its
                // guard before sending anything.
                if( Router == null ||
                    Router.ConnectionState != ConnectionStateType.Connected )
                {
                    return false;
                } // else connected
                return true;
            } // get
        } // RouterConnected

        [System.Xml.Serialization.XmlIgnore]
        public int RouterControlPort
        {
            get
            {
                // Pass-through to the router's control port. Reading with no router gives 0, and a
                // write with no router is dropped. Because AddDevice(MikroTik_Router) always
                // builds a fresh router, a port written before a router exists, or before it is
                // replaced, is not kept.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.RemotePort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.RemotePort = value;
                }
            } // set
        } // RouterControlPort

        [System.Xml.Serialization.XmlIgnore]
        public int RouterFtpPort
        {
            get
            {
                // Same pass-through rule as the control port, applied to the router's FTP port: 0
                // when there is no router, and writes are ignored then.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.FtpPort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.FtpPort = value;
                }
            } // set
        } // RouterFtpPort
        
        [System.Xml.Serialization.XmlIgnore]
        public int RouterSshPort
        {
            get
            {
                // Router SSH port; reads 0 and ignores writes while no router exists.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.SshPort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.SshPort = value;
                }
            } // set
        } // RouterSshPort
        
        [System.Xml.Serialization.XmlIgnore]
        public int RouterTelnetPort
        {
            get
            {
                // Router Telnet port; reads 0 and ignores writes while no router exists.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.TelnetPort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.TelnetPort = value;
                }
            } // set
        } // RouterTelnetPort
        
        [System.Xml.Serialization.XmlIgnore]
        public int RouterWinboxPort
        {
            get
            {
                // Router Winbox port; reads 0 and ignores writes while no router exists.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.WinboxPort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.WinboxPort = value;
                }
            } // set
        } // RouterWinboxPort
        
        [System.Xml.Serialization.XmlIgnore]
        public int RouterWebPagePort
        {
            get
            {
                // Router web page port; reads 0 and ignores writes while no router exists.
                if (Router == null)
                {
                    return 0;
                }
                else
                {
                    return Router.WebPagePort;
                }
            } // get
            set
            {
                if (Router != null)
                {
                    Router.WebPagePort = value;
                }
            } // set
        } // RouterWebPagePort
        
        /// <summary>
        /// The Lantronix part. Only AddDevice and RemoveDevice set it, replacing or disposing any
        /// earlier instance.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public LantronixTelnetDevice SerialPortServer
        {
            get;
            private set;
        } // SerialPortServer

        [System.Xml.Serialization.XmlIgnore]
        public bool HasSerialPortServer
        {
            get;
            private set;
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool SerialPortServerConnected
        {
            get
            {
                // Needs the server to be Connected and, on a unit that has a router, the router to
                // be Connected as well. For example, a connected server behind a router that is
                // still Connecting gives false.
                if( SerialPortServer == null ||
                    SerialPortServer.ConnectionState != ConnectionStateType.Connected )
                {
                    return false;
                } // else not connected
                if ( HasRouter )
                {
                    if( Router == null ||
                        Router.ConnectionState != ConnectionStateType.Connected )
                    {
                        return false;
                    } // else not connected
                }
                return true;
            } // get
        } // SerialPortServerConnected

        [System.Xml.Serialization.XmlIgnore]
        public int SerialPortServerControlPort
        {
            get
            {
                // Pass-through to the serial port server's control port: 0 with no server, and
                // writes are dropped then.
                if (SerialPortServer == null)
                {
                    return 0;
                }
                else
                {
                    return SerialPortServer.RemotePort;
                }
            } // get
            set
            {
                if (SerialPortServer != null)
                {
                    SerialPortServer.RemotePort = value;
                }
            } // set
        } // SerialPortServerControlPort

        [System.Xml.Serialization.XmlIgnore]
        public int SerialPortServerWebAppPort
        {
            get
            {
                // Pass-through to the serial port server's web page port, with the same
                // 0-and-ignore rule when no server exists.
                if (SerialPortServer == null)
                {
                    return 0;
                }
                else
                {
                    return SerialPortServer.WebPagePort;
                }
            } // get
            set
            {
                if (SerialPortServer != null)
                {
                    SerialPortServer.WebPagePort = value;
                }
            } // set
        } // SerialPortServerWebAppPort

        /// <summary>
        /// Holds either a BarionetIoNetworkDevice or a WebRelayNetworkDevice built by AddDevice.
        /// Both go in this one slot, so a unit has at most one I/O device.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IBarionetIoDevice IoDevice
        {
            get;
            private set;
        } // BarionetIoDevice

        [System.Xml.Serialization.XmlIgnore]
        public IBarionetIoNetworkDevice BarionetIoNetworkDevice
        {
            get
            {
                // The `as` cast gives null when there is no I/O device, or when the held device
                // does not implement IBarionetIoNetworkDevice. The I/O port properties and the I/O
                // address copies go through this view.
                return IoDevice as IBarionetIoNetworkDevice;
            }
        } // BarionetIoNetworkDevice

        [System.Xml.Serialization.XmlIgnore]
        public bool HasIoDevice
        {
            get;
            private set; 
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IoDeviceConnected
        {
            get
            {
                // Same rule as SerialPortServerConnected: the I/O device must be Connected and,
                // when the unit has a router, so must the router.
                if( IoDevice == null ||
                    IoDevice.ConnectionState != ConnectionStateType.Connected )
                {
                    return false;
                } // else not connected
                if ( HasRouter )
                {
                    if( Router == null ||
                        Router.ConnectionState != ConnectionStateType.Connected )
                    {
                        return false;
                    } // else not connected
                }
                return true;
            } // get
        } // IoDeviceConnected

        [System.Xml.Serialization.XmlIgnore]
        public int IoDeviceControlPort
        {
            get
            {
                // Uses the network view, so an I/O device without IBarionetIoNetworkDevice reads 0
                // and ignores writes, exactly as if there were none. The Barix branch of Equals
                // compares discovery ports against this value.
                if( BarionetIoNetworkDevice == null )
                {
                    return 0;
                }
                else
                {
                    return BarionetIoNetworkDevice.RemotePort;
                }
            } // get
            set
            {
                if( BarionetIoNetworkDevice != null )
                {
                    BarionetIoNetworkDevice.RemotePort = value;
                }
            } // set
        } // IoDeviceControlPort

        [System.Xml.Serialization.XmlIgnore]
        public int IoDeviceWebAppPort
        {
            get
            {
                // Web page port of the I/O device through the same network view; 0 when that view
                // is null.
                if( BarionetIoNetworkDevice == null )
                {
                    return 0;
                }
                else
                {
                    return BarionetIoNetworkDevice.WebPagePort;
                }
            } // get
            set
            {
                if( BarionetIoNetworkDevice != null )
                {
                    BarionetIoNetworkDevice.WebPagePort = value;
                }
            } // set
        } // IoDeviceWebAppPort
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        public TelvotecIoDevice()
        {
            String MethodBaseName = "::TelvotecIoDevice()";
            // Every constructor traces its entry with the class name and its own signature.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // The default constructor builds a TELVOTEC_IO. The type is set before the settings
            // are loaded.
            CreateTelvotecDeviceType(TelvotecDeviceTypes.TELVOTEC_IO);
            // Copies the global reconnect settings onto the unit. Any parts already in deviceList
            // also reload their own settings and have their self-reconnect turned off.
            LoadOptionSettings();
        } // TelvotecIoDevice

        public TelvotecIoDevice(TelvotecDeviceTypes telvotecDeviceType)
            : base(telvotecDeviceType)
        {
            // The type goes to the base constructor and this class does not call
            // CreateTelvotecDeviceType here. No part is added in this constructor, so the unit
            // only gets parts through later AddDevice calls or a restore.
            String MethodBaseName = "::TelvotecIoDevice(TelvotecDeviceTypes)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            LoadOptionSettings();
        } // TelvotecIoDevice
        
        public TelvotecIoDevice(TelvotecDeviceTypes telvotecDeviceType, IDiscoveryResponse discoveryResponse)
            : base(telvotecDeviceType)
        {
            String MethodBaseName = "::TelvotecIoDevice(TelvotecDeviceTypes, IDiscoveryResponse)";
            // The type comes from the base constructor rather than from the response. The
            // dispatcher below adds the part matching the response's runtime kind. A null or
            // unrecognised response fails the `is` tests there and ends in NotSupportedException.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // everything else is done in this function.
            telvotecFromDiscovery(discoveryResponse);
        } // TelvotecIoDevice

        /// <summary>
        /// Constructs an TELVOTEC-IO device from a MikroTikDiscoveryResponse
        /// </summary>
        /// <param name="mikroTikDiscoveryResponse"></param>
        public TelvotecIoDevice(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            String MethodBaseName = "::TelvotecIoDevice(MikroTikDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Rejected before GetTelvotecDeviceType reads the response, so a null response never
            // reaches the type lookup or the part creation.
            if( mikroTikDiscoveryResponse == null )
            {
                throw new ArgumentNullException();
            } // else fall through
            
            // The type is set from the response before telvotecFromDiscovery adds the matching
            // child device.
            CreateTelvotecDeviceType(GetTelvotecDeviceType(mikroTikDiscoveryResponse));
                        
            // everything else is done in this function.
            telvotecFromDiscovery(mikroTikDiscoveryResponse);
        } // TelvotecIoDevice
        
        /// <summary>
        /// Constructs an TELVOTEC-IO device from a BarixDiscoveryResponse
        /// </summary>
        /// <param name="barixDiscoveryResponse"></param>
        public TelvotecIoDevice(BarixDiscoveryResponse barixDiscoveryResponse)
        {
            String MethodBaseName = "::TelvotecIoDevice(BarixDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Null responses are rejected before the type lookup, as in the router overload.
            if( barixDiscoveryResponse == null )
            {
                throw new ArgumentNullException();
            } // else fall through
            
            CreateTelvotecDeviceType(GetTelvotecDeviceType(barixDiscoveryResponse));
            
            // everything else is done in this function.
            telvotecFromDiscovery(barixDiscoveryResponse);
        } // TelvotecIoDevice
        
        /// <summary>
        /// Constructs an TELVOTEC-IO device from a LantronixDiscoveryResponse
        /// </summary>
        /// <param name="lantronixDiscoveryResponse"></param>
        public TelvotecIoDevice(IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse)
        {
            String MethodBaseName = "::TelvotecIoDevice(LantronixDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Null responses are rejected before the type lookup, as in the router overload.
            if (lantronixDiscoveryResponse == null)
            {
                throw new ArgumentNullException();
            } // else fall through

            // The type is derived from the Lantronix response, then telvotecFromDiscovery adds the
            // serial port server part and copies the response's identity onto it.
            CreateTelvotecDeviceType(GetTelvotecDeviceType(lantronixDiscoveryResponse));
                        
            // everything else is done here.
            telvotecFromDiscovery(lantronixDiscoveryResponse);
        } // TelvotecIoDevice
        
        public TelvotecIoDevice(IDiscoveryResponse discoveryResponse)
        {
            String MethodBaseName = "::TelvotecIoDevice(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // Chooses the same path as the typed constructors, based on the response's runtime
            // type; the first matching test wins. Unlike those constructors there is no
            // ArgumentNullException: a null response falls through every `is` test to
            // NotSupportedException.
            if( discoveryResponse is MikroTikDiscoveryResponse )
            {
                MikroTikDiscoveryResponse response = discoveryResponse as MikroTikDiscoveryResponse;
                CreateTelvotecDeviceType(GetTelvotecDeviceType(response));
                telvotecFromDiscovery(response);
            }
            else if( discoveryResponse is BarixDiscoveryResponse )
            {
                BarixDiscoveryResponse response = discoveryResponse as BarixDiscoveryResponse;
                CreateTelvotecDeviceType(GetTelvotecDeviceType(response));
                telvotecFromDiscovery(response);
            }
            else if( discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse )
            {
                IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse response = discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse;
                CreateTelvotecDeviceType(GetTelvotecDeviceType(response));
                telvotecFromDiscovery(response);
            }
            else
            {
                throw new System.NotSupportedException();
            }
        } // TelvotecIoDevice
        
        public TelvotecIoDevice(CommonLibrary.Protocol.DiscoveryResponse discoveryResponse)
        {
            String MethodBaseName = "::TelvotecIoDevice(DiscoveryResponse)";
            // Fallback for a plain discovery response. No part is created, so Router,
            // SerialPortServer and IoDevice stay null, the Has flags stay false, and every
            // pass-through port reads 0. Only the unit's own address, MAC, name and control port
            // are copied.
            Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004,
                                  className + MethodBaseName +
                                  ": creating TELVOTEC from unknown discovery response.");
                        
            CreateTelvotecDeviceType(GetTelvotecDeviceType(discoveryResponse));
            
            // Runs after the type is set and before the address fields are copied, so the copied
            // address is what remains on the unit.
            LoadOptionSettings();
            
            RemoteIpAddress = discoveryResponse.IpAddress;
            MacAddress      = discoveryResponse.MacAddress;
            DeviceName      = discoveryResponse.DeviceName;
            RemotePort      = discoveryResponse.ControlPort;
        } // TelvotecIoDevice

        /// <summary>
        /// Constructor that creates TelvotecIoDevice from ITelvotecDevice
        /// Overridden by derived classes
        /// </summary>
        /// <param name="telvotec"></param>
        public TelvotecIoDevice(ITelvotecDevice telvotec)
            : base(telvotec)
        {
            String MethodBaseName = "::TelvotecIoDevice(ITelvotecDevice)";
            // Copy constructor. The type is recreated from the source, the option settings are
            // loaded, and new parts are built and filled from the source's parts. No part instance
            // is shared with the source.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // create the telvotec device type
            CreateTelvotecDeviceType(telvotec.TelvotecType);

            LoadOptionSettings();

            // For a Custom source, AddDevice builds a new router, serial server or Barionet for
            // each part the source holds. The source's I/O device is always rebuilt as a
            // Barix_Barionet, even when it was a WebRelay. For other types no part is added here,
            // so the copy blocks below run only if a part already exists, as the Has flags show.
            if( telvotec is ITelvotecIoDevice )
            {
                ITelvotecIoDevice realTelvotec = (telvotec as ITelvotecIoDevice);
                if( TelvotecType == TelvotecDeviceTypes.Custom )
                {
                    if (realTelvotec.Router != null)
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                    }
                    if (realTelvotec.SerialPortServer != null)
                    {
                        AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                    }
                    if (realTelvotec.IoDevice != null)
                    {
                        AddDevice(DeviceTypes.Barix_Barionet);
                    }
                }

                if ( HasIoDevice )
                {
                    IBarionetIoNetworkDevice realIoDevice = realTelvotec.IoDevice as IBarionetIoNetworkDevice;
                    if( BarionetIoNetworkDevice != null && realIoDevice != null )
                    {
                        BarionetIoNetworkDevice.RemoteIpAddress  = realIoDevice.RemoteIpAddress;
                        BarionetIoNetworkDevice.RemotePort       = realIoDevice.RemotePort;
                        BarionetIoNetworkDevice.MacAddress       = realIoDevice.MacAddress;
                        BarionetIoNetworkDevice.DeviceName       = realIoDevice.DeviceName;
                        BarionetIoNetworkDevice.DeviceDescription= realIoDevice.DeviceDescription;
                        BarionetIoNetworkDevice.WebPagePort      = realIoDevice.WebPagePort;
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004,
                            className + MethodBaseName +
                            ": BarionetIoNetworkDevice == null || ioDevice == null");
                    }
                }
                
                if (HasRouter)
                {
                    // Copies identity and ports part by part, so the new router answers at the
                    // same address, control port and web page port as the source's router.
                    Router.RemoteIpAddress   = realTelvotec.Router.RemoteIpAddress;
                    Router.RemotePort        = realTelvotec.Router.RemotePort;
                    Router.MacAddress        = realTelvotec.Router.MacAddress;
                    Router.DeviceName        = realTelvotec.Router.DeviceName;
                    Router.DeviceDescription = realTelvotec.Router.DeviceDescription;
                    Router.WebPagePort       = realTelvotec.Router.WebPagePort;
                }
                if (HasSerialPortServer)
                {
                    SerialPortServer.RemoteIpAddress   = realTelvotec.SerialPortServer.RemoteIpAddress;
                    SerialPortServer.RemotePort        = realTelvotec.SerialPortServer.RemotePort;
                    SerialPortServer.MacAddress        = realTelvotec.SerialPortServer.MacAddress;
                    SerialPortServer.DeviceName        = realTelvotec.SerialPortServer.DeviceName;
                    SerialPortServer.DeviceDescription = realTelvotec.SerialPortServer.DeviceDescription;
                    SerialPortServer.WebPagePort       = realTelvotec.SerialPortServer.WebPagePort;
                }
            }
            else if( telvotec is ITelvotecRxDevice )
            {
                // An RX source offers only a router and a serial port server, so no I/O device is
                // created or copied on this path.
                ITelvotecRxDevice realTelvotec = (telvotec as ITelvotecRxDevice);
                if( TelvotecType == TelvotecDeviceTypes.Custom )
                {
                    if (realTelvotec.Router != null)
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                    }
                    if (realTelvotec.SerialPortServer != null)
                    {
                        AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                    }
                }

                if (HasRouter)
                {
                    Router.RemoteIpAddress = realTelvotec.Router.RemoteIpAddress;
                    Router.RemotePort = realTelvotec.Router.RemotePort;
                    Router.MacAddress = realTelvotec.Router.MacAddress;
                    Router.DeviceName = realTelvotec.Router.DeviceName;
                    Router.DeviceDescription = realTelvotec.Router.DeviceDescription;
                    Router.WebPagePort = realTelvotec.Router.WebPagePort;
                }
                if (HasSerialPortServer)
                {
                    SerialPortServer.RemoteIpAddress = realTelvotec.SerialPortServer.RemoteIpAddress;
                    SerialPortServer.RemotePort = realTelvotec.SerialPortServer.RemotePort;
                    SerialPortServer.MacAddress = realTelvotec.SerialPortServer.MacAddress;
                    SerialPortServer.DeviceName = realTelvotec.SerialPortServer.DeviceName;
                    SerialPortServer.DeviceDescription = realTelvotec.SerialPortServer.DeviceDescription;
                    SerialPortServer.WebPagePort = realTelvotec.SerialPortServer.WebPagePort;
                }
            }
            else if( telvotec is ITelvotecMnsDevice )
            {
                // An MNS source offers only a router; no serial port server or I/O device is
                // created on this path.
                ITelvotecMnsDevice realTelvotec = (telvotec as ITelvotecMnsDevice);
                if( TelvotecType == TelvotecDeviceTypes.Custom )
                {
                    if (realTelvotec.Router != null)
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                    }
                }

                if (HasRouter)
                {
                    Router.RemoteIpAddress = realTelvotec.Router.RemoteIpAddress;
                    Router.RemotePort = realTelvotec.Router.RemotePort;
                    Router.MacAddress = realTelvotec.Router.MacAddress;
                    Router.DeviceName = realTelvotec.Router.DeviceName;
                    Router.DeviceDescription = realTelvotec.Router.DeviceDescription;
                    Router.WebPagePort = realTelvotec.Router.WebPagePort;
                }
            }

            // parent properties
            RemoteIpAddress   = telvotec.RemoteIpAddress;
            // The unit's own fields are copied after the parts. AddDevice above therefore seeded
            // each new part with the unit's address from before this copy, and the part blocks
            // then replaced it with the source part's values.
            MacAddress        = telvotec.MacAddress;
            DeviceName        = telvotec.DeviceName;
            RemotePort        = telvotec.RemotePort;
        } // TelvotecIoDevice
        #endregion Constructors

        #region Public Methods
        public override void AddDevice(DeviceTypes deviceType)
        {
            String MethodBaseName = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // The base runs first for every type, including the ones this switch does not handle.
            // In each case below the old part of that kind is removed from deviceList and disposed
            // before a new one is built, so a unit never holds two routers, two serial servers or
            // two I/O devices.
            base.AddDevice(deviceType);

            switch (deviceType)
            {
                case DeviceTypes.Barix_Barionet:
                    // Replacing rather than reusing means listeners on the old I/O device stop
                    // hearing from it. Settings written to the old one, such as ports, are lost
                    // unless written again.
                    if (IoDevice != null)
                    {
                        deviceList.Remove(IoDevice);
                        IoDevice.Dispose();
                        IoDevice = null;
                    }
                    // When nothing else is in deviceList, the first part added lands at index 0
                    // and becomes the lead part for the handlers and for
                    // UpdateConfigureConnections, unless SetDeviceIndex moves it.
                    IoDevice = new BarionetIoNetworkDevice();
                    IoDevice.Parent = this;
                    // The new part starts at the unit's current address, and its own statistics
                    // timer interval is set to zero. The unit's combined figures come from the
                    // DataStats events handled in ioDevice_PropertyChanged.
                    if (BarionetIoNetworkDevice != null)
                    {
                        BarionetIoNetworkDevice.RemoteIpAddress = RemoteIpAddress;
                        BarionetIoNetworkDevice.DataStatsTimerInterval = 0d;
                    }
                    // Property changes go to this class's I/O handler. Timeouts and sent or
                    // received messages go to the shared handlers used by every part.
                    IoDevice.PropertyChanged += ioDevice_PropertyChanged;
                    IoDevice.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    IoDevice.MessageReceived += EventHandlerMessageReceived;
                    IoDevice.MessageSent += EventHandlerMessageSent;

                    deviceList.Add(IoDevice);

                    // DeviceList is raised before HasIoDevice becomes true, so a listener reacting
                    // to the DeviceList change still sees the old flag value.
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    HasIoDevice = true;
                    break;
                // A WebRelay takes the same IoDevice slot as a Barionet: adding one disposes the
                // other, and both set HasIoDevice.
                case DeviceTypes.WebRelay:
                    if (IoDevice != null)
                    {
                        deviceList.Remove(IoDevice);
                        IoDevice.Dispose();
                        IoDevice = null;
                    }
                    IoDevice = new WebRelayNetworkDevice();
                    IoDevice.Parent = this;
                    // The address and stats interval are set only through the
                    // IBarionetIoNetworkDevice view. If the WebRelay does not implement it, the
                    // new part keeps its own defaults for both.
                    if (BarionetIoNetworkDevice != null)
                    {
                        BarionetIoNetworkDevice.RemoteIpAddress = RemoteIpAddress;
                        BarionetIoNetworkDevice.DataStatsTimerInterval = 0d;
                    }
                    IoDevice.PropertyChanged += ioDevice_PropertyChanged;
                    IoDevice.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    IoDevice.MessageReceived += EventHandlerMessageReceived;
                    IoDevice.MessageSent += EventHandlerMessageSent;

                    deviceList.Add(IoDevice);

                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    HasIoDevice = true;
                    break;
                case DeviceTypes.MikroTik_Router:
                    if (Router != null)
                    {
                        deviceList.Remove(Router);
                        Router.Dispose();
                        Router = null;
                    }
                    // The new router starts at the unit's current address; discovery and copy code
                    // overwrite this afterwards.
                    Router = new MikroTikRouterDevice();
                    Router.Parent = this;
                    Router.RemoteIpAddress = RemoteIpAddress;
                    // Router property changes feed router_PropertyChanged, which can make the unit
                    // follow the router's connection, power, MAC address and name.
                    Router.PropertyChanged += router_PropertyChanged;
                    Router.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    Router.MessageReceived += EventHandlerMessageReceived;
                    Router.MessageSent += EventHandlerMessageSent;
                    Router.DataStatsTimerInterval = 0d;

                    deviceList.Add(Router);

                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    HasRouter = true;
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    if (SerialPortServer != null)
                    {
                        deviceList.Remove(SerialPortServer);
                        SerialPortServer.Dispose();
                        SerialPortServer = null;
                    }
                    // The serial server subscribes only to property changes and communication
                    // timeouts. Its sent and received messages are not routed to the shared
                    // message handlers here.
                    SerialPortServer = new LantronixTelnetDevice();
                    SerialPortServer.Parent = this;
                    SerialPortServer.RemoteIpAddress = RemoteIpAddress;
                    SerialPortServer.PropertyChanged += serialPortServer_PropertyChanged;
                    SerialPortServer.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    SerialPortServer.DataStatsTimerInterval = 0d;

                    deviceList.Add(SerialPortServer);

                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    HasSerialPortServer = true;
                    break;
                default:
                    // Unhandled types only trace a warning. base.AddDevice has already run for
                    // them, and none of the Has flags change.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                    break;
            } // deviceType
        } // AddDevice
        
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            String MethodBaseName = "::RemoveDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // With no device list there is nothing to detach, so the call only traces a warning
            // and returns.
            if( deviceList == null )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                return;
            }

            switch (deviceType)
            {
                case DeviceTypes.Barix_Barionet:
                    // Barix_Barionet clears whatever IoDevice holds, WebRelay included; there is
                    // no separate WebRelay case, so RemoveDevice(WebRelay) only traces. DeviceList
                    // is raised only when something was removed.
                    if (IoDevice != null)
                    {
                        deviceList.Remove(IoDevice);
                        IoDevice.Dispose();
                        IoDevice = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    // The flag is cleared even when no part was held. The ReadXml and
                    // FromHashtable pruning leans on this when it calls RemoveDevice for parts
                    // that may already be gone.
                    HasIoDevice = false;
                    break;
                case DeviceTypes.MikroTik_Router:
                    if (Router != null)
                    {
                        deviceList.Remove(Router);
                        Router.Dispose();
                        Router = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    // Same pattern for the router: it is detached, disposed and nulled, then
                    // HasRouter is cleared unconditionally.
                    HasRouter = false;
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    if (SerialPortServer != null)
                    {
                        deviceList.Remove(SerialPortServer);
                        SerialPortServer.Dispose();
                        SerialPortServer = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    // Same pattern for the serial port server.
                    HasSerialPortServer = false;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                    break;
            } // deviceType
        } // RemoveDevice
        
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            String MethodBaseName = "::SetDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            if( deviceList == null )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                return;
            }

            // Stays null when the unit has no part of the requested kind; that case is caught
            // after the switch.
            ICommunicationsDevice commDevice = null;
            
            switch (deviceType)
            {
                case DeviceTypes.Barix_Barionet:
                    {
                        commDevice = IoDevice;
                    }
                    break;
                case DeviceTypes.MikroTik_Router:
                    {
                        commDevice = Router;
                    }
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    {
                        commDevice = SerialPortServer;
                    }
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                    // Unknown kinds return at once without touching the list.
                    return;
            } // deviceType
            
            // Moving a part the unit does not hold only traces a warning; the list is left
            // unchanged.
            if( commDevice == null )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName);
                return;
            } // else commDevice != null
            
            // The index is applied after removal. For example, with [router, Barionet, serial
            // server], SetDeviceIndex(Lantronix_Serial_Port_Server, 0) first leaves [router,
            // Barionet], then gives [serial server, router, Barionet]. The serial server then
            // leads the unit.
            deviceList.Remove(commDevice);
            deviceList.Insert(index, commDevice);

            HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
        } // SetDeviceIndex

        public override void LoadOptionSettings()
        {
            String MethodBaseName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // Global settings from DataManager decide whether the unit itself reconnects after a
            // lost link and how long it waits first.
            ReconnectLostConnection = DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = DataManager.Instance.SettingReconnectLostConnectionDelay;

            // Returns after the unit-level settings when no list exists, so per-part settings are
            // applied only once parts can be present.
            if (deviceList == null)
            {
                return;
            } // else deviceList != null

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // For Custom units, each part's address, control port and, for Barix streamers,
                // RTP port are captured before the part reloads its settings and written back
                // afterwards. This lets per-part addresses survive the reload.
                foreach (INetworkDevice device in deviceList)
                {
                    int webServerPort = device.WebPagePort;
                    string ipAddress = device.RemoteIpAddress;
                    int port = device.RemotePort;

                    int rtpPort = 0;
                    if( device is BarixStreamingDevice )
                    {
                        rtpPort = (device as BarixStreamingDevice).RtpStreamPort;
                    }

                    device.LoadOptionSettings();

                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = port;

                    if (device is BarixStreamingDevice)
                    {
                        (device as BarixStreamingDevice).RtpStreamPort = rtpPort;
                    }

                    // Restore desired values
                    if (webServerPort == 0)
                    {
                        // Only a web page port of 0 is written back. A part at 0 returns to 0
                        // after its reload, while a part that had 8080 keeps whatever its own
                        // LoadOptionSettings set.
                        device.WebPagePort = webServerPort;
                    }

                    // Parts that are control devices never reconnect by themselves; they only take
                    // the unit's delay. Reconnection is decided by the unit's handlers, which call
                    // ReconnectInBackground or CloseConnection when the lead part drops.
                    if (device is IControlDevice)
                    {
                        IControlDevice lrd = device as IControlDevice;
                        lrd.ReconnectLostConnection = false;
                        lrd.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    } // if we are control
                } // foreach( device )
            } // if( is custom )
            else
            {
                // For non-Custom units only the web page port is restored. Each part's address and
                // control port are whatever its own reload leaves.
                foreach (INetworkDevice device in deviceList)
                {
                    int webServerPort = device.WebPagePort;

                    device.LoadOptionSettings();
                
                    // Restore desired values
                    if (webServerPort == 0)
                    {
                        device.WebPagePort = webServerPort;
                    }

                    if (device is IControlDevice)
                    {
                        IControlDevice lrd = device as IControlDevice;
                        lrd.ReconnectLostConnection = false;
                        lrd.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    } // if we are control
                } // foreach( device )
            } // else not custom
        } // LoadOptionSettings

        public override void Dispose()
        {
            String MethodBaseName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                        
            // Adds nothing beyond a trace; disposal of the unit and its parts is left to the base
            // class.
            base.Dispose();
        } // Dispose
        #endregion Public Methods
        
        #region Communications Methods
        public override void UpdateConfiguration(string remoteIpAddress, 
                                                 string subnetMask, 
                                                 string deviceName, 
                                                 string ipGatewayAddress, 
                                                 AddressConfigurationType dhcpConfiguration)
        {
            String MethodBaseName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // Only units with a router can take network settings, and the router must be fully
            // Connected. Otherwise InvalidOperationException or NotSupportedException is thrown
            // before anything is stored.
            if (HasRouter)
            {
                if (!RouterConnected)
                {
                    throw new InvalidOperationException("Router not connected");
                } // else router is connected

                try
                {
                    // send the properties to the device
                    UpdateConfigurationData = new UpdateConfigurationDataType(Router,
                                                                              remoteIpAddress,
                                                                              subnetMask,
                                                                              deviceName,
                                                                              ipGatewayAddress,
                                                                              dhcpConfiguration);

                    // The flag is set only for a real address change. For example, asking a router
                    // at address A to move to address B sets it. When the router then drops,
                    // router_PropertyChanged closes the unit, copies the stored settings and
                    // reopens it. Keeping address A leaves the flag clear, so no reconnect
                    // happens.
                    if (remoteIpAddress != Router.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    } // else no need to try to reconnect and configure the serial port server.
                    // UpdateConfigurationData is stored before the router call, because
                    // router_PropertyChanged may need it as soon as the router's connection
                    // changes.
                    Router.UpdateConfiguration(remoteIpAddress,
                                               subnetMask,
                                               deviceName,
                                               ipGatewayAddress,
                                               dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    // if the exception occured, reset members
                    UpdateConfigurationData = null;
                    // Both members are reset on failure, so a later router disconnect is not
                    // mistaken for a configuration change.
                    ipAddressUpdated = false;
                    throw ex;
                } // catch( ex )
            } // if we have a router
            else
            {
                throw new NotSupportedException("No valid device to configure");
            }
        } // UpdateConfiguration

        public override void UpdateConfiguration(string remoteIpAddress,
                                                 string subnetMask,
                                                 string deviceName,
                                                 string ipGatewayAddress,
                                                 AddressConfigurationType dhcpConfiguration,
                                                 int webServerPort,
                                                 string url1,
                                                 string url2,
                                                 string url3)
        {
            String MethodBaseName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // This overload rejects every request, whatever parts the unit holds.
            throw new NotSupportedException("No valid device to configure");
        } // UpdateConfiguration
        #endregion Communications Methods

        #region ITelvotecBase
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            String MethodBaseName = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            try
            {
                // The flags are cleared before the base restore. Any part the restore adds through
                // AddDevice sets its flag again, so afterwards a false flag means the restore did
                // not bring that part back.
                HasRouter = false;
                HasSerialPortServer = false;
                HasIoDevice = false;

                base.ReadXml(reader, endElementName);

                // Only Custom and TELVOTEC_IO prune devices that were not restored. Other types
                // keep their device list unchanged.
                switch (TelvotecType)
                {
                    // Example: a Custom unit whose stored data holds only a router ends with
                    // HasRouter true. The serial server and I/O device are then removed, and any
                    // such part held before the read is disposed.
                    case TelvotecDeviceTypes.Custom :
                        // Determine which devices were added
                        if (!HasIoDevice)
                        {
                            RemoveDevice(DeviceTypes.Barix_Barionet);
                        }
                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }
                        if (!HasRouter)
                        { // We can manually control routers so must check explicitly
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_IO :
                        // Determine which devices were added
                        if (!HasIoDevice)
                        {
                            RemoveDevice(DeviceTypes.Barix_Barionet);
                        }
                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }
                        
                        if (!HasRouter)
                        { // We can manually control routers so must check explicitly
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }
                        break;
                    // These types keep whatever parts they held, whether or not the restore
                    // touched them.
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        break;
                    default :
                        break;
                } // switch( TelvotecType )
            }
            catch (Exception ex)
            {
                // The error is traced in full before it is rethrown to the caller.
                Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, ex.ToString());
                throw ex;
            } // catch( ex )
        } // ReadXml

        public override void WriteXml(XmlWriter writer)
        {
            String MethodBaseName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            base.WriteXml(writer);
        } // WriteXml

        /// <summary>
        ///  Overridden from TelvotecNetworkDevice.
        /// </summary>
        /// <param name="hashtable"></param>
        public override void FromHashtable(Hashtable hashtable)
        {
            String MethodBaseName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                        
            try
            {
                // Same reset-then-prune sequence as ReadXml, applied to a hashtable restore.
                HasRouter = false;
                HasSerialPortServer = false;
                HasIoDevice = false;

                base.FromHashtable(hashtable);

                // The Custom and TELVOTEC_IO branches match those in ReadXml: any part whose flag
                // stayed false after the base restore is removed.
                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom :
                        // Determine which devices were added
                        if (!HasIoDevice)
                        {
                            RemoveDevice(DeviceTypes.Barix_Barionet);
                        }
                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }
                        if (!HasRouter)
                        { // We can manually control routers so must check explicitly
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_IO :
                        // Determine which devices were added
                        if (!HasIoDevice)
                        {
                            RemoveDevice(DeviceTypes.Barix_Barionet);
                        }
                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }
                        if (!HasRouter)
                        { // We can manually control routers so must check explicitly
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        break;
                    default :
                        break;
                } // switch( TelvotecType )
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, ex.ToString());
                throw ex;
            } // catch( ex )
        } // int FromHashtable
        
        /// <summary>
        /// This method is obsoleted as of version 1.4.0.  Please use Stringify instead.
        /// </summary>
        /// <returns></returns>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override string[] ToStringArray()
        {
            String MethodBaseName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName + ": depricated");
            
            // Field order is type, name, address, control port, a literal "0" in the web-port
            // slot, MAC address and description. Custom units then add the part count and, for
            // each part, its type name followed by that part's own array. Example: a Custom unit
            // with one router ends with "1", "MikroTik_Router", then the router's fields.
            List<String> list = new List<string>();

            list.Add(TelvotecType.ToString());
            list.Add(DeviceName);
            list.Add(RemoteIpAddress);
            list.Add(RemotePort.ToString());
            list.Add("0");
            list.Add(MacAddress);
            if (MacAddress.Contains("00000"))
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 0x00000001, className + MethodBaseName);
            } // else okay
            list.Add(DeviceDescription);

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                list.Add(deviceList.Count.ToString());

                foreach (ICommunicationsDevice device in deviceList)
                {
                    // get type
                    DeviceTypes dt = ObneVex.Devices.TelvotecIoDevice.DeviceToDeviceType(device);
                    list.Add(dt.ToString());
                    string[] deviceArray = device.ToStringArray();
                    list.AddRange(deviceArray);
                } // foreach( device )
            } // if( is custom telvotec )

            return list.ToArray();
        } // ToStringArray
        
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            String MethodBaseName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName + ": depricated");
            
            // ret walks the list from startIndex and counts consumed entries. Reading starts at
            // DeviceName, so the type entry written first by ToStringArray is not read here.
            int ret = startIndex;

            DeviceName = propertiesList[ret++];

            RemoteIpAddress = propertiesList[ret++];

            int remotePort;
            // An unparsable port is logged and becomes 0, but its entry is still consumed, so the
            // following fields stay aligned.
            bool valid = Int32.TryParse(propertiesList[ret++], out remotePort);
            if (!valid)
            {
                remotePort = 0;
                Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, className + MethodBaseName + ": failed to parse int");
            }
            RemotePort = remotePort;

            // Deprecated, waste of time to parse this
            int webServerPort;
            // The web-port entry is parsed only to move past it, keeping the MAC address and
            // description at the right positions.
            valid = Int32.TryParse(propertiesList[ret++], out webServerPort);
            if (!valid)
            {
                webServerPort = 0;
                Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, className + MethodBaseName + ": failed to parse int");
            }

            MacAddress = propertiesList[ret++];

            DeviceDescription = propertiesList[ret++];

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                int i = 0;
                int length;
                // A missing or unparsable count becomes 0, so no parts are read. Each part's type
                // name must parse as a DeviceTypes value; Enum.Parse throws on an unknown name.
                valid = Int32.TryParse(propertiesList[ret++], out length);
                if (!valid)
                {
                    length = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, className + MethodBaseName + ": failed to parse int");
                }

                while (i < length)
                {
                    DeviceTypes dt = (DeviceTypes)Enum.Parse(typeof(DeviceTypes), propertiesList[ret++]);
                    // The list-reading AddDevice overload returns how many entries it consumed,
                    // and that count is added to ret before the next part's type name is read.
                    ret += AddDevice(dt, propertiesList, ret);
                    i++;
                } // while( device list )
            } // if( is custom )
            else if(TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
            {
                // RX units may carry two trailing vector entries. Each entry is consumed only when
                // it splits on a comma into two halves that parse after trimming the first and
                // last characters. For example, "(1.5,2.0)" gives "(1.5" and "2.0)", then 1.5 and
                // 2.0, and ret advances. A malformed or absent entry leaves ret unchanged.
                string headingStr = "";
                string tiltStr = "";

                // this is for backwards compatibility.
                if (ret < propertiesList.Count)
                {
                    try
                    {
                        headingStr = propertiesList[ret];
                        string[] headings = headingStr.Split(new char[] { ',' });
                        if (headings != null && headings.Length == 2)
                        {
                            float x = float.Parse(headings[0].Substring(1));
                            float y = float.Parse(headings[1].Substring(0, headings[1].Length - 1));
                            ret++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (ret < propertiesList.Count)
                {
                    try
                    {
                        tiltStr = propertiesList[ret];
                        string[] tilts = tiltStr.Split(new char[] { ',' });
                        if (tilts != null && tilts.Length == 2)
                        {
                            float x = float.Parse(tilts[0].Substring(1));
                            float y = float.Parse(tilts[1].Substring(0, tilts[1].Length - 1));
                            ret++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                } // if vectors
            } // else if is RX

            // Returns the number of entries consumed. For example, a non-Custom, non-RX unit reads
            // six entries, so startIndex 5 gives ret 11 and a result of 6.
            return ret - startIndex;
        } // InitializeProperties
        #endregion ITelvotecBase

        #region internal methods

        override protected void InitializeProperties()
        {
            String MethodBaseName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                        
            base.InitializeProperties();

            // Clears any pending address-change flag so that a new unit does not react to a router
            // disconnect as if it had been reconfigured.
            ipAddressUpdated = false;
            
            // Fresh combined statistics. The three property-changed handlers copy their parts'
            // figures into it and then call UpdateDataStats.
            ControlDataStats = new VpnTranscieverStatistics();

            ReadXmlEndElementName = className;
        } // InitializeProperties
        
        protected override void CloseConnection(string reason)
        {
            String MethodBaseName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            base.CloseConnection(reason);
        } // CloseConnection
        
        protected override void DeviceConnect(ICommunicationsDevice device)
        {
            String MethodBaseName = "::DeviceConnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            base.DeviceConnect(device);
        } // DeviceConnect

        protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            String MethodBaseName = "::CreateTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            switch (telvotecDeviceType)
            {
                case TelvotecDeviceTypes.TELVOTEC_IO :
                    this.WebPagePort = 0;
                    RemoteIpAddress = IPAddress.Any.ToString();
                    RemotePort      = 0;
                    break;
                case TelvotecDeviceTypes.Custom :
                    this.WebPagePort = 0;
                    RemoteIpAddress = IPAddress.Any.ToString();
                    RemotePort      = 0;
                    break;
                default :
                    Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, className + MethodBaseName);
                    DeviceDescription             = "unknown device";
                    break;
            } // telvotecDeviceType

            // TelvotecType is set after the switch, even for unknown types, which are only given
            // the "unknown device" description.
            TelvotecType = telvotecDeviceType;
        } // CreateTelvotecDeviceType

        protected override void InitializeTelvotecDeviceType()
        {
            String MethodBaseName = "::InitializeTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                        
            // TELVOTEC_IO and Custom units get their default description and have all three Has
            // flags cleared. Other types get "unknown device" and keep their flags.
            switch (TelvotecType)
            {
                case TelvotecDeviceTypes.Custom :
                    DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;
                    HasRouter           = false;
                    HasSerialPortServer = false;
                    HasIoDevice         = false;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_IO :
                    DeviceDescription = DEFAULT_TELVOTEC_IO_DEVICE_DESCRIPTION;
                    HasRouter           = false;
                    HasSerialPortServer = false;
                    HasIoDevice         = false;
                    break;
                default :
                    Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002, className + MethodBaseName);
                    DeviceDescription             = "unknown device";
                    break;
            } // switch( TelvotecType )
        } // InitializeTelvotecDeviceType
        
        /// <summary>
        /// overridden to support custom TELVOTEC.
        /// </summary>
        protected override void UpdateConfigureConnections()
        {
            String MethodBaseName = "::UpdateConfigureConnections";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // The lead part is the one at index 0. Only that part is connected here, and the
            // branch chosen depends on which of the unit's parts it is.
            ICommunicationsDevice device0 = GetDevice(0);

            if ( HasRouter && Router.Equals(device0))
            {
                bool routerPowerOn = true;
                INetworkControlDevice networkPowerControllerDevice = GetPowerControllerDevice();
                if (networkPowerControllerDevice != null
                    && Router.Equals(networkPowerControllerDevice))
                {
                    routerPowerOn = networkPowerControllerDevice.PowerState;
                }

                // A router that fails to connect is closed, ConfigureState is set false, and an
                // exception naming the router's endpoint is thrown, so the configurable-part check
                // below never runs.
                if (Router.NotConnected)
                {
                    try
                    {
                        Router.Connect();
                    }
                    catch (Exception ex)
                    {
                        Router.Close("Failed to connect: " + ex.ToString());
                        ConfigureState = false;
                        throw new Exception("Failed to connect to the router at : " + Router.RemoteEndPoint.ToString());
                    }
                }
            }
            else if ( HasIoDevice && IoDevice.Equals(device0))
            {
                // Unlike the router branch, an I/O lead that fails to connect is only closed.
                // Whether configuration can go ahead is decided by the check at the end.
                if (IoDevice.NotConnected)
                {
                    try
                    {
                        IoDevice.Connect();
                    }
                    catch (Exception e)
                    {
                        IoDevice.Close("Failed to connect: " + e.ToString());
                    }
                }
            }
            else if ( HasSerialPortServer && SerialPortServer.Equals(device0))
            {
                // A serial-server lead that fails to connect is also only closed, leaving the
                // decision to the final check.
                if (SerialPortServer.NotConnected)
                {
                    try
                    {
                        SerialPortServer.Connect();
                    }
                    catch (Exception e)
                    {
                        SerialPortServer.Close("Failed to connect: " + e.ToString());
                    }
                }
            }

            // disconnect monitoring devices during configuration
            for (int index = 0; index < deviceList.Count; index++)
            {
                // Parts that are not IConfigurableNetworkDevice and are currently connected are
                // closed for the duration of configuration; their DeviceDescription goes into the
                // close reason.
                if (!(deviceList[index] is IConfigurableNetworkDevice) &&
                    deviceList[index].NotConnected == false)
                {
                    deviceList[index].Close("Configuring the TELVOTEC and " + deviceList[index].DeviceDescription + 
                        " does not need to be connected.");
                } // if connected
            } // for(

            foreach (ICommunicationsDevice device in deviceList)
            {
                // Succeeds as soon as any configurable part is connected. If none is, for example
                // because the lead's connect failed and no other configurable part is up,
                // ConfigureState is set false and an exception is thrown.
                if ( device is IConfigurableNetworkDevice 
                    && device.NotConnected == false)
                {
                    return;
                } // if connected
            } // foreach( device )
                   
            ConfigureState = false;
            throw new Exception(className + MethodBaseName + ": failed to connect to any configurable devices");
        } // UpdateConfigureConnections
        
        /// <summary>
        /// Called whenever an event occurs that would affect the
        /// stop/play state.
        /// <remarks>
        /// Must override this function to account for routers.
        /// </remarks>
        /// </summary>
        override protected void UpdateCompositeProperties()
        {
            String MethodBaseName = "::UpdateCompositeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            try
            {
                // Each of the three checks settles Status, Activity and SatelliteStatus and
                // returns at once, in this order: disconnected, connecting, power off. The finally
                // block still runs after these returns.
                if (NotConnected)
                {
                    Status = "Disconnected";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                } // else fall through

                if (ConnectionState == ConnectionStateType.Connecting)
                {
                    Status = "Connecting";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                } // else fall through

                if (!PowerState)
                {
                    Status = "Power Off";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                } // else fall through

                // Entries are joined with ". ", and the trailing separator is trimmed afterwards.
                char readableSeperator = '.';
                string statusSeperator = readableSeperator.ToString() + " ";
                // status should only report when there is something wrong
                List<string> statusList = new List<string>();
                // activity shows the current state and can be the same for a lot of the time. 
                List<string> activityList = new List<string>();

                // A router problem goes into the status list. A connected router adds an activity
                // entry only when its CPU load is above 50.0; for example, a load of 72 gives
                // "Router: CPU Load: 72".
                if (HasRouter)
                {
                    // first check connection to device
                    if (Router.ConnectionState == ConnectionStateType.Not_Connected ||
                        Router.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusList.Add("Router Disconnected");
                    }
                    else if (Router.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Router Connecting");
                    }
                    else
                    {
                        if (Router.SystemResourcePrintFields != null && 
                            Router.SystemResourcePrintFields.CpuLoad > 50.0)
                        {
                            activityList.Add("Router: CPU Load: " + Router.SystemResourcePrintFields.CpuLoad.ToString());
                        }
                    }
                }

                // The serial server and the I/O device are checked as alternatives: the I/O device
                // is examined only when the unit has no serial port server.
                if( HasSerialPortServer )
                {
                    // first check connection to device
                    if (SerialPortServer.ConnectionState == ConnectionStateType.Not_Connected ||
                        SerialPortServer.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusList.Add("Serial Server Disconnected");
                    }
                    else if (SerialPortServer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Serial Server Connecting");
                    }
                    else
                    {
                        // status OK
                    }
                }
                else if (HasIoDevice)
                {
                    // first check connection to device
                    if (IoDevice.ConnectionState == ConnectionStateType.Not_Connected ||
                        IoDevice.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusList.Add("I/O device Disconnected");
                    }
                    else if(IoDevice.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("I/O device Connecting");
                    }
                    else if(IoDevice is IBarionetIoDevice)
                    {
                        IBarionetIoDevice barionetIo = IoDevice as IBarionetIoDevice;

                        string activities = string.Empty;

                        try
                        {
                            // barionet relays
                            for (int i = 0; i < barionetIo.RelayCount; i++)
                            {
                                if (barionetIo.Relays[i] == true)
                                {
                                    activities += "Relay " + (i + 1).ToString() + " active" + statusSeperator;
                                }
                            } // for( relays )
                            // barionet digital IO
                            for (int i = 0; i < barionetIo.DigitalOutputCount; i++)
                            {
                                if (barionetIo.DigitalOutputs[i] == true)
                                {
                                    activities += "Output " + (i + 1).ToString() + " active" + statusSeperator;
                                }
                            } // for( output )
                            for (int i = 0; i < barionetIo.DigitalInputCount; i++)
                            {
                                if (barionetIo.DigitalInputs[i] == true)
                                {
                                    activities += "Input " + (i + 1).ToString() + " active" + statusSeperator;
                                }
                            } // for( input )

                            // Trims the final separator. For example, "Relay 1 active. Input 2
                            // active. " becomes "Relay 1 active. Input 2 active".
                            if (activities.Contains(statusSeperator))
                            {
                                activities = activities.Remove(activities.LastIndexOf(statusSeperator));
                            }
                            // Any commas in the built text are replaced with the readable
                            // separator '.'.
                            if (readableSeperator != ',')
                            {
                                activities = activities.Replace(',', readableSeperator);
                            }
                        }
                        catch (Exception initException)
                        {
                            // If reading the arrays throws, the error is traced, and the text
                            // built before the exception is still used, trailing separator
                            // included.
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 0x00000010, className + MethodBaseName + 
                            ": " + initException.Message);
                        } // catch exception

                        if (!String.IsNullOrEmpty(activities))
                        {
                            activityList.Add(activities);
                        } // if( barionetIo has anything going on )
                    }
                    else if(IoDevice is IModbusIoDevice)
                    {
                        // Modbus entries are numbered from zero and use the prefixes "DOutput" and
                        // "DInput". Relay index 0 being on gives "Relay 0 active".
                        IModbusIoDevice barionetIo = IoDevice as IModbusIoDevice;

                        string activities = string.Empty;

                        try
                        {
                            // barionet relays
                            for(int i = 0; i < barionetIo.RelayCount; i++ )
                            {
                                if( barionetIo.Relays[ i ] == true )
                                {
                                    activities += "Relay " + i.ToString() + " active" + statusSeperator;
                                }
                            } // for( relays )
                            // barionet digital IO
                            for (int i = 0; i < barionetIo.DigitalOutputCount; i++)
                            {
                                if (barionetIo.DigitalOutputs[i] == true)
                                {
                                    activities += "DOutput " + i.ToString() + " active" + statusSeperator;
                                }
                            } // for( output )
                            for (int i = 0; i < barionetIo.DigitalInputCount; i++)
                            {
                                if (barionetIo.DigitalInputs[i] == true)
                                {
                                    activities += "DInput " + i.ToString() + " active" + statusSeperator;
                                }
                            } // for( input )

                            if (activities.Contains(statusSeperator))
                            {
                                activities = activities.Remove(activities.LastIndexOf(statusSeperator));
                            }
                            if (readableSeperator != ',')
                            {
                                activities = activities.Replace(',', readableSeperator);
                            }
                        }
                        catch (Exception initException)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 0x00000010, className + MethodBaseName + 
                            ": " + initException.Message);
                        } // catch exception

                        if (!String.IsNullOrEmpty(activities))
                        {
                            activityList.Add(activities);
                        } // if( barionetIo has anything going on )
                    }
                }
                
                // finally update the status.
                string status = string.Empty;

                // Example: "Router Disconnected" and "Serial Server Connecting" become "Router
                // Disconnected. Serial Server Connecting" once the trailing separator is trimmed.
                foreach (string s in statusList)
                {
                    status += s + statusSeperator;
                } // foreach

                // An empty status list means every checked part is fine, shown as "OK".
                if (String.IsNullOrEmpty(status))
                {
                    Status = "OK";
                }
                else
                {
                    if (String.IsNullOrEmpty(status))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                    } // else fall through.

                    if (status.Contains(statusSeperator))
                    {
                        status = status.Remove(status.LastIndexOf(statusSeperator));
                    }

                    if (String.IsNullOrEmpty(status))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                    } // else fall through.

                    Status = status;
                } // else something is wrong
                
                // finally update the activity.
                string activity = string.Empty;

                foreach (string s in activityList)
                {
                    activity += s + statusSeperator;
                } // foreach

                // With no activity entries, Activity shows "none".
                if (String.IsNullOrEmpty(activity))
                {
                    Activity = "none";
                }
                else
                {
                    if (activity.Contains(statusSeperator))
                    {
                        activity = activity.Remove(activity.LastIndexOf(statusSeperator));
                    }

                    if (String.IsNullOrEmpty(activity))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
                    } // else fall through.

                    Activity = activity;
                } // else something is wrong
            } // end try
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 0x00000002,
                    className + MethodBaseName + ": " + ex.Message);
            }
            finally
            {
                // Runs after every path, including the early returns and a caught exception, so
                // status and connection logging are always refreshed.
                UpdateStatusActivity();
                LogConnectionInterval();
            } // end finally
        } // UpdateCompositeProperties

        override protected bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            String MethodBaseName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Beyond the base comparison, only requires both objects to be TelvotecIoDevice.
            if (!base.Equals(a, b))
            {
                return false;
            } // else fall through

            // Reached only after the base comparison has accepted the pair, so two null objects
            // are equal only if the base says so.
            if (a == null && b == null)
            {
                return true;
            }

            // The only extra requirement is that both objects are TelvotecIoDevice instances; no
            // fields are compared here.
            if ( !( a is TelvotecIoDevice ) || 
                 !( b is TelvotecIoDevice ) )
            {
                return false;
            } // else fall through
            
            return true;
        } // Equals(ITelvotecBase, ITelvotecBase)

        override protected bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            String MethodBaseName = "::Equals(ITelvotecBase, CommonLibrary.Protocol.IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Two nulls match; a null response, or an object that is not an ITelvotecIoDevice,
            // does not.
            if( a == null &&
                b == null )
            { // then they are the same!
                return true;
            }
            
            if ( !( a is ITelvotecIoDevice ) ||
                 b == null )
            {
                return false;
            } // else fall through

            // A router response matches only a TELVOTEC_IO or TELVOTEC_360X unit with a router.
            // The IP, port and MAC address are compared on the unit, and the description and name
            // on the router.
            if( b is MikroTikDiscoveryResponse )
            {
                // The type and router checks read this instance rather than a, so the result
                // depends on which unit the comparison is called on.
                if ( !( TelvotecType == TelvotecDeviceTypes.TELVOTEC_IO ||
                        TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ) ||
                     !HasRouter )
                {
                    return false;
                }
                
                MikroTikDiscoveryResponse response = b as MikroTikDiscoveryResponse;
                ITelvotecIoDevice telvotec = a as ITelvotecIoDevice;

                // Unit address, control port and MAC address must each equal the response's
                // fields. Any single mismatch returns false.
                if (a.RemoteIpAddress != response.IpAddress)
                {
                    return false;
                }

                if( a.RemotePort != response.ControlPort )
                {
                    return false;
                }

                if (a.MacAddress != response.MacAddress)
                {
                    return false;
                }

                // The description and name come from a's router, not from the unit itself.
                if (telvotec.Router.DeviceDescription != response.DeviceDescription)
                {
                    return false;
                }

                if (telvotec.Router.DeviceName != response.DeviceName)
                {
                    return false;
                }
            } // MikroTikDiscoveryResponse
            else if( b is BarixDiscoveryResponse )
            {
                // A Barix response requires an I/O device. It is compared on unit address, I/O
                // control port (through IoDeviceControlPort), MAC address and name; the
                // description is not compared.
                if( !(a as ITelvotecIoDevice).HasIoDevice )
                {
                    return false;
                }
                
                BarixDiscoveryResponse response = b as BarixDiscoveryResponse;
                TelvotecIoDevice telvotec = a as TelvotecIoDevice;

                if (a.RemoteIpAddress != response.IpAddress)
                {
                    return false;
                }

                if (telvotec.IoDeviceControlPort != response.ControlPort)
                {
                    return false;
                }

                if (telvotec.MacAddress != response.MacAddress)
                {
                    return false;
                }

                if (telvotec.DeviceName != response.DeviceName)
                {
                    return false;
                }
            } // BarixDiscoveryResponse
            else
            {
                // Other response kinds, including Lantronix, are judged by the base comparison
                // alone.
                return base.Equals(a, b);
            }
            
            return true;
        } // Equals(ITelvotecBase, IDiscoveryResponse)

        override protected void ParseXml(XmlReader reader)
        {
            String MethodBaseName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            // Non-element nodes are skipped with a warning, so only element nodes reach the base
            // parser.
            if (reader.NodeType != XmlNodeType.Element)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 0x00000004, className + MethodBaseName + ": reader.NodeType != XmlNodeType.Element");
                return;
            } // else fall through

            string dictionaryKey = string.Empty;

            string keyValue = reader.Name;

            // No element name is handled here; every element goes to the base parser.
            switch (keyValue)
            {
                default :
                    // let the base class handle it.
                    base.ParseXml(reader);
                    break;
            } // switch ( keyValue )
        } // ParseXml

        /// <summary>
        /// Overridden by derived classes
        /// </summary>
        /// <param name="hashtable"></param>
        override protected void ToHashtable(Hashtable hashtable)
        {
            String MethodBaseName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);
            
            base.ToHashtable(hashtable);
        } // ToHashtable
        
        override protected void FromHashtable(DictionaryEntry entry)
        {
            String MethodBaseName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            string dictionaryKey = (string)entry.Key;
            
            // Every key is passed to the base class; this class adds no keys of its own.
            switch (dictionaryKey)
            {
                default :
                    base.FromHashtable(entry);
                    break;
            } // switch( dictionaryKey )
        } // FromHashtable(DictionaryEntry)
        #endregion internal methods

        #region private methods

        #region events
        private void router_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String MethodBaseName = "::router_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            bool isMikroTik = false;
            // The router drives the unit's own state only when it is the lead device: for
            // TELVOTEC_360X, or for a TELVOTEC_IO or Custom unit whose first device is a router (a
            // unit led by its I/O device or serial port server follows that device: a router that
            // does not answer must not close the unit and its parts).
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
                ( GetDevice(0) is MikroTikRouterDevice && (TelvotecType == TelvotecDeviceTypes.Custom || TelvotecType == TelvotecDeviceTypes.TELVOTEC_IO)))
            {
                isMikroTik = true;
            }

            if (isMikroTik)
            {
                // After an accepted address change (see UpdateConfiguration), the first router
                // event that finds the router disconnected closes the unit and copies the stored
                // address, name, mask, gateway and DHCP mode. It then reconnects the same way the
                // unit was connected before, and returns without further handling.
                if (ipAddressUpdated && Router.NotConnected)
                {
                    ipAddressUpdated = false;

                    // handle configuration
                    bool oldState = ExternalConnect;

                    this.CloseConnection("Network configuration changed");

                    RemoteIpAddress = UpdateConfigurationData.RemoteIpAddress;
                    DeviceName = UpdateConfigurationData.DeviceName;
                    SubnetMask = UpdateConfigurationData.SubnetMask;
                    IpGatewayAddress = UpdateConfigurationData.IpGatewayAddress;
                    DhcpConfiguration = UpdateConfigurationData.DhcpConfiguration;

                    if (oldState)
                    {
                        this.Connect();
                    }
                    else
                    {
                        this.OpenConnection();
                    }
                    return;
                } // if we received the address updated


                // When the unit is connected but its lead router has dropped, the unit either
                // reconnects in the background or closes, depending on the global reconnect
                // setting loaded in LoadOptionSettings.
                if (!NotConnected && Router.NotConnected)
                {
                    if (ReconnectLostConnection)
                    {
                        this.ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Router disconnect");
                    }
                } // if disconnected

                // The unit's connection state mirrors its lead router's.
                ConnectionState = Router.ConnectionState;

                // The MAC address and name are taken from the router only after startup, so values
                // set during construction or restore are not overwritten by early router events.
                if (StartupComplete)
                {
                    // Since routers are now configurable 
                    MacAddress = Router.MacAddress;
                    DeviceName = Router.DeviceName;
                } // else don't change the name

                // Power follows the lead router as well; HasPowerControl and
                // UpdateCompositeProperties both read this value.
                PowerState = Router.PowerState;
            }

            // For DataStats events the sender is the statistics object, not the router. Tx figures
            // are copied when the router's TxData byte count is nonzero; Rx figures when its
            // RxVpnData byte count is nonzero. Every handler writes into the same
            // ControlDataStats, so it holds whichever part reported last.
            if (e.PropertyName == "DataStats")
            {
                bool update = false;

                if (sender == Router.DataStats.TxData)
                {
                    if (Router.DataStats.TxData.Bytes != 0)
                    { // is router data
                        update = true;
                        ControlDataStats.TxData.Bytes = Router.DataStats.TxData.Bytes;
                        ControlDataStats.TxData.LostBytes = Router.DataStats.TxData.LostBytes;
                        ControlDataStats.TxProtocolData.Bytes = Router.DataStats.TxProtocolData.Bytes;
                        ControlDataStats.TxProtocolData.LostBytes = Router.DataStats.TxProtocolData.LostBytes;
                        ControlDataStats.TxVpnData.Bytes = Router.DataStats.TxVpnData.Bytes;
                        ControlDataStats.TxVpnData.LostBytes = Router.DataStats.TxVpnData.LostBytes;
                    } // else is other tx data
                }
                else if (sender == Router.DataStats.RxData)
                {
                    if (Router.DataStats.RxVpnData.Bytes != 0)
                    { // is router data
                        update = true;
                        ControlDataStats.RxData.Bytes = Router.DataStats.RxData.Bytes;
                        ControlDataStats.RxData.LostBytes = Router.DataStats.RxData.LostBytes;
                        ControlDataStats.RxProtocolData.Bytes = Router.DataStats.RxProtocolData.Bytes;
                        ControlDataStats.RxProtocolData.LostBytes = Router.DataStats.RxProtocolData.LostBytes;
                        ControlDataStats.RxVpnData.Bytes = Router.DataStats.RxVpnData.Bytes;
                        ControlDataStats.RxVpnData.LostBytes = Router.DataStats.RxVpnData.LostBytes;
                    } // else is other rx data
                } // else rxData


                if (update)
                {
                    this.UpdateDataStats();
                }
            } // if data stat properties changed
            else if( e.PropertyName == "StartupComplete")
            {
                // Forwards the event and recomputes the unit's own startup state, which
                // IsStartupComplete derives from its parts.
                OnPropertyChanged(sender, e);
                // The unit's startup is complete once each connected part's is.
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }

                // StartupPropertyChanges is indexed by the part's position in deviceList. Names
                // stored for the router are replayed through this handler, skipping
                // StartupComplete itself, and then cleared. The lock guards the lists while they
                // are read and cleared.
                lock (StartupPropertyChangesLock)
                {
                    int index = GetDeviceIndex(Router);
                    foreach (string s in StartupPropertyChanges[index])
                    {
                        if (s == e.PropertyName)
                        {
                            continue;
                        }

                        this.router_PropertyChanged(sender as ICommunicationsDevice, new PropertyChangedEventArgs(s));
                    } // foreach

                    StartupPropertyChanges[index].Clear();
                } // lock
            }
            else
            {
                if (isMikroTik)
                {
                    switch (e.PropertyName)
                    {
                        // PowerState is re-raised with the unit as sender because the unit's
                        // PowerState mirrors the router's. Other names are forwarded with the
                        // router as sender.
                        case "PowerState":
                            HandlePropertyChanged(this, e);
                            break;
                        case "ConnectionState":
                            HandlePropertyChanged(sender, e);
                            break;
                        default :
                            HandlePropertyChanged(sender, e);
                            break;
                    } // switch( PropertyName )
                } // if we have only mikrotik routers
                else
                {
                    HandlePropertyChanged(sender, e);
                } // else other devices.

                // Connection and power changes refresh the composite status. A resource change
                // refreshes it when the load is above 50.0, or when Activity still shows a CPU
                // entry. For example, load 60 adds the entry, and a later load of 30 triggers a
                // refresh that removes it.
                if (e.PropertyName == "ConnectionState" ||
                    e.PropertyName == "PowerState")
                {
                    UpdateCompositeProperties();
                }
                else if (e.PropertyName == "SystemResourcePrintFields")
                {
                    if (Router.SystemResourcePrintFields.CpuLoad > 50.0)
                    {
                        UpdateCompositeProperties();
                    }
                    else if (!string.IsNullOrEmpty(Activity) && Activity.Contains("CPU Load:"))
                    {
                        UpdateCompositeProperties();
                    }
                }
            } // else fall through
        } // router_PropertyChanged

        private void ioDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String MethodBaseName = "::ioDevice_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            bool isBarix = false;
            // Any I/O device at index 0 leads, WebRelay included, because IoDevice is typed as
            // IBarionetIoDevice.
            if( GetDevice(0) is IBarionetIoDevice )
            {
                isBarix = true;
            }

            if( isBarix )
            {
                // Same lost-link rule as for a lead router: reconnect in the background or close,
                // depending on the global setting.
                if (!NotConnected && IoDevice.NotConnected)
                {
                    if (ReconnectLostConnection)
                    {
                        this.ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("I/O device disconnect");
                    }
                } // if disconnected

                ConnectionState = IoDevice.ConnectionState;

                // The MAC address is taken only through the network view. An I/O device without
                // IBarionetIoNetworkDevice updates the name but not the MAC address.
                if (StartupComplete)
                {
                    // Have to do this for user configurable.
                    if (BarionetIoNetworkDevice != null)
                    {
                        MacAddress = BarionetIoNetworkDevice.MacAddress;
                    }
                    DeviceName = IoDevice.DeviceName;
                } // else don't change the name
            }
            
            // Same DataStats copy as in the router handler, reading the I/O device's figures.
            if( e.PropertyName == "DataStats")
            {
                bool update = false;

                if (sender == IoDevice.DataStats.TxData)
                {
                    if (IoDevice.DataStats.TxData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.TxData.Bytes = IoDevice.DataStats.TxData.Bytes;
                        ControlDataStats.TxData.LostBytes = IoDevice.DataStats.TxData.LostBytes;
                        ControlDataStats.TxProtocolData.Bytes = IoDevice.DataStats.TxProtocolData.Bytes;
                        ControlDataStats.TxProtocolData.LostBytes = IoDevice.DataStats.TxProtocolData.LostBytes;
                        ControlDataStats.TxVpnData.Bytes = IoDevice.DataStats.TxVpnData.Bytes;
                        ControlDataStats.TxVpnData.LostBytes = IoDevice.DataStats.TxVpnData.LostBytes;
                    } // else is other tx data
                }
                else if (sender == IoDevice.DataStats.RxData)
                {
                    if (IoDevice.DataStats.RxVpnData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.RxData.Bytes = IoDevice.DataStats.RxData.Bytes;
                        ControlDataStats.RxData.LostBytes = IoDevice.DataStats.RxData.LostBytes;
                        ControlDataStats.RxProtocolData.Bytes = IoDevice.DataStats.RxProtocolData.Bytes;
                        ControlDataStats.RxProtocolData.LostBytes = IoDevice.DataStats.RxProtocolData.LostBytes;
                        ControlDataStats.RxVpnData.Bytes = IoDevice.DataStats.RxVpnData.Bytes;
                        ControlDataStats.RxVpnData.LostBytes = IoDevice.DataStats.RxVpnData.LostBytes;
                    } // else is other rx data
                } // else rxData

                if (update)
                {
                    this.UpdateDataStats();
                }
            } // if data stat properties changed
            else if (e.PropertyName == "StartupComplete")
            {
                // Forwards the event, recomputes the unit's startup state and replays the names
                // stored for this part's position in deviceList, as the router handler does.
                OnPropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }

                lock (StartupPropertyChangesLock)
                {
                    int index = GetDeviceIndex(IoDevice);
                    foreach (string s in StartupPropertyChanges[index])
                    {
                        if (s == e.PropertyName)
                        {
                            continue;
                        }

                        this.ioDevice_PropertyChanged(sender as ICommunicationsDevice, new PropertyChangedEventArgs(s));
                    } // foreach

                    StartupPropertyChanges[index].Clear();
                } // lock
            }
            else
            {
                if (isBarix)
                {
                    switch (e.PropertyName)
                    {
                        case "PowerState":
                            HandlePropertyChanged(this, e);
                            break;
                        case "ConnectionState":
                            HandlePropertyChanged(sender, e);
                            break;
                        default :
                            HandlePropertyChanged(sender, e);
                            break;
                    } // switch( PropertyName )
                } // if we have only barix ioing devices
                else
                {
                    HandlePropertyChanged(sender, e);
                } // else other devices.

                // State changes that can alter Status or the relay, output and input text refresh
                // the composite properties. Analog, temperature and IR changes refresh them too.
                if (e.PropertyName == "ConnectionState" ||
                    e.PropertyName == "PowerState" ||
                    e.PropertyName == "Relays" ||
                    e.PropertyName == "DigitalOutputs" ||
                    e.PropertyName == "DigitalInputs" ||
                    e.PropertyName == "AnalogOutputs" ||
                    e.PropertyName == "AnalogInputs" ||
                    e.PropertyName == "TemperatureSensors" ||
                    e.PropertyName == "IrOutputs")
                {
                    UpdateCompositeProperties();
                } // if state changed
            } // else fall through
        } // ioDevice_PropertyChanged

        private void serialPortServer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String MethodBaseName = "::serialPortServer_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            bool isLantronix = false;
            // The serial server leads only when the part at index 0 implements
            // ISerialPortServerDevice.
            if( GetDevice(0) is ISerialPortServerDevice )
            {
                isLantronix = true;
            }

            if( isLantronix )
            {
                // Same lost-link rule: a connected unit whose lead serial server drops reconnects
                // in the background or closes.
                if (!NotConnected && SerialPortServer.NotConnected)
                {
                    if (ReconnectLostConnection)
                    {
                        this.ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Serial Port Server disconnect");
                    }
                } // if disconnected

                ConnectionState = SerialPortServer.ConnectionState;

                // Identity is mirrored only after startup, as in the other handlers.
                if (StartupComplete)
                {
                    // Have to do this for user configurable.
                    MacAddress = SerialPortServer.MacAddress;
                    DeviceName = SerialPortServer.DeviceName;
                } // else don't change the name
            }
            
            // Same DataStats copy, reading the serial server's figures.
            if( e.PropertyName == "DataStats")
            {
                bool update = false;

                if (sender == SerialPortServer.DataStats.TxData)
                {
                    if (SerialPortServer.DataStats.TxData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.TxData.Bytes = SerialPortServer.DataStats.TxData.Bytes;
                        ControlDataStats.TxData.LostBytes = SerialPortServer.DataStats.TxData.LostBytes;
                        ControlDataStats.TxProtocolData.Bytes = SerialPortServer.DataStats.TxProtocolData.Bytes;
                        ControlDataStats.TxProtocolData.LostBytes = SerialPortServer.DataStats.TxProtocolData.LostBytes;
                        ControlDataStats.TxVpnData.Bytes = SerialPortServer.DataStats.TxVpnData.Bytes;
                        ControlDataStats.TxVpnData.LostBytes = SerialPortServer.DataStats.TxVpnData.LostBytes;
                    } // else is other tx data
                }
                else if (sender == SerialPortServer.DataStats.RxData)
                {
                    if (SerialPortServer.DataStats.RxVpnData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.RxData.Bytes = SerialPortServer.DataStats.RxData.Bytes;
                        ControlDataStats.RxData.LostBytes = SerialPortServer.DataStats.RxData.LostBytes;
                        ControlDataStats.RxProtocolData.Bytes = SerialPortServer.DataStats.RxProtocolData.Bytes;
                        ControlDataStats.RxProtocolData.LostBytes = SerialPortServer.DataStats.RxProtocolData.LostBytes;
                        ControlDataStats.RxVpnData.Bytes = SerialPortServer.DataStats.RxVpnData.Bytes;
                        ControlDataStats.RxVpnData.LostBytes = SerialPortServer.DataStats.RxVpnData.LostBytes;
                    } // else is other rx data
                } // else rxData

                if (update)
                {
                    this.UpdateDataStats();
                }
            } // if data stat properties changed
            else if (e.PropertyName == "StartupComplete")
            {
                // Forwards the event, recomputes the unit's startup state and replays the names
                // stored for the serial server's position in deviceList.
                OnPropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }

                lock (StartupPropertyChangesLock)
                {
                    int index = GetDeviceIndex(SerialPortServer);
                    foreach (string s in StartupPropertyChanges[index])
                    {
                        if (s == e.PropertyName)
                        {
                            continue;
                        }

                        this.serialPortServer_PropertyChanged(sender as ICommunicationsDevice, new PropertyChangedEventArgs(s));
                    } // foreach

                    StartupPropertyChanges[index].Clear();
                } // lock
            }
            else
            {
                if (isLantronix)
                {
                    HandlePropertyChanged(sender, e);
                } // if we only have lantronix serial port server devices
                else
                {
                    HandlePropertyChanged(sender, e);
                } // else other devices.
            } // else fall through
        } // serialPortServer_PropertyChanged
        #endregion events

        #region private common construction methods

        private void telvotecFromDiscovery(IDiscoveryResponse discoveryResponse)
        {
            String MethodBaseName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // router -- first because of the way the discovery works.
            if( discoveryResponse is MikroTikDiscoveryResponse )
            {
                telvotecFromDiscovery(discoveryResponse as MikroTikDiscoveryResponse);
            } // if Router discovery
            else if( discoveryResponse is BarixDiscoveryResponse )
            {
                telvotecFromDiscovery(discoveryResponse as BarixDiscoveryResponse);
            }// else if barix
            else if( discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse )
            {
                telvotecFromDiscovery(discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse);
            }// else lantronix
            else
            {
                throw new System.NotSupportedException();
            } // else notsupported
        } // telvotecFromDiscovery
        
        /// <summary>
        /// Constructs an TelvotecIoDevice from a MikroTikDiscoveryResponse
        /// </summary>
        /// <param name="mikroTikDiscoveryResponse"></param>
        private void telvotecFromDiscovery(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            String MethodBaseName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            // Settings load before the router is added, so this call only touches parts already in
            // deviceList.
            LoadOptionSettings();
            AddDevice(DeviceTypes.MikroTik_Router);

            RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            MacAddress = mikroTikDiscoveryResponse.MacAddress;
            DeviceName = mikroTikDiscoveryResponse.DeviceName;
            RemotePort = mikroTikDiscoveryResponse.ControlPort;

            // The router gets the response's address, name and MAC address but keeps its own
            // control port; the response's control port goes to the unit's RemotePort.
            if (HasRouter)
            {
                Router.RemoteIpAddress  = mikroTikDiscoveryResponse.IpAddress;
                Router.DeviceName       = mikroTikDiscoveryResponse.DeviceName;
                Router.MacAddress       = mikroTikDiscoveryResponse.MacAddress;
            }
        } // telvotecFromDiscovery
        
        /// <summary>
        /// Constructs an TelvotecIoDevice from a BarixDiscoveryResponse
        /// </summary>
        /// <param name="barixDiscoveryResponse"></param>
        private void telvotecFromDiscovery(BarixDiscoveryResponse barixDiscoveryResponse)
        {
            String MethodBaseName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            LoadOptionSettings();
            AddDevice(DeviceTypes.Barix_Barionet);

            RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            MacAddress = barixDiscoveryResponse.MacAddress;
            DeviceName = barixDiscoveryResponse.DeviceName;
            RemotePort = barixDiscoveryResponse.ControlPort;
            // Both the unit's and the I/O device's web page ports are set to 0. The I/O device
            // also takes the response's control port and description.
            WebPagePort = 0;
            
            // The copy goes through the network view, so it is skipped if the new I/O device does
            // not expose IBarionetIoNetworkDevice.
            if( BarionetIoNetworkDevice != null )
            {
                BarionetIoNetworkDevice.RemoteIpAddress  = barixDiscoveryResponse.IpAddress;
                BarionetIoNetworkDevice.MacAddress       = barixDiscoveryResponse.MacAddress;
                BarionetIoNetworkDevice.DeviceName       = barixDiscoveryResponse.DeviceName;
                BarionetIoNetworkDevice.RemotePort       = barixDiscoveryResponse.ControlPort;
                BarionetIoNetworkDevice.DeviceDescription= barixDiscoveryResponse.DeviceDescription;
                BarionetIoNetworkDevice.WebPagePort      = 0;
            }
        } // telvotecFromDiscovery
        
        /// <summary>
        /// Constructs an TelvotecIoDevice from a LantronixDiscoveryResponse
        /// </summary>
        /// <param name="lantronixDiscoveryResponse"></param>
        private void telvotecFromDiscovery(IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse)
        {
            String MethodBaseName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x00000010, className + MethodBaseName);

            LoadOptionSettings();
            AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);

            RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            MacAddress = lantronixDiscoveryResponse.MacAddress;
            DeviceName = lantronixDiscoveryResponse.DeviceName;
            RemotePort = lantronixDiscoveryResponse.ControlPort;
            WebPagePort = 0;
          
            // The serial server receives the full identity from the response, including its
            // control port and description, with web page port 0.
            if( HasSerialPortServer )
            {
                SerialPortServer.RemoteIpAddress   = lantronixDiscoveryResponse.IpAddress;
                SerialPortServer.RemotePort        = lantronixDiscoveryResponse.ControlPort;
                SerialPortServer.MacAddress        = lantronixDiscoveryResponse.MacAddress;
                SerialPortServer.DeviceName        = lantronixDiscoveryResponse.DeviceName;
                SerialPortServer.DeviceDescription = lantronixDiscoveryResponse.DeviceDescription;
                SerialPortServer.WebPagePort       = 0;
            }
        } // telvotecFromDiscovery
        #endregion private common methods

        #endregion private methods
    } // class TelvotecIoDevice
} // namespace ObneVex.Devices
