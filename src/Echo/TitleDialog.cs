using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The title screen ("TitleUI"): play starts a run as the results' play button does; garage and
	/// weapons open their screens, whose back buttons return here. A daily gift that is due when the
	/// title shows, or becomes due ("DailyGiftReady") while it shows, is given at once.
	/// </summary>
	public class TitleDialog : UIDialogBase
	{
		public const string kPlayButton = "TitleUI_Play";
		public const string kGarageButton = "TitleUI_Garage";
		public const string kWeaponsButton = "TitleUI_Weapons";

		public override void OnShow(object parameter = null)
		{
			base.OnShow(parameter);
			EchoSignalManager.Instance.SubscribeToSignal("DailyGiftReady", ShowDailyGift);
			if (EchoServiceLocator.singleton.GameInfo.NeedToShowDailyGiftDialog)
			{
				ShowDailyGift();
			}
		}

		public override void OnClose()
		{
			base.OnClose();
			EchoSignalManager.Instance.UnsubscribeToSignal("DailyGiftReady", ShowDailyGift);
		}

		// Swaps the gift in for the title.
		void ShowDailyGift()
		{
			EchoServiceLocator.singleton.GameInfo.ShowDailyGiftDialog();
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			switch (buttonType)
			{
				case kPlayButton:
					EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Restart");
					EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
					EchoSignalManager.Instance.EmitSignal("StartGame");
					UIManager.singleton.CloseDialog("TitleUI");
					break;

				case kGarageButton:
					UIManager.singleton.SwapDialogs("GarageUI", "TitleUI");
					break;

				case kWeaponsButton:
					UIManager.singleton.SwapDialogs("WeaponsDialog", "TitleUI");
					break;
			}
		}
	}
}
