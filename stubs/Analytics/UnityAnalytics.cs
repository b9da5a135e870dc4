// Stand-in for Unity Analytics (namespace UnityEngine.Analytics): src only imports the namespace, so it holds one empty type.
namespace UnityEngine.Analytics
{
	public static class Analytics { }
}
