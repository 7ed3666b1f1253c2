// Stand-in for a Bogart Engineering TriMetric battery monitor behind a serial-to-network server,
// which the library has no simulator for. On 127.0.0.1 it streams, every IntervalMs, the data line
// that IoDeviceLibrary.Devices.BatteryMonitorDevice parses from the monitor's packed output, e.g.
// "X0110,V=44.39,FV=44.43,A=+92.2,FA=+54.8,W=3650,DSC=0.01,DSE=136.22,%=96.0,r=51,pD=0,*4B\r\n",
// built from its current readings.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public sealed class BatteryMonitorStandIn : TcpDeviceStandIn
    {
        private volatile bool running = true;

        public BatteryMonitorStandIn(int port = 0) : base(port)
        {
            IntervalMs = 100;
            Voltage = 44.39;
            FilteredVoltage = 44.43;
            Current = 92.2;
            FilteredCurrent = 54.8;
            Watts = 3650;
            PercentFull = 96.0;
        }

        public int IntervalMs { get; set; }
        public double Voltage { get; set; }
        public double FilteredVoltage { get; set; }
        public double Current { get; set; }
        public double FilteredCurrent { get; set; }
        public int Watts { get; set; }
        public double PercentFull { get; set; }

        /// <summary>The data line as the monitor sends it.</summary>
        public string Packet()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "X0110,V={0:0.00},FV={1:0.00},A={2:+0.0;-0.0},FA={3:+0.0;-0.0},W={4},DSC=0.01,DSE=136.22,%={5:0.0},r=51,pD=0,*4B\r\n",
                Voltage, FilteredVoltage, Current, FilteredCurrent, Watts, PercentFull);
        }

        protected override void OnConnected(NetworkStream stream)
        {
            new Thread(() =>
            {
                try
                {
                    while (running)
                    {
                        byte[] line = Encoding.ASCII.GetBytes(Packet());
                        stream.Write(line, 0, line.Length);
                        Thread.Sleep(IntervalMs);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true, Name = "BatteryMonitorStandIn stream" }.Start();
        }

        protected override byte[] Handle(List<byte> pending)
        {
            // The monitor only talks; anything sent to it is dropped.
            pending.Clear();
            return null;
        }

        public override void Dispose()
        {
            running = false;
            base.Dispose();
        }
    }
}
