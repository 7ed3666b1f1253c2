#pragma warning disable 1591

namespace RouterLibrary.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the MikroTik backup files of RouterLibrary (Resources.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RouterLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static byte[] MikroTik_v3_3 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v3_3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] MikroTik_v4_17 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v4_17", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] MikroTik_v4_6 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v4_6", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] MikroTik_v5_6 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v5_6", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] MikroTik_v5_8 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v5_8", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] MikroTik_v5_9 {
            get {
                object obj = ResourceManager.GetObject("MikroTik_v5_9", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
