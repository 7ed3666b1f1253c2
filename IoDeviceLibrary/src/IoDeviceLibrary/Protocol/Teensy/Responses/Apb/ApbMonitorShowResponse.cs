namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    using System;
    using System.Linq;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

    /// <summary>APB MONITOR SHOW command processor. </summary>
    internal class ApbMonitorShowResponse : TeensyResponse
    {
        /// <summary>Gets or sets the Input DC Voltage</summary>
        public double InputVdc { get; set; }

        /// <summary>Gets or sets the Input DC Idc</summary>
        public double InputIdc { get; set; }

        /// <summary>Gets or sets the temperature in Celcius.</summary>
        public double TempC { get; set; }

        /// <summary>Gets or sets the relative humidity.</summary>
        public double Humidity { get; set; }

        /// <summary>Gets or sets the radiated radiation level in Gauss.</summary>
        public double Hall1 { get; set; }

        /// <summary>Gets or sets the radiated radiation level in Gauss.</summary>
        public double Hall2 { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApbMonitorShowResponse"/> class.
        /// Legacy Text parsing Response class.
        /// </summary>
        /// <param name="message">string encoded response message from the Teensy controller.</param>
        public ApbMonitorShowResponse(string message)
            : base(message)
        {
        }

        /// <summary>What do we have to PARSE on a CAN Message to make it so the system can use it most effectively?</summary>
        /// <param name="response">string encoded analog command response</param>
        protected override void ParseResponsePayload(string response)
        {
            // The values all come from the second line, so a reply with no newline throws
            // IndexOutOfRangeException before the length check runs. Splitting on single spaces
            // means a doubled space adds an empty token and shifts every index below.
            string[] split = response.Split('\n')[1].Split(' ');
            if (split.Length < 22)
            {
                throw new ArgumentException("Monitor response must produce at least 22 items when doing 'message.Split('\n')[1].Split(' ')'");
            }

            // The fixed positions skip the label and unit tokens. For example, token 3 is the
            // voltage and token 7 is the current, and the last value needs at least 22 tokens,
            // which the check above guarantees.
            this.InputVdc = double.Parse(split[3]);
            this.InputIdc = double.Parse(split[7]);
            this.TempC = double.Parse(split[10]);
            this.Humidity = double.Parse(split[13]);
            this.Hall1 = double.Parse(split[17]);
            this.Hall2 = double.Parse(split[21]);
        }
    }
}
