using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The game's store: one non-consumable product per car of InventoryManager's manifests
	/// ("vehicle_unlock_" + code name). A valid purchase grants the car in GameInfo's
	/// kPlayerCarsCategory record, which is what IsVehicleUnlocked answers from. Every purchase
	/// request ends with "PurchaseVehicleUnlock"(success, code name), failures included.
	/// </summary>
	public class EchoEconomyManager : TaldevanEconomyManager
	{
		public const string kVehicleUnlockProductPrefix = "vehicle_unlock_";

		// car whose purchase is waiting for its answer
		private string m_pendingVehicle;

		/// <summary>
		/// The products are the cars, so the store starts once the car manifests are loaded.
		/// </summary>
		protected override IEnumerator Start()
		{
			while (!EchoServiceLocator.singleton.InventoryManager.IsInitialized())
			{
				yield return null;
			}

			yield return StartCoroutine(base.Start());
		}

		protected override void Initialize(ConfigurationBuilder builder)
		{
			foreach (CarManifest car in EchoServiceLocator.singleton.InventoryManager.GetListOfAvailableCarManifests())
			{
				builder.AddProduct(GetVehicleProductId(car.CodeName), ProductType.NonConsumable);
			}

			base.Initialize(builder);
		}

		public static string GetVehicleProductId(string vehicleCode)
		{
			return kVehicleUnlockProductPrefix + vehicleCode;
		}

		public bool IsVehicleUnlocked(string vehicleCode)
		{
			return EchoServiceLocator.singleton.GameInfo.IsKeyInInventory(GameInfo.kPlayerCarsCategory, vehicleCode);
		}

		public bool IsVehicleUnlockAvailableToPurchase(string vehicleCode)
		{
			return IsProductAvailableToPurchase(GetVehicleProductId(vehicleCode));
		}

		public string GetVehicleUnlockPrice(string vehicleCode)
		{
			return GetProductPrice(GetVehicleProductId(vehicleCode));
		}

		/// <summary>
		/// False when the purchase could not start (already answered by the signal).
		/// </summary>
		public bool PurchaseVehicleUnlock(string vehicleCode)
		{
			m_pendingVehicle = vehicleCode;
			return PurchaseProduct(GetVehicleProductId(vehicleCode));
		}

		protected override void ProcessPurchasedProduct(Product purchasedProduct, bool success)
		{
			string productId = purchasedProduct.definition.id;
			if (!productId.StartsWith(kVehicleUnlockProductPrefix))
			{
				return;
			}
			string vehicleCode = productId.Substring(kVehicleUnlockProductPrefix.Length);

			if (success)
			{
				GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
				gameInfo.AddInventoryItemToCategory(GameInfo.kPlayerCarsCategory, vehicleCode, vehicleCode);
				// as for a car won from a loot box; also writes the save file
				gameInfo.SetInfoItem("HasNewCarNotification", true.ToString());
			}

			// a failed one was answered already by ShowErrorUI, unless it was not asked for here
			if (success || m_pendingVehicle == vehicleCode)
			{
				AnswerPurchase(success, vehicleCode);
			}
		}

		private void AnswerPurchase(bool success, string vehicleCode)
		{
			m_pendingVehicle = null;
			EchoSignalManager.Instance.EmitSignal<bool, string>("PurchaseVehicleUnlock", success, vehicleCode);
		}

		protected override void ShowProcessingUI()
		{
			if (Debug.isDebugBuild) Debug.Log("EchoEconomyManager: processing purchase");
		}

		protected override void HideProcessingUI()
		{
			if (Debug.isDebugBuild) Debug.Log("EchoEconomyManager: purchase processed");
		}

		/// <summary>
		/// Every failure of a purchase comes through here: the waiting purchase fails.
		/// </summary>
		protected override void ShowErrorUI(string error)
		{
			if (Debug.isDebugBuild) Debug.Log("EchoEconomyManager: purchase error: " + error);

			if (m_pendingVehicle != null)
			{
				AnswerPurchase(false, m_pendingVehicle);
			}
		}
	}
}
