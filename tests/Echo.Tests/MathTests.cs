using UnityEngine;
using VelvaLia.Math;
using Xunit;

namespace Echo.Tests
{
	public class MathTests
	{
		// The Quaternion overloads ease each Euler angle in degrees, the short way round.
		[Fact]
		public void QuaternionEasingMovesHalfwayInDegrees()
		{
			Quaternion half = TALDEVANMath.SmoothEasyInAngle(Quaternion.Euler(0, 10, 0), Quaternion.Euler(0, 20, 0), 0.5f, 0f);
			Assert.Equal(15f, half.eulerAngles.y, 2);

			Quaternion wrapped = TALDEVANMath.SmoothEasyInAngleTC(Quaternion.Euler(0, 350, 0), Quaternion.Euler(0, 30, 0), 0.5f, 0f);
			Assert.Equal(10f, wrapped.eulerAngles.y, 2);
		}
	}
}
