/*
 * Stores named values of any type in one string-keyed map of objects, with typed reads that cast
 * back to the caller's type. Callers can insert strictly or with overwrite, remove a value, and
 * ask whether a new value differs from the stored one before writing it.
 */
namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class PropertyDictionary
    {
        /// <summary>
        /// Replaces any existing value for the name, even one of a different type.
        /// </summary>
        public void AddOrUpdate<T>(string propName, T value)
        {
            if (this.props.ContainsKey(propName))
            {
                this.props[propName] = value;
            }
            else
            {
                this.props.Add(propName, value);
            }
        }

        public void Add<T>(string propName, T value)
        {
            if (this.props.ContainsKey(propName))
            {
                throw new InvalidOperationException("Property '" + propName + "' already exists.");
            }
            this.props.Add(propName, value);
        }

        public bool ContainsKey(string key) => 
            this.props.ContainsKey(key);

        public void Clear()
        {
            this.props.Clear();
        }

        /// <summary>
        /// A missing name throws IndexOutOfRangeException, and a stored value of another type
        /// throws InvalidCastException from the cast. GetValueOrDefault returns default(T) for a
        /// missing name instead.
        /// </summary>
        public T GetValue<T>(string propName)
        {
            if (this.props.ContainsKey(propName))
            {
                return (T)this.props[propName];
            }
            throw new IndexOutOfRangeException("Teensy property " + propName + " not found");
        }

        public void ClearProperty(string propName)
        {
            if (this.props.ContainsKey(propName))
            {
                this.props.Remove(propName);
            }
        }

        public T GetValueOrDefault<T>(string propName) => 
            (this.props.ContainsKey(propName) ? ((T)this.props[propName]) : default(T));

        /// <summary>
        /// An absent key counts as changed. Double, float and decimal values are compared after
        /// both are rounded to two decimal places: 1.234 and 1.2349 both become 1.23 and count as
        /// unchanged, while 1.234 and 1.236 become 1.23 and 1.24 and differ. Other types use the
        /// default equality comparer.
        /// </summary>
        public bool PropertyChanged<T>(string propKey, T valueToCompare)
        {
            if (!this.props.ContainsKey(propKey))
            {
                return true;
            }
            if ((valueToCompare is double) || ((valueToCompare is float) || (valueToCompare is decimal)))
            {
                return (decimal.Round(Convert.ToDecimal(valueToCompare), 2) != decimal.Round(Convert.ToDecimal((T)this.props[propKey]), 2));
            }
            return !EqualityComparer<T>.Default.Equals((T)this.props[propKey], valueToCompare);
        }

        private Dictionary<string, object> props = new Dictionary<string, object>();
    }
}
