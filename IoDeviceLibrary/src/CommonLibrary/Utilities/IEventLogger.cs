/*
 * Defines a logger that is started and stopped explicitly; LoggingEnabled is the settable switch
 * and IsLogging reports the current state. Lines enter through WriteLine, optionally with a trace
 * flag, EventLineAdded reports new lines, and the log is exposed as verbose and concise
 * DataTables.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IEventLogger : IDisposable, INotifyPropertyChanged
    {
        event EventHandler<EventLineAddedEventArgs> EventLineAdded;
        bool LoggingEnabled { get; set; }
        bool IsLogging { get; }
        string Path { get; set; }
        char Delimiter { get; }
        int FolderSizeLimit { get; }
        DataTable TableVerbose { get; }
        DataTable TableConcise { get; }
        void Start();
        void Stop();
        void WriteLine(string line);
        void WriteLine(string line, bool trace);
        void LoadOptionSettings();
        void SaveOptionSettings();
    }
}
