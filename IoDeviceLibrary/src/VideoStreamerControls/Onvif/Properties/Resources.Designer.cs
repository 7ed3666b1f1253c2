#pragma warning disable 1591

namespace VideoStreamerControls.Onvif.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images of the ONVIF video controls (Resources.resx).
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoStreamerControls.Onvif.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static System.Drawing.Bitmap CAMERA_CANNOT_CONNECT_40x40x32 {
            get {
                object obj = ResourceManager.GetObject("CAMERA_CANNOT_CONNECT_40x40x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap CAMERA_CONNECTED_40x40x32 {
            get {
                object obj = ResourceManager.GetObject("CAMERA_CONNECTED_40x40x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap CAMERA_NOT_CONNECTED_40x40x32 {
            get {
                object obj = ResourceManager.GetObject("CAMERA_NOT_CONNECTED_40x40x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
