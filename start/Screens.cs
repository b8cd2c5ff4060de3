// The UI root of the level scene: the UIManager and its dialogs, the game's own and the blank
// placeholders for the names that src shows and no class implements.
using UnityEngine;
using VelvaLia;

namespace Echo.Start
{
	public static class Screens
	{
		public static GameObject UiRoot()
		{
			GameObject root = new GameObject("UI", typeof(RectTransform));
			root.AddComponent<UIManager>();
			foreach (string name in new[] { "TitleUI", "GameHud", "FTUEGameDragDialog", "FTUEGameFireSpecialDialog", "FTUENewWeaponDialog", "FTUEWeaponUpgradeDialog", "PopupMenuLeft", "PopupMenuRight", "CoinPurchaseDialog" })
			{
				GameObject dialog = Kit.Child(root, name, typeof(UIDialogBase));
				dialog.SetActive(false);
			}
			return root;
		}
	}
}
