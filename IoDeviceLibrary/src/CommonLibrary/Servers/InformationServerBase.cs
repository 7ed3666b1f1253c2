/*
 * Defines the request callback used by the web server contract and a smaller server contract
 * limited to start, stop and loading settings. IWebInformationServer declares these same members
 * itself rather than inheriting IInformationServer.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace CommonLibrary.Servers
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void ClientRequestReceivedEventHandler(object sender, HttpListenerRequest request, string requestString);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IInformationServer : IDisposable, INotifyPropertyChanged
    {
        bool IsRunning { get; }
        void Start();
        void Stop();
        void LoadOptionSettings();
    }
}
