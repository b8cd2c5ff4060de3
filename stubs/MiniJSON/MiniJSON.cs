// Stands in for the MiniJSON parser: src only imports the namespace (EchoServiceLocator.cs) and
// uses nothing from it, so this empty placeholder type only makes the namespace exist.
namespace MiniJSON
{
	internal static class NamespacePlaceholder
	{
	}
}
