using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace IoDeviceLibrary.Devices
{
       /// <summary>
       /// Drives I2C through the MPSSE engine. FT232H and FT232R go through the private i2C_*
       /// methods, which drive SDA and SCL as push-pull outputs. Every other chip type goes through
       /// the public bodies, which emulate open drain. There the output value bits stay low, and a
       /// line is released by making it an input.
       /// </summary>
       [ComVisible(false)]
    [XmlRoot("FtdiI2c")]
    public class FtdiI2c : FtdiDevice, IFtdiDeviceI2c
    {
        #region CONST STRINGS
        const string className = "FtdiI2c";
        #endregion

        #region I2C MPSSE Constants, Class Variables, and Properties

        /// <summary>
        /// Direction masks for the low byte. Bit 0 is SCL and bit 1 is SDA, and a set bit makes the
        /// pin an output. Bits 3 to 7 belong to spare GPIO and are merged in with the 0xF8 mask
        /// everywhere.
        /// </summary>
        protected const byte I2C_Dir_SDAin_SCLin = 0x00;
        protected const byte I2C_Dir_SDAin_SCLout = 0x01;
        protected const byte I2C_Dir_SDAout_SCLout = 0x03;
        protected const byte I2C_Dir_SDAout_SCLin = 0x02;

        /// <summary>
        /// Output levels for the same two bits. With only the direction toggled, "low" values
        /// together with an input direction leave the line to the bus pull-up.
        /// </summary>
        protected const byte I2C_Data_SDAhi_SCLhi = 0x03;
        protected const byte I2C_Data_SDAlo_SCLhi = 0x01;
        protected const byte I2C_Data_SDAlo_SCLlo = 0x00;
        protected const byte I2C_Data_SDAhi_SCLlo = 0x02;

        protected const byte MSB_FALLING_EDGE_CLOCK_BYTE_IN = 0x24;
        protected const byte MSB_RISING_EDGE_CLOCK_BYTE_IN = 0x20;
        protected const byte MSB_FALLING_EDGE_CLOCK_BYTE_OUT = 0x11;
        protected const byte MSB_DOWN_EDGE_CLOCK_BIT_IN = 0x26;
        protected const byte MSB_UP_EDGE_CLOCK_BYTE_IN = 0x20;

        protected const byte MSB_UP_EDGE_CLOCK_BYTE_OUT = 0x10;
        protected const byte MSB_RISING_EDGE_CLOCK_BIT_IN = 0x22;
        protected const byte MSB_FALLING_EDGE_CLOCK_BIT_OUT = 0x13;

        /// <summary>
        /// Clock divisor. 0x31 is 49, sent as low byte 0x31 and high byte 0x00. With divide-by-5
        /// off, the base clock is 60 MHz, so TCK = 60 MHz / ((1 + 49) * 2) = 600 kHz. Three-phase
        /// clocking stretches each bit to 3/2 of that period, which gives about 400 kHz on SCL.
        /// </summary>
        protected const uint ClockDivisor = 0x31;

        protected string FtdiDeviceDescription { get; set; }

        [XmlIgnore]
        public ReadOnlyCollection<IFtdiDeviceInfoNode> FtdiI2cDeviceList { get { return ftdiI2cDeviceList.AsReadOnly(); } }

        protected List<IFtdiDeviceInfoNode> ftdiI2cDeviceList;

        /// <summary>
        /// Result of the last acknowledge check. It is true when the slave pulled SDA low. Only the
        /// address, send-byte and two-byte read paths update it; I2C_ReadByte leaves it untouched.
        /// </summary>
        protected bool I2C_Ack = false;

        /// <summary>
        /// These are static, so every instance in the process shares the spare-GPIO state and the
        /// last read values. Only bits 3 to 7 of the low-byte fields are ever used in commands.
        /// </summary>
        protected static byte GPIO_Low_Dat = 0x00;
        protected static byte GPIO_Low_Dir = 0x00;
        protected static byte ADbusReadVal = 0x00;

        protected static byte ACbusReadVal = 0x00;
        #endregion

        public FtdiI2c() : base()
        {
            string procName = "::FtdiI2c";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

            // The filtered list starts empty. OnPropertyChanged("DeviceList") refills it with
            // nodes whose Description matches FtdiDeviceDescription.
            ftdiI2cDeviceList = new List<IFtdiDeviceInfoNode>();
            I2C_Ack = false;
            FtdiDeviceDescription = "FT2232H";
        }

        public void I2C_ConfigureMpsse()
        {
            string procName = "::I2C_ConfigureMpsse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

            // Every public I2C method checks these two preconditions first, so a closed handle or
            // a missing selection fails before any bytes are queued.
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            // The chip type decides which command sequence is used. The same decision is repeated
            // in every public method and has to stay consistent with the guard in
            // i2C_ConfigureMpsse.
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_ConfigureMpsse();
            }
            else
            {
                //FTDI chips have a 4k Rx buffer and 128 byte Tx buffer.

                //Configure FTDI chip for MPSSE use at 400kHz I2C clock
                SetTimeouts(5000, 5000);

                // The 16 ms latency timer bounds how long a short reply can sit in the chip before
                // it is sent to the host. Each transaction still ends with 0x87 so that a reply
                // does not wait for the timer.
                SetLatency(16);

                SetFlowControl(Handshake.RequestToSend, 0, 0);

                //Reset the controller (in FT232H section of FT232H.dll)
                SetBitMode(0, 0x00);

                //Enable the FT232H's MPSSE mode
                SetBitMode(0, 0x02);

                /*Synchronize the MPSSE interface by sending bad command 0xAA.
                 *The MPSSE will echo bad command back to the host.
                 *This is how we verify MPSSE has been enabled.
                 *Description can be found in application note AN_255*/
                //Send dummy byte to elicit response

                FtdiDeviceRead(); //Clear the input buffer
                // After each device call, IsOpen is rechecked, and a dropped handle is turned into
                // an exception instead of a later misread.
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                // An invalid opcode makes the MPSSE answer with 0xFA followed by that opcode.
                // Getting exactly 0xFA 0xAA back proves that MPSSE mode is active and that the
                // byte stream is aligned.
                FtdiDeviceWrite(new byte[] { 0xAA });
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                byte[] _buffData = FtdiDeviceRead(2);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                // A short or missing reply, for example after a read timeout, is treated as a
                // failed synchronisation.
                if (_buffData == null || _buffData.Length != 2)
                {
                    throw new System.Exception();
                }

                if (_buffData[0] == 0xFA && _buffData[1] == 0xAA)
                {
                    //Success
                }
                else
                {
                    throw new System.Exception(); //Failure, no response!
                }

                //Similar to above, verify that we can synchronize to a second bad command, 0xAB
                FtdiDeviceWrite(new byte[] { 0xAB });
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                _buffData = FtdiDeviceRead(2);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                if (_buffData == null || _buffData.Length != 2)
                {
                    throw new System.Exception();
                }

                if (_buffData[0] == 0xFA && _buffData[1] == 0xAB)
                {
                    //Success
                }
                else
                {
                    throw new System.Exception(); //Failure, no response!
                }

                // Ten bytes: 8A 97 8C 86 divL divH 85 80 value direction. Adding commands here
                // requires a larger array.
                byte[] command = new byte[10];

                int index = 0;

                command[index++] = 0x8A;    /*8A – Disable Divide By 5*/
                command[index++] = 0x97;    /*Turn off adaptive clocking*/
                // Three-phase clocking holds data valid across both clock edges, which I2C needs
                // because SDA may only change while SCL is low.
                command[index++] = 0x8C;    /*Enable 3 phase clocking
                                                        This is required by I2C to allow data on both the rising and falling clock edges*/
                command[index++] = 0x86;    /*86 - Set Clock Divisor*/
                // Only the low 16 bits of ClockDivisor are sent. Values above 0xFFFF would be
                // truncated.
                command[index++] = (byte)((ClockDivisor) & 0x00FF);            //valueL;       // Set TCK value to ~400kHz using low byte
                command[index++] = (byte)(((ClockDivisor) & 0xFF00) >> 8);      //valueH; //0x00  // Set TCK value to ~400kHz using high byte

                command[index++] = 0x85; //Set no drive only on 0 and tristate on 1 (open drain) mode on GPIO Low byte AD0 - AD7.

                        /*Clear the lower 3 bits, the I2C lines are released*/
                byte _directionOfLines = (byte)((I2C_Dir_SDAin_SCLin) | (GPIO_Low_Dir & 0xF8));
                        /*Clear the lower 3 bits, the I2C lines are only ever driven low*/
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));

                        /*Get ready to initialize the direction and startup values for I2C GPIO lines*/
                command[index++] = 0x80;        /*The 80 command is used to change Low byte (AD0-AD7) data bits*/
                command[index++] = _valueOfLines;       /*Set output levels*/
                command[index++] = _directionOfLines;       /*Sets output pins tristate value when output is enabled.  Tristate = 0, Low output = 1*/
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// Reads one byte from the slave, then sends ACK when ack is true or NACK otherwise. It
        /// returns the byte as sampled. Pass false for the last byte of a read so that the slave
        /// releases SDA before a stop.
        /// </summary>
        public byte I2C_ReadByte(bool ack)
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                return i2C_ReadByte(ack);
            }
            else
            {
                byte[] command = new byte[16];
                int index = 0;

                // SCL becomes an output (driven low) and SDA an input, so the slave can drive the
                // data bits.
                byte _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data Input

                // 0x20 clocks bytes in on the rising edge, MSB first. A length field of 0x0000
                // means one byte, since MPSSE lengths are count minus one.
                command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;    //Clock Data In on Up edge
                command[index++] = 0x00;
                command[index++] = 0x00;    //Data length - 1 byte

                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                // SDA becomes an output, which pulls it low because its value bit is 0. This is
                // the master-driven bit slot for ACK or NACK.
                command[index++] = _directionOfLines;    //Make data output

                // 0x13 clocks out bits on the falling edge, MSB first. Length 0x00 means a single
                // bit, so only bit 7 of the following byte reaches SDA.
                command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;    //Clock out Data bits
                command[index++] = 0x00;
                if (ack)               
                {
                    command[index++] = 0x00;
                }
                else
                {
                    // 0xFF puts a 1 in bit 7 for NACK. The pin is an output with value 0, so under
                    // this emulation SDA is still pulled low rather than released.
                    command[index++] = 0xFF;
                }

                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                // SDA is released again so the bus is not left holding SDA low after the byte.
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data Input

                #region Return Status Immediately
                // 0x87 makes the chip send its reply now instead of waiting for the latency timer.
                // Without it the read below could wait up to the latency period or time out.
                command[index++] = 0x87;    //Send immediate / Flush buffer to PC
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                // Exactly one byte is expected back, namely the data byte clocked in by 0x20.
                byte[] _buffData = FtdiDeviceRead(1); //read back byte
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                if (_buffData == null || _buffData.Length != 1)
                {
                    throw new System.Exception();
                }

                return _buffData[0];
                #endregion
            }
        }

        /// <summary>
        /// Reads two bytes from a 7-bit Address: it sends the read address, samples the address
        /// ACK, reads a byte and ACKs it, then reads a byte and NACKs it. The caller sends the
        /// start and stop. I2C_Ack reflects only the address ACK.
        /// </summary>
        public byte[] I2C_Read2BytesWithAddr(byte Address)
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                return i2C_Read2BytesWithAddr(Address);
            }
            else
            {
                //This function Reads 2 data bytes from a specified address

                byte[] command = new byte[37];

                int index = 0;

                // Shifts the 7-bit address into bits 7 to 1 and sets the read bit. For example,
                // 0x48 becomes 0x91. Bit 7 of the input is lost, so only addresses 0 to 127 work.
                Address <<= 1;
                Address |= 1;   //read=1

                byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data out

                // Clock out Device address
                command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
                // The two length bytes 0x00 0x00 mean one byte. The address byte follows.
                command[index++] = 0x00;
                command[index++] = 0x00;
                command[index++] = Address;

                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data Input

                //Clock in ACK bit at Down Edge
                command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;
                // The bit count is 0, meaning one bit.
                command[index++] = 0x00;

                //Clock in first Data byte
                command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;
                command[index++] = 0x00;
                command[index++] = 0x00;

                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data out

                //Clock out ACK Bit - Pull Data line and therefore SDA low for ACK from master.
                command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;
                command[index++] = 0x00;
                command[index++] = 0x00;

                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data Input

                //Clock in second Data byte
                command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;
                command[index++] = 0x00;
                command[index++] = 0x00;

                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data out

                //Clock out NACK Bit - Put Data line and therefore SDA high for NACK from master.
                command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;
                command[index++] = 0x00;
                command[index++] = 0xFF;

                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data Input
                                                                //Send off the command

                #region Return Status Immediately
                command[index++] = 0x87;    //Send immediate / flush buffer to PC
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                //Wait to receive 1 Ack and 2 data
                byte[] _buffData = FtdiDeviceRead(3); //Ack and data bytes
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
                if (_buffData == null || _buffData.Length != 3)
                {
                    throw new System.Exception();
                }

                // Only bit 0 holds the sampled SDA level, and 0 means the slave acknowledged.
                if ((_buffData[0] & 0x01) == 0)
                {
                    I2C_Ack = true;
                }
                else
                {
                    I2C_Ack = false;
                }

                // The data bytes are returned in the order they were received, first byte at index
                // 0.
                return new byte[] { _buffData[1], _buffData[2] };
                #endregion
            }
        }

        /// <summary>
        /// Sends the 7-bit Address with the read/write bit and records the slave's answer in
        /// I2C_Ack. A NACK does not throw, so callers must check I2C_Ack.
        /// </summary>
        public void I2C_SendDeviceAddrAndCheckACK(byte Address, bool Read)
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_SendDeviceAddrAndCheckACK(Address, Read);
            }
            else
            {
                //The LSB of the device address is the read/write bit. 
                //This function sends the address and the read/write bit received as a parameter, 
                //then checks for Ack/nack bit from the slave.

                byte[] command = new byte[13];
                int index = 0;

                // Example: Address 0x50 becomes 0xA0 for a write and 0xA1 for a read. Address bit
                // 7 is shifted out.
                Address <<= 1;  //shift left 1 bit
                if (Read) Address  |= 1;    //set to read

                /*Clock out 7 bit address and 1 bit for read/write*/
                byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data out

                // Clock out Device address
                command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
                command[index++] = 0x00;
                command[index++] = 0x00;
                command[index++] = Address;     //Address Byte with R/W bit set

                /*Receive SDA line for ACK (0-Ack, 1-Nack) (Read Byte) using MSB first at Down edge of Clock (NACK addr 'Bugfix')*/
                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Floating Data line SDA and therefore SDA low for Ack from slave.

                // SDA is an input at this point, so the sampled bit is the slave's ACK (0) or NACK
                // (1).
                command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;    //Clock in one bit at Down Edge
                command[index++] = 0x00;

                #region Return Status Immediately
                command[index++] = 0x87;    //Send immediate / Flush buffer to PC
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                // The single reply byte carries the ACK bit in bit 0.
                byte[] _buffData = FtdiDeviceRead(1); //read ACK byte
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
                if (_buffData == null || _buffData.Length != 1)
                {
                    throw new System.Exception();
                }

                if ((_buffData[0] & 0x01) == 0)
                {
                    I2C_Ack = true;
                }
                else
                {
                    I2C_Ack = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Sends one data byte and records the slave's ACK or NACK in I2C_Ack without throwing.
        /// Start and stop are left to the caller.
        /// </summary>
        public void I2C_SendByteAndCheckACK(byte DataByteToSend)
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_SendByteAndCheckACK(DataByteToSend);
            }
            else
            {
                //This function Sends a byte to the slave and checks for ACK bit

                // ASSUME GPIOL0 -> SCK; GPIOL1 -> DO; GPIOL2 -> DI //
                // START &STOP bits are INHIBITED during transfers. //

                byte[] command = new byte[13];
                int index = 0;

                byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Make data out

                // Clock data byte out on - ve Clock Edge MSB first.
                command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
                command[index++] = 0x00;        //Length of x + 1 bytes (x = 0)
                command[index++] = 0x00;
                // Any byte value 0x00 to 0xFF is sent as is, MSB first.
                command[index++] = DataByteToSend;

                /*Receive SDA line for ACK (0-Ack, 1-Nack) (Read Byte) using MSB first at Down edge of Clock (NACK addr 'Bugfix')*/
                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;    //Floating Data line SDA and therefore SDA low for Ack from slave.

                command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;    //Clock in one bit at Down Edge
                command[index++] = 0x00;

                #region Return Status Immediately
                command[index++] = 0x87;    //Send immediate / flush buffer to PC
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                byte[] _buffData = FtdiDeviceRead(1); //read back ACK byte
                if (!IsOpen)
                {
                    throw new System.Exception();
                }

                if (_buffData == null || _buffData.Length != 1)
                {
                    throw new System.Exception();
                }

                if ((_buffData[0] & 0x01) == 0)
                {
                    I2C_Ack = true;
                }
                else
                {
                    I2C_Ack = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Builds a start condition: SDA falls while SCL is high, then SCL falls, then SDA is
        /// released. Each state is written six times because every repeated 0x80 command holds the
        /// lines for a little longer. This stretches setup and hold times at the ~400 kHz rate.
        /// </summary>
        public void I2C_SetStart()
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_SetStart();
            }
            else
            {
                //A start is defined as a high to low transition on the data line while the clock is high.
                //
                //Required set-up times must be met.  In this case we are over sampling at a clock rate of~400khz

                int index = 0;
                byte[] command = new byte[57];

                // Both lines are released, so the pull-ups take them high. The value bits stay low
                // throughout.
                byte _directionOfLines = (byte)((I2C_Dir_SDAin_SCLin) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                for (int i = 0; i < 6; i++)   /*6 commands*/
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA and SCL high
                }

                // Driving only SDA low while SCL is still released is the start condition itself.
                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLin) | (GPIO_Low_Dir & 0xF8));
                for (int i = 0; i < 6; i++)   /*6 commands*/
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA low and SCL high
                }

                // SCL is pulled low after SDA, which keeps the start valid. Reversing these two
                // blocks would read as a data bit instead.
                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                for (int i = 0; i < 6; i++)   /*6 commands*/
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA and SCL low
                }

                // SDA is released with SCL still low, ready for the first address bit.
                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLout) | (GPIO_Low_Dir & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;	//Send SDA high and SCL low
                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// Builds a stop condition: both lines low, then SCL released, then SDA released while SCL
        /// is high. Each state is repeated six times to lengthen setup time.
        /// </summary>
        public void I2C_SetStop()
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_SetStop();
            }
            else
            {
                //A stop is defined as a low to high transition on the SDA data line while clock is high.

                int index = 0;
                byte[] command = new byte[54];

                byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                // SDA must be low before SCL rises. Otherwise releasing SDA later would not form a
                // stop.
                for (int i = 0; i < 6; i++)
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA and SCL low
                }

                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                _directionOfLines = (byte)((I2C_Dir_SDAout_SCLin) | (GPIO_Low_Dir & 0xF8));
                for (int i = 0; i < 6; i++)   /*6 commands*/
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA low and SCL high
                }

                _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                // Releasing SDA after SCL is already high is the stop condition. Both lines then
                // idle high through the pull-ups.
                _directionOfLines = (byte)((I2C_Dir_SDAin_SCLin) | (GPIO_Low_Dir & 0xF8));
                for (int i = 0; i < 6; i++)   /*6 commands*/
                {
                    command[index++] = 0x80;
                    command[index++] = _valueOfLines;
                    command[index++] = _directionOfLines;	//Send SDA and SCL high
                }

                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// Returns the bus to idle. On the emulated path that means both lines released; on the
        /// FT232H path both are driven high. Spare GPIO bits 3 to 7 keep their stored state.
        /// </summary>
        public void I2C_SetLineStatesIdle()
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232H || SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_232R)
            {
                i2C_SetLineStatesIdle();
            }
            else
            {
                byte[] command = new byte[3];

                int index = 0;
                byte _directionOfLines = (byte)((I2C_Dir_SDAin_SCLin) | (GPIO_Low_Dir & 0xF8));
                byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;

                FtdiDeviceWrite(command);
                if (!IsOpen)
                {
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// Reads the low byte pins and keeps only bits 3 to 7 in the shared ADbusReadVal. Unlike
        /// the other I2C methods, this one does not branch on chip type.
        /// </summary>
        public void I2C_GetGPIOValuesLow()
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            //Read and save GPIO low byte values.

            byte[] command = new byte[2];
            int index = 0;

            // 0x81 reads the low byte pin states, and 0x87 flushes the answer to the host at once.
            command[index++] = 0x81;
            command[index++] = 0x87;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            byte[] _buffData = FtdiDeviceRead(1);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            if (_buffData == null || _buffData.Length != 1)
            {
                throw new System.Exception();
            }

            // The masked bits are SCL, SDA and bit 2. They are cleared so the stored value
            // reflects only the spare lines.
            ADbusReadVal = (byte)(_buffData[0] & 0xF8);     //Mask off the bottom 3 bits of I2C control
        }

        /// <summary>
        /// Sets direction and level of high-byte pins AC0 to AC7 in one command. A set direction
        /// bit makes a pin an output. FT4232H is rejected before anything is sent.
        /// </summary>
        public void I2C_SetGPIOValuesHigh(byte ACbusDir, byte ACbusVal)
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_4232H)
            {
                throw new System.NotImplementedException();    //AN_349 - 223R Does not support MPSSE commands.
            }
            //Set Direction and Values of Bits AC0 - AC7

            byte[] command = new byte[3];
            int index = 0;

            // 0x82 expects the value first and then the direction, the opposite of this method's
            // parameter order.
            command[index++] = 0x82;
            command[index++] = ACbusVal;
            command[index++] = ACbusDir;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Reads the high-byte pins into the shared ACbusReadVal without masking. FT4232H is
        /// rejected as in the setter.
        /// </summary>
        public void I2C_GetGPIOValuesHigh()
        {
            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type == FtdiDeviceTypes.FT_DEVICE_4232H)
            {
                throw new System.NotImplementedException();    //AN_349 - 223R Does not support MPSSE commands.
            }
            //Read values of bits AC0 - AC7 and save them in global variable

            byte[] command = new byte[2];
            int index = 0;

            // 0x83 reads the high byte, and 0x87 flushes the one-byte reply.
            command[index++] = 0x83;
            command[index++] = 0x87;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            byte[] _buffData = FtdiDeviceRead(1);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            if (_buffData == null || _buffData.Length != 1)
            {
                throw new System.Exception();
            }

            ACbusReadVal = _buffData[0];
        }

        /// <summary>
        /// On "DeviceList", rebuilds the filtered list, reopens the chosen chip and reconfigures
        /// it. Then it raises "Ft232hList" when the filtered list changed. All other names pass
        /// straight to the base.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            string procName = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

            switch (propertyName)
            {
                case "DeviceList":
                    // The old filtered list is snapshotted before it is cleared, so
                    // checkForDeviceListChange can compare old against new.
                    IFtdiDeviceInfoNode[] ftdiI2cDeviceListCopy = new IFtdiDeviceInfoNode[ftdiI2cDeviceList.Count];
                    ftdiI2cDeviceList.CopyTo(ftdiI2cDeviceListCopy);
                    ftdiI2cDeviceList.Clear();

                    int selectedDeviceIndex = -1;
                    int tempIndex = 0;
                    // When an open matching chip is still attached, its position in DeviceList is kept so
                    // the same chip is reopened.
                    if (IsOpen && SelectedDevice != null && SelectedDevice.Description == FtdiDeviceDescription)
                    {
                        foreach (IFtdiDeviceInfoNode node in DeviceList)
                        {
                            // This indexes DeviceList by position, so tempIndex must count every
                            // node, including ones that do not match.
                            if (equals(SelectedDevice, DeviceList[tempIndex]))
                            {
                                selectedDeviceIndex = tempIndex;
                                break;
                            }
                            tempIndex++;
                        }
                    }
                    tempIndex = 0;
                    // tempIndex is an index into the full DeviceList, not into the filtered list,
                    // because OpenByIndex takes the full-list position.
                    foreach (IFtdiDeviceInfoNode node in DeviceList)
                    {
                        if (node.Description == FtdiDeviceDescription)
                        {
                            ftdiI2cDeviceList.Add(node);
                            // When no previous selection was found, the first node matching
                            // FtdiDeviceDescription is chosen.
                            if (selectedDeviceIndex < 0)
                            {
                                selectedDeviceIndex = tempIndex;
                            }
                        }
                        tempIndex++;
                    }
                    // With no matching chip, the device is closed. Listeners are still notified
                    // and the list comparison still runs before returning.
                    if (selectedDeviceIndex < 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceCategory.ExceptionThrown, className + procName + ": FTDI I2C device not found.");
                        Close();
                        base.OnPropertyChanged(propertyName);
                        checkForDeviceListChange(ftdiI2cDeviceListCopy);
                        return;
                    }
                    // Open or configuration failures are only traced. The property change and list
                    // comparison still follow, so subscribers always hear about the new list.
                    try
                    {
                        OpenByIndex(selectedDeviceIndex);
                        I2C_ConfigureMpsse();
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceCategory.ExceptionThrown, className + procName + ": " + ex.Message);
                    }
                    base.OnPropertyChanged(propertyName);
                    checkForDeviceListChange(ftdiI2cDeviceListCopy);
                    break;

                default:
                    base.OnPropertyChanged(propertyName);
                    break;
            }
        }

        /// <summary>
        /// Raises "Ft232hList" when the filtered list differs from the snapshot in length or in
        /// element order, by position. That name falls into the default branch of
        /// OnPropertyChanged, so it does not recurse into the rebuild.
        /// </summary>
        private void checkForDeviceListChange(IFtdiDeviceInfoNode[] copy)
        {
            string procName = "::checkForDeviceListChange";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

            if (copy.Length != ftdiI2cDeviceList.Count)
            {
                OnPropertyChanged("Ft232hList");
            }
            else
            {
                for (int i = 0; i < copy.Length; i++)
                {
                    if (!equals(copy[i], ftdiI2cDeviceList[i]))
                    {
                        OnPropertyChanged("Ft232hList");
                        return;
                    }
                }
            }
        }

                       /// <summary>
                       /// FT232H and FT232R setup. It uses the same reset, MPSSE enable and sync
                       /// check as the public path, but afterwards it drives both I2C lines as
                       /// push-pull outputs idling high. Other chip types throw.
                       /// </summary>
                       private void i2C_ConfigureMpsse()
        {
            string procName = "::I2C_ConfigureMpsse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

            if (!IsOpen) { throw new System.InvalidOperationException("IsOpen == false"); }
            if (SelectedDevice == null) { throw new System.InvalidOperationException("SelectedDevice == null"); }
            if (SelectedDevice.Type != FtdiDeviceTypes.FT_DEVICE_232H && SelectedDevice.Type != FtdiDeviceTypes.FT_DEVICE_232R)
            {
                throw new System.NotImplementedException();
            }

            //FTDI chips have a 4k Rx buffer and 128 byte Tx buffer.

            //Configure FTDI chip for MPSSE use at 400kHz I2C clock
            SetTimeouts(5000, 5000);

            SetLatency(16);

            SetFlowControl(Handshake.RequestToSend, 0, 0);

            //Reset the controller (in FT232H section of FT232H.dll)
            SetBitMode(0, 0x00);

            //Enable the FT232H's MPSSE mode
            SetBitMode(0, 0x02);

            /*Synchronize the MPSSE interface by sending bad command 0xAA.
             *The MPSSE will echo bad command back to the host.
             *This is how we verify MPSSE has been enabled.
             *Description can be found in application note AN_255*/
            //Send dummy byte to elicit response

            FtdiDeviceRead(); //Clear the input buffer
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            FtdiDeviceWrite(new byte[] { 0xAA });
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            byte[] _buffData = FtdiDeviceRead(2);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            if (_buffData == null || _buffData.Length != 2)
            {
                throw new System.Exception();
            }

            if (_buffData[0] == 0xFA && _buffData[1] == 0xAA)
            {
                //Success
            }
            else
            {
                throw new System.Exception(); //Failure, no response!
            }

            //Similar to above, verify that we can synchronize to a second bad command, 0xAB
            FtdiDeviceWrite(new byte[] { 0xAB });
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            _buffData = FtdiDeviceRead(2);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            if (_buffData == null || _buffData.Length != 2)
            {
                throw new System.Exception();
            }

            if (_buffData[0] == 0xFA && _buffData[1] == 0xAB)
            {
                //Success
            }
            else
            {
                throw new System.Exception(); //Failure, no response!
            }

            // Thirteen bytes: 8A 97 8C 86 divL divH 85 9E 07 00 80 value direction.
            byte[] command = new byte[13];

            int index = 0;

            command[index++] = 0x8A;    /*8A – Disable Divide By 5*/
            command[index++] = 0x97;    /*Turn off adaptive clocking*/
            command[index++] = 0x8C;    /*Enable 3 phase clocking
                                                    This is required by I2C to allow data on both the rising and falling clock edges*/
            command[index++] = 0x86;    /*86 - Set Clock Divisor*/
            command[index++] = (byte)((ClockDivisor) & 0x00FF);            //valueL;       // Set TCK value to ~400kHz using low byte
            command[index++] = (byte)(((ClockDivisor) & 0xFF00) >> 8);      //valueH; //0x00  // Set TCK value to ~400kHz using high byte

            command[index++] = 0x85; //Set no drive only on 0 and tristate on 1 (open drain) mode on GPIO Low byte AD0 - AD7.

            // 0x9E takes two mask bytes, low then high. A set bit makes that pin drive only 0 and
            // float on 1.
            command[index++] = 0x9E;    // Enable drive-zero mode for I2C lines on FT232H side
            // 0x07 selects bits 0 to 2 of the low byte, which is why those lines can be left as
            // outputs from here on.
            command[index++] = 0x07;    // Enable j5 and j6
            // No high-byte pins are put in drive-zero mode.
            command[index++] = 0x00;

            /*Clear the lower 3 bits they will become outputs*/
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            /*Clear the lower 3 bits they will become outputs, set them to idle levels*/
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLhi) | (GPIO_Low_Dat & 0xF8));

            /*Get ready to initialize the direction and startup values for I2C GPIO lines*/
            command[index++] = 0x80;        /*The 80 command is used to change Low byte (AD0-AD7) data bits*/
            command[index++] = _valueOfLines;       /*Set idle levels*/
            command[index++] = _directionOfLines;       /*Sets output pins tristate value when output is enabled.  Tristate = 0, Low output = 1*/
            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// One-byte read for FT232H and FT232R: clock in a byte, clock out the ACK or NACK bit,
        /// release SDA, then flush. It assumes SDA is already released, as left by the previous
        /// send or address step.
        /// </summary>
        private byte i2C_ReadByte(bool ack)
        {
            byte[] command = new byte[10];

            int index = 0;

            // Clock in one byte of data
            command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;
            command[index++] = 0x00;
            command[index++] = 0x00;

            // Clock out ACK / NACK
            command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;
            command[index++] = 0x00;
            // Bit 7 of the data byte is the ACK (0) or NACK (1) level.
            if (ack)
                command[index++] = 0x00;
            else
                command[index++] = 0xFF;

            // Set output to tristate
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout | 0x03) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLlo) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Flush output buffer
            command[index++] = 0x87;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            // The reply holds only the data byte because no ACK bit is sampled here.
            byte[] _buffData = FtdiDeviceRead(1); //data byte
            if (!IsOpen)
            {
                throw new System.Exception();
            }
            if (_buffData == null || _buffData.Length != 1)
            {
                throw new System.Exception();
            }

            return _buffData[0];
        }

        /// <summary>
        /// Two-byte read for FT232H and FT232R. The caller sends start and stop. I2C_Ack reflects
        /// only the address ACK.
        /// </summary>
        private byte[] i2C_Read2BytesWithAddr(byte Address)
        {
            byte[] command = new byte[28];
            int index = 0;

            Address <<= 1;
            Address |= 1;   //read=1

            // Clock out device address with read bit
            command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
            command[index++] = 0x00;
            command[index++] = 0x00;
            command[index++] = Address;

            // Set I2C lines to idle and tristate output
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout | 0x03) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLlo) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Float data line for ACK
            command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;
            command[index++] = 0x00;

            // Clock in first byte of data
            command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;
            command[index++] = 0x00;
            command[index++] = 0x00;

            // Clock out ACK
            command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;
            command[index++] = 0x00;
            // 0x00 is ACK for the first byte, asking the slave for the next one.
            command[index++] = 0x00;

            // Set output to tristate
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Clock in second byte of data
            command[index++] = MSB_RISING_EDGE_CLOCK_BYTE_IN;
            command[index++] = 0x00;
            command[index++] = 0x00;

            // Clock out NACK
            command[index++] = MSB_FALLING_EDGE_CLOCK_BIT_OUT;
            command[index++] = 0x00;
            // NACK after the second byte ends the slave's transmission.
            command[index++] = 0xFF;

            // Set output to tristate
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Flush output buffer
            command[index++] = 0x87;
            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            //Wait to receive 1 Ack and 2 data
            byte[] _buffData = FtdiDeviceRead(3); //Ack and data bytes
            if (!IsOpen)
            {
                throw new System.Exception();
            }
            if (_buffData == null || _buffData.Length != 3)
            {
                throw new System.Exception();
            }

            if ((_buffData[0] & 0x01) == 0)
            {
                I2C_Ack = true;
            }
            else
            {
                I2C_Ack = false;
            }

            return new byte[] { _buffData[1], _buffData[2] };
        }

        /// <summary>
        /// Address phase for FT232H and FT232R. A NACK is recorded in I2C_Ack, not thrown.
        /// Addresses above 127 lose bit 7 in the shift.
        /// </summary>
        private void i2C_SendDeviceAddrAndCheckACK(byte Address, bool Read)
        {
            byte[] command = new byte[10];
            int index = 0;

            Address <<= 1;  //shift left 1 bit
            if (Read) Address |= 1;    //set to read

            // Clock out device address with read bit
            command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
            command[index++] = 0x00;
            command[index++] = 0x00;
            command[index++] = Address;

            // Set I2C lines to idle and tristate output
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout | 0x03) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLlo) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Float data line for ACK
            command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;
            command[index++] = 0x00;

            // Flush output buffer
            command[index++] = 0x87;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            byte[] _buffData = FtdiDeviceRead(1); //read ACK byte
            if (!IsOpen)
            {
                throw new System.Exception();
            }
            if (_buffData == null || _buffData.Length != 1)
            {
                throw new System.Exception();
            }

            if ((_buffData[0] & 0x01) == 0)
            {
                I2C_Ack = true;
            }
            else
            {
                I2C_Ack = false;
            }
        }

        /// <summary>
        /// Data byte phase for FT232H and FT232R. The result goes to I2C_Ack only.
        /// </summary>
        private void i2C_SendByteAndCheckACK(byte DataByteToSend)
        {
            byte[] command = new byte[10];

            int index = 0;

            // Clock out data byte
            command[index++] = MSB_FALLING_EDGE_CLOCK_BYTE_OUT;
            command[index++] = 0x00;
            command[index++] = 0x00;
            command[index++] = DataByteToSend;

            // Set output to tristate
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout | 0x03) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLlo) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            // Float data line for ACK
            command[index++] = MSB_RISING_EDGE_CLOCK_BIT_IN;
            command[index++] = 0x00;

            // Flush output buffer
            command[index++] = 0x87;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }

            byte[] _buffData = FtdiDeviceRead(1); //read back ACK byte
            if (!IsOpen)
            {
                throw new System.Exception();
            }
            if (_buffData == null || _buffData.Length != 1)
            {
                throw new System.Exception();
            }

            if ((_buffData[0] & 0x01) == 0)
            {
                I2C_Ack = true;
            }
            else
            {
                I2C_Ack = false;
            }
        }

        /// <summary>
        /// Start condition with driven lines: SDA falls while SCL is high, then SCL falls, then SDA
        /// returns high. Six writes per state lengthen each phase.
        /// </summary>
        private void i2C_SetStart()
        {
            int index = 0;
            byte[] command = new byte[57];

            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLhi) | (GPIO_Low_Dat & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA and SCL high
            }

            // Only the value changes between phases; direction stays output for both lines for the
            // whole sequence.
            _valueOfLines = (byte)((I2C_Data_SDAlo_SCLhi) | (GPIO_Low_Dat & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA low and SCL high
            }

            _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA and SCL low
            }

            // SDA is returned high (released) while SCL is low, ready for the address byte.
            _valueOfLines = (byte)((I2C_Data_SDAhi_SCLlo) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;   //Send SDA high and SCL low
            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Stop condition with driven lines: both low, then SCL high, then SDA high while SCL is
        /// high. This leaves the bus idle high.
        /// </summary>
        private void i2C_SetStop()
        {
            byte[] command = new byte[54];

            int index = 0;
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAlo_SCLlo) | (GPIO_Low_Dat & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA and SCL low
            }

            // SCL rises with SDA held low. Raising SDA first would create a start instead of a
            // stop.
            _valueOfLines = (byte)((I2C_Data_SDAlo_SCLhi) | (GPIO_Low_Dat & 0xF8));
            _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA low and SCL high
            }

            _valueOfLines = (byte)((I2C_Data_SDAhi_SCLhi) | (GPIO_Low_Dat & 0xF8));
            _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            for (int i = 0; i < 6; i++)   /*6 commands*/
            {
                command[index++] = 0x80;
                command[index++] = _valueOfLines;
                command[index++] = _directionOfLines;   //Send SDA and SCL high
            }

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Idle for FT232H and FT232R: both lines are outputs written high. Under drive-zero mode
        /// this leaves them released.
        /// </summary>
        private void i2C_SetLineStatesIdle()
        {
            byte[] command = new byte[3];

            int index = 0;
            byte _directionOfLines = (byte)((I2C_Dir_SDAout_SCLout) | (GPIO_Low_Dir & 0xF8));
            byte _valueOfLines = (byte)((I2C_Data_SDAhi_SCLhi) | (GPIO_Low_Dat & 0xF8));
            command[index++] = 0x80;
            command[index++] = _valueOfLines;
            command[index++] = _directionOfLines;

            FtdiDeviceWrite(command);
            if (!IsOpen)
            {
                throw new System.Exception();
            }
        }
    }
}
