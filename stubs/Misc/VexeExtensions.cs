// Stand-in for Vexe (namespace Vexe.Runtime.Extensions): src only imports the namespace, so it holds one empty type.
namespace Vexe.Runtime.Extensions
{
	public static class VexeExtensions { }
}
