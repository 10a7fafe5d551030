/*
 * Drives the shop screen, switching the main menu to a clothes or drink sub-shop by toggling
 * GameObjects, and back again when a sub-shop closes. Opening the clothes shop spawns one buy
 * button for each clothing item listed for the currently shown character, and keeps those buttons
 * so they can be destroyed later. Start refreshes the two currency labels and initializes
 * ShoppingCenter. CloseShopPage clears the buttons and notifies whoever subscribed through
 * OnClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ShopPageController: MonoBehaviour
{   
    [SerializeField] private GameObject mainButtons;
    [SerializeField] private GameObject mainTitle;
    [SerializeField] private GameObject clothesShopTitle;
    [SerializeField] private GameObject drinkShopTitle;
    [SerializeField] private GameObject clothesShop;
    [SerializeField] private GameObject drinkShop;
    [SerializeField] private GameObject clotheBuyButtonPrefab;
    [SerializeField] private GameObject clothesContent;
    [SerializeField] private Text shopPageMatsu;
    [SerializeField] private Text shopPageAkatsuka;

    private Subject<Unit> onClose;


    GameObject showingShop;

    /// <summary>
    /// Holds the buttons spawned by OnClickSuitShop so ClearBuyClotheButtons can destroy them when
    /// the clothes shop or the whole page closes.
    /// </summary>
    private List<GameObject> buyClotheButton = new List<GameObject>();

    

    public IObservable<Unit> OnClose(){
        // The subject is created on the first request, and later calls return the same one.
        return onClose ?? (onClose = new Subject<Unit>());
    }

    private void Start(){
        UpdateMatsuAndAkatsuka();
        Linker.Get<ShoppingCenter>().Init();
        
    }

    public void OnClickMatsuShop(){

        Linker.Get<AudioPlayerConsole>().PlayButtonSE();

        Linker.Get<DialogController>().CreateBuyMatsuDialog(this.transform);
        
        return;
    }

    public void OnClickSuitShop(){

        Linker.Get<AudioPlayerConsole>().PlayButtonSE();

        // The clothes shop opens only at level 5 or above. Below that, a lock dialog appears and
        // the view stays as it was.
        if(GameModel.Get<StatusDataRecorder>().Level < 5){
            Linker.Get<DialogController>().CreateDialog("ロック中","レベル５で解放されるよ！",false,this.gameObject.transform);
            return ;
        }

        this.mainButtons.SetActive(false);
        this.mainTitle.SetActive(false);

        this.clothesShop.SetActive(true);
        this.clothesShopTitle.SetActive(true);

        NeetModel myNeetModel = MainSceneController.ShowingNeet.MyNeetModel;
        List<ItemType> showableClotheList = myNeetModel.type.GetClothList(false);

        // One button per listed item. Buttons are created fresh on every opening, which is why
        // closing must destroy them.
        foreach(ItemType clothItem in showableClotheList){
            ClotheBuyButton clotheButton = Linker.Get<CloneObjectCreater>().Create(clotheBuyButtonPrefab, clothesContent.transform).GetComponent<ClotheBuyButton>();
            clotheButton.init(clothItem);
            this.buyClotheButton.Add(clotheButton.gameObject);
        }
        
        return ;
    }

    public void OnClickDrinkShop(){

        Linker.Get<AudioPlayerConsole>().PlayButtonSE();

        this.mainButtons.SetActive(false);
        this.mainTitle.SetActive(false);

        this.drinkShop.SetActive(true);
        this.drinkShopTitle.SetActive(true);

        return ;
    }

    public void CloseShowingShop(bool isClothesShop){

        if(isClothesShop){
            this.clothesShop.SetActive(false);
            this.clothesShopTitle.SetActive(false);
            // Without this, the next opening would add a second set of buttons beside the old
            // ones.
            ClearBuyClotheButtons();
        }else{
            this.drinkShop.SetActive(false);
            this.drinkShopTitle.SetActive(false);
        }

        Linker.Get<AudioPlayerConsole>().PlayCloseSE();

        this.mainTitle.SetActive(true);    
        this.mainButtons.SetActive(true);
    }

    public void CloseShopPage(){

        Linker.Get<AudioPlayerConsole>().PlayCloseSE();

        ClearBuyClotheButtons();
        Linker.Get<ShoppingCenter>().ClearEvents();
        onClose.OnNext(Unit.Default);
    }

    private void ClearBuyClotheButtons(){
        foreach(GameObject button in buyClotheButton){
            Destroy(button);
        }
        buyClotheButton.Clear();
    } 

    /// <summary>
    /// ShoppingCenter also calls this after a drink purchase or a consumed matsu purchase, so the
    /// labels show the new balances.
    /// </summary>
    public void UpdateMatsuAndAkatsuka(){
        shopPageMatsu.text = GameModel.Get<StatusDataRecorder>().RealMoney.ToString();
        shopPageAkatsuka.text = GameModel.Get<StatusDataRecorder>().VirtualMoney.ToString();
    }
}
