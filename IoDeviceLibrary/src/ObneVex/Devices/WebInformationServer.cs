/*
 * Extends the base web information server for Telvotec devices in four ways. It records which
 * properties changed on each device, sends multicaster and device-manager changes as JSON over the
 * stream channel, and answers network discovery completions either as a pending HTTP response or
 * as a stream push. It also parses incoming "/telvotec/..." URLs into command segments and query
 * pairs before passing them to the v1 handler. Property changes build up in
 * devicePropertyChangedFields, one name list per device index, and timer_Elapsed is called
 * directly after a file transfer update. Each event handler serializes on its own lock object.
 * Both constructors must run initializeFields before any handler can be used.
 */
using System;
using System.Net;
using System.Linq;
using System.Diagnostics;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;

using Microsoft.Win32;
using Microsoft.CSharp;

using ObneVex.Utilities;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Servers;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;


using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;
using NAudio.Utils;

using AudioStreamerLibrary.Devices;

using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;
using StatusType = MassNotificationLibrary.Protocol.Telvotec.StatusType;

using IoDeviceLibrary.Protocol;

using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;

using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;


#pragma warning disable 436

namespace ObneVex.Devices
{
  [ComVisible(false)]
  public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
  {

#region Private Fields

    /// <summary>
    /// Prefix for every trace message; each method adds its own "::Name" tag to it.
    /// </summary>
    private readonly string className = "WebInformationServer";

    private int counter;
    /// <summary>
    /// One-shot 500 ms timer wired to timer_Elapsed in initializeFields. Dispose stops it, disposes
    /// it and sets it to null, so a later Dispose skips it.
    /// </summary>
    private System.Timers.Timer timer;

    private List<bool> telvotecReconnecting;
    /// <summary>
    /// One inner list of property names per device index. HandleDevicePropertyChanged adds each
    /// name at most once to the list at e.DeviceIndex, and drops the event when the outer list is
    /// not longer than that index.
    /// </summary>
    private List<List<String>> devicePropertyChangedFields;

    /// <summary>
    /// When true, the next discovery completion posts the device list as the HTTP response instead
    /// of pushing it on the stream. It is cleared before posting, so at most one response goes out
    /// per wait.
    /// </summary>
    private bool waitingForDiscoveryPostResponse;

    /// <summary>
    /// There is one lock per handler. Each handler serializes with itself but not with the other
    /// two, so they can run at the same time on different threads.
    /// </summary>
    private object lockDeviceManagerPropertyChanged;
    private object lockMulticasterPropertyChanged;
    private object lockDevicePropertyChanged;

    private List<SystemResourcePrintFieldsType> mikrotikSystemResourcePrintFields;
    private List<MediaFieldsType> axisMediaFields;
    private List<NetworkFieldsType> axisNetworkFields;
    private List<StatusFieldsType> axisStatusFields;
    private List<List<SoftLimitType>> panTiltSoftLimits;

    private List<string> telvotecStatus;
    private List<ConnectionStateType> telvotecConnectionState;
    private List<StatusType> mnsStatus;
    private List<StatusDetailsType> mnsStatusDetails;
    private List<AudioFilePlaybackStatusType> mnsAudioFilePlaybackStatus;
    private List<BatteryDetailedStatusType> mnsBatteryDetailedStatus;
    private List<IPowerModuleDetailedStatusType> powerModuleDetailedStatus;
    private List<CpuDetailedStatusType> cpuDetailedStatus;

    private List<BitMask32> driversMuted;
    private List<BitMask32> driversActive;
    private List<BitMask32> driversFaulted;
    private List<BitMask16> ampsFaulted;

    private const string CAP_PLAY_AUDIO_DEFAULT = "PlayAudio";
    private const string CAP_PLAY_AUDIO_REMOTE = "PlayAudioRemote";
    private const string CAP_PLAY_AUDIO_STREAM = "PlayAudioStream";
    private const string CAP_AUDIO_REPEAT = "AudioRepeat";
    private const string CAP_AUDIO_VOLUME = "AudioVolume";

#endregion

#region Public Interface

    /// <summary>
    /// The base constructor runs first with the device manager. initializeFields then creates the
    /// timer and locks and calls initializeProperties.
    /// </summary>
    public WebInformationServer(CommonLibrary.Devices.IDeviceManager deviceManager) : base(deviceManager)
    {
      String METHOD = "::WebInformationServer";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      this.initializeFields();
    }

    /// <summary>
    /// The base is disposed before the timer is stopped. The null check makes the timer part safe
    /// to repeat.
    /// </summary>
    public override void Dispose(
    )
    {
      String METHOD = "::Dispose";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className + METHOD);

      base.Dispose();

      if (this.timer != null)
      {
        this.timer.Stop();
        this.timer.Dispose();
        this.timer = null;
      }
    }

