/*
 * Holds three groups of on/off device states: operating flags, fault flags and alert flags. Each
 * group is a RestApiBase subclass whose boolean properties anyone can read but only the class
 * hierarchy can set. Every setter stores a new value and calls OnPropertyChanged with the
 * property's name only when the value actually differs. Each class writes its state into a
 * Hashtable keyed by the property names and reads it back one DictionaryEntry per FromHashtable
 * call, so those names are the exchange format in both directions. Equality compares every flag,
 * and the hash gives each flag its own bit, so equal objects always hash alike.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace ObneVex.Protocol.Telvotec
{
    /// <summary>
    /// Eight operating-state flags. The setters are protected, so code outside this class and its
    /// subclasses can read the flags but cannot change them directly; FromHashtable is the in-class
    /// route that applies incoming values.
    /// </summary>
    [ComVisible(false)]
    public class StatusFlags : RestApiBase
    {
        /// <summary>
        /// Backing fields start at the bool default of false. In the shown code only the matching
        /// property touches each field, so every change made through this class passes the setter's
        /// change check.
        /// </summary>
        private Boolean ampsOn;
        private Boolean dioOn;
        private Boolean audioOn;
        private Boolean fansOn;
        private Boolean diagOn;
        private Boolean muteOn;
        private Boolean repeatOn;
        private Boolean batCharging;

        public Boolean AmpsOn
        {
            get { return ampsOn; }
            // Assigning the value the field already holds is a no-op: there is no write and no
            // OnPropertyChanged call, so reloading an unchanged status raises no notifications.
            // Every setter in this file follows this same pattern.
            protected set
            {
                if (ampsOn != value)
                {
                    ampsOn = value;
                    // This string, the property name and the key used in ToHashtable and
                    // FromHashtable are the same text. Renaming one without the others breaks
                    // either the notification name or the round trip through the table.
                    OnPropertyChanged("AmpsOn");
                }
            }
        }

        public Boolean DioOn
        {
            get { return dioOn; }
            protected set
            {
                if (dioOn != value)
                {
                    dioOn = value;
                    OnPropertyChanged("DioOn");
                }
            }
        }

        public Boolean AudioOn
        {
            get { return audioOn; }
            protected set
            {
                if (audioOn != value)
                {
                    audioOn = value;
                    OnPropertyChanged("AudioOn");
                }
            }
        }

        public Boolean FansOn
        {
            get { return fansOn; }
            protected set
            {
                if (fansOn != value)
                {
                    fansOn = value;
                    OnPropertyChanged("FansOn");
                }
            }
        }

        public Boolean DiagOn
        {
            get { return diagOn; }
            protected set
            {
                if (diagOn != value)
                {
                    diagOn = value;
                    OnPropertyChanged("DiagOn");
                }
            }
        }

        public Boolean MuteOn
        {
            get { return muteOn; }
            protected set
            {
                if (muteOn != value)
                {
                    muteOn = value;
                    OnPropertyChanged("MuteOn");
                }
            }
        }

        public Boolean RepeatOn
        {
            get { return repeatOn; }
            protected set
            {
                if (repeatOn != value)
                {
                    repeatOn = value;
                    OnPropertyChanged("RepeatOn");
                }
            }
        }

        public Boolean BatCharging
        {
            get { return batCharging; }
            protected set
            {
                if (batCharging != value)
                {
                    batCharging = value;
                    OnPropertyChanged("BatCharging");
                }
            }
        }

        /// <summary>
        /// Each assignment writes false into a field that already defaults to false, so the
        /// setters' equality check skips them all and construction raises no OnPropertyChanged
        /// calls.
        /// </summary>
        public StatusFlags()
        {
            AmpsOn = false;
            DioOn = false;
            AudioOn = false;
            FansOn = false;
            DiagOn = false;
            MuteOn = false;
            RepeatOn = false;
            BatCharging = false;
        }

        /// <summary>
        /// Each flag owns one bit: AmpsOn is bit 0 (1) up to BatCharging at bit 7 (128). The result
        /// therefore lies in 0..255 and differs for any two different flag sets. For example,
        /// AmpsOn and FansOn set with the rest clear gives 1 | 8 = 9. A new flag needs its own bit
        /// here to keep the hash consistent with equals.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return (AmpsOn ? 1 : 0) | (DioOn ? 2 : 0) | (AudioOn ? 4 : 0) | (FansOn ? 8 : 0)
                | (DiagOn ? 16 : 0) | (MuteOn ? 32 : 0) | (RepeatOn ? 64 : 0) | (BatCharging ? 128 : 0);
        }

        /// <summary>
        /// Null, and any object the as-cast turns into null (anything not a StatusFlags), compares
        /// unequal. Otherwise the flag-by-flag check in equals decides. The cast also accepts
        /// derived types, so a subclass instance with the same eight flags compares equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (null == obj)
            {
                return false;
            }
            StatusFlags o = obj as StatusFlags;
            if (null == o)
            {
                return false;
            }

            return equals(this, o);
        }

        /// <summary>
        /// Writes all eight flags as boxed Boolean values under their property names. Hashtable.Add
        /// throws ArgumentException when a key is already present, so the table passed in must not
        /// yet hold any of these names.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Hashtable does not preserve insertion order, so readers of the table must look
            // entries up by key rather than rely on this sequence.
            hashtable.Add("AmpsOn", AmpsOn);
            hashtable.Add("DioOn", DioOn);
            hashtable.Add("AudioOn", AudioOn);
            hashtable.Add("FansOn", FansOn);
            hashtable.Add("DiagOn", DiagOn);
            hashtable.Add("MuteOn", MuteOn);
            hashtable.Add("RepeatOn", RepeatOn);
            hashtable.Add("BatCharging", BatCharging);
        }

        /// <summary>
        /// Applies a single entry per call. The key cast throws InvalidCastException when the key
        /// is not a String. The unboxing casts throw when the value is not a boxed Boolean; a null
        /// value throws NullReferenceException. A null or unrecognised key falls to the default
        /// branch and leaves every flag unchanged.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String strKey = (String)entry.Key;
            switch (strKey)
            {
                // Each case returns right after its setter, so a matched key never reaches the
                // default message. The setter still skips notification when the incoming value
                // equals the current one.
                case "AmpsOn":
                    AmpsOn = (Boolean)entry.Value;
                    return;
                case "DioOn":
                    DioOn = (Boolean)entry.Value;
                    return;
                case "AudioOn":
                    AudioOn = (Boolean)entry.Value;
                    return;
                case "FansOn":
                    FansOn = (Boolean)entry.Value;
                    return;
                case "DiagOn":
                    DiagOn = (Boolean)entry.Value;
                    return;
                case "MuteOn":
                    MuteOn = (Boolean)entry.Value;
                    return;
                case "RepeatOn":
                    RepeatOn = (Boolean)entry.Value;
                    return;
                case "BatCharging":
                    BatCharging = (Boolean)entry.Value;
                    return;
                default:
                    // Writes the message and nothing else: no exception is thrown and no state
                    // changes. A null key shows as empty text after the colon.
                    System.Console.WriteLine("StatusFlags Error: unknown key: " + strKey);
                    break;
            }
        }

        /// <summary>
        /// The three null checks make two nulls equal and a null against a non-null unequal. When
        /// called from Equals, a is this and b has passed the cast, so both are non-null and only
        /// the field comparisons run. Comparison stops at the first differing flag.
        /// </summary>
        private bool equals(StatusFlags a, StatusFlags b)
        {
            if (a == null && b != null) return false;
            if (a != null && b == null) return false;
            if (a == null && b == null) return true;

            if (a.AmpsOn != b.AmpsOn) return false;
            if (a.DioOn != b.DioOn) return false;
            if (a.AudioOn != b.AudioOn) return false;
            if (a.FansOn != b.FansOn) return false;
            if (a.DiagOn != b.DiagOn) return false;
            if (a.MuteOn != b.MuteOn) return false;
            if (a.RepeatOn != b.RepeatOn) return false;
            if (a.BatCharging != b.BatCharging) return false;

            return true;
        }
    }

    /// <summary>
    /// Eighteen fault flags: ten numbered Amp entries followed by eight named ones. They keep the
    /// same order in the fields, constructor, hash, table writing, table reading and comparison,
    /// which makes a missed flag easy to spot when adding one.
    /// </summary>
    [ComVisible(false)]
    public class DeviceFaults : RestApiBase
    {
        /// <summary>
        /// Backing fields, all false by default and touched only by their properties in the shown
        /// code.
        /// </summary>
        private Boolean amp1;
        private Boolean amp2;
        private Boolean amp3;
        private Boolean amp4;
        private Boolean amp5;
        private Boolean amp6;
        private Boolean amp7;
        private Boolean amp8;
        private Boolean amp9;
        private Boolean amp10;
        private Boolean batChargeMonitor;
        private Boolean hostComm;
        private Boolean watchdogTimer;
        private Boolean dam;
        private Boolean tempSensor;
        private Boolean amplifier;
        private Boolean satTerm;
        private Boolean pwrModule;

        /// <summary>
        /// Like every property in this class, the protected setter writes and calls
        /// OnPropertyChanged only on a real change, with the property name as the notification and
        /// table key.
        /// </summary>
        public Boolean Amp1
        {
            get { return amp1; }
            protected set
            {
                if (amp1 != value)
                {
                    amp1 = value;
                    OnPropertyChanged("Amp1");
                }
            }
        }

        public Boolean Amp2
        {
            get { return amp2; }
            protected set
            {
                if (amp2 != value)
                {
                    amp2 = value;
                    OnPropertyChanged("Amp2");
                }
            }
        }

        public Boolean Amp3
        {
            get { return amp3; }
            protected set
            {
                if (amp3 != value)
                {
                    amp3 = value;
                    OnPropertyChanged("Amp3");
                }
            }
        }

        public Boolean Amp4
        {
            get { return amp4; }
            protected set
            {
                if (amp4 != value)
                {
                    amp4 = value;
                    OnPropertyChanged("Amp4");
                }
            }
        }

        public Boolean Amp5
        {
            get { return amp5; }
            protected set
            {
                if (amp5 != value)
                {
                    amp5 = value;
                    OnPropertyChanged("Amp5");
                }
            }
        }

        public Boolean Amp6
        {
            get { return amp6; }
            protected set
            {
                if (amp6 != value)
                {
                    amp6 = value;
                    OnPropertyChanged("Amp6");
                }
            }
        }

        public Boolean Amp7
        {
            get { return amp7; }
            protected set
            {
                if (amp7 != value)
                {
                    amp7 = value;
                    OnPropertyChanged("Amp7");
                }
            }
        }

        public Boolean Amp8
        {
            get { return amp8; }
            protected set
            {
                if (amp8 != value)
                {
                    amp8 = value;
                    OnPropertyChanged("Amp8");
                }
            }
        }

        public Boolean Amp9
        {
            get { return amp9; }
            protected set
            {
                if (amp9 != value)
                {
                    amp9 = value;
                    OnPropertyChanged("Amp9");
                }
            }
        }

        public Boolean Amp10
        {
            get { return amp10; }
            protected set
            {
                if (amp10 != value)
                {
                    amp10 = value;
                    OnPropertyChanged("Amp10");
                }
            }
        }

        public Boolean BatChargeMonitor
        {
            get { return batChargeMonitor; }
            protected set
            {
                if (batChargeMonitor != value)
                {
                    batChargeMonitor = value;
                    OnPropertyChanged("BatChargeMonitor");
                }
            }
        }

        public Boolean HostComm
        {
            get { return hostComm; }
            protected set
            {
                if (hostComm != value)
                {
                    hostComm = value;
                    OnPropertyChanged("HostComm");
                }
            }
        }

        public Boolean WatchdogTimer
        {
            get { return watchdogTimer; }
            protected set
            {
                if (watchdogTimer != value)
                {
                    watchdogTimer = value;
                    OnPropertyChanged("WatchdogTimer");
                }
            }
        }

        public Boolean Dam
        {
            get { return dam; }
            protected set
            {
                if (dam != value)
                {
                    dam = value;
                    OnPropertyChanged("Dam");
                }
            }
        }

        public Boolean TempSensor
        {
            get { return tempSensor; }
            protected set
            {
                if (tempSensor != value)
                {
                    tempSensor = value;
                    OnPropertyChanged("TempSensor");
                }
            }
        }

        public Boolean Amplifier
        {
            get { return amplifier; }
            protected set
            {
                if (amplifier != value)
                {
                    amplifier = value;
                    OnPropertyChanged("Amplifier");
                }
            }
        }

        public Boolean SatTerm
        {
            get { return satTerm; }
            protected set
            {
                if (satTerm != value)
                {
                    satTerm = value;
                    OnPropertyChanged("SatTerm");
                }
            }
        }

        public Boolean PwrModule
        {
            get { return pwrModule; }
            protected set
            {
                if (pwrModule != value)
                {
                    pwrModule = value;
                    OnPropertyChanged("PwrModule");
                }
            }
        }

        /// <summary>
        /// As in StatusFlags, every assignment matches the false default, so no notification fires
        /// during construction.
        /// </summary>
        public DeviceFaults()
        {
            Amp1 = false;
            Amp2 = false;
            Amp3 = false;
            Amp4 = false;
            Amp5 = false;
            Amp6 = false;
            Amp7 = false;
            Amp8 = false;
            Amp9 = false;
            Amp10 = false;
            BatChargeMonitor = false;
            HostComm = false;
            WatchdogTimer = false;
            Dam = false;
            TempSensor = false;
            Amplifier = false;
            SatTerm = false;
            PwrModule = false;
        }

        /// <summary>
        /// Flag n in declaration order sets bit n-1 through 1 &lt;&lt; (n-1): Amp1 is bit 0, Amp10
        /// bit 9, BatChargeMonitor bit 10, and so on up to PwrModule at bit 17. The result lies in
        /// 0..262143 and is never negative because bit 31 is unused. For example, Amp2 and HostComm
        /// set gives 2 | 2048 = 2050.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return (Amp1 ? 1 : 0) | (Amp2 ? 1 << 1 : 0) | (Amp3 ? 1 << 2 : 0) | (Amp4 ? 1 << 3 : 0)
                | (Amp5 ? 1 << 4 : 0) | (Amp6 ? 1 << 5 : 0) | (Amp7 ? 1 << 6 : 0) | (Amp8 ? 1 << 7 : 0)
                | (Amp9 ? 1 << 8 : 0) | (Amp10 ? 1 << 9 : 0) | (BatChargeMonitor ? 1 << 10 : 0)
                | (HostComm ? 1 << 11 : 0) | (WatchdogTimer ? 1 << 12 : 0) | (Dam ? 1 << 13 : 0)
                | (TempSensor ? 1 << 14 : 0) | (Amplifier ? 1 << 15 : 0) | (SatTerm ? 1 << 16 : 0)
                | (PwrModule ? 1 << 17 : 0);
        }

        /// <summary>
        /// Same rules as StatusFlags.Equals: null or a non-DeviceFaults object is unequal, and
        /// derived instances pass the cast and are compared on these eighteen flags alone.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (null == obj)
            {
                return false;
            }
            DeviceFaults o = obj as DeviceFaults;
            if (null == o)
            {
                return false;
            }

            return equals(this, o);
        }

        /// <summary>
        /// Adds eighteen boxed Boolean entries. The same duplicate-key rule applies: any of these
        /// names already in the table makes Add throw.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add("Amp1", Amp1);
            hashtable.Add("Amp2", Amp2);
            hashtable.Add("Amp3", Amp3);
            hashtable.Add("Amp4", Amp4);
            hashtable.Add("Amp5", Amp5);
            hashtable.Add("Amp6", Amp6);
            hashtable.Add("Amp7", Amp7);
            hashtable.Add("Amp8", Amp8);
            hashtable.Add("Amp9", Amp9);
            hashtable.Add("Amp10", Amp10);
            hashtable.Add("BatChargeMonitor", BatChargeMonitor);
            hashtable.Add("HostComm", HostComm);
            hashtable.Add("WatchdogTimer", WatchdogTimer);
            hashtable.Add("Dam", Dam);
            hashtable.Add("TempSensor", TempSensor);
            hashtable.Add("Amplifier", Amplifier);
            hashtable.Add("SatTerm", SatTerm);
            hashtable.Add("PwrModule", PwrModule);
        }

        /// <summary>
        /// Handles one entry per call, exactly like StatusFlags.FromHashtable. A non-String key or
        /// non-Boolean value makes a cast throw, and an unknown or null key only prints a console
        /// message.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String strKey = (String)entry.Key;
            switch (strKey)
            {
                case "Amp1":
                    Amp1 = (Boolean)entry.Value;
                    return;
                case "Amp2":
                    Amp2 = (Boolean)entry.Value;
                    return;
                case "Amp3":
                    Amp3 = (Boolean)entry.Value;
                    return;
                case "Amp4":
                    Amp4 = (Boolean)entry.Value;
                    return;
                case "Amp5":
                    Amp5 = (Boolean)entry.Value;
                    return;
                case "Amp6":
                    Amp6 = (Boolean)entry.Value;
                    return;
                case "Amp7":
                    Amp7 = (Boolean)entry.Value;
                    return;
                case "Amp8":
                    Amp8 = (Boolean)entry.Value;
                    return;
                case "Amp9":
                    Amp9 = (Boolean)entry.Value;
                    return;
                case "Amp10":
                    Amp10 = (Boolean)entry.Value;
                    return;
                case "BatChargeMonitor":
                    BatChargeMonitor = (Boolean)entry.Value;
                    return;
                case "HostComm":
                    HostComm = (Boolean)entry.Value;
                    return;
                case "WatchdogTimer":
                    WatchdogTimer = (Boolean)entry.Value;
                    return;
                case "Dam":
                    Dam = (Boolean)entry.Value;
                    return;
                case "TempSensor":
                    TempSensor = (Boolean)entry.Value;
                    return;
                case "Amplifier":
                    Amplifier = (Boolean)entry.Value;
                    return;
                case "SatTerm":
                    SatTerm = (Boolean)entry.Value;
                    return;
                case "PwrModule":
                    PwrModule = (Boolean)entry.Value;
                    return;
                default:
                    System.Console.WriteLine("DeviceFaults Error: unknown key: " + strKey);
                    break;
            }
        }

        /// <summary>
        /// Null handling matches the StatusFlags version. Flags are compared in declaration order
        /// and the method returns false at the first difference.
        /// </summary>
        private bool equals(DeviceFaults a, DeviceFaults b)
        {
            if (a == null && b != null) return false;
            if (a != null && b == null) return false;
            if (a == null && b == null) return true;

            if (a.Amp1 != b.Amp1) return false;
            if (a.Amp2 != b.Amp2) return false;
            if (a.Amp3 != b.Amp3) return false;
            if (a.Amp4 != b.Amp4) return false;
            if (a.Amp5 != b.Amp5) return false;
            if (a.Amp6 != b.Amp6) return false;
            if (a.Amp7 != b.Amp7) return false;
            if (a.Amp8 != b.Amp8) return false;
            if (a.Amp9 != b.Amp9) return false;
            if (a.Amp10 != b.Amp10) return false;
            if (a.BatChargeMonitor != b.BatChargeMonitor) return false;
            if (a.HostComm != b.HostComm) return false;
            if (a.WatchdogTimer != b.WatchdogTimer) return false;
            if (a.Dam != b.Dam) return false;
            if (a.TempSensor != b.TempSensor) return false;
            if (a.Amplifier != b.Amplifier) return false;
            if (a.SatTerm != b.SatTerm) return false;
            if (a.PwrModule != b.PwrModule) return false;

            return true;
        }
    }

    /// <summary>
    /// Six alert flags with the same protected-setter, hash, table and equality scheme as the two
    /// classes above.
    /// </summary>
    [ComVisible(false)]
    public class DioAlerts : RestApiBase
    {
        /// <summary>
        /// Backing fields, all false by default and changed only through their properties.
        /// </summary>
        private Boolean fan1RotorLocked;
        private Boolean fan2RotorLocked;
        private Boolean alarmSwitch1Active;
        private Boolean alarmSwitch2Active;
        private Boolean mp3PlayerOn;
        private Boolean doorOpen;

        /// <summary>
        /// The setter writes and notifies only when the value changes, the same as every other
        /// setter here.
        /// </summary>
        public Boolean Fan1RotorLocked
        {
            get { return fan1RotorLocked; }
            protected set
            {
                if (fan1RotorLocked != value)
                {
                    fan1RotorLocked = value;
                    OnPropertyChanged("Fan1RotorLocked");
                }
            }
        }

        /// <summary>
        /// This property reads and writes the field fan2RotorLocked. Its public name and its table
        /// key are both "Fan2RotorLocked".
        /// </summary>
        public Boolean Fan2RotorLocked
        {
            get { return fan2RotorLocked; }
            protected set
            {
                if (fan2RotorLocked != value)
                {
                    fan2RotorLocked = value;
                    OnPropertyChanged("Fan2RotorLocked");
                }
            }
        }

        public Boolean AlarmSwitch1Active
        {
            get { return alarmSwitch1Active; }
            protected set
            {
                if (alarmSwitch1Active != value)
                {
                    alarmSwitch1Active = value;
                    OnPropertyChanged("AlarmSwitch1Active");
                }
            }
        }

        public Boolean AlarmSwitch2Active
        {
            get { return alarmSwitch2Active; }
            protected set
            {
                if (alarmSwitch2Active != value)
                {
                    alarmSwitch2Active = value;
                    OnPropertyChanged("AlarmSwitch2Active");
                }
            }
        }

        public Boolean Mp3PlayerOn
        {
            get { return mp3PlayerOn; }
            protected set
            {
                if (mp3PlayerOn != value)
                {
                    mp3PlayerOn = value;
                    OnPropertyChanged("Mp3PlayerOn");
                }
            }
        }

        public Boolean DoorOpen
        {
            get { return doorOpen; }
            protected set
            {
                if (doorOpen != value)
                {
                    doorOpen = value;
                    OnPropertyChanged("DoorOpen");
                }
            }
        }

        /// <summary>
        /// Assigning false over the false defaults is skipped by every setter, so construction
        /// raises no notifications.
        /// </summary>
        public DioAlerts()
        {
            Fan1RotorLocked = false;
            Fan2RotorLocked = false;
            AlarmSwitch1Active = false;
            AlarmSwitch2Active = false;
            Mp3PlayerOn = false;
            DoorOpen = false;
        }

        /// <summary>
        /// Six bits with values in 0..63: Fan1RotorLocked is 1, up to DoorOpen at 32. For example,
        /// AlarmSwitch2Active and DoorOpen set gives 8 | 32 = 40. These bits line up with the low
        /// six bits of the other classes, so instances of different classes can share a hash code.
        /// Equals still tells them apart through its type cast.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return (Fan1RotorLocked ? 1 : 0) | (Fan2RotorLocked ? 2 : 0) | (AlarmSwitch1Active ? 4 : 0)
                | (AlarmSwitch2Active ? 8 : 0) | (Mp3PlayerOn ? 16 : 0) | (DoorOpen ? 32 : 0);
        }

        /// <summary>
        /// Null or any object that is not a DioAlerts compares unequal; otherwise equals compares
        /// the six flags.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (null == obj)
            {
                return false;
            }
            DioAlerts o = obj as DioAlerts;
            if (null == o)
            {
                return false;
            }

            return equals(this, o);
        }

        /// <summary>
        /// Adds six boxed Boolean entries under the property names. Add throws if the table already
        /// holds any of them.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add("Fan1RotorLocked", Fan1RotorLocked);
            hashtable.Add("Fan2RotorLocked", Fan2RotorLocked);
            hashtable.Add("AlarmSwitch1Active", AlarmSwitch1Active);
            hashtable.Add("AlarmSwitch2Active", AlarmSwitch2Active);
            hashtable.Add("Mp3PlayerOn", Mp3PlayerOn);
            hashtable.Add("DoorOpen", DoorOpen);
        }

        /// <summary>
        /// Each case here ends with break rather than return. Nothing follows the switch, so the
        /// effect is the same as in the other two classes: one entry is applied, or the default
        /// branch prints a message for a null or unknown key.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String strKey = (String)entry.Key;
            switch (strKey)
            {
                case "Fan1RotorLocked":
                    Fan1RotorLocked = (Boolean)entry.Value;
                    break;
                case "Fan2RotorLocked":
                    Fan2RotorLocked = (Boolean)entry.Value;
                    break;
                case "AlarmSwitch1Active":
                    AlarmSwitch1Active = (Boolean)entry.Value;
                    break;
                case "AlarmSwitch2Active":
                    AlarmSwitch2Active = (Boolean)entry.Value;
                    break;
                case "Mp3PlayerOn":
                    Mp3PlayerOn = (Boolean)entry.Value;
                    break;
                case "DoorOpen":
                    DoorOpen = (Boolean)entry.Value;
                    break;
                default:
                    System.Console.WriteLine("DioAlerts Error: unknown key: " + strKey);
                    break;
            }
        }

        /// <summary>
        /// Null handling matches the other two classes. From Equals, both arguments are non-null,
        /// so the six comparisons decide the result, stopping at the first mismatch.
        /// </summary>
        private bool equals(DioAlerts a, DioAlerts b)
        {
            if (a == null && b != null) return false;
            if (a != null && b == null) return false;
            if (a == null && b == null) return true;

            if (a.Fan1RotorLocked != b.Fan1RotorLocked) return false;
            if (a.Fan2RotorLocked != b.Fan2RotorLocked) return false;
            if (a.AlarmSwitch1Active != b.AlarmSwitch1Active) return false;
            if (a.AlarmSwitch2Active != b.AlarmSwitch2Active) return false;
            if (a.Mp3PlayerOn != b.Mp3PlayerOn) return false;
            if (a.DoorOpen != b.DoorOpen) return false;

            return true;
        }
    }
}
