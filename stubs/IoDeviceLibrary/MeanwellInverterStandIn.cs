// Stand-in for a Meanwell TN inverter/charger on its serial line, which the library has no
// simulator for, reached here over TCP on 127.0.0.1. It reads the CR-ended text commands of
// IoDeviceLibrary.Protocol.Meanwell: "Q" is answered with the status line QResponse parses
// ("(out solar battery percent temperature utility frequency dcbus load flags"), "I" with the
// configuration block IResponse parses ('#' then the bytes of MeanwellInverterConfigurationType),
// and "C" + flags (position 0 '1' = power off, position 1 '1' = power on) with the letter C.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using global::IoDeviceLibrary.Protocol.Meanwell;

    public sealed class MeanwellInverterStandIn : TcpDeviceStandIn
    {
        public MeanwellInverterStandIn(int port = 0) : base(port)
        {
            OutputVoltage = 120.0;
            BatteryVoltage = 13.2;
            BatteryPercentFull = 87;
            Temperature = 35.0;
            UtilityVoltage = 118.5;
            OutputFrequency = 60.0;
            DcBusVoltage = 380.0;
            LoadPercent = 25;
            UtilityCharging = true;
            Configuration = MeanwellInverterConfigurationType.DEFAULT_TN_3000_112;
        }

        public double OutputVoltage { get; set; }
        public double SolarVoltage { get; set; }
        public double BatteryVoltage { get; set; }
        public uint BatteryPercentFull { get; set; }
        public double Temperature { get; set; }
        public double UtilityVoltage { get; set; }
        public double OutputFrequency { get; set; }
        public double DcBusVoltage { get; set; }
        public uint LoadPercent { get; set; }
        public bool UtilityCharging { get; set; }
        public bool PowerOff { get; private set; }

        /// <summary>The stored configuration block, first byte (command letter) included.</summary>
        public byte[] Configuration { get; set; }

        /// <summary>The commands received, as text without the CR.</summary>
        public List<string> Received { get; } = new List<string>();

        protected override byte[] Handle(List<byte> pending)
        {
            List<byte> reply = new List<byte>();
            int end;
            while ((end = pending.IndexOf((byte)'\r')) >= 0)
            {
                string command = Encoding.ASCII.GetString(pending.GetRange(0, end).ToArray());
                pending.RemoveRange(0, end + 1);
                if (command.Length == 0) continue;
                lock (Received) Received.Add(command);
                switch (command[0])
                {
                    case 'Q':
                        reply.AddRange(Encoding.ASCII.GetBytes(status() + "\r"));
                        break;
                    case 'I':
                        reply.Add((byte)'#');
                        for (int i = 1; i < Configuration.Length; i++) reply.Add(Configuration[i]);
                        break;
                    case 'C':
                        if (command.Length > 1 && command[1] == '1') PowerOff = true;
                        if (command.Length > 2 && command[2] == '1') PowerOff = false;
                        reply.Add((byte)'C');
                        break;
                }
            }
            return reply.ToArray();
        }

        private string status()
        {
            // Flag positions of QFlagsType: 2 utility present, 3 utility charging, 18 power off.
            char[] flags = "0000000000000000000".ToCharArray();
            flags[2] = UtilityVoltage > 0 ? '1' : '0';
            flags[3] = UtilityCharging ? '1' : '0';
            flags[18] = PowerOff ? '1' : '0';
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0} {1:0.0} {2:0.00} {3} {4:0.0} {5:0.0} {6:0.0} {7:0.0} {8} {9}",
                PowerOff ? 0.0 : OutputVoltage, SolarVoltage, BatteryVoltage, BatteryPercentFull, Temperature,
                UtilityVoltage, OutputFrequency, DcBusVoltage, PowerOff ? 0 : LoadPercent, new string(flags));
        }
    }
}
