/*
 * Builds the password word of a login in one of two forms. The first is a plain "=password="
 * argument. The second is a "=response=" word carrying an MD5 digest computed from the password
 * and a hex challenge. The chosen constructor stores its inputs in Password and Hash, and
 * InitializeProperties resets both to empty. CreateResponse passes parsing to the base class and
 * flags a "!fatal" reply.
 */
using CommonLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RouterLibrary.Protocol.MikroTik
    {
    class LoginPasswordCommand : MikroTikCommand
        {
        #region Constants

        private const String className = "LoginPasswordCommand";

        protected const String COMMAND_ARGUMENT_PASSWORD = "=password=";

        #endregion

        #region Access Properties

        public String Password
            {
            get;
            private set;
            }

        /// <summary>
        /// Holds the hex challenge used for the digest, or an empty string when the plain
        /// constructor was used.
        /// </summary>
        public String Hash
            {
            get;
            private set;
            }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The word sent is "=response=00" followed by 32 lowercase hex digits, because MD5 gives
        /// 16 bytes and each one prints as two digits. encodePassword runs inside the base call,
        /// before Password and Hash are assigned.
        /// </summary>
        public LoginPasswordCommand(string password, string hash) : base("=response=" + "00" + encodePassword(password, hash), true)
            {
            const String methodName = "::LoginPasswordCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            Password = password;
            Hash = hash;
            }

        /// <summary>
        /// Sends the password as given, with no hashing. A null password produces just
        /// "=password=", because string concatenation treats null as empty, and Password is then
        /// stored as null.
        /// </summary>
        public LoginPasswordCommand(String password) : base(COMMAND_ARGUMENT_PASSWORD + password, true)
            {
            const String methodName = "::LoginPasswordCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            Password = password;
            Hash = String.Empty;
            }

        #endregion

        #region Access Methods

        #endregion

        #region Public Methods

        public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
            {
            const String methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            // The base parsing sets Response. A non-positive length means the reply is not
            // complete yet, and this override does not change WaitingForResponse in that case.
            int responseDataLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (responseDataLength <=  0 )
                {
                Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TracingEvents.PROTOCOL_EVENT, className + methodName + ": Partial response received");
                return 0;
                }

            // A "!fatal" reply still returns its length, but it sets WaitingForResponse to true
            // and logs a warning that includes the message.
            if (Response.Message.Contains("!fatal") == true)
                {
                WaitingForResponse = true;
                Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TracingEvents.PROTOCOL_ERROR, className + methodName + ": !fatal response received: " + Response.Message);
                }

            return (responseDataLength);
            }
        #endregion

        #region Protected Virtual Methods

        protected override void InitializeProperties()
            {
            const String methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            // The base reset runs first, then both credentials are cleared to empty strings rather
            // than null.
            base.InitializeProperties();
            Password = String.Empty;
            Hash = String.Empty;
            }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: the hash "0a1b" becomes the bytes 0x0A 0x1B. With the password "pw", the digest
        /// input is 00 70 77 0A 1B, and the result is the MD5 of those five bytes written in hex.
        /// </summary>
        private static string encodePassword  (string password, string hash)
            {
            const String methodName = "::EncodePassword";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            byte[] md5hash = new byte[hash.Length / 2];

            // Reads the challenge two hex digits at a time. An odd trailing digit is ignored, and
            // a pair that is not hex makes byte.Parse throw.
            for (int i = 0; i <= hash.Length - 2; i += 2)
                {
                md5hash[i / 2] = byte.Parse(hash.Substring(i, 2), NumberStyles.HexNumber);
                }
            byte[] data = new byte[1 + password.Length + md5hash.Length];
            data[0] = 0x00;
            // ASCII encoding gives one byte per character and replaces other characters with '?'.
            // That keeps password.Length equal to the byte count, which the offsets here rely on.
            Encoding.ASCII.GetBytes(password.ToCharArray()).CopyTo(data, 1);
            md5hash.CopyTo(data, 1 + password.Length);

            MD5 md5Hasher = new MD5CryptoServiceProvider();
            byte[] md5Data = md5Hasher.ComputeHash(data);

            string encodedPassword = "";
            foreach (byte b in md5Data)
                {
                encodedPassword = encodedPassword + b.ToString("x2");
                }
            return (encodedPassword);
            }
        #endregion
        }
    }
