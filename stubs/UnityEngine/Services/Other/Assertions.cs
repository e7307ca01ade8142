// Engine stand-in (replaces UnityEngine.Assertions.Must): the namespace a script imports; none of its members is called.
namespace UnityEngine.Assertions.Must
{
	public static class MustExtensions
	{
	}
}