    /// <summary>
    /// Returns at once when already running, so calling it again does not restart the base server.
    /// </summary>
    public override void Start(
    )
    {
      String METHOD = "::Start";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      if (this.IsRunning) {
        return;
      }

      base.Start();
    }

    /// <summary>
    /// Mirrors Start: does nothing when the server is not running.
    /// </summary>
    public override void Stop(
    )
    {
      String METHOD = "::Stop";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      if (!this.IsRunning) return;

      base.Stop();
    }

#endregion

#region Protected Interface

    /// <summary>
    /// Sets up the same fields as the public constructor, using the base class's parameterless
    /// constructor.
    /// </summary>
    protected WebInformationServer() {
      String METHOD = "::WebInformationServer";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      this.initializeFields();
    }

    /// <summary>
    /// Records the name of a changed device property against the device's index. The record is
    /// skipped when a guard fails, or when the sender type's branch ignores that name.
    /// </summary>
    protected override void HandleDevicePropertyChanged(Object sender, DevicePropertyChangedEventArgs e)
    {
      String METHOD = "::HandleDevicePropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      // The base class sees every event, including those that arrive while this server is stopped,
      // because it is called before the IsRunning check.
      base.HandleDevicePropertyChanged(sender, e);

      if (!IsRunning) return;

      if (e == null || DeviceList == null || DeviceCount <= 0) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": e == null || DeviceList == null || DeviceCount <= 0");
        return;
      }

      if (String.IsNullOrEmpty(e.PropertyName)) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": String.IsNullOrEmpty(e.PropertyName) == true");
        return;
      }

      ICommunicationsDevice device = DeviceList[e.DeviceIndex];

      // The device looked up from DeviceList must be a Telvotec device. The branches below test
      // the sender instead, which may be a different object.
      ITelvotecBase telvotec = device as ITelvotecBase;
      if (telvotec == null) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": telvotec == null");
        return;
      }

      if (sender == null) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": sender == null");
        return;
      }

      // The per-device name list must exist at this index before anything can be recorded.
      if (devicePropertyChangedFields == null || devicePropertyChangedFields.Count <= e.DeviceIndex) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": sender == null");
        return;
      }

      // Name lists are changed only under this lock. Any exception inside is logged and swallowed,
      // so the event source never sees it.
      lock (this.lockDevicePropertyChanged) {
        try {

          // Branches are tested in this order: router, video streamer, Moxa, mass notification,
          // other ITelvotecBase, then anything else. A sender that matches more than one type
          // takes the first branch. All but the mass-notification and generic Telvotec branches
          // ignore the four network and startup names.
          if (sender is IRouterDevice)
          {
            MikroTikRouterDevice routerDevice = sender as MikroTikRouterDevice;

            switch (e.PropertyName)
            {
              case "IpGatewayAddress":
              case "SubnetMask":
              case "ConnectionState":
              case "StartupComplete":

                break;

              default:
                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName)) {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;
            }
          }
          else if (sender is IVideoStreamerDevice)
          {
            IVideoStreamerDevice videoStreamerDevice = sender as IVideoStreamerDevice;

            switch (e.PropertyName)
            {
              case "IpGatewayAddress":
              case "SubnetMask":
              case "ConnectionState":
              case "StartupComplete":

                break;

              default:
                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName)) {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;
            }
          }
          else if (sender is MoxaDevice)
          {
            MoxaDevice moxaDevice = sender as MoxaDevice;

            switch (e.PropertyName)
            {
              case "IpGatewayAddress":
              case "SubnetMask":
              case "ConnectionState":
              case "StartupComplete":

                break;

              default:
                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName)) {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;
            }
          }
          else if(sender is IMassNotificationDevice)
          {
            TelvotecMassNotificationDevice TelvotecDevice = sender as TelvotecMassNotificationDevice;

            switch (e.PropertyName)
            {
              case "IpGatewayAddress":
              case "SubnetMask":
              case "ConnectionState":
              case "StartupComplete":

                break;

              // A transfer update is recorded only if the name is not already pending. An upload
              // whose result is still Null is skipped entirely. For example, a finished download
              // with result Success re-queries the file info, records the name and flushes; a
              // repeat while the name is pending does nothing.
              case "FileTransferStatus":

                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName))
                {
                  if (!(TelvotecDevice.FileTransferStatus.RequestMethod == FileTransferRequestMethodTypes.Upload_File &&
                        TelvotecDevice.FileTransferStatus.Result        == FileTransferResultType.Null))
                  {
                    if (TelvotecDevice.FileTransferStatus.Result == FileTransferResultType.Success)
                    {
                      TelvotecDevice.QueryAllFileInfo();
                    }

                    this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                    // Runs timer_Elapsed synchronously on this thread, with no sender or
                    // arguments, while lockDevicePropertyChanged is still held. The name was added
                    // just before, so it is already in the list. Monitor locks are reentrant, so
                    // taking the same lock again on this thread would not block.
                    timer_Elapsed(null, null);
                  }
                }

                break;

              case "PlaybackStatus":

                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName))
                {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;

              default:

                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName))
                {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;
            }
          }
          else if (sender is ITelvotecBase)
          {
            String propertyName = e.PropertyName;

            if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName))
            {
              this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
            }
          }
          else
          {
            switch (e.PropertyName)
            {
              case "IpGatewayAddress":
              case "SubnetMask":
              case "ConnectionState":
              case "StartupComplete":

                break;

              default:
                if (!this.devicePropertyChangedFields[e.DeviceIndex].Contains(e.PropertyName)) {
                  this.devicePropertyChangedFields[e.DeviceIndex].Add(e.PropertyName);
                }
                break;
            }
          }
        }
        catch(Exception x)
        {
          // Returning here leaves whatever names were added before the exception in the list.
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": "+x.Message);
          return;
        }
      }
    }

    /// <summary>
    /// Sends multicaster property changes over the stream channel, wrapped under the
    /// "MulticasterPropChanged" key.
    /// </summary>
    protected override void HandleMulticasterPropertyChanged(String propertyName)
    {
      String METHOD = "::HandleMulticasterPropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      if (String.IsNullOrEmpty(propertyName)) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": propertyName == null");
        return;
      }

      // Sends the plain text tag, for example "::HandleMulticasterPropertyChanged: MulticastList",
      // not JSON. Processing then continues, because this name is not in the early-return list
      // below.
      if (propertyName == "MulticastList") SendStreamData(METHOD + ": " + propertyName);

      // Changes to these three properties end here with nothing sent.
      if (propertyName == "AudioStreamStatistics"   || 
          propertyName == "AudioStreamProperties"   ||
          propertyName == "AggregateMaxSample")       return;

      // Only a Telvotec routing scheme manager with a MulticastAudioStreamDevice multicaster gets
      // past this point.
      TelvotecRoutingSchemeManager telvotecRoutingSchemeManager = DeviceManager as TelvotecRoutingSchemeManager;
      if (telvotecRoutingSchemeManager == null) {
        return;
      }
      MulticastAudioStreamDevice multicaster = telvotecRoutingSchemeManager.Multicaster as MulticastAudioStreamDevice;
      if (multicaster == null) {
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": multicaster == null");
        return;
      }

      lock (this.lockMulticasterPropertyChanged) {
        try {

          String hiddenTag = String.Empty;

          Hashtable hashtable = new Hashtable();

          switch (propertyName) {
            default:
              break;
          }

          // Nothing is sent when no entries were collected for the property.
          if (hashtable.Count <= 0) return;

          Hashtable objectHash = null;

          // With a hidden tag, the entries are nested one level deeper, for example
          // {"MulticasterPropChanged":{"tag":{...}}}. Without one, the result is
          // {"MulticasterPropChanged":{...}}.
          if (String.IsNullOrEmpty(hiddenTag)) {
            objectHash = hashtable;
          }
          else {
            objectHash = new Hashtable();
            objectHash.Add(hiddenTag, hashtable);
          }

          Hashtable root = new Hashtable(); 

          root.Add("MulticasterPropChanged", objectHash);

          String json = Json.JsonEncode(root);
          if (String.IsNullOrEmpty(json)) {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: "+propertyName);
            return;
          }

          SendStreamData(json);
        }
        catch(Exception x)
        {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": "+x.Message);
          return;
        }
      }

    }

    /// <summary>
    /// Turns device-manager property changes into stream messages. Two properties get dedicated
    /// payloads; any other goes under "DevMgrPropChanged" only if it produced entries.
    /// </summary>
    protected override void HandleDeviceManagerPropertyChanged(String propertyName)
    {
      String METHOD = "::HandleDeviceManagerPropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      // An empty name means the whole device list changed. initializeProperties then runs outside
      // the lock, and for any kind of device manager, before the type check below. A null name is
      // not mapped: it falls to the default case and nothing is sent.
      if (propertyName == String.Empty) propertyName = "DeviceList";

      if (propertyName == "DeviceList") {
        this.initializeProperties();
      }

      TelvotecRoutingSchemeManager telvotecRoutingSchemeManager = DeviceManager as TelvotecRoutingSchemeManager;
      if (telvotecRoutingSchemeManager == null) {
        return;
      }

      lock (this.lockDeviceManagerPropertyChanged) {
        try {

          String hiddenTag = String.Empty;

          Hashtable hashtable = new Hashtable();

          switch (propertyName)
          {
            // Sends the same {"DiscoveredLrads":[...]} shape as
            // HandleDeviceManagerProgressCompleted, without the "DevMgrPropChanged" wrapper, and
            // returns.
            case "DiscoveredDevices":

              hiddenTag = String.Empty;

              ArrayList discoveredDevicesArrayList = this.getDiscoveredDevicesArrayList(null, null);

              Hashtable t = new Hashtable();
              t.Add("DiscoveredLrads", discoveredDevicesArrayList);

              String _json = Json.JsonEncode(t);
              if (String.IsNullOrEmpty(_json)) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: DiscoveredDevices");
                return;
              }

              this.SendStreamData(_json);
              return;

            // Each file entry is sent as its ToString text. An empty collection still sends
            // {"AudioStreamFiles":[]}, while a null collection sends nothing.
            case "AudioStreamFiles":

              hiddenTag = String.Empty;

              ReadOnlyCollection<AudioFileInfoType> audioFileInfoList = TelvotecGroupManager.AudioStreamFiles;
              if (audioFileInfoList == null) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": audioFileInfoList == null");
                return;
              }
              ArrayList streamList = new ArrayList();
              for (int index = 0; index < audioFileInfoList.Count; index++) {
                streamList.Add(audioFileInfoList[index].ToString());
              }

              Hashtable x = new Hashtable();
              x.Add("AudioStreamFiles", streamList);

              String json = Json.JsonEncode(x);
              if (String.IsNullOrEmpty(json)) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: AudioStreamFiles");
                return;
              }

              this.SendStreamData(json);
              return;

            // Any other property name with no entries ends here without sending.
            default:
              if (hashtable.Count <= 0)
              {
                return;
              }
              break;
          }

          // Same wrapping rule as the multicaster handler, under the "DevMgrPropChanged" root key.
          Hashtable objectHash = null;

          if (String.IsNullOrEmpty(hiddenTag))
          {
            objectHash = hashtable;
          }
          else
          {
            objectHash = new Hashtable();
            objectHash.Add(hiddenTag, hashtable);
          }

          Hashtable root = new Hashtable(); 

          root.Add("DevMgrPropChanged", objectHash);

          String rootJson = Json.JsonEncode(root);
          if (String.IsNullOrEmpty(rootJson)) {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: "+propertyName);
            return;
          }

          this.SendStreamData(rootJson);
        }
        catch(Exception x)
        {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": "+x.Message);
          return;
        }
      }

    }

    /// <summary>
    /// Acts only on completion of a network discovery run. The discovered list is built once and
    /// goes either to a waiting HTTP client or to stream listeners.
    /// </summary>
    protected override void HandleDeviceManagerProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      String METHOD = "::HandleDeviceManagerProgressCompleted";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      if (sender is INetworkDeviceDiscovery)
      {
        String json = String.Empty;

        ArrayList arrayList = getDiscoveredDevicesArrayList(null, null);
        // A pending HTTP request receives a bare JSON array with status 200. If encoding yields
        // nothing, it receives "[]".
        if (this.waitingForDiscoveryPostResponse)
        {
          try
          {
            // The flag is cleared before posting, so if the post throws, the flag stays cleared.
            // Control then falls through to the stream push below.
            this.waitingForDiscoveryPostResponse = false;

            json = Json.JsonEncode(arrayList);
            if (String.IsNullOrEmpty(json)) {
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: DiscoveredDevices");
              json = "[]";
            }

            this.PostWebListenerClientResponse((int)HttpStatusCode.OK, HttpStatusCode.OK.ToString(), json);
            return;
          }
          catch (Exception x)
          {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + x.Message);
          }
        }

        // Stream listeners get the list under "DiscoveredLrads". If encoding fails, only a warning
        // is logged and nothing is sent.
        Hashtable hashtable = new Hashtable();
        hashtable.Add("DiscoveredLrads", arrayList);

        json = Json.JsonEncode(hashtable);
        if (String.IsNullOrEmpty(json)) {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": JsonEncode failed: DiscoveredDevices");
        }
        else this.SendStreamData(json);

      }
    }

