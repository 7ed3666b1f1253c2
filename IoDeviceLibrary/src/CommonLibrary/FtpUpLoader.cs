/*
 * Uploads one local file over FTP and renames files in a remote directory, all with the
 * credentials given to the constructor. UpLoad first probes for the target with a file-size
 * request. When the target is there, the option decides between throwing, moving the old file
 * aside under a timestamped name, or writing over it. Every request goes through createRequest,
 * which builds the URI from host, RemoteDirectory and the file name and uses binary mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace CommonLibrary
{
    /// <summary>
    /// Uploads one local file to a directory of an FTP server (e.g. firmware to a device), and
    /// renames files there. The FileTransferOption says what happens when the target exists.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FtpUpLoader : IDisposable
    {
        private const string className = "FtpUpLoader";

        private readonly string host;
        private readonly NetworkCredential credential;

        public string LocalFilePath { get; set; }
        public string RemoteFileName { get; set; }
        public string RemoteDirectory { get; set; }

        public FtpUpLoader(string host, string remoteDirectory, string userName, string password)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.Enter, className + "::FtpUpLoader");
            this.host = host;
            RemoteDirectory = remoteDirectory;
            credential = new NetworkCredential(userName, password);
        }

        /// <summary>Renames fileName to newFileName in the remote directory.</summary>
        public void RenameTargetFile(string fileName, string newFileName)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.NETWORK, className + "::RenameTargetFile: " + fileName + " -> " + newFileName);
            FtpWebRequest request = createRequest(fileName, WebRequestMethods.Ftp.Rename);
            request.RenameTo = newFileName;
            // The rename is carried out by GetResponse; the response is closed at once because
            // nothing in it is used.
            request.GetResponse().Close();
        }

        /// <summary>Uploads LocalFilePath as RemoteFileName.</summary>
        public void UpLoad(FileTransferOption option)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.NETWORK, className + "::UpLoad: " + ToString());
            if (targetExists())
            {
                switch (option)
                {
                    case FileTransferOption.Abort:
                        throw new IOException(className + "::UpLoad: " + RemoteDirectory + RemoteFileName + " exists");
                    case FileTransferOption.Rename:
                        // Moves the old file aside as RemoteFileName plus "_" and a 14-digit local
                        // timestamp down to the second. Any other option value falls through, and
                        // the upload overwrites the target.
                        RenameTargetFile(RemoteFileName, RemoteFileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                        break;
                }
            }

            FtpWebRequest request = createRequest(RemoteFileName, WebRequestMethods.Ftp.UploadFile);
            // The request stream is closed before GetResponse, which completes the transfer and
            // throws a WebException if the server reports an error.
            using (Stream target = request.GetRequestStream())
            using (FileStream source = File.OpenRead(LocalFilePath))
            {
                source.CopyTo(target);
            }
            request.GetResponse().Close();
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            // For tracing only: built by plain concatenation, without createRequest's slash
            // handling.
            return "ftp://" + host + RemoteDirectory + RemoteFileName + " <- " + LocalFilePath;
        }

        private bool targetExists()
        {
            try
            {
                // Any WebException, whatever its cause, counts as "no file there".
                createRequest(RemoteFileName, WebRequestMethods.Ftp.GetFileSize).GetResponse().Close();
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private FtpWebRequest createRequest(string fileName, string method)
        {
            string directory = (RemoteDirectory ?? string.Empty).Trim('/');
            string path = directory.Length == 0 ? fileName : directory + "/" + fileName;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + host + "/" + path);
            request.Method = method;
            request.Credentials = credential;
            request.UseBinary = true;
            return request;
        }
    }
}
