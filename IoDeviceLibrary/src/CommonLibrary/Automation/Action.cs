using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Base of the actions an automation event runs: an automation object that is parsed from
	/// its text and cloned.
	/// </summary>
	[XmlRoot("Action")]
	[ComVisible(false)]
	public abstract class Action : AutomationBase, IAction
	{
		/// <summary>Key of the action type in older saved actions.</summary>
		public const string XML_ActionType = "ActionType";

		public abstract void Parse(string action, object o);

		public abstract IAction Clone();
	}
}
