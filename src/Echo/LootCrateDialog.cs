using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The loot crate, opened from the results: opens the player's first loot box
	/// (GameInfo.OpenLootBox) and shows what it gave; its button ends the results as their done
	/// button does.
	/// </summary>
	public class LootCrateDialog : UIDialogBase
	{
		public const string kOkButton = "LootCrateDialog_OK";

		[SerializeField]
		private Text m_rewardText;		// "COINS", the car's code name, or empty for nothing
		[SerializeField]
		private Text m_coinsText;		// coins added

		public override void OnShow(object parameter = null)
		{
			base.OnShow(parameter);

			LootBoxOpenResult result = EchoServiceLocator.singleton.GameInfo.OpenLootBox();
			m_rewardText.text = result.reward;
			m_coinsText.text = string.Format("+ {0}", result.coinDelta);

			if (Debug.isDebugBuild) Debug.Log("LootCrateDialog: " + result.reward + (result.isDupe ? " (dupe)" : "") + " + " + result.coinDelta + " coins");
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			if (buttonType == kOkButton)
			{
				EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete");
				Time.timeScale = 1f;
				UIManager.singleton.CloseDialog("LootCrateDialog");
			}
		}
	}
}
