using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
	/// <summary>
	/// The resource class of the device texts (AtHoc message types): LocalizedDescription attributes read their text through
	/// its ResourceManager by key; a key it holds no text for reads as itself.
	/// </summary>
	[ComVisible(false)]
	public class ITelvotecBaseDescriptions
	{
		private static ResourceManager resourceManager;

		internal ITelvotecBaseDescriptions()
		{
		}

		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("ObneVex.Devices.ITelvotecBaseDescriptions", typeof(ITelvotecBaseDescriptions).Assembly);
				}
				return resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }
	}
}
