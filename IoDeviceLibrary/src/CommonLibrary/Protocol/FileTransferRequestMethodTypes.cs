/*
 * Names the file transfer operations that a request can ask for.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    [ComVisible(false)]
    public enum FileTransferRequestMethodTypes
    {
        /// <summary>
        /// At 0, Null is the value any unset field of this enum holds.
        /// </summary>
        Null,
        Append_File,
        Delete_File,
        Download_File,
        Get_Date_Timestamp,
        Get_File_Size,
        List_Directory,
        List_Directory_Details,
        Make_Directory,
        Print_Working_Directory,
        Remove_Directory,
        Rename,
        Upload_File,
        Upload_File_With_Unique_Name,
    }
}
