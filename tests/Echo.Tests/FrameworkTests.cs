// Issue 4: the framework's signals, prefab factory and pools, dialogs and localization, as the
// booted game uses them.
using System;
using System.Collections.Generic;
using Echo.Start;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using VelvaLia.Extentions;
using VelvaLia.Util.Impl;
using Xunit;

namespace Echo.Tests
{
	public class FrameworkTests
	{
		public class CountingPoolable : TALDEVANPoolable_Generic
		{
			public int gets, repools;
			public override void OnPoolGet() { gets++; }
			public override void OnRepool() { repools++; }
		}

		// Signals: one hub whichever name is read; each arity delivers its parameters; an
		// unsubscribed handler is no longer called.
		[Fact]
		public void SignalsReachTheirSubscribersWithTheirParameters()
		{
			Harness.Boot();
			Assert.Same(TaldevanSignalManager.Instance, EchoSignalManager.Instance);

			List<string> got = new List<string>();
			Action plain = () => got.Add("0");
			Action<string> one = a => got.Add("1 " + a);
			Action<string, float> two = (a, b) => got.Add("2 " + a + " " + b);
			Action<Projectile, CarScript, CarScript> three = (a, b, c) => got.Add("3 " + (a == null));
			Action<GameObject, int, bool, string> four = (a, b, c, d) => got.Add("4 " + a.name + " " + b + " " + c + " " + d);
			EchoSignalManager signals = EchoSignalManager.Instance;
			signals.SubscribeToSignal("kDisplayBossBeginTitle", plain);
			signals.SubscribeToSignal("WeapLevelUpgrade", one);
			signals.SubscribeToSignal("WeapAmmoPercentUpdated", two);
			signals.SubscribeToSignal("ProjectileHit", three);
			signals.SubscribeToSignal("PlayerDestroyedObj", four);

			signals.EmitSignal("kDisplayBossBeginTitle");
			signals.EmitSignal("WeapLevelUpgrade", "lobWeapon");
			signals.EmitSignal("WeapAmmoPercentUpdated", "lobWeapon", 0.5f);
			signals.EmitSignal<Projectile, CarScript, CarScript>("ProjectileHit", null, null, null);
			signals.EmitSignal("PlayerDestroyedObj", new GameObject("Cone"), 7, true, "Player");
			TaldevanSignalManager.Instance.EmitSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, "nothing", 3);
			Assert.Equal(new[] { "0", "1 lobWeapon", "2 lobWeapon 0.5", "3 True", "4 Cone 7 True Player" }, got);

			signals.UnsubscribeToSignal("kDisplayBossBeginTitle", plain);
			signals.UnsubscribeToSignal("PlayerDestroyedObj", four);
			signals.EmitSignal("kDisplayBossBeginTitle");
			signals.EmitSignal("PlayerDestroyedObj", new GameObject("Cone"), 7, true, "Player");
			Assert.Equal(5, got.Count);
		}

