/*
 * Builds the Barix discovery command "c=65535" and parses the streamer's reply out of a circular
 * receive buffer. CreateResponse scans forward from startIndex, wrapping to index 0 at the buffer
 * end, until a byte the base class treats as a terminator is either the last available byte or is
 * followed by a NUL. That span becomes a BarixResponse, and its text then sets Error, Acknowledge
 * and WaitingForResponse. OK, ACK and short replies containing "SEC" or "BYTE" keep the command
 * waiting, ERROR stops it, and any other text is parsed into a Responses.Discover. The return
 * value is the number of bytes consumed, including trailing control bytes, or 0 when the reply is
 * incomplete or rejected.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Commands
{
  //  c = will cause the Exstreamer to return the 4 strings:
  //  - Firmware Version
  //  - Device Code Name
  //  - Boot Loader Version
  //  - MAC Address
  //  separated by line feeds in the above sequence.

  //  Example:
  //  sent: c=65535
  //  receive: 0
  //  response: Exstreamer Rev. 7,Exstreamer 100,Ver 1.2 Jan 21 2009,00:0e:de:01:10:b6

  internal class Discover : BarixCommand
  {
    const string className = "Discover";
    /// <summary>
    /// Hides the base constant; the constructor sends it as the text "c=65535", and CreateResponse
    /// matches it in the reply "ACK 65535".
    /// </summary>
    public new const int COMMAND = 65535;
    /// <summary>
    /// Typed view of base.Response. The getter's cast throws if base.Response holds a plain
    /// BarixResponse, and CreateResponse stores exactly that until it reaches the payload branch,
    /// so read this only after a discovery payload has been parsed.
    /// </summary>
    new public AudioStreamerLibrary.Protocol.Barix.Responses.Discover Response
    {
      get { return (AudioStreamerLibrary.Protocol.Barix.Responses.Discover)base.Response; }
      protected set { base.Response = value; }
    }

    public Discover()
      : base("c=" + COMMAND.ToString())
    {
      string funcName = "::Discover";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      this.Message += " (Discover)";
    }

    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // serverResponse is the read index into the circular buffer and responseLength counts the
      // bytes consumed. The response string is built only for the trace written when the reply is
      // incomplete.
      int serverResponse = startIndex;
      int responseLength = 0;
      String response = String.Empty;
      while (responseLength < dataLength)
      {
        // Each byte is widened to a char one-to-one, so only single-byte text is reproduced
        // faithfully.
        response += ((char)dataBuffer[serverResponse]).ToString();
        if (IsEndOfResponseIndex(dataBuffer[serverResponse]))
        {
          responseLength++;
          serverResponse++;

          // Wraps the read index, for example from 1023 to 1024 and then to 0 in a 1024-byte
          // buffer.
          if (serverResponse >= dataBuffer.Length)
          {
            serverResponse = 0;
          }

          // If more data follows and the next byte is not NUL, scanning continues, so terminators
          // between fields stay inside one reply.
          if (responseLength == dataLength ||
              dataBuffer[serverResponse] == '\0')
          {
            // The response is the responseLength bytes read from startIndex, up to and including
            // the terminator.
            base.Response = new BarixResponse(dataBuffer, startIndex, responseLength);

            // An empty reply keeps the command waiting and reports no bytes consumed.
            if (base.Response == null ||
                String.IsNullOrEmpty(base.Response.Message))
            {
              this.Error = false;
              this.Acknowledge = false;
              this.WaitingForResponse = true;

              Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": base.Response == null || String.IsNullOrEmpty(base.Response.Message) == true");
              return 0;
            }

            string message = base.Response.Message;
            if (message == "OK")
            {
              this.Error = false;
              this.Acknowledge = false;
              this.WaitingForResponse = true;

              Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": OK response received: " + message);
            }
            else
            if (message == "ACK" ||
                message == "<ACK/>")
            {
              this.Error = false;
              this.Acknowledge = true;
              this.WaitingForResponse = true;

              Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": ACK response received: " + message);
            }
            else
            if (message == "ACK " + COMMAND)
            {
              this.Error = false;
              this.WaitingForResponse = true;

              Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": ACK response received: " + message);
            }
            else
            if (message == "ERROR")
            {
              this.Acknowledge = false;
              this.Error = true;
              this.WaitingForResponse = false;

              Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": ERROR response received: " + message);
            }
            else
            if (message.Length < 20 &&
                (message.Contains("SEC") ||
                 message.Contains("BYTE")))
            {
              this.WaitingForResponse = true;
              //  Don't reset the stream when data is received.
            }
            else
            {
              try
              {
                // Any other text is taken as the discovery payload. Waiting stops before parsing,
                // so a payload with missing fields still ends the wait and only produces a trace.
                this.WaitingForResponse = false;

                this.Response = new AudioStreamerLibrary.Protocol.Barix.Responses.Discover(base.Response);
                if (this.Response == null ||
                    this.Response.Discovery == null ||
                    this.Response.Discovery.FirmwareVersion == null)
                {
                  Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": Response invalid: " + message);
                }
              }
              catch (Exception e)
              {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": Failed to create response: " + message + Environment.NewLine + e.Message.ToUpper());
                // A parse failure resets the command and reports nothing consumed.
                this.Reset();
                return 0;
              }
            }

            // Also consumes trailing control bytes (0x00–0x1F). Example: with bytes "OK\n\0",
            // dataLength 4, and '\n' treated as a terminator, the reply spans 3 bytes, this loop
            // takes the NUL, and 4 is returned.
            while (dataBuffer[serverResponse] <= 0x1F && responseLength < dataLength)
            {
              responseLength++;
              serverResponse++;

              if (serverResponse >= dataBuffer.Length)
              {
                serverResponse = 0;
              }
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": length: " + responseLength.ToString() + ", message: " + message);
            return responseLength;
          }
        }

        // For a byte that is not a terminator, this is the only advance.
        responseLength++;
        serverResponse++;
        if (serverResponse >= dataBuffer.Length)
        {
          serverResponse = 0;
        }
      }

      // The data ran out without a complete reply; dataLength 0 lands here directly.
      Debugging.TRACE_EVENT(TraceEventType.Information, (uint)Debugging.TraceEventId.VERBOSE, className + funcName + ": Incomplete response received: " + response);
      return 0;
    }
  }
}
