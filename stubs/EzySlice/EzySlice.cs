// Stands in for the EzySlice mesh-slicing library: src only imports the namespace
// (EchoServiceLocator.cs) and uses nothing from it, so this empty placeholder type only makes the
// namespace exist.
namespace EzySlice
{
	internal static class NamespacePlaceholder
	{
	}
}