#endregion

#region Hypertext Transport Server Handler

    /// <summary>
    /// Parses the raw URL into an optional version, command segments and query parameters, then
    /// dispatches. Every failure becomes an HTTP error response chosen by exception type.
    /// </summary>
    protected override void HandleWebListenerServerRequest(HttpListenerRequest request, String rawRequestString)
    {
      String METHOD = "::HandleWebListenerServerRequest";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      try
      {
        // A request arriving while stopped, or a null request, gets no response from this method.
        if (!this.IsRunning || request == null) {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD);
          return;
        }

        // Every accepted request's method and URL are logged at Critical level under the
        // RemoteAction event id.
        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventId.RemoteAction, className+METHOD+":"+request.HttpMethod+": "+request.Url.ToString());

        // RawUrl keeps the query string, which is split off from the last segment below.
        String rawUrl = request.RawUrl;

        if (String.IsNullOrEmpty(rawUrl)) {
          throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_API_ROUTE, "Empty request");
        }

        // Splitting a path that begins with '/' yields an empty first element, so
        // "/telvotec/v1/status" gives four elements: "", "telvotec", "v1", "status".
        String[] routeElements = rawUrl.Split(new char[]{'/'});
        if (routeElements == null || routeElements.Length < 3)
        {
          throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Bad request");
        }

        // Validate route

        String hdrIndex = routeElements[1]; // [0] is an empty string

        // Only one option
        //
        if (hdrIndex != "telvotec") {
          throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Bad request");
        }

        // Set the api version

        String apiVersion = "v1";

        int ver = 0;

        // Parsing starts at the first segment after "telvotec".
        int index = 2;
        // The version segment counts only when it starts with 'v' and its second character is a
        // digit, so "v1" and "v2beta" both set the version and move parsing past it; any other
        // segment stays a command argument and the version stays "v1". A one-character segment
        // such as "v" throws IndexOutOfRangeException here, and an empty segment (as in
        // "/telvotec//x") fails on the first character; both end in the general handler below.
        if (routeElements[2][0] == 'v' && int.TryParse(routeElements[2][1].ToString(), out ver))
        {
          apiVersion = routeElements[2];
          index = 3;
        }

        // Needs at least one segment after the header and optional version, e.g. "/telvotec/v1"
        // has three elements, index becomes 3, and the request is rejected.
        if (!(routeElements.Length > index)) {
          throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Bad request");
        }

        // Collects everything after the header and optional version. For example,
        // "/telvotec/v1/devices/3" gives ["devices","3"].
        List<String> cmdArgsList = new List<string>();

        while(index < routeElements.Length) {
          cmdArgsList.Add(routeElements[index++]);
        }

        NameValueCollection queryNameValueCollection = new NameValueCollection();

        // Only the last segment can carry the query, since "?" follows the path. For example,
        // "/telvotec/v1/devices/3?name=a&x=1=2" yields name="a" and x="1=2", and the last segment
        // becomes "3".
        if (cmdArgsList[cmdArgsList.Count - 1].Contains('?'))
        {
          String[] queryElements = cmdArgsList[cmdArgsList.Count - 1].Split(new char[] { '?' });

          // More than one "?" throws FormatException, which the FormatException handler below
          // answers with 400.
          if (queryElements.Length > 2) {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className+METHOD+": "+rawUrl);
            throw new FormatException("Invalid format");
          }

          // A repeated key that has "=" throws DUPLICATED_PARAMETER. A bare key such as "flag" is
          // added with an empty value and is not checked. NameValueCollection.Add with an existing
          // key appends a second value.
          if (queryElements[1].Contains('&')) {
            String[] subQueryElements = queryElements[1].Split(new char[] { '&' });
            foreach (String serialQueryElements in subQueryElements) {
              if (serialQueryElements.Contains('=')) {
                String[] queryValue = serialQueryElements.Split(new char[] { '=' });
                if (queryNameValueCollection.AllKeys.Contains(queryValue[0])) throw new TelvotecException(TelvotecException.ERROR_CODE.DUPLICATED_PARAMETER, "Duplicated parameter: " + queryValue[0]);
                // Rejoining the parts after the first "=" keeps "=" inside values, so "x=1=2"
                // gives "1=2" and "a=" gives an empty value.
                queryNameValueCollection.Add(queryValue[0], String.Join("=", queryValue.Skip(1)));
              }
              else {
                queryNameValueCollection.Add(serialQueryElements, String.Empty);
              }
            }
          }
          else {
            if (queryElements[1].Contains('=')) {
              String[] queryValue = queryElements[1].Split(new char[] { '=' });
              queryNameValueCollection.Add(queryValue[0], String.Join("=", queryValue.Skip(1)));
            }
            else {
              queryNameValueCollection.Add(queryElements[1], String.Empty);
            }
          }

          // The last segment is replaced by its path part, so the command segments never contain
          // the query.
          cmdArgsList[cmdArgsList.Count-1] = queryElements[0];
        }

        // Drops an empty last segment from a trailing slash or a bare query.
        // "/telvotec/v1/status/" gives ["status"], and "/telvotec/v1/" leaves an empty list.
        if (String.IsNullOrEmpty(cmdArgsList[cmdArgsList.Count-1]))
        {
          cmdArgsList.RemoveAt(cmdArgsList.Count-1);
        }

        // Every version string, "v1" or any other such as "v2", is handled by the v1 handler.
        switch (apiVersion)
        {
          case "v1":
            handleWebListenerServerRequestV1(request.Headers, request.HttpMethod, cmdArgsList, queryNameValueCollection, rawRequestString);
            break;

          default:
            handleWebListenerServerRequestV1(request.Headers, request.HttpMethod, cmdArgsList, queryNameValueCollection, rawRequestString);
            break;
        }
      }
