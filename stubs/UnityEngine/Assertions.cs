// Stands in for UnityEngine.Assertions of the Unity engine. The game imports the namespace but calls none of its
// checks, so only the class is here.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
