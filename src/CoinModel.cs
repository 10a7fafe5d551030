using UnityEngine;

public class CoinModel : ICoin {
	int coinPrice;

	public CoinModel() {

	}
	/// <summary>
	/// coinPrice is only set here; Apply does not read it.
	/// </summary>
	public void init(int price = 1) {
		coinPrice = price;
	}

	public void Apply() {
		Debug.Log("get money");
	}
}
