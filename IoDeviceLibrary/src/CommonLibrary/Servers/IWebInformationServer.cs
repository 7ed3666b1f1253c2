/*
 * Declares the contract for a server that answers web listener requests and can also push text to
 * a stream endpoint, with a separate enabled flag for each. Incoming requests and request errors
 * arrive as events, replies go out through PostWebListenerClientResponse, and stream text goes out
 * through SendStreamData. Settings are persisted through the load and save option methods, and
 * property changes are reported through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace CommonLibrary.Servers
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IWebInformationServer : IDisposable, INotifyPropertyChanged
    {
        event System.IO.ErrorEventHandler WebListenerClientRequestError;
        event ClientRequestReceivedEventHandler WebListenerClientRequestReceived;
        bool IsRunning { get; }
        string WebListenerScheme { get; set; }
        string WebListenerHost { get; set; }
        string WebListenerPath { get; set; }
        string WebListenerPort { get; set; }
        Encoding Encoding { get; set; }
        string StreamHost { get; set; }
        int StreamPort { get; set; }
        bool WebServerEnabled { get; set; }
        bool StreamEnabled { get; set; }
        bool AllowSameIpMultipleConnections { get; set; }
        int HeartBeatCount { get; set; }
        void Start();
        void Stop();
        void PostWebListenerClientResponse(int statusCode, string statusDescription, string data);
        void SendStreamData(string data);
        void LoadOptionSettings();
        void SaveOptionSettings();
    }
}
