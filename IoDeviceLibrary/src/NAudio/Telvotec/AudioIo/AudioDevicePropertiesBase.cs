using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// What every sound card device record offers: its device number and product name.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioDeviceProperties
    {
        int DeviceNumber { get; }
        string ProductName { get; }
    }

    /// <summary>
    /// The fields shared by the playback, recording and microphone device records, with a change
    /// notice for each. Two records are equal when they are of the same kind and name the same device.
    /// </summary>
    [ComVisible(false)]
    public abstract class AudioDeviceProperties : IAudioDeviceProperties, INotifyPropertyChanged
    {
        private int deviceNumber;
        private string productName;

        public event PropertyChangedEventHandler PropertyChanged;

        public int DeviceNumber
        {
            get { return this.deviceNumber; }
            protected set
            {
                if (this.deviceNumber != value)
                {
                    this.deviceNumber = value;
                    this.OnPropertyChanged("DeviceNumber");
                }
            }
        }

        public string ProductName
        {
            get { return this.productName; }
            protected set
            {
                if (this.productName != value)
                {
                    this.productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool Equals(AudioDeviceProperties other)
        {
            return (other != null) && (other.GetType() == this.GetType()) && (other.DeviceNumber == this.DeviceNumber) && (other.ProductName == this.ProductName);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as AudioDeviceProperties);
        }

        public override int GetHashCode()
        {
            return this.DeviceNumber;
        }

        /// <summary>
        /// "Device N: ProductName", the form the device combo boxes show and parse back.
        /// </summary>
        public override string ToString()
        {
            return "Device " + this.DeviceNumber.ToString() + ": " + this.ProductName;
        }
    }
}
