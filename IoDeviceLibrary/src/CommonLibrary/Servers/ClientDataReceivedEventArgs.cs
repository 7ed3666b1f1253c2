using System;
using System.Runtime.InteropServices;
using System.Linq;

namespace CommonLibrary.Servers {

    [ComVisible(false)]
    public class ClientDataReceivedEventArgs : EventArgs {

        /// <summary>
        /// className prefixes the method name in each trace message, e.g.
        /// "ClientDataReceivedEventArgs::Clone".
        /// </summary>
        private const string className = nameof(ClientDataReceivedEventArgs);

        public object Sender { get; private set; }
        public byte[] Data { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// Length follows the array's size, or stays 0 when data is null.
        /// </summary>
        public ClientDataReceivedEventArgs(object sender, byte[] data) {
            string mn = "::" + nameof(ClientDataReceivedEventArgs);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            Sender = sender;
            Data = data;
            Length = 0;
            if (Data != null) {
                Length = Data.Length;
            }
        }

        /// <summary>
        /// Length is stored as given and is not checked against data, so a 1024-byte buffer holding
        /// 10 received bytes can be passed with length 10.
        /// </summary>
        public ClientDataReceivedEventArgs(object sender, byte[] data, int length) {
            string mn = "::" + nameof(ClientDataReceivedEventArgs);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            Sender = sender;
            Data = data;
            Length = length;
        }

        /// <summary>
        /// The bytes are copied into a new array, so the copy keeps no link to this Data. With
        /// length &lt;= 0 all Length bytes are copied; otherwise length bytes are copied, e.g.
        /// Length 10 and Clone(4) give a 4-byte array. Buffer.BlockCopy throws if Data is null or
        /// the count exceeds Data's size.
        /// </summary>
        public ClientDataReceivedEventArgs Clone(int length = 0) {
            string mn = "::" + nameof(Clone);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            byte[] data = null;
            if (length <= 0) {
                data = new byte[Length];
                Buffer.BlockCopy(Data, 0, data, 0, Length);
            }
            else {
                data = new byte[length];
                Buffer.BlockCopy(Data, 0, data, 0, length);
            }
            // The copy carries this instance's Length, or the number of bytes copied if that is fewer.
            return new ClientDataReceivedEventArgs(Sender, data, Math.Min(Length, data.Length));
        }

        /// <summary>
        /// Because of the "as" cast, instances of derived types also reach the field comparison.
        /// </summary>
        public override bool Equals(object obj) {
            string mn = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            if (obj == null) {
                return false;
            }
            ClientDataReceivedEventArgs t = obj as ClientDataReceivedEventArgs;
            if (t == null) {
                return false;
            }
            return this.equals(this, t);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Derived types start with an empty, non-null Data and a Length of 0.
        /// </summary>
        protected ClientDataReceivedEventArgs(object sender) {
            string mn = "::" + nameof(ClientDataReceivedEventArgs);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            this.Sender = sender;
            this.Data = new byte[0];
            this.Length = 0;
        }

        private bool equals(ClientDataReceivedEventArgs a,
                                             ClientDataReceivedEventArgs b) {
            string mn = "::" + nameof(equals);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + mn);

            if (a == null && b == null) {
                return true;
            }
            if (a == null || b == null) {
                return false;
            }
            // Both operands are typed object, so Sender is compared by reference identity.
            if (a.Sender != b.Sender) {
                return false;
            }
            if (a.Length != b.Length) {
                return false;
            }
            // SequenceEqual compares the whole arrays, not just the first Length bytes. A null
            // Data equals only another null Data.
            return (a.Data == null || b.Data == null) ? a.Data == b.Data : a.Data.SequenceEqual<byte>(b.Data);
        }
    }
}
