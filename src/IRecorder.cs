// セーブデータの記録係（GameModelの子に置く）

/// <summary>
/// A save-data section: GameModel finds every child implementing this and stores OnSave's value
/// under GetSaveKey, then hands it back to OnLoad, or calls OnInitialize when the key is missing.
/// </summary>
public interface IRecorder {
	string GetSaveKey();
	object OnSave();
	void OnLoad(object source);
	void OnInitialize();
}
