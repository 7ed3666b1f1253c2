using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// The resource class of the discrete I/O descriptions: LocalizedDescription attributes read
	/// their text through its ResourceManager by key; a key it holds no text for reads as itself.
	/// </summary>
	[ComVisible(false)]
	public class DiscreteIoDescriptions
	{
		private static ResourceManager resourceManager;

		internal DiscreteIoDescriptions()
		{
		}

		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("IoDeviceLibrary.Devices.DiscreteIoDescriptions", typeof(DiscreteIoDescriptions).Assembly);
				}
				return resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }
	}
}
