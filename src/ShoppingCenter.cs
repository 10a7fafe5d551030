/*
 * Handles two purchase flows. A drink purchase is paid from RealMoney in game: a confirmation
 * dialog leads to TryRunBuyDrink, which turns the item number into a price and a drink amount. A
 * matsu purchase goes through Android in-app billing: the confirmed SKU from
 * GameModel.purchaseIDList is bought, the purchased event triggers Consume, and the consumed event
 * credits currency according to the SKU. Init wires the billing events and loads the store once
 * per process using static state, and the static handlers forward to the remembered instance. The
 * kind field decides which flow a confirmed dialog and a billing callback follow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class ShoppingCenter : MonoBehaviour
{

	/// <summary>
	/// Static, so after any instance runs Init, every later Init call on any instance returns at
	/// once.
	/// </summary>
	static bool                               CantRunInit = false;
	/// <summary>
	/// The first instance to run Init. Billing callbacks route through it rather than through the
	/// object they were subscribed from.
	/// </summary>
	static ShoppingCenter                     instance    = null;    

    /// <summary>
    /// An index into GameModel.purchaseIDList. BuyMatsu sets it, and it is read when the dialog is
    /// confirmed.
    /// </summary>
    private int selectedItemIndex = 0;

    /// <summary>
    /// The open confirmation dialog. It is set to null after closing so that later close paths skip
    /// it.
    /// </summary>
    private GameObject dialog;
    
    public enum Kind
	{		
		Drink,
		Matsu
	}

	/// <summary>
	/// Both the dialog's confirm handler and the billing callbacks branch on this field, so it
	/// selects the flow for BuyDrink and BuyMatsu alike.
	/// </summary>
	public Kind kind = Kind.Matsu;

	public void Init() {

		/// Prevent ShoppingCenter from running twice
		if (CantRunInit)   {

			return;			

		}
		
		/// Remember ShoppingCenter class instance
		if (instance == null)  instance = this;

		/// Deal with ShoppingCenter GameObjects
		if (gameObject.name == "ShoppingCenter")	{
			
			/// Events handling

			// Will be called after purchase completion
			AndroidInAppPurchaseManager.ActionProductPurchased  += OnProductPurchased;


			// Acknowlege from AndroidInAppPurchaseManager that Android in-app billing
			// setup is complete. From here now, you can called other methos from
			// inapp purchase manager					
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingSetupFinished;			

			AndroidInAppPurchaseManager.ActionProductConsumed  += OnProductConsumed;

            // The handlers are subscribed above before the store loads, so they are in place when
            // billing setup reports back.
            SA_Singleton<AndroidInAppPurchaseManager>.Instance.LoadStore();

        }

		// This is set even when the object name does not match, so no later Init subscribes
		// events.
		CantRunInit = true;

	}




    /// <summary>
    /// The number is passed through the dialog as the drink number and becomes a price only after
    /// confirmation.
    /// </summary>
    public void BuyDrink(int number) {
            
        Linker.Get<AudioPlayerConsole>().PlayLightOkSE();
        this.ShowDialog(number);
    }

    

    /// <summary>
    /// Maps numbers 1 to 5 to a price and a drink count. For example, 3 costs 200 and gives 10
    /// drinks. Any other number only logs.
    /// </summary>
    private void TryRunBuyDrink(int number){


        if(number == 1){
            Debug.LogError("drink1");
            RunBuyDrink(30,1);
        }else if(number == 2){
            Debug.LogError("drink2");
            RunBuyDrink(120,5);
        }else if(number == 3){
            Debug.LogError("drink3");
            RunBuyDrink(200,10);
        }else if(number == 4){
            Debug.LogError("drink4");
            RunBuyDrink(300,20);
        }else if(number == 5){
            Debug.LogError("drink5");
            RunBuyDrink(500,50);
        }else{
            Debug.LogError("drink null");
        }
        
    }

    /// <summary>
    /// Example: with RealMoney 150 and drink 2 (price 120, amount 5), DrinkCount rises by 5, 120
    /// goes to UseMatsu, and the dialog closes. With RealMoney 100, the matsu dialog opens instead.
    /// </summary>
    private void RunBuyDrink(int needMatsu,int dopings){

        if(GameModel.Get<StatusDataRecorder>().RealMoney >= needMatsu){

            GameModel.Get<StatusDataRecorder>().DrinkCount += dopings;
            GameModel.instance.UseMatsu(needMatsu);
            Linker.Get<AudioPlayerConsole>().PlayBuySE();
            Linker.Get<ShopPageController>().UpdateMatsuAndAkatsuka();
            // The dialog is closed and nulled here, so the confirm handler's own null check skips
            // a second close.
            dialog.GetComponent<DialogUI>().MyDialogModel.CloseDialog();
            dialog = null;

        }else{


            // When funds are short, the matsu purchase dialog opens one Update frame later. AddTo
            // ties the timer to this GameObject, so it is dropped if the object is destroyed.
            Observable.TimerFrame(1, FrameCountType.Update)
            .Subscribe(_ => {
                Linker.Get<ShopPageController>().OnClickMatsuShop();
            })
            .AddTo(this.gameObject);




        }

    }



    /// <summary>
    /// ShowDialog gets its default drink number here, which the matsu branch ignores.
    /// </summary>
    public void BuyMatsu(int number) {
            
        Linker.Get<AudioPlayerConsole>().PlayLightOkSE();
        this.selectedItemIndex = number;
        ShowDialog();

        
    }

    /// <summary>
    /// Any answer closes the dialog if it is still open, but only yes starts a purchase. The
    /// subscription is tied to the dialog object and ends with it.
    /// </summary>
    private void ShowDialog(int dopingNumber = 1){
        dialog = Linker.Get<DialogController>().CreateDialog("購入確認","購入しますか", true, Linker.Get<MainSceneController>().transform.parent);
            dialog.GetComponent<DialogUI>().MyDialogModel.OnClickedDialogButton()
                    .Subscribe( yes => {

                        if( yes ) {
                            Debug.Log("購入");
                            
                            switch(this.kind){

                                case Kind.Drink:
                                    Debug.Log("購入drink");
                                    TryRunBuyDrink(dopingNumber);
                                    break;
                                case Kind.Matsu:
                                    Debug.Log("購入matsu");
                                    // This only starts billing. Currency is credited later, in
                                    // OnConsumed, once the purchase has been consumed.
                                    string id = GameModel.purchaseIDList[selectedItemIndex];
                                    SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(id);
                                    break;
                                
                            }
                        }

                        if(this.dialog != null){
                            this.dialog.GetComponent<DialogUI>().MyDialogModel.CloseDialog();
                            this.dialog = null;
                        }

                    }
                )
            .AddTo( this.dialog );

    }


	/// <summary>
	/// Matsu purchases are consumed at once, which triggers OnConsumed to credit them. The drink
	/// kind does nothing here.
	/// </summary>
	private void OnPurchased(string purchaseID){
        switch(this.kind){

            case Kind.Drink:
                break;
            case Kind.Matsu:
                SA_Singleton<AndroidInAppPurchaseManager>.Instance.Consume(purchaseID);
                break;
        }

        

    }

    /// <summary>
    /// Closes any dialog still open. For matsu, each listed SKU maps to a fixed amount, and any
    /// unlisted SKU credits 50.
    /// </summary>
    private void OnConsumed(string purchaseID){
        Debug.LogError("purchaseID " + purchaseID);
        if(this.dialog != null){
            this.dialog.GetComponent<DialogUI>().MyDialogModel.CloseDialog();
            this.dialog = null;
        }


        switch(this.kind){
            case Kind.Drink:
                Debug.LogError("!!!1111");


                break;
            case Kind.Matsu:
                Debug.LogError("!!!2222");
                int matsu = 0;

                switch(purchaseID) {
                    case "com.dalrenix.pinesprt.5" :
                        Debug.LogError("+50");
                        matsu = 50;
                        break;
                    case "com.dalrenix.pinesprt.30" :
                        Debug.LogError("+300");
                        matsu = 300;
                        break;
                    case "com.dalrenix.pinesprt.60" :
                        Debug.LogError("+600");
                        matsu = 600;
                        break;
                    case "com.dalrenix.pinesprt.150" :
                        Debug.LogError("+1500");
                        matsu = 1500;
                        break;
                    case "com.dalrenix.pinesprt.300" :
                        Debug.LogError("+3000");
                        matsu = 3000;
                        break;
                    case "com.dalrenix.pinesprt.500" :
                        Debug.LogError("+5000");
                        matsu = 5000;
                        break;
                    default:
                        matsu = 50;
                        break;

                }

                GameModel.instance.AddMatsu(matsu);
                Linker.Get<ShopPageController>().UpdateMatsuAndAkatsuka();
                Linker.Get<AudioPlayerConsole>().PlayLightOkSE();
                break;

            default:
                Debug.LogError("!!!3333");
                break;
        }

        Debug.Log("OnConsumed(purchaseID:"+purchaseID+") end.");
    }



	/// <summary>
	/// Raises the product purchased event.
	/// </summary>
	/// <param name="result">Result.</param>
	/// <remarks>
	/// Will be called after purchase completion.
	/// </remarks>
	private void OnProductPurchased (BillingResult result) {			
		// On success the SKU goes to the remembered instance. On failure the result is only logged
		// and nothing is credited.
		if( result.isSuccess) {
			
            Msg("Product Purchased", result.purchase.SKU + "\n Full Response: " + result.purchase.originalJson);

            instance.OnPurchased(result.purchase.SKU);
        } else {
            Msg("Product Purchase Failed", result.response.ToString() + " " + result.message);
		}
	}
	/// <summary>
	/// Raises the billing setup finished event.
	/// </summary>
	/// <param name="result">Result.</param>
	private static void OnBillingSetupFinished(BillingResult result) {
		// Unsubscribes itself so it runs once. Product details are requested only after a
		// successful setup.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingSetupFinished;

		if(result.isSuccess) {			
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.RetrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		}
	}

	/// <summary>
	/// Raises the retrieve producs finised event.
	/// </summary>
	/// <param name="result">Result.</param>
	private static void OnRetrieveProductsFinised(BillingResult result) {	
		// Also runs once. Success needs no action, and failure is only logged.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		if(result.isSuccess) {
		} else {
            Msg("@OnRetrieveProductsFinised()", result.response.ToString() + " " + result.message);
        }		
	}

	/// <summary>
	/// Raises the product consumed event.
	/// </summary>
	/// <param name="result">Result.</param>
	private static void OnProductConsumed(BillingResult result) {

		// On success the currency is credited through the remembered instance. A failed consume is
		// only logged.
		if(result.isSuccess) {

			instance.OnConsumed(result.purchase.SKU);

		} else {

			Msg("Product Cousume Failed", result.response.ToString() + " " + result.message);

		}
	}




	/// <summary>
	/// Show In-app purchase mesaage.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="msg">Message.</param>
	static void Msg(string title, string msg) {
		// Messages go only to the Unity log; nothing is shown to the player.
		Debug.Log("Msg(title:" + title + ", msg:" + msg + ")");
	} 

	/// <summary>
	/// ShopPageController calls this when the page closes. The billing handlers stay subscribed.
	/// </summary>
	public void ClearEvents() {

		/** No Operation **/

	}




}
