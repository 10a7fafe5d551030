/*
 * Runs the main scene's page chain: Start shows the logo, its close creates the loading page,
 * loading completion creates the title, and the title's close opens character select, which leads
 * to the main page. Every page is cloned under this object's parent, and its close observable is
 * subscribed with AddTo on that page, so the subscription ends when the page is destroyed. Static
 * fields hold the shown character, the timer object and two flags: one blocks flicking while an
 * overlay page is open, the other limits work-controller creation. Update polls the shown
 * character each frame for speech-bubble text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Ad;

public class MainSceneController : MonoBehaviour {
    [SerializeField]
    GameObject selectPagePrefab;
    [SerializeField]
    GameObject mainPagePrefab;
    [SerializeField]
    GameObject titlePrefab;
    [SerializeField]
    GameObject loadingPrefab;
    [SerializeField]
    GameObject logoPrefab;
    [SerializeField]
    GameObject neetModelPrefab;
    [SerializeField]
    GameObject coinModelPrefab;
    [SerializeField]
    GameObject tutorialModelPrefab;
    [SerializeField]
    GameObject timerModelPrefab;
    [SerializeField]
    GameObject workControllerPrefab;
    [SerializeField]
    GameObject settingPagePrefab;
    [SerializeField]
    GameObject shopPagePrefab;
    [SerializeField]
    GameObject workListPagePrefab;
    [SerializeField]
    GameObject libraryPagePrefab;
    [SerializeField]
    GameObject downloadingPagePrefab;

    [SerializeField]
    Text testLabel;

    /// <summary>
    /// Passed to NeetUI.init in CreateNeet, so it must be set before a main page is built.
    /// </summary>
    public static string SelectedCharacter;

    /// <summary>
    /// Static, so it survives this component; CreateMainPage destroys the previous character's game
    /// object before building a new one.
    /// </summary>
    static NeetUI showingNeet;
    public static NeetUI ShowingNeet {
        get { return showingNeet; }
    }

    public Dictionary<string, ItemType> temporarySaveClotheType = new Dictionary<string, ItemType>();

    /// <summary>
    /// Static handle to the cloned timer; ShowTimer replaces it, and leaving the main page for
    /// character select destroys it.
    /// </summary>
    static GameObject timer;

    /// <summary>
    /// Holds the one-frame subscription so its own callback can dispose it once the page is built.
    /// </summary>
    IDisposable tmp;

    //ジョブ生成用
    static bool canMovejobPage = true;
    /// <summary>
    /// The flag turns false when the tutorial, setting, shop, work list, library or downloading
    /// page opens, and true again when that page closes.
    /// </summary>
    public static bool CanFlick{
        get{return canMovejobPage;}
    }

    /// <summary>
    /// Static, so once it turns false, later main pages skip creating the work controller and only
    /// restore the timer for a running work.
    /// </summary>
    static bool canCreateWorkController = true;

    void Start () {
        CreateLogo();
	}
        
    //キャラセレクトページ生成
    public void CreateCharacterSelectPage(bool againSelect, GameObject mainPage = null){
        //コントローラーの真下にキャラセレクトページPrefabを生成
        //前のページから呼ばれている場合は削除
        if(mainPage != null && !againSelect){
            // Coming from the main page with againSelect false tears the main page down; with
            // againSelect true both the page and the timer are left in place.
            if (showingNeet != null) 
                Destroy(showingNeet);
            Destroy(mainPage);
        } 
        if(timer != null && !againSelect)DestroyTimer();
        ShowDebugLabel("character select");
        // Runs before the select page is cloned and initialised with againSelect.
        GameModel.CheckUnlock();
        Linker.Get<CloneObjectCreater>().Create(selectPagePrefab, transform.parent)
            .GetComponent<CharacterSelectPageController>().init(againSelect);
    }

    //メインページ生成
    public void CreateMainPage(GameObject selectPage = null, bool waitOneFrame = false){
        //前のページから呼ばれている場合は削除
        if(selectPage != null){
            Destroy(selectPage);
        } 
        ShowDebugLabel("main page");
        // Keeps at most one character: the old one is removed before CreateNeet makes another.
        if (showingNeet != null) Destroy(showingNeet.gameObject);

        if(waitOneFrame){
            //RectTransformControllerがstartして生成した部屋を使えるようにフレーム待つ
            tmp = Observable.TimerFrame(1,FrameCountType.Update)
            .Subscribe(_=>{
                // The character is parented to the new main page's RoomsController.MoveObject.
                showingNeet = CreateNeet(Linker.Get<CloneObjectCreater>().Create(mainPagePrefab, transform.parent)
                    .GetComponent<RoomsController>().MoveObject);

                
                //BGM
                PlayMainBGM();

                showingNeet.transform.localScale = Vector3.one * 2;
                Linker.Get<LevelModel>().init(GameModel.levelJson);

                // Stays true once the tutorial page closes, so later main pages skip the tutorial.
                if(!GameModel.Get<TutorialRecorder>().TutorialCompleted){
                    CreateTutorial();
                }

                // The first main page clones the work controller; later ones restore the timer and
                // working item only while runningWork has a value.
                if(canCreateWorkController){
                    //コントローラー生成はシーンの切り替え後1回のみ実行
                    canCreateWorkController = false;
                    Linker.Get<CloneObjectCreater>().Create(workControllerPrefab,transform.parent);
                }else if(WorksController.runningWork.Value != null){
                    ShowTimer();
                    Linker.Get<WorksController>().ShowWorkingItem("defalut_name");
                }

                // These two calls run only in the delayed path, and TryShowReview runs only in the
                // immediate path.
                Linker.Get<AdSelector>().Init();
                
                Linker.Get<SettingPageController>().CloseOnChangeCharacter();

                // Disposes its own subscription after the single frame's work is done.
                tmp.Dispose();
            });
                
        }else{
            // Same build steps as the delayed path, run at once.
            showingNeet = CreateNeet(Linker.Get<CloneObjectCreater>().Create(mainPagePrefab, transform.parent)
                .GetComponent<RoomsController>().MoveObject);

                
            //BGM
            PlayMainBGM();

            showingNeet.transform.localScale = Vector3.one * 2;
            Linker.Get<LevelModel>().init(GameModel.levelJson);

            if(!GameModel.Get<TutorialRecorder>().TutorialCompleted){
                CreateTutorial();
            }

            if(canCreateWorkController){
                //コントローラー生成はシーンの切り替え後1回のみ実行
                canCreateWorkController = false;
                Linker.Get<CloneObjectCreater>().Create(workControllerPrefab,transform.parent);
            }else if(WorksController.runningWork.Value != null){
                ShowTimer();
                Linker.Get<WorksController>().ShowWorkingItem("defalut_name");
            }

             TryShowReview();
        }
	}

    /// <summary>
    /// Callback handed to Review.Show. RATED stores 1 and DECLINED stores 2, and both stop later
    /// dialogs. REMIND and any other string leave the flag unchanged, so a flag of 0 shows the
    /// dialog again at the next qualifying level.
    /// </summary>
    void onReviewDialogClose(string result) {
        Debug.Log("@onReviewDialogClose(result:"+result+")");
        switch(result)
        {
            case "RATED":
                GameModel.Get<StatusDataRecorder>().ReviewFlag = 1;
                break;

            case "REMIND":
            break;

            case "DECLINED":
                GameModel.Get<StatusDataRecorder>().ReviewFlag = 2;
            break;
        }
    }

    public void CreateLoading(){
        // Each CreateX clones its prefab and hands the object to the matching OnShowX, which wires
        // up what happens on close.
        OnShowLoading(Linker.Get<CloneObjectCreater>().Create(loadingPrefab, transform.parent));
    }

    public void CreateTitle(){
        OnShowTitle(Linker.Get<CloneObjectCreater>().Create(titlePrefab, transform.parent));
    }

    public void CreateLogo(){
        OnShowLogo(Linker.Get<CloneObjectCreater>().Create(logoPrefab, transform.parent));
    }

    public void CreateTutorial(){
        OnShowTutorial(Linker.Get<CloneObjectCreater>().Create(tutorialModelPrefab, transform.parent));
    }

    public void CreateSettingPage(){
        // Setting, shop and library switch to the other BGM on open, and their close handlers
        // switch back to the main BGM. The work list leaves the music alone.
        PlayOtherBGM();
        OnShowSetting(Linker.Get<CloneObjectCreater>().Create(settingPagePrefab, transform.parent));
    }

    public void CreateShopPage(){
        PlayOtherBGM();
        OnShowShop(Linker.Get<CloneObjectCreater>().Create(shopPagePrefab, transform.parent));
    }

    public void CreateWorkListPage(){
        var workList = Linker.Get<CloneObjectCreater>().Create(workListPagePrefab, transform.parent);
        // WorksController sets up the cloned list, and on close the list goes back to
        // WorksController.CloseWorkList instead of being destroyed here.
        Linker.Get<WorksController>().SetUpWorkList(workList);
        OnShowWorkList(workList);
    }

    public void CreateLibraryPage(){
        PlayOtherBGM();
        OnShowLibrary(Linker.Get<CloneObjectCreater>().Create(libraryPagePrefab, transform.parent));
    }

    public GameObject CreateDownLoadingPage(){
        var downloadingPage = Linker.Get<CloneObjectCreater>().Create(downloadingPagePrefab, transform.parent);
        OnShowDownloadingPage(downloadingPage);
        // Returned so the caller can use the page after its close has been wired up.
        return downloadingPage;
    }

    public void OnShowTitle(GameObject Title = null){
        if(Title == null){
            Debug.Log("title object is null");
            return;
        }
        ShowDebugLabel("Title");
        //BGM
        PlayOtherBGM();
        Title.GetComponent<TitleSceneController>().OnClose()
        .Subscribe(_ =>{
            // The title's close opens a fresh character select, with againSelect false and no main
            // page to remove.
            CreateCharacterSelectPage(false);

            Destroy(Title);
        }).AddTo(Title);
    }

    /// <summary>
    /// Needs both a RoomsController and the coin prefab. It makes a coin model worth 1 and clones
    /// the coin into the room's CoinsPool.
    /// </summary>
    public void DropItems(){
        var room = Linker.Get<RoomsController>();
        if(room == null){
            Debug.Log("room is null cant create coins");
            return;
        }
        if(coinModelPrefab == null){
            Debug.Log("coin prefab is null");
            return;
        }
        CoinModel model = new CoinModel();
        //とりあえず1円
        model.init(1);

        Linker.Get<CloneObjectCreater>().Create(coinModelPrefab, room.CoinsPool).GetComponent<CoinUI>().init(model);
    }

    public void AutoCollectItems(){
    }

    public void CollectionCoin(CoinUI targetCoin){
        // The model is applied before the coin object is destroyed.
        targetCoin.MyCoinModel.Apply();
        Destroy(targetCoin.gameObject);
        Debug.LogWarning("delete coin");
    }

    void OnShowLoading(GameObject LoadObj = null){
        if(LoadObj == null){
            Debug.Log("load object is null");
            return;
        }
        ShowDebugLabel("Loading");
        LoadObj.GetComponent<LoadingPageController>().OnLoadComplete()
        .Subscribe(_ =>{
            CreateTitle();
            Destroy(LoadObj);
        }).AddTo(LoadObj);
    }

    void OnShowLogo(GameObject Logo = null){
        if(Logo == null){
            Debug.Log("logo is null");
            return;
        }
        Logo.GetComponent<LogoPageController>().OnClose()
        .Subscribe(_ =>{
            CreateLoading();

            Destroy(Logo);
        }).AddTo(Logo);
    }

    void OnShowTutorial(GameObject tutorial = null){
        if(tutorial == null){
            Debug.Log("tutorial is null");
            return;
        }
        // Flicking stays blocked until the tutorial closes; closing it also marks the tutorial
        // completed.
        canMovejobPage = false;
        ShowDebugLabel("Tutorial");
        tutorial.GetComponent<TutorialUI>().OnClose()
        .Subscribe(_ =>{
            GameModel.Get<TutorialRecorder>().TutorialCompleted = true;
            canMovejobPage = true;
            Destroy(tutorial);
        }).AddTo(tutorial);
    }

    void OnShowSetting(GameObject setting = null){
        if(setting == null){
            Debug.Log("setting page is null");
            return;
        }
        //settingPage
        canMovejobPage = false;
        setting.GetComponent<SettingPageController>().OnClose()
        .Subscribe(_ =>{
            //BGM
            PlayMainBGM();

            canMovejobPage = true;
            Destroy(setting);
        }).AddTo(setting);
    }

    void OnShowShop(GameObject shop = null){
        if(shop == null){
            Debug.Log("shop page is null");
            return;
        }

        canMovejobPage = false;
        shop.GetComponent<ShopPageController>().OnClose()
        .Subscribe(_ =>{
            //BGM
            PlayMainBGM();

            canMovejobPage = true;
            Destroy(shop);
        }).AddTo(shop);
    }

    void OnShowWorkList(GameObject workList = null){
        if(workList == null){
            Debug.Log("work list is null");
            return;
        }
        canMovejobPage = false;
        workList.GetComponent<WorkListPage>().OnClose()
        .Subscribe(_ =>{
            canMovejobPage = true;
            Linker.Get<WorksController>().CloseWorkList(workList);
        }).AddTo(workList);
    }

    void OnShowLibrary(GameObject library = null){
        if(library == null){
            Debug.Log("library page is null");
            return;
        }
        canMovejobPage = false;
        library.GetComponent<LibraryPageController>().OnClose()
        .Subscribe(_ =>{
            //BGM
            PlayMainBGM();

            canMovejobPage = true;
            //着替え反映
            showingNeet.MyNeetModel.type.init();
            Destroy(library);
        }).AddTo(library);
    }

    void OnShowDownloadingPage(GameObject downloadingPage = null){
        if(downloadingPage == null){
            Debug.Log("downloading Page is null");
            return;
        }
        canMovejobPage = false;
        downloadingPage.GetComponent<DownLoadingPageController>().OnClose()
        .Subscribe(_ =>{
            canMovejobPage = true;
            //ロゴ画面が閉じてるかどうかのチェックも
            if(Linker.Get<LogoPageController>() != null)
                Linker.Get<LogoPageController>().TryOnCloseLogo();

            Destroy(downloadingPage);
        }).AddTo(downloadingPage);
    }

    public void ShowTimer(){
        // Only one timer exists at a time; it is parented to the room's TimerBox.
        if(timer != null)DestroyTimer();
        timer = Linker.Get<CloneObjectCreater>().Create(timerModelPrefab, Linker.Get<RoomsController>().TimerBox);
    }

    void DestroyTimer(){
        Destroy(timer);
    }

    //初期化 or ゲームセーブの会員証,経験値レートの更新
    //全て表示しないといけない
    public void UpdateStatusUI(bool isInit = false, bool runUpdateLevel = false){
        //部屋更新レート。常にする
        Linker.Get<RoomsController>().UpdateExpBar(Linker.Get<LevelModel>().Progress);

        //初期化のみ
        if(isInit){
            // Both calls pick the int overload with addValue 0, so the virtual-money and
            // real-money texts show current totals with no gain. The level update is then forced.
            UpdateStatusUI(0,true);
            UpdateStatusUI(0,false);
            //部屋更新 LV
            runUpdateLevel = true;
        }

        //会員証を取得した時だけでいい
        if(runUpdateLevel){
            Linker.Get<RoomsController>().UpdateLevel(GameModel.Get<StatusDataRecorder>().Level);
        }
    }

    //ポイント,金額の獲得演出と更新 実質の金額と増加分を引く
    public void UpdateStatusUI(int addValue ,bool isMatsu){
        // The text gets the value before the gain (total minus addValue) and the gain itself. For
        // example, RealMoney 150 with addValue 50 passes 100 and 50.
        if(isMatsu){
            Linker.Get<RoomsController>().UpdateMatsuText(GameModel.Get<StatusDataRecorder>().RealMoney - addValue, addValue);
        }else{
            Linker.Get<RoomsController>().UpdateMoneyText(GameModel.Get<StatusDataRecorder>().VirtualMoney - addValue, addValue);
        }
    }

    NeetUI CreateNeet(Transform parent = null){
        // Returns null when the prefab or parent is missing, so callers get no character.
        if(neetModelPrefab == null || parent == null){
            Debug.Log("neat model is null");
            return null;
        }
        var neet = Linker.Get<CloneObjectCreater>().Create(neetModelPrefab, parent).GetComponent<NeetUI>();
        //キャラの位置調整
        neet.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(80, -50, 0);

        // Starts from a new NeetModel for the selected character, then resets the costume.
        neet.init(new NeetModel(),SelectedCharacter);
        
        //衣装リセット
        neet.MyNeetModel.type.init();

        neet.OnClickedNeet()
        .Subscribe(_ => {
            // Uses showingNeet for the effect; CreateMainPage assigns this same character to it.
            var popupMark = neet.MyNeetModel.IncreaseCloseness();
            showingNeet.ShowNeetClosenessEffect(popupMark);
            Debug.Log("popupMark:"+popupMark);
        }).AddTo(neet);

        return neet;
    }

    void ShowDebugLabel(string text){
        testLabel.text = text;
    }


    void Update(){
        if(showingNeet != null){
            //BubbleのCommentがNullなら出さないし、!=nullなら表示してnullに戻す
            string comment = showingNeet.MyNeetModel.type.GetAndClearComment();
            GameObject roomObject = Linker.Get<RoomsController>().gameObject;
            if(!string.IsNullOrEmpty(comment) && roomObject != null && RoomsController.InLivingRoom){
                Linker.Get<FukidashiController>()
                .ShowFukidashi(Linker.Get<RoomsController>().FukidashiBox, comment);
            }
        }
    }

    public void TryShowReview() {
        // Only levels divisible by 5 continue: 5 and 10 pass, while 7 returns at once.
        if(GameModel.Get<StatusDataRecorder>().Level % 5 != 0){
            return;
        }

        int seq = GameModel.Get<StatusDataRecorder>().ReviewFlag;

        // まだ初回ダイアログを見ていなかったら
        switch( seq )
        {
        case 0:
            // レビューダイアログを表示する。
            string title = "プレイありがとうございます";
            string description = "レビューをしていただくと、労働の励みになります！";
            string yesBtnCaption = "する";
            string noBtnCaption = "今はしない";
            string neverBtnCaption = "今後表示しない";
            Review.Show( title, description, yesBtnCaption, noBtnCaption, neverBtnCaption, onReviewDialogClose );

        break;
        case 1:
            // すでに レビュー をしてくれたユーザーには 表示しない
        
        break;

        case 2:
            // すでに ダイアログで キャンセルされたユーザーには表示しない
        break;
        }
    }

    void PlayMainBGM(){
        // Both BGM helpers load their prefab from Resources on each call and play it with 0.8f.
        Linker.Get<AudioPlayerConsole>().PlayBGM(Resources.Load<GameObject>("AudioSources/MainBGM"),0.8f);
    }

    void PlayOtherBGM(){
        Linker.Get<AudioPlayerConsole>().PlayBGM(Resources.Load<GameObject>("AudioSources/OtherBGM"),0.8f);
    }
}
