using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.JSON;

namespace ObneVex.Utilities
{
    /// <summary>
    /// An error of the Telvotec web API: an error code, its message, the guid of the device it
    /// concerns (if any) and the per-device errors gathered while serving the request.
    /// ExtendedMessage is the JSON body sent back to the client ("errorCode", "errorMsg", as the
    /// web server's own FormatException answer writes them).
    /// </summary>
    [ComVisible(false)]
    public class TelvotecException : Exception
    {
        public enum ERROR_CODE
        {
            UNKNOWN_ERROR = 0,
            EMPTY_REQUEST,
            EMPTY_API_ROUTE,
            INVALID_REQUEST_FORMAT,
            REQUEST_NOT_SUPPORTED,
            UNKNOWN_PARAMETER,
            DUPLICATED_PARAMETER,
            KEY_NOT_SUPPORTED,
            INVALID_DIGEST,
            GUID_BAD_FORMAT,
            GUID_NOT_FOUND,
            WRONG_GUID_TYPE,
            ERROR_DECODING_GUID,
            MISSING_GUID_ARRAY,
            MISSING_PARAMETER_GUID,
            MISSING_NAME,
            DEVICE_NOT_FOUND,
            DEVICE_NOT_CONNECTED,
            DEVICE_MANAGER_NOT_CONNECTED,
            GROUP_MANAGER_NOT_CONNECTED,
            MASS_NOTIFIER_NOT_CONNECTED,
            ERROR_DELETING_DEVICE,
            ERROR_DISCOVERING_DEVICE_LIST,
            ERROR_DEVICE_IS_PLAYING,
            ERROR_MUTING_DRIVERS,
            MISSING_DRIVERS,
            INVALID_DRIVER,
            INVALID_DRIVERS_ARRAY,
            MISSING_ATTENUATION,
            INVALID_ATTENUATION,
            AUDIO_FILE_NOT_FOUND,
            AUDIO_SIZE_DOES_NOT_MATCH,
            ERROR_CONVERTING_AUDIO,
            ERROR_DECODING_AUDIO,
            ERROR_DELETING_AUDIO,
            ERROR_GETTING_AUDIO,
            ERROR_WRITTING_AUDIO,
            TRANSFER_ALREADY_IN_PROGRESS,
            REMOTE_AUDIO_PLAY_NOT_SUPPORTED,
            MISSING_FILENAME,
            INVALID_FILENAME,
            INVALID_FILENAME_OR_KEY,
            MISSING_MIMETYPE,
            INVALID_MIMETYPE,
            MISSING_RESOURCE,
            MISSING_RESOURCE_OR_URI,
            MISSING_URI,
            NULL_RESOURCE,
            NULL_ALERT,
            NULL_ALERT_INFO,
            NULL_NOTIFICATION,
            NULL_NOTIFICATION_BODY,
            MISSING_CCO_ARRAY,
            MISSING_CCO_FIELD,
            MISSING_CCO_VALUE_FIELD
        }

        public ERROR_CODE ErrorCode { get; private set; }

        public string ErrorMessage { get; private set; }

        public string Guid { get; private set; }

        public List<TelvotecException> ErrorList { get; private set; }

        public TelvotecException(ERROR_CODE errorCode, string errorMessage) : this(errorCode, errorMessage, (string)null)
        {
        }

        public TelvotecException(ERROR_CODE errorCode, string errorMessage, string guid) : base(errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            Guid = guid;
        }

        public TelvotecException(ERROR_CODE errorCode, string errorMessage, List<TelvotecException> errorList) : this(errorCode, errorMessage, (string)null)
        {
            ErrorList = errorList;
        }

        /// <summary>
        /// The JSON error body: errorCode, errorMsg, the guid (if any) and the per-device errors.
        /// </summary>
        public string ExtendedMessage
        {
            get { return Json.JsonEncode(ToHashtable()); }
        }

        private Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("errorCode", ErrorCode);
            hashtable.Add("errorMsg", ErrorMessage);
            if (Guid != null)
            {
                hashtable.Add("guid", Guid);
            }
            if (ErrorList != null)
            {
                ArrayList errors = new ArrayList();
                foreach (TelvotecException error in ErrorList)
                {
                    errors.Add(error.ToHashtable());
                }
                hashtable.Add("errors", errors);
            }
            return hashtable;
        }

        /// <summary>
        /// The HTTP status of the answer: not found for a missing device, guid or file, service
        /// unavailable when the device side is not connected, internal error for an unknown
        /// error, else bad request.
        /// </summary>
        public int GetHttpErrorCode()
        {
            switch (ErrorCode)
            {
                case ERROR_CODE.GUID_NOT_FOUND:
                case ERROR_CODE.DEVICE_NOT_FOUND:
                case ERROR_CODE.AUDIO_FILE_NOT_FOUND:
                    return (int)HttpStatusCode.NotFound;
                case ERROR_CODE.DEVICE_NOT_CONNECTED:
                case ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED:
                case ERROR_CODE.GROUP_MANAGER_NOT_CONNECTED:
                case ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED:
                    return (int)HttpStatusCode.ServiceUnavailable;
                case ERROR_CODE.UNKNOWN_ERROR:
                    return (int)HttpStatusCode.InternalServerError;
                default:
                    return (int)HttpStatusCode.BadRequest;
            }
        }
    }
}