		// Prefabs and pools: a pooled prefab's copy goes back to its pool inactive after its delay
		// and is handed out again with OnPoolGet (a traffic car whole again); a prefab that isn't
		// pooled is destroyed.
		[Fact]
		public void FactoryPoolsWhatIsPoolableAndDestroysTheRest()
		{
			Harness.Boot();
			GameObject pooled = Kit.Prefab("Crate", typeof(CountingPoolable));
			GameObject plain = Kit.Prefab("Rock");
			PrefabMap map = new GameObject("Map").AddComponent<PrefabMap>();
			map.Categories.Add(new PrefabMap.Category { name = "Props", prefabs = { pooled, plain } });
			EchoPrefabFactory factory = new EchoPrefabFactory(map);
			Assert.Equal(new[] { "Crate", "Rock" }, map.GetNamesForCategory("Props"));
			Assert.Null(factory.GetSpecific("Props", "Tree", Vector3.zero));
			Assert.Null(factory.GetRandom("Trees", Vector3.zero));

			GameObject crate = factory.GetSpecific("Props", "Crate", new Vector3(1, 2, 3));
			Assert.True(crate.activeSelf);
			Assert.Equal(new Vector3(1, 2, 3), crate.transform.position);
			factory.Exterminate(crate, 0.5f);
			EngineHost.Run(0.3f);
			Assert.True(crate.activeSelf);
			EngineHost.Run(0.3f);
			Assert.False(crate.activeSelf);
			Assert.True(EchoServiceLocator.singleton.PoolableManager.IsObjectPooledAndInactive(crate));
			Assert.Equal(1, crate.GetComponent<CountingPoolable>().repools);

			GameObject again = factory.GetSpecific("Props", "Crate", Vector3.zero);
			Assert.Same(crate, again);
			Assert.True(again.activeSelf);
			Assert.Equal(1, again.GetComponent<CountingPoolable>().gets);

			// a traffic car handed out again is whole again (FodderPoolable resets its HealthComp)
			VelvaLia.Util.API.IPrefabFactory level = EchoServiceLocator.singleton.PrefabFactory;
			GameObject van = level.GetSpecific("Fodder Cars", "Van", new Vector3(50f, 0f, 0f));
			HealthComp health = van.GetComponent<HealthComp>();
			health.Health = 1f;
			level.Exterminate(van, 0f);
			EngineHost.Step();
			Assert.Same(van, level.GetSpecific("Fodder Cars", "Van", new Vector3(50f, 0f, 0f)));
			Assert.Equal(health.FullHealth, health.Health);

			GameObject rock = factory.GetSpecific("Props", "Rock", Vector3.zero);
			rock.Exterminate();
			EngineHost.Step();
			Assert.True(rock == null);
		}

		// Dialogs: a dialog shown gets its parameter; a button press reaches the shown dialog through
		// kUIButtonPressed, and no longer once it is closed.
		[Fact]
		public void DialogsGetTheirParameterAndTheirButtonPresses()
		{
			Harness.Boot();
			UIManager ui = UIManager.singleton;
			ui.ShowDialog("WeaponsDialog", 1);
			Assert.Equal("Lob bombs", ((WeaponsDialogController)ui.GetChildDialog("WeaponsDialog", false)).WeaponNameLabel.text);
			ui.CloseDialog("WeaponsDialog");

			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			int coins = gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			ui.SwapDialogs("DailyGiftDialog", "TitleUI");
			GameObject gift = ui.GetChildDialog("DailyGiftDialog", false).gameObject;
			Assert.True(gift.activeSelf);
			int amount = gameInfo.GetDailyGiftAmount();
			Assert.Equal(amount.ToString(), gift.transform.Find("Amount").GetComponent<Text>().text);
			Assert.Equal(coins + amount, gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));

			Button collect = gift.transform.Find("CollectButton").GetComponent<Button>();
			collect.onClick.Invoke();
			Assert.False(gift.activeSelf);
			Assert.True(ui.GetChildDialog("TitleUI", false).gameObject.activeSelf);
			ui.CloseDialog("TitleUI");
			TaldevanSignalManager.Instance.EmitSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, Echo.DailyGiftDialog.kCollectButton, 0);
			Assert.False(ui.GetChildDialog("TitleUI", false).gameObject.activeSelf);
		}

		// Localization: a known key gives its text, a missing one the marker, and a language
		// without a table falls back to English.
		[Fact]
		public void LocalizationGivesTextsAndFallsBackToEnglish()
		{
			EchoLocalizationManager loc = Harness.Boot().LocMgr;
			Assert.Equal("English", loc.CurrentLanguage);
			Assert.NotEqual("locKeyNotFound!", loc.GetLocalizedString("loc_HIGH_SCORE"));
			Assert.Equal("locKeyNotFound!", loc.GetLocalizedString("loc_no_such_key"));
			string stock = loc.GetLocalizedString("loc_STOCK");

			typeof(VelvaLia.Localization.TaldevanLocalizationManager).GetProperty("CurrentLanguage").SetValue(loc, "Klingon");
			Assert.True(loc.LoadLocalizationConfig());
			Assert.True(loc.LoadStringTable());
			Assert.Equal(stock, loc.GetLocalizedString("loc_STOCK"));
		}
	}
}
