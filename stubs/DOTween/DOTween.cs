// Stand-in for DOTween (namespace DG.Tweening): src only imports the namespace, so it holds one empty type.
namespace DG.Tweening
{
	public static class DOTween { }
}
