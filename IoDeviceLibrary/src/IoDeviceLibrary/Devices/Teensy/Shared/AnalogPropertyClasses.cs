/*
 * Stores a raw double but exposes it only after rounding to the class's EqualityDecimalPlaces, so
 * reads, text, hash codes and equality all see the same rounded number. Comparisons round both raw
 * values to a chosen number of places. Subclasses change only the place count and add matching
 * implicit conversions.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Shared
{
    [Serializable]
    [ComVisible(false)]
    [JsonConverter(typeof(AnalogPropertyJsonConverter))]
    public class AnalogProperty : IEquatable<AnalogProperty>
    {
        public virtual int EqualityDecimalPlaces { get { return 2; } }
        public virtual int SimilarityDecimalPlaces { get { return 0; } }

        double _value = 0;

        public AnalogProperty(double value)
        {
            _value = value;
        }

        public double Value
        {
            // Reads are rounded but writes are stored as given, so setting 1.234 reads back as
            // 1.23 here.
            get { return getRoundedValue(); }
            set { _value = value; }
        }

        public override bool Equals(object ob)
        {
            if (ob == null)
            {
                return false;
            }
            else if (object.ReferenceEquals(this, ob))
            {
                return true;
            }
            else if (this.GetType() != ob.GetType())
            {
                return false;
            }
            else
                return Equals((AnalogProperty)ob);
        }

        public virtual bool Equals(AnalogProperty other)
        {
            // Both sides are rounded before comparing: 1.234 and 1.2349 both become 1.23 and are
            // equal, while 1.23 and 1.24 are not.
            return Math.Round(_value, EqualityDecimalPlaces) == Math.Round(other._value, EqualityDecimalPlaces);
        }

        public virtual bool IsSimilar(AnalogProperty other)
        {
            // With zero places, 2.6 and 3.4 both round to 3 and count as similar.
            return Math.Round(_value, SimilarityDecimalPlaces) == Math.Round(other._value, SimilarityDecimalPlaces);
        }

        public bool Equals(AnalogProperty other, int decimalPlacesOverride)
        {
            return Math.Round(_value, decimalPlacesOverride) == Math.Round(other._value, decimalPlacesOverride);
        }

        public override int GetHashCode()
        {
            // Hashes the same rounded value that Equals compares, so values that are equal by
            // Equals give equal hash codes.
            return getRoundedValue().GetHashCode();
        }

        public override string ToString()
        {
            return getRoundedValue().ToString();
        }
        public string ToString(string format)
        {
            return getRoundedValue().ToString(format);
        }
        //Implict conversions
        public static implicit operator AnalogProperty(double value)
        {
            return new AnalogProperty(value);
        }

        public static implicit operator double(AnalogProperty v)
        {
            return v.getRoundedValue();
        }

        protected double getRoundedValue()
        {
            // Math.Round rounds midpoints to even by default, so with zero places 0.5 gives 0 and
            // 1.5 gives 2.
            return Math.Round(_value, EqualityDecimalPlaces);
        }

    }

    [ComVisible(false)]
    public class AnalogPropertyIntEquality : AnalogProperty
    {
        /// <summary>
        /// Zero places makes reads and equality whole-number based: 4.6 reads as 5 and equals 5.2.
        /// </summary>
        public override int EqualityDecimalPlaces { get { return 0; } }

        public AnalogPropertyIntEquality(double value) : base(value)
        {
        }

        public override bool Equals(AnalogProperty other)
        {
            return Equals(other, EqualityDecimalPlaces);
        }

        //Implict conversions
        public static implicit operator AnalogPropertyIntEquality(double value)
        {
            return new AnalogPropertyIntEquality(value);
        }

        public static implicit operator double(AnalogPropertyIntEquality v)
        {
            return v.getRoundedValue();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    [ComVisible(false)]
    public class Voltage : AnalogProperty
    {
        public Voltage(double value) : base(value)
        {
        }

        /// <summary>
        /// One place: 12.34 volts reads and prints as 12.3 and equals 12.26.
        /// </summary>
        public override int EqualityDecimalPlaces { get { return 1; } }

        //Implict conversions
        public static implicit operator Voltage(double value)
        {
            return new Voltage(value);
        }

        public static implicit operator double(Voltage v)
        {
            return v.getRoundedValue();
        }
    }
}
