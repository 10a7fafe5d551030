/*
 * Forwards UI purchase requests to the shared ShoppingCenter, setting its kind first.
 */
using UnityEngine;


public class ShopController : MonoBehaviour
{
    public void BuyMatsu(int number)
    {
        Linker.Get<ShoppingCenter>().kind = ShoppingCenter.Kind.Matsu;
        // The number arrives one-based and is passed zero-based, so 1 becomes 0; BuyDrink passes
        // its number unchanged.
        Linker.Get<ShoppingCenter>().BuyMatsu(number - 1);
    }

    public void BuyDrink(int number)
    {
        Linker.Get<ShoppingCenter>().kind = ShoppingCenter.Kind.Drink;
        Linker.Get<ShoppingCenter>().BuyDrink(number);
    }
}
