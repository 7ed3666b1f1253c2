/*
 * Sends the "config" command through BarixCommand_cmd and, once the base class has framed a reply,
 * fills network settings and three audio URLs from it. The reply text is split on commas into
 * label and value fields. It is accepted only when its last field is exactly "OK config";
 * otherwise the command keeps waiting and returns 0. The properties start as empty strings or 0,
 * and any label missing from the reply leaves its value unchanged.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
  internal class GetConfig : BarixCommand_cmd
  {
    const string className = "GetConfig";
    const string COMMAND = "config";

    public string IpAddress { get; private set; }
    public string Netmask { get; private set; }
    public string DefaultGateway { get; private set; }
    public string DhcpHostName { get; private set; }

    /// <summary>
    /// Stays 0 both before a reply arrives and when the reply's value is not an integer.
    /// </summary>
    public int WebServerPort { get; private set; }

    /// <summary>
    /// Url1 to Url3 come from the High, Medium and Low Priority Audio fields, in that order.
    /// </summary>
    public string Url1 { get; private set; }
    public string Url2 { get; private set; }
    public string Url3 { get; private set; }

    public GetConfig()
      : base(COMMAND)
    {
      string funcName = "::GetConfig";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      this.Message += " (GetConfig)";

      this.IpAddress = String.Empty;
      this.Netmask = String.Empty;
      this.DefaultGateway = String.Empty;
      this.DhcpHostName = String.Empty;
      this.WebServerPort = 0;

      this.Url1 = String.Empty;
      this.Url2 = String.Empty;
      this.Url3 = String.Empty;
    }
    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // The base class frames the reply and returns the bytes consumed; a value of 0 or less means
      // no complete reply yet.
      int serverResponse = base.CreateResponse(dataBuffer, startIndex, dataLength);

      if (serverResponse <= 0)
      {
        // The diagnostic dump reads dataLength bytes starting at index 0, not at startIndex.
        if(dataLength > 0) {
          string response = string.Empty;
          for(int idx=0; idx<dataLength; idx++) {
            response += ((char)dataBuffer[idx]).ToString();
          }

          Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": response: " + response);
        }
        return serverResponse;
      }

      //  SERVER MODE:
      //  IP Address 192.168.1.128<CR>
      //  Netmask 255.255.255.0< CR >
      //  Default Gateway 192.168.1.1<CR>
      //  DHCP Client Disabled<CR>
      //  DHCP Host Name<CR>
      //  Web Server Port: 80<CR>
      //  MAC Address: 00: ee: de: 01: 81: c1<CR>

      //  High Priority Audio: ?<CR>
      //  Medium Priority Audio: ?<CR>
      //  Low Priority Audio: ?<CR>
      //  Ethernet Connection: Auto Negotiate<CR>
      //  Mode: Server<CR>
      //  Load: 8%<CR>

      if (this.Response == null)
      {
        // No parsed reply: keep waiting and report nothing consumed.
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": this.Response == null");
        this.WaitingForResponse = true;
        return 0;
      }

      string message = this.Response.Message;
      if (String.IsNullOrEmpty(message))
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
        // An empty message still returns the consumed count but parses nothing.
        return serverResponse;
      }

      string[] data = message.Split(',');
      if (data == null || data.Length == 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: data == null || data.Length <= 0: " + message);
        this.WaitingForResponse = true;
        return 0;
      }

      if (data[data.Length - 1] != "OK " + COMMAND)
      {
        this.WaitingForResponse = true;
        return 0;
      }

      try
      {
        // idx advances inside the body: first the label, then the value for a known label. An
        // unknown label skips only itself, so in "Foo,bar,OK config" each of the three fields is
        // tested as a label in turn.
        for (int idx = 0; idx < data.Length; )
        {
          string id = data[idx++];
          if (id == "IP Address")
          {
            this.IpAddress = data[idx++];
          }
          else
          if (id == "Netmask")
          {
            this.Netmask = data[idx++];
          }
          else
          if (id == "Default Gateway")
          {
            this.DefaultGateway = data[idx++];
          }
          else
          if (id == "DHCP Host Name")
          {
            this.DhcpHostName = data[idx++];
          }
          else
          if (id == "Web Server Port")
          {
            int webServerPort = 0;
            // A value of "80" gives 80; a non-numeric value gives 0 because TryParse fails.
            int.TryParse(data[idx++], out webServerPort);

            this.WebServerPort = webServerPort;
          }
          else
          if (id == "High Priority Audio")
          {
            this.Url1 = data[idx++];
          }
          else
          if (id == "Medium Priority Audio")
          {
            this.Url2 = data[idx++];
          }
          else
          if (id == "Low Priority Audio")
          {
            this.Url3 = data[idx++];
          }
          else
          {
            continue;
          }
        }
      }
      catch (Exception e)
      {
        // Fields assigned before an exception keep their values, and the consumed count is still
        // returned.
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": Response exception: " + e.ToString());
      }

      return serverResponse;
    }
  }
}
