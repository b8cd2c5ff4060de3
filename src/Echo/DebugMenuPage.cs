using System;

namespace Echo
{
	/// <summary>
	/// A named page of the DebugMenu; its OnGUI runs the page's CustomOnGUI.
	/// </summary>
	public class DebugMenuPage : DebugMenuItem
	{
		protected DebugMenuPage()
		{
		}

		public DebugMenuPage(DebugMenu debugMenu, string name)
		{
			DebugMenu = debugMenu;
			Name = name;
		}

		public DebugMenu DebugMenu { get; private set; }

		public string Name { get; private set; }

		public Action CustomOnGUI { get; set; }

		public override void OnGUI()
		{
			if (CustomOnGUI != null)
			{
				CustomOnGUI();
			}
		}
	}
}
