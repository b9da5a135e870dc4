using System.IO;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the save in one encrypted file under Application.persistentDataPath. The body is the JSON
/// of the bound BaseDataConverterImpl (PlayerDataLoader).
/// </summary>
public class SaveLoad {
	public const string SAVE_FILE = "savegame.dat";

	[Inject] Encryptor encryptor;
	[Inject] BaseDataConverterImpl converter;
	[Inject] TimeService timeService;

	public static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
	}

	public void Save(BaseData data, string reason) {
		data.LastSaved = timeService.NowTicks();
		SaveWithPreadjustedTime(data, reason);
	}

	/// <summary>
	/// Writes the data as it is, its time stamps already set (a cloud save moved into local time).
	/// </summary>
	public void SaveWithPreadjustedTime(BaseData data, string reason) {
		data.LastSavedBy = reason;
		File.WriteAllText(SavePath, encryptor.Encrypt(BaseDataToJSON(data).ToString()));
	}

	/// <summary>
	/// The saved player, or a new one when there is no save.
	/// </summary>
	public BaseData Load() {
		if (!File.Exists(SavePath))
			return converter.Create();
		return JSONToBaseData(JSONObject.Create(encryptor.Decrypt(File.ReadAllText(SavePath))));
	}

	public JSONObject BaseDataToJSON(BaseData data) {
		var json = new JSONObject(JSONObject.Type.OBJECT);
		converter.fillJson(json, data);
		return json;
	}

	public BaseData JSONToBaseData(JSONObject json) {
		var data = converter.Create();
		converter.fillBaseData(json, data);
		return data;
	}

	/// <summary>
	/// A picture stored beside the save (a friend's profile picture), or null when there is none.
	/// </summary>
	public static Texture2D LoadPNGAsTexture2D(string fileName, int width, int height) {
		var path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(path))
			return null;
		var texture = new Texture2D(width, height);
		texture.LoadImage(File.ReadAllBytes(path));
		return texture;
	}

	public static void SaveTextureAsPNG(string fileName, Texture2D texture) {
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), texture.EncodeToPNG());
	}
}
