// 拾えるコイン

public interface ICoin {
	/// <summary>
	/// Called when the coin is collected.
	/// </summary>
	void Apply();
}
