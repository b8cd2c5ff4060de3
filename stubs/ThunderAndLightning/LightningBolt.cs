// Stands in for Thunder and Lightning's LightningBoltParameters and LightningBolt
// (DigitalRuby.ThunderAndLightning). Nothing is drawn: a bolt keeps the parameters it was made
// with and its rotation, and is alive from its creation until Delay + LifeTime seconds later or
// until destroyed. A bolt that is no longer alive compares equal to null (as a destroyed Unity
// object does), which is how the game finds bolts that ended on their own.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltParameters
	{
		public Vector3 Start;
		public Vector3 End;
		public int Generations;
		public float LifeTime;
		public float Delay;
		public float ChaosFactor;
		public float TrunkWidth;
		public float GlowIntensity;
		public float GlowWidthMultiplier;
		public float Forkedness;
		public System.Random Random;
		public float FadePercent;
		public float GrowthMultiplier;
	}

	public class LightningBolt
	{
		public LightningBoltParameters Parameters { get; private set; }
		public Quaternion Rotation { get; private set; }
		/// <summary>Seconds since the bolt was made.</summary>
		public float Elapsed { get; internal set; }
		public bool IsActive { get; internal set; }

		internal LightningBolt(LightningBoltParameters p)
		{
			Parameters = p;
			Rotation = Quaternion.identity;
			IsActive = true;
		}

		/// <summary>Turns the whole bolt (the game points it from source to target).</summary>
		public void SetRotation(Quaternion rotation) { Rotation = rotation; }

		static bool IsNull(LightningBolt b) { return ReferenceEquals(b, null) || !b.IsActive; }
		public static bool operator ==(LightningBolt a, LightningBolt b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(LightningBolt a, LightningBolt b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as LightningBolt); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
	}
}
