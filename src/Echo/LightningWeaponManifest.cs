using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The chain-lightning special weapon: per upgrade level, how long it lasts, how many cars it
	/// chains through, its range from the car, the longest jump between links, the stun time and
	/// the damage modifier. Level 8 makes stunned cars explode, so there are at least 9 levels.
	/// </summary>
	[CreateAssetMenu(fileName = "_LightningWeaponManifest", menuName = "Inventory/Lightning Weapon Manifest", order = 5)]
	public class LightningWeaponManifest : SpecialWeaponManifest
	{
		[System.Serializable]
		public class LightningLevel
		{
			public float Duration;
			public int ChainNumber;
			public float MaxRange;
			public float JumpRadius;
			public float StunTime;
			public float DamageModifier;

			public LightningLevel()
			{
			}

			public LightningLevel(float _duration, int _chainNumber, float _maxRange, float _jumpRadius, float _stunTime, float _damageModifier)
			{
				Duration = _duration;
				ChainNumber = _chainNumber;
				MaxRange = _maxRange;
				JumpRadius = _jumpRadius;
				StunTime = _stunTime;
				DamageModifier = _damageModifier;
			}
		}

		public LightningLevel[] Levels = new LightningLevel[]
		{
			new LightningLevel(3f, 1, 60f, 40f, 0f, 1.0f),
			new LightningLevel(3.5f, 1, 60f, 40f, 0.5f, 1.0f),
			new LightningLevel(3.5f, 2, 70f, 40f, 0.5f, 1.2f),
			new LightningLevel(4f, 2, 70f, 45f, 1f, 1.2f),
			new LightningLevel(4f, 3, 80f, 45f, 1f, 1.4f),
			new LightningLevel(4.5f, 3, 80f, 50f, 1.5f, 1.6f),
			new LightningLevel(4.5f, 4, 90f, 50f, 1.5f, 1.8f),
			new LightningLevel(5f, 4, 90f, 55f, 2f, 2.0f),
			new LightningLevel(5f, 5, 100f, 60f, 2f, 2.2f),
		};
	}
}
