// Stand-in for the Game Data Editor plugin (namespace GameDataEditor): src only imports the namespace, so it holds one empty type.
namespace GameDataEditor
{
	public static class GDEDataManager { }
}
