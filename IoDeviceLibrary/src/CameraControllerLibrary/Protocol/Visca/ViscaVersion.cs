namespace CameraControllerLibrary.Protocol.Visca
{
    using System;
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA version response class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ViscaVersion
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaVersion";

        /// <summary>
        /// INDEX_OF_VENDER_ID
        /// </summary>
        private const int INDEX_OF_VENDER_ID = 2;

        /// <summary>
        /// INDEX_OF_MODEL_ID
        /// </summary>
        private const int INDEX_OF_MODEL_ID = 4;

        /// <summary>
        /// INDEX_OF_ROM_VERSION
        /// </summary>
        private const int INDEX_OF_ROM_VERSION = 6;

        /// <summary>
        /// prefix for model ID
        /// </summary>
        private const string modelIdPrefix = "FCB-";

        /// <summary>
        /// Filled with the SonyModelIdType values when the object is constructed.
        /// </summary>
        private Array sonyModelIds;

        #region properties

        /// <summary>
        /// VISCA vender ID
        /// </summary>
        public string VenderId { get; private set; }

        /// <summary>
        /// VISCA model ID
        /// </summary>
        public string ModelId { get; private set; }

        /// <summary>
        /// Sony VISCA model ID
        /// </summary>
        public SonyModelIdType SonyModelId { get; private set; }

        /// <summary>
        /// VISCA ROM version
        /// </summary>
        public string RomVersion { get; private set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ViscaVersion()
        {
            string methodName = "::ViscaVersion()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            initializeProperties();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="versionResponse">version response message</param>
        public ViscaVersion(byte[] versionResponse) 
        {
            string methodName = "::ViscaVersion(byte[])";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            // The defaults come first so a short reply still leaves every field as "UNKNOWN"
            // rather than null.
            initializeProperties();
            

            // The ROM version reads index 7, so at least 9 bytes are required. Shorter replies are
            // traced and keep the defaults, while a null array throws.
            if (versionResponse.Length <= 8) // make sure DataLength is okay
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, className + methodName + ": DataLength too short.");
            }
            else
            {
                // Each field is two bytes in big-endian order; bytes 0x00 0x20 give 0x0020.
                ushort venderId = (ushort)((versionResponse[INDEX_OF_VENDER_ID] << 8) + versionResponse[INDEX_OF_VENDER_ID + 1]);
                parseVenderId(venderId);

                ushort modelId = (ushort)((versionResponse[INDEX_OF_MODEL_ID] << 8) + versionResponse[INDEX_OF_MODEL_ID + 1]);
                parseModelId(modelId);

                ushort romVersion = (ushort)((versionResponse[INDEX_OF_ROM_VERSION] << 8) + versionResponse[INDEX_OF_ROM_VERSION + 1]);
                parseRomVersion(romVersion);

                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + ": " + ToString());                
            }
        }//ctor
       
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            return "Vendor: " + VenderId + ", Model: " + ModelId + ", Version: " + RomVersion;
        }
        #endregion constructors

        #region private help

        /// <summary>
        /// Initialize properties
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            sonyModelIds = Enum.GetValues(typeof(SonyModelIdType));
            VenderId = "UNKNOWN";
            ModelId = "UNKNOWN";
            RomVersion = "UNKNOWN";
            
        }

        /// <summary>
        /// Parse vender ID
        /// </summary>
        /// <param name="venderId">vender ID</param>
        private void parseVenderId(int venderId)
        {
            string methodName = "::parseVenderId";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            try
            {
                string venderIdString = venderId.ToString();
                // An undefined number parses to plain digits, which TryParse then replaces with
                // four-digit hex.
                object venderIdObject = Enum.Parse(typeof(ViscaVendorIdType), venderIdString);
                VenderId = venderIdObject.ToString();
                int numericId;
                bool status = Int32.TryParse(VenderId, out numericId);
                if (status)
                {
                    //not an ID we know, make the string the hex value
                    VenderId = "0x" + venderId.ToString("X4");
                }
            }
            catch (Exception)
            {
                VenderId = "0x" + venderId.ToString("X4");
            }
        }//parseVenderId

        /// <summary>
        /// Parse model ID
        /// </summary>
        /// <param name="modelId">model ID</param>
        private void parseModelId(int modelId)
        {
            string methodName = "::parseModelId";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            try
            {
                string modelIdNumberString = modelId.ToString(); // "1073"
                // Numbers outside the short range of the enum make Enum.Parse throw, and the catch
                // shows them as hex. EX980 and EX980P share 1073, so the name ToString returns for
                // that value is one of the two.
                SonyModelId = (SonyModelIdType)Enum.Parse(typeof(SonyModelIdType), modelIdNumberString);
                ModelId = modelIdPrefix + SonyModelId.ToString();
                int numericId;
                bool status = Int32.TryParse(ModelId, out numericId);
                if (status)
                {
                    //not an ID we know, make the string the hex value
                    ModelId = "0x" + modelId.ToString("X4");
                }
            }
            catch (Exception)
            {
                ModelId = "0x" + modelId.ToString("X4");
            }
        }//parseModelId

        /// <summary>
        /// Parse ROM version number
        /// </summary>
        /// <param name="romVersion">ROM version</param>
        private void parseRomVersion(int romVersion)
        {
            string methodName = "::parseRomVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // The ROM version is shown only as hex, such as "0x0123", with no further decoding.
            RomVersion = "0x" + romVersion.ToString("X4");
        }
        #endregion private help

        /// <summary>
        /// Members share values, so comparing SonyModelId cannot tell EX980 from EX980P.
        /// </summary>
        public enum SonyModelIdType : short
        {
            EX980 = 1073,
            EX980P = 1073,
            EX980S = 1074,
            EX980SP = 1075,
            EX480C = 1076,
            EX480CP = 1077,
            EX48C = 1078,
            EX48CP = 1079,
            EV7520 =    1135,
            EV7520A =   1600,
            
        }
        private enum ViscaVendorIdType : int
        {
            Sony = 0x0020
        }
    }//class ViscaVersion
}//namespace CameraControllerLibrary.Protocol.Visca
