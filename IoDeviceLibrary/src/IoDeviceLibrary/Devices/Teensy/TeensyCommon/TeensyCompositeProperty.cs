/*
 * Lets derived property groups report which of their public properties differ from another
 * instance, reading values through reflection. A null target counts as differing in every
 * property. GetDifferencesPropertyNames reduces the result to the property names.
 */
namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public abstract class TeensyCompositeProperty
    {
        public List<PropertyInfo> GetDifferences(TeensyCompositeProperty target)
        {
            Type type = base.GetType();
            PropertyInfo[] properties = type.GetProperties();
            // Properties come from this object's runtime type, so the target must share that type
            // or GetValue throws TargetException. Values are compared with object.Equals, so boxed
            // values compare by content.
            return ((target != null) ? properties.Where<PropertyInfo>(p => !object.Equals(type.GetProperty(p.Name).GetValue(this, null), type.GetProperty(p.Name).GetValue(target, null))).ToList<PropertyInfo>() : properties.ToList<PropertyInfo>());
        }

        public List<string> GetDifferencesPropertyNames(TeensyCompositeProperty target)
        {
            List<PropertyInfo> list = this.GetDifferences(target);
            return ((list != null) ? (from p in list select p.Name).ToList<string>() : null);
        }
    }
}
