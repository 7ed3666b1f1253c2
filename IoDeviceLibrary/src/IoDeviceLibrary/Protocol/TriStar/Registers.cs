/*
 * Maps TriStar register names to their addresses in one int-based enum whose values are the
 * addresses themselves. The addresses fall into blocks: 0x0000 to 0x0004, 0x0018 to 0x005B, a
 * block from 0x1000 and an EEPROM block from 0xE000. Each member carries a LocalizedDescription
 * key identical to its name, paired with DiscreteIoDescriptions. Values that take more than one
 * address appear as HI/LO pairs, or as a start address whose span a comment gives.
 */
using CommonLibrary.LocalizedStrings;
using IoDeviceLibrary.Devices;


namespace IoDeviceLibrary.Protocol.TriStar
{
    /// <summary>
    /// This enum is not [Flags]: each value is one address, so combining members with | gives
    /// meaningless numbers. Casting an address that has no member, such as 0x0005, still works, but
    /// ToString returns "5" and there is no description to show.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum Registers
    {
        /// <summary>
        /// The VSCALE and ISCALE values are each split over two adjacent addresses, with HI at the
        /// lower one: 0x0000 comes before 0x0001.
        /// </summary>
        [LocalizedDescription("TS_VSCALE_HI", typeof(DiscreteIoDescriptions))]
        TS_VSCALE_HI = 0x0000,
        [LocalizedDescription("TS_VSCALE_LO", typeof(DiscreteIoDescriptions))]
        TS_VSCALE_LO = 0x0001,
        [LocalizedDescription("TS_ISCALE_HI", typeof(DiscreteIoDescriptions))]
        TS_ISCALE_HI = 0x0002,
        [LocalizedDescription("TS_ISCALE_LO", typeof(DiscreteIoDescriptions))]
        TS_ISCALE_LO = 0x0003,
        /// <summary>
        /// After TS_SW_VERSION at 0x0004 there is no member until 0x0018, so addresses 0x0005 to
        /// 0x0017 exist here only as raw numbers.
        /// </summary>
        [LocalizedDescription("TS_SW_VERSION", typeof(DiscreteIoDescriptions))]
        TS_SW_VERSION = 0x0004,
        /// <summary>
        /// From here to 0x004F every address has a member except 0x003F, reserved entries included,
        /// so a run of addresses in this range can be labelled one by one.
        /// </summary>
        [LocalizedDescription("TS_VBATT", typeof(DiscreteIoDescriptions))]
        TS_VBATT = 0x0018,
        [LocalizedDescription("TS_VBATT_TERMINAL", typeof(DiscreteIoDescriptions))]
        TS_VBATT_TERMINAL = 0x0019,
        [LocalizedDescription("TS_VBATT_SENSE", typeof(DiscreteIoDescriptions))]
        TS_VBATT_SENSE = 0x001A,
        [LocalizedDescription("TS_VSOLAR", typeof(DiscreteIoDescriptions))]
        TS_VSOLAR = 0x001B,
        [LocalizedDescription("TS_IBATT", typeof(DiscreteIoDescriptions))]
        TS_IBATT = 0x001C,
        [LocalizedDescription("TS_ISOLAR", typeof(DiscreteIoDescriptions))]
        TS_ISOLAR = 0x001D,
        [LocalizedDescription("TS_12V", typeof(DiscreteIoDescriptions))]
        TS_12V = 0x001E,
        [LocalizedDescription("TS_3V", typeof(DiscreteIoDescriptions))]
        TS_3V = 0x001F,
        [LocalizedDescription("TS_VMETER", typeof(DiscreteIoDescriptions))]
        TS_VMETER = 0x0020,
        [LocalizedDescription("TS_1V8", typeof(DiscreteIoDescriptions))]
        TS_1V8 = 0x0021,
        [LocalizedDescription("TS_VREF", typeof(DiscreteIoDescriptions))]
        TS_VREF = 0x0022,
        [LocalizedDescription("TS_TEMP_HS", typeof(DiscreteIoDescriptions))]
        TS_TEMP_HS = 0x0023,
        [LocalizedDescription("TS_TEMP_RTS", typeof(DiscreteIoDescriptions))]
        TS_TEMP_RTS = 0x0024,
        [LocalizedDescription("TS_TEMP_BATT", typeof(DiscreteIoDescriptions))]
        TS_TEMP_BATT = 0x0025,
        [LocalizedDescription("TS_VBATT_FILT", typeof(DiscreteIoDescriptions))]
        TS_VBATT_FILT = 0x0026,
        [LocalizedDescription("TS_IBATT_FILT", typeof(DiscreteIoDescriptions))]
        TS_IBATT_FILT = 0x0027,
        [LocalizedDescription("TS_VB_MIN", typeof(DiscreteIoDescriptions))]
        TS_VB_MIN = 0x0028,
        [LocalizedDescription("TS_VB_MAX", typeof(DiscreteIoDescriptions))]
        TS_VB_MAX = 0x0029,
        /// <summary>
        /// Pairs in this live block list HI first. TS_HOURS_HI is 0x002A and TS_HOURS_LO is 0x002B,
        /// and the solar Ah pairs at 0x0034/0x0035 and 0x0036/0x0037 follow the same order.
        /// </summary>
        [LocalizedDescription("TS_HOURS_HI", typeof(DiscreteIoDescriptions))]
        TS_HOURS_HI = 0x002A,
        [LocalizedDescription("TS_HOURS_LO", typeof(DiscreteIoDescriptions))]
        TS_HOURS_LO = 0x002B,
        /// <summary>
        /// The live fault, reserved, alarm HI and alarm LO words sit at 0x002C to 0x002F, and the
        /// daily set repeats that order at 0x0049 to 0x004C.
        /// </summary>
        [LocalizedDescription("TS_FAULT", typeof(DiscreteIoDescriptions))]
        TS_FAULT = 0x002C,
        [LocalizedDescription("TS_RESERVED_2D", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_2D = 0x002D,
        /// <summary>
        /// The alarm word takes two addresses, HI at 0x002E before LO at 0x002F, while TS_FAULT
        /// takes only one.
        /// </summary>
        [LocalizedDescription("TS_ALARM_HI", typeof(DiscreteIoDescriptions))]
        TS_ALARM_HI = 0x002E,
        [LocalizedDescription("TS_ALARM_LO", typeof(DiscreteIoDescriptions))]
        TS_ALARM_LO = 0x002F,
        [LocalizedDescription("TS_SWITCHES", typeof(DiscreteIoDescriptions))]
        TS_SWITCHES = 0x0030,
        [LocalizedDescription("TS_LEDS", typeof(DiscreteIoDescriptions))]
        TS_LEDS = 0x0031,
        [LocalizedDescription("TS_CHARGE_STATE", typeof(DiscreteIoDescriptions))]
        TS_CHARGE_STATE = 0x0032,
        [LocalizedDescription("TS_TARGET_VOLTAGE", typeof(DiscreteIoDescriptions))]
        TS_TARGET_VOLTAGE = 0x0033,
        [LocalizedDescription("TS_SOLAR_AH_HI", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_AH_HI = 0x0034,
        [LocalizedDescription("TS_SOLAR_AH_LO", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_AH_LO = 0x0035,
        [LocalizedDescription("TS_SOLAR_AH_CUM_HI", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_AH_CUM_HI = 0x0036,
        [LocalizedDescription("TS_SOLAR_AH_CUM_LO", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_AH_CUM_LO = 0x0037,
        [LocalizedDescription("TS_SOLAR_KWH", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_KWH = 0x0038,
        [LocalizedDescription("TS_SOLAR_KWH_CUM", typeof(DiscreteIoDescriptions))]
        TS_SOLAR_KWH_CUM = 0x0039,
        [LocalizedDescription("TS_OUTPUT_POWER", typeof(DiscreteIoDescriptions))]
        TS_OUTPUT_POWER = 0x003A,
        [LocalizedDescription("TS_INPUT_POWER", typeof(DiscreteIoDescriptions))]
        TS_INPUT_POWER = 0x003B,
        [LocalizedDescription("TS_sweep_Pin_max", typeof(DiscreteIoDescriptions))]
        TS_sweep_Pin_max = 0x003C,
        [LocalizedDescription("TS_sweep_vmp", typeof(DiscreteIoDescriptions))]
        TS_sweep_vmp = 0x003D,
        /// <summary>
        /// The three sweep entries fill 0x003C to 0x003E, the last addresses before the reserved
        /// 0x003F.
        /// </summary>
        [LocalizedDescription("TS_sweep_voc", typeof(DiscreteIoDescriptions))]
        TS_sweep_voc = 0x003E,
        //RESERVED			0x003F
        [LocalizedDescription("TS_vb_min_daily", typeof(DiscreteIoDescriptions))]
        TS_vb_min_daily = 0x0040,
        [LocalizedDescription("TS_vb_max_daily", typeof(DiscreteIoDescriptions))]
        TS_vb_max_daily = 0x0041,
        [LocalizedDescription("TS_va_max_daily", typeof(DiscreteIoDescriptions))]
        TS_va_max_daily = 0x0042,
        /// <summary>
        /// Names in this daily block mix their case, as TS_vb_min_daily and TS_FLAGS_DAILY show.
        /// Enum.Parse matches names case-sensitively by default, so text names must match exactly.
        /// </summary>
        [LocalizedDescription("TS_Ahc_daily", typeof(DiscreteIoDescriptions))]
        TS_Ahc_daily = 0x0043,
        [LocalizedDescription("TS_whc_daily", typeof(DiscreteIoDescriptions))]
        TS_whc_daily = 0x0044,
        [LocalizedDescription("TS_FLAGS_DAILY", typeof(DiscreteIoDescriptions))]
        TS_FLAGS_DAILY = 0x0045,
        [LocalizedDescription("TS_Pout_max_daily", typeof(DiscreteIoDescriptions))]
        TS_Pout_max_daily = 0x0046,
        [LocalizedDescription("TS_Tb_min_daily", typeof(DiscreteIoDescriptions))]
        TS_Tb_min_daily = 0x0047,
        [LocalizedDescription("TS_Tb_max_daily", typeof(DiscreteIoDescriptions))]
        TS_Tb_max_daily = 0x0048,
        [LocalizedDescription("TS_fault_daily", typeof(DiscreteIoDescriptions))]
        TS_fault_daily = 0x0049,
        [LocalizedDescription("TS_RESERVED_4A", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_4A = 0x004A,
        [LocalizedDescription("TS_alarm_daily_HI", typeof(DiscreteIoDescriptions))]
        TS_alarm_daily_HI = 0x004B,
        [LocalizedDescription("TS_alarm_daily_LO", typeof(DiscreteIoDescriptions))]
        TS_alarm_daily_LO = 0x004C,
        [LocalizedDescription("TS_time_ab_daily", typeof(DiscreteIoDescriptions))]
        TS_time_ab_daily = 0x004D,
        [LocalizedDescription("TS_time_eq_daily", typeof(DiscreteIoDescriptions))]
        TS_time_eq_daily = 0x004E,
        [LocalizedDescription("TS_time_fl_daily", typeof(DiscreteIoDescriptions))]
        TS_time_fl_daily = 0x004F,
        /// <summary>
        /// Addresses jump from 0x004F to 0x0059, so 0x0050 to 0x0058 have no member. After 0x005B
        /// the next member is at 0x1000, past the scratchpad range.
        /// </summary>
        [LocalizedDescription("TS_vb_ref_slave", typeof(DiscreteIoDescriptions))]
        TS_vb_ref_slave = 0x0059,
        [LocalizedDescription("TS_va_ref_fixed", typeof(DiscreteIoDescriptions))]
        TS_va_ref_fixed = 0x005A,
        [LocalizedDescription("TS_va_ref_fixed_pct", typeof(DiscreteIoDescriptions))]
        TS_va_ref_fixed_pct = 0x005B,
        // scratchpad is between 0x005C to 0x0FFF
        [LocalizedDescription("TS_ProcessorB_Version", typeof(DiscreteIoDescriptions))]
        TS_ProcessorB_Version = 0x1000,
        /// <summary>
        /// The network entries start two apart (0x100F, 0x1011, 0x1013, 0x1015 and 0x1017), so each
        /// can cover at most two addresses before the next begins. Addresses 0x1001 to 0x100E,
        /// between the processor B version and this entry, have no member.
        /// </summary>
        [LocalizedDescription("TS_IP_ADDRESS", typeof(DiscreteIoDescriptions))]
        TS_IP_ADDRESS = 0x100F,
        [LocalizedDescription("TS_SUBNET_MASK", typeof(DiscreteIoDescriptions))]
        TS_SUBNET_MASK = 0x1011,
        [LocalizedDescription("TS_GATEWAY", typeof(DiscreteIoDescriptions))]
        TS_GATEWAY = 0x1013,
        [LocalizedDescription("TS_DNS_PRIMARY", typeof(DiscreteIoDescriptions))]
        TS_DNS_PRIMARY = 0x1015,
        [LocalizedDescription("TS_DNS_SECONDARY", typeof(DiscreteIoDescriptions))]
        TS_DNS_SECONDARY = 0x1017,
        /// <summary>
        /// TS_CONTROLLER_ID at 0x101D leaves 0x1019 to 0x101C unnamed, and TS_NET_FLAGS follows
        /// eight addresses later, at 0x1025.
        /// </summary>
        [LocalizedDescription("TS_CONTROLLER_ID", typeof(DiscreteIoDescriptions))]
        TS_CONTROLLER_ID = 0x101D,
        /// <summary>
        /// The MAC entry follows directly at 0x1026. By the ranges noted below, it spans three
        /// addresses, and the NetBIOS name spans 0x1036 - 0x1029 + 1 = 14 addresses.
        /// </summary>
        [LocalizedDescription("TS_NET_FLAGS", typeof(DiscreteIoDescriptions))]
        TS_NET_FLAGS = 0x1025,
        [LocalizedDescription("TS_MAC_ADDRESS", typeof(DiscreteIoDescriptions))]
        TS_MAC_ADDRESS = 0x1026,
        // mac address is [0x1026 - 0x1027 - 0x1028]
        [LocalizedDescription("TS_NETBIOS_NAME", typeof(DiscreteIoDescriptions))]
        TS_NETBIOS_NAME = 0x1029,
        // NetBIOS name is [0x1029 - 0x1036]

        /************** EEPROM ADDRESSES **************/
        // Set Point Voltages
        [LocalizedDescription("TS_VABSORPTION", typeof(DiscreteIoDescriptions))]
        TS_VABSORPTION = 0xE000,
        [LocalizedDescription("TS_VFLOAT", typeof(DiscreteIoDescriptions))]
        TS_VFLOAT = 0xE001,
        [LocalizedDescription("TS_TABSORPTION", typeof(DiscreteIoDescriptions))]
        TS_TABSORPTION = 0xE002,
        [LocalizedDescription("TS_TABSORPTION_EXT", typeof(DiscreteIoDescriptions))]
        TS_TABSORPTION_EXT = 0xE003,
        /// <summary>
        /// TS_VABSORPTION_EXT at 0xE004 sits after TS_TABSORPTION_EXT, not next to TS_VABSORPTION
        /// at 0xE000, so ordering by name and ordering by address differ.
        /// </summary>
        [LocalizedDescription("TS_VABSORPTION_EXT", typeof(DiscreteIoDescriptions))]
        TS_VABSORPTION_EXT = 0xE004,
        [LocalizedDescription("TS_VFLOAT_CANCEL", typeof(DiscreteIoDescriptions))]
        TS_VFLOAT_CANCEL = 0xE005,
        [LocalizedDescription("TS_TFLOAT_EXIT", typeof(DiscreteIoDescriptions))]
        TS_TFLOAT_EXIT = 0xE006,
        [LocalizedDescription("TS_VEQUALIZATION", typeof(DiscreteIoDescriptions))]
        TS_VEQUALIZATION = 0xE007,
        [LocalizedDescription("TS_TEQUALIZATION", typeof(DiscreteIoDescriptions))]
        TS_TEQUALIZATION = 0xE008,
        // Equalization Trigger and Recharge
        [LocalizedDescription("TS_Et_eq_above", typeof(DiscreteIoDescriptions))]
        TS_Et_eq_above = 0xE009,
        [LocalizedDescription("TS_Et_eq_reg", typeof(DiscreteIoDescriptions))]
        TS_Et_eq_reg = 0xE00A,
        [LocalizedDescription("TS_TBATT_SERVICE", typeof(DiscreteIoDescriptions))]
        TS_TBATT_SERVICE = 0xE00B,
        /// <summary>
        /// Unused and reserved EEPROM slots such as 0xE00C keep their members, so every address
        /// from 0xE000 to 0xE021 has a name.
        /// </summary>
        [LocalizedDescription("TS_not_used_E00C", typeof(DiscreteIoDescriptions))]
        TS_not_used_E00C = 0xE00C,
        // Misc
        [LocalizedDescription("TS_TEMP_COMP", typeof(DiscreteIoDescriptions))]
        TS_TEMP_COMP = 0xE00D,
        [LocalizedDescription("TS_HVD_LIMIT", typeof(DiscreteIoDescriptions))]
        TS_HVD_LIMIT = 0xE00E,
        [LocalizedDescription("TS_HVD_RECONNECT", typeof(DiscreteIoDescriptions))]
        TS_HVD_RECONNECT = 0xE00F,
        // Battery Charge Limits
        [LocalizedDescription("TS_VBATT_MAX", typeof(DiscreteIoDescriptions))]
        TS_VBATT_MAX = 0xE010,
        [LocalizedDescription("TS_TEMP_COMP_MAX", typeof(DiscreteIoDescriptions))]
        TS_TEMP_COMP_MAX = 0xE011,
        [LocalizedDescription("TS_TEMP_COMP_MIN", typeof(DiscreteIoDescriptions))]
        TS_TEMP_COMP_MIN = 0xE012,
        [LocalizedDescription("TS_not_used_E013", typeof(DiscreteIoDescriptions))]
        TS_not_used_E013 = 0xE013,
        [LocalizedDescription("TS_not_used_E014", typeof(DiscreteIoDescriptions))]
        TS_not_used_E014 = 0xE014,
        // Voltages Indicated by the LED's
        [LocalizedDescription("TS_VLED_G_GY", typeof(DiscreteIoDescriptions))]
        TS_VLED_G_GY = 0xE015,
        [LocalizedDescription("TS_VLED_GY_Y", typeof(DiscreteIoDescriptions))]
        TS_VLED_GY_Y = 0xE016,
        [LocalizedDescription("TS_VLED_Y_YR", typeof(DiscreteIoDescriptions))]
        TS_VLED_Y_YR = 0xE017,
        [LocalizedDescription("TS_VLED_YR_R", typeof(DiscreteIoDescriptions))]
        TS_VLED_YR_R = 0xE018,
        // Controllers MODBUS ID
        [LocalizedDescription("TS_Emodbus_id", typeof(DiscreteIoDescriptions))]
        TS_Emodbus_id = 0xE019,
        // Meterbus ID
        [LocalizedDescription("TS_Emeterbus_id", typeof(DiscreteIoDescriptions))]
        TS_Emeterbus_id = 0xE01A,
        [LocalizedDescription("TS_RESERVED_E01B", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_E01B = 0xE01B,
        [LocalizedDescription("TS_RESERVED_E01C", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_E01C = 0xE01C,
        // Load Current Compensation
        [LocalizedDescription("TS_IBATT_LIMIT", typeof(DiscreteIoDescriptions))]
        TS_IBATT_LIMIT = 0xE01D,
        [LocalizedDescription("TS_RESERVED_E01E", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_E01E = 0xE01E,
        [LocalizedDescription("TS_RESERVED_E01F", typeof(DiscreteIoDescriptions))]
        TS_RESERVED_E01F = 0xE01F,
        /// <summary>
        /// After 0xE021 nothing is defined until the counter block at 0xE080, so 0xE022 to 0xE07F
        /// have no member.
        /// </summary>
        [LocalizedDescription("TS_EVa_ref_fixed_init", typeof(DiscreteIoDescriptions))]
        TS_EVa_ref_fixed_init = 0xE020,
        [LocalizedDescription("TS_EVa_ref_fixed_pct_init", typeof(DiscreteIoDescriptions))]
        TS_EVa_ref_fixed_pct_init = 0xE021,
        /// <summary>
        /// This EEPROM block orders its pairs the other way from the live registers:
        /// TS_Ehourmeter_LO is at 0xE080 and HI at 0xE081, and both Ah pairs keep the same
        /// LO-then-HI order. Code that reads a pair must take the word order from the members and
        /// not assume HI comes first, as it does for TS_HOURS_HI and TS_HOURS_LO.
        /// </summary>
        [LocalizedDescription("TS_Ehourmeter_LO", typeof(DiscreteIoDescriptions))]
        TS_Ehourmeter_LO = 0xE080,
        [LocalizedDescription("TS_Ehourmeter_HI", typeof(DiscreteIoDescriptions))]
        TS_Ehourmeter_HI = 0xE081,
        [LocalizedDescription("TS_EAhc_r_LO", typeof(DiscreteIoDescriptions))]
        TS_EAhc_r_LO = 0xE082,
        [LocalizedDescription("TS_EAhc_r_HI", typeof(DiscreteIoDescriptions))]
        TS_EAhc_r_HI = 0xE083,
        [LocalizedDescription("TS_EAhc_t_LO", typeof(DiscreteIoDescriptions))]
        TS_EAhc_t_LO = 0xE084,
        [LocalizedDescription("TS_EAhc_t_HI", typeof(DiscreteIoDescriptions))]
        TS_EAhc_t_HI = 0xE085,
        /// <summary>
        /// TS_EkWhc_r and TS_EkWhc_t are single addresses, 0xE086 and 0xE087, unlike the Ah values
        /// before them, which take two each.
        /// </summary>
        [LocalizedDescription("TS_EkWhc_r", typeof(DiscreteIoDescriptions))]
        TS_EkWhc_r = 0xE086,
        [LocalizedDescription("TS_EkWhc_t", typeof(DiscreteIoDescriptions))]
        TS_EkWhc_t = 0xE087,
        [LocalizedDescription("TS_EVb_min", typeof(DiscreteIoDescriptions))]
        TS_EVb_min = 0xE088,
        [LocalizedDescription("TS_EVb_max", typeof(DiscreteIoDescriptions))]
        TS_EVb_max = 0xE089,
        [LocalizedDescription("TS_EVa_max", typeof(DiscreteIoDescriptions))]
        TS_EVa_max = 0xE08A,
        [LocalizedDescription("TS_Etmr_eqcalendar", typeof(DiscreteIoDescriptions))]
        TS_Etmr_eqcalendar = 0xE08B,
        [LocalizedDescription("TS_Etmr_batt_service", typeof(DiscreteIoDescriptions))]
        TS_Etmr_batt_service = 0xE08C,
        /// <summary>
        /// TS_SER_NUM at 0xE0C0 is followed by TS_MODEL only at 0xE0CC, so the twelve addresses
        /// 0xE0C0 to 0xE0CB lie between them with no other member.
        /// </summary>
        [LocalizedDescription("TS_SER_NUM", typeof(DiscreteIoDescriptions))]
        TS_SER_NUM = 0xE0C0,
        [LocalizedDescription("TS_MODEL", typeof(DiscreteIoDescriptions))]
        TS_MODEL = 0xE0CC,
        /// <summary>
        /// C# allows the trailing comma after the last member, so members can be appended without
        /// editing this line.
        /// </summary>
        [LocalizedDescription("TS_HW_VERSION", typeof(DiscreteIoDescriptions))]
        TS_HW_VERSION = 0xE0CD,
    }
}