#region Telvotec Exceptions

      catch(InvalidOperationException x)
      {
        // Echoed request text is capped at 256 characters. For example, a 300-character request
        // becomes its first 256 characters followed by " (plus 44 more bytes)".
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        String message = getString(x.Message);
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + message);
        // InvalidOperationException maps to 500 Internal Server Error.
        PostWebListenerClientResponse((int)HttpStatusCode.InternalServerError, message, rawRequestString);
      }
		  catch(ArgumentNullException x)
      {
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        String message = getString(x.Message);
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + message);
        // ArgumentNullException must be caught before ArgumentException, which it derives from.
        // Both map to 503 Service Unavailable.
        PostWebListenerClientResponse((int)HttpStatusCode.ServiceUnavailable, message, rawRequestString);
      }
		  catch(ArgumentException x)
      {
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        String message = getString(x.Message);
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + message);
        PostWebListenerClientResponse((int)HttpStatusCode.ServiceUnavailable, message, rawRequestString);
      }
		  catch(FormatException x)
      {
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        // FormatException returns 400 with a JSON error body in place of the echoed request.
        String message = getString(x.Message);
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + message);

        // Look for common cases

        string targetClassName = x.TargetSite.ReflectedType.FullName;

        Hashtable hashtable = new Hashtable();

        if (targetClassName.StartsWith("System.Guid"))
        {
          hashtable.Add("errorCode", TelvotecException.ERROR_CODE.GUID_BAD_FORMAT);
          hashtable.Add("errorMsg", "Bad Guid format: " + message);
        }
        else
        {
          hashtable.Add("errorCode", TelvotecException.ERROR_CODE.UNKNOWN_ERROR);
          hashtable.Add("errorMsg", message);
        }        

        // The body becomes {"errorCode":...,"errorMsg":...}, so the truncation above does not
        // affect what is sent.
        rawRequestString = Json.JsonEncode(hashtable);

        PostWebListenerClientResponse((int)HttpStatusCode.BadRequest, message, rawRequestString);
      }

		  catch(TelvotecException x)
      {
        // The C# catch order rules mean TelvotecException cannot derive from any of the exception
        // types caught above it. It supplies its own HTTP status code and sends its extended
        // message as the body.
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        String httpMessage = getString(x.Message);
        String jsonMessage = getString(x.ExtendedMessage);
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventId.ProgramFlow, className + METHOD + ": " + httpMessage);
        PostWebListenerClientResponse(x.GetHttpErrorCode(), httpMessage, jsonMessage);
      }
