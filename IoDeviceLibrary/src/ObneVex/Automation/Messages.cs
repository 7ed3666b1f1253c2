using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;

namespace ObneVex.Automation
{
	/// <summary>
	/// The resource class of the automation texts (input and output types): LocalizedDescription attributes read their text through
	/// its ResourceManager by key; a key it holds no text for reads as itself.
	/// </summary>
	[ComVisible(false)]
	public class Messages
	{
		private static ResourceManager resourceManager;

		internal Messages()
		{
		}

		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("ObneVex.Automation.Messages", typeof(Messages).Assembly);
				}
				return resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }
	}
}
