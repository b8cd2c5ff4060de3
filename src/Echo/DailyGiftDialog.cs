using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The daily gift, opened by GameInfo.ShowDailyGiftDialog in place of the title: shows the
	/// gift's coins and adds them to "TotalCoins"; its button returns to the title.
	/// </summary>
	public class DailyGiftDialog : UIDialogBase
	{
		public const string kCollectButton = "DailyGiftDialog_Collect";

		[SerializeField]
		private Text m_amountText;

		public override void OnShow(object parameter = null)
		{
			base.OnShow(parameter);

			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			int amount = gameInfo.GetDailyGiftAmount();
			m_amountText.text = amount.ToString();
			gameInfo.SetInfoItem(GameInfo.kTotalCoins, (gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins) + amount).ToString());

			if (Debug.isDebugBuild) Debug.Log("DailyGiftDialog: gift of " + amount + " coins");
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			if (buttonType == kCollectButton)
			{
				UIManager.singleton.SwapDialogs("TitleUI", "DailyGiftDialog");
			}
		}
	}
}