#endregion
      catch(Exception x)
      {
        // Anything else, including an out-of-range index while parsing the version segment, is
        // answered with 404 Not Found.
        if (rawRequestString.Length > 256) {
          rawRequestString = rawRequestString.Substring(0, 256) + " (plus " + (rawRequestString.Length - 256).ToString() + " more bytes)";
        }

        String message = getString(x.Message);
        PostWebListenerClientResponse((int)HttpStatusCode.NotFound, message, rawRequestString);
      }
    }

#endregion
#region Private Methods

    /// <summary>
    /// Shared setup for both constructors. The timer and locks are created before
    /// initializeProperties, and no discovery response is pending.
    /// </summary>
    private void initializeFields() {
      String METHOD = "::initializeFields";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventId.Method, className+METHOD);

      this.timer = new System.Timers.Timer(500);
      // AutoReset false makes the timer raise Elapsed once per Start. With no synchronizing object
      // set, timer_Elapsed then runs on a thread-pool thread.
      this.timer.AutoReset = false;
      this.timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);

      this.lockDevicePropertyChanged = new Object();
      this.lockMulticasterPropertyChanged = new Object();
      this.lockDeviceManagerPropertyChanged = new Object();

      this.waitingForDiscoveryPostResponse = false;

      this.initializeProperties();
    }

#endregion

  }
}
