/*
 * Adds the price set by init to virtual money through GameModel, without the money multiplier.
 */
using UnityEngine;

public class CoinModel : ICoin {
	int coinPrice;

	public CoinModel() {

	}
	public void init(int price = 1) {
		coinPrice = price;
	}

	public void Apply() {
		Debug.Log("get money");
		GameModel.instance.AddVirtualMoneyFromBrothers(coinPrice);
	}
}
