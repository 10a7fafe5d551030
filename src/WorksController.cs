/*
 * Sets up the player's work models and tracks the running one. Start chains the setup: when ads
 * finish initialising, the login bonus is shown, and closing it calls init. The static inited flag
 * makes init run only once per process. init builds one model per work type, resumes the work the
 * status recorder says was running, and unlocks the rest from the unlock recorder. The model list,
 * the running work and the reward flag are static, so every instance shares them and they outlive
 * the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;
using UnityEngine.UI;

public class WorksController : MonoBehaviour {

    [SerializeField]
    private GameObject workModelPrefab;

    [SerializeField]
    private GameObject workItemPrefab;

    [SerializeField]
    private List<Sprite> workItemSprites;

    /// <summary>
    /// Each new non-null value gets its own completion subscription in Start.
    /// </summary>
    public static ReactiveProperty<WorkModel> runningWork = new ReactiveProperty<WorkModel>();

    public static bool canCollectReward = false;
    private static bool inited = false;

    private static List<WorkUI> Works = new List<WorkUI>();
    private static List<WorkModel> workModels = new List<WorkModel>();

    private GameObject showingItem = null;


    void Start() {
        Linker.Get<Ad.AdSelector>().InitCompleted()
            .Subscribe(_ => {
                Linker.Get<LoginBounesController>().ShowLoginBounes();
            })
            .AddTo(gameObject);

        Linker.Get<LoginBounesController>().OnCloseLoginBounes()
            .Subscribe(_ => {
                init();
            })
            .AddTo(gameObject);

        runningWork
            .Subscribe(work => {
                if (work == null) {
                    Debug.Log("work is null");
                    return;
                }

                IDisposable workEnd = null;
                workEnd = work.OnComplete()
                    .Subscribe(_ => {
                         // On completion the reward becomes collectable and the subscription
                         // disposes itself, so each work's completion is handled at most once
                         // here.
                         canCollectReward = true;
                         if (Linker.Get<TimerUI>() != null) {
                             Linker.Get<TimerUI>().PlayCompleteAnimation();
                         }
                         workEnd.Dispose();
                     })
                    .AddTo(gameObject);
            })
            .AddTo(gameObject);
    }


    private void init() {
        if (inited) {
            Debug.Log("労働初期化処理二回しようとしています");
            return;
        }

        WorkModel autoRunWork = null;
        foreach (var work in GameModel.instance.AllWorkTypes) {
            WorkModel workModel = new WorkModel();
            workModel.init(work);
            // The model whose name matches the recorded running work is unlocked and chosen to
            // resume.
            if (GameModel.Get<StatusDataRecorder>().RuningWork != null &&
                GameModel.Get<StatusDataRecorder>().RuningWork.FetchWorkName() == work.FetchWorkName()
               ) {
                workModel.Unlock(true);
                autoRunWork = workModel;

                if (!workModels.Contains(workModel)) {
                    workModels.Add(workModel);
                }
            } else {
                if (!workModels.Contains(workModel)) {
                    workModels.Add(workModel);
                }
                // The work with this name is recorded as unlocked here, so the pass below unlocks
                // it.
                if (work.FetchWorkName() == "袋詰め") {
                    GameModel.Get<UnlockRecorder>().AddUnlockWork(work.FetchWorkName());
                }
            }
        }

        foreach (var workModel in workModels) {
            if (autoRunWork != null &&
                autoRunWork.WorkType.FetchWorkName() == workModel.WorkType.FetchWorkName()
               ) {
                // The resumed work was already unlocked in the first pass.
                continue;
            }

            foreach (var name in GameModel.Get<UnlockRecorder>().UnlockedWorks) {
                if (name == workModel.WorkType.FetchWorkName()) {
                    workModel.Unlock(true);
                    break;
                }
            }
        }

        // inited is set only after the resume step, so any later call skips both passes and the
        // resume.
        FristCheck(autoRunWork);
        inited = true;
    }

    private void FristCheck(WorkModel autoRunWork = null) {
        if (autoRunWork == null) {
            Debug.Log("閉じる前に実行中内職がない");
            return;
        }
        autoRunWork.RunWork(true);
    }

    public void RunSelectedWork(WorkModel work) {
        work.RunWork(false);
    }

    public void UnlockedSelectWork(WorkType work) {
        Debug.LogWarning("show unlocked animation");
        foreach (WorkUI ui in Works) {
            if (ui.MyWork.WorkType.FetchWorkName() == work.FetchWorkName()) {
                ui.ShowUnlockedAnimation();
            }
        }
    }

    public void ShowWorkingItem(string item_name = "defalut_name") {
        Debug.Log("show item");
        if (runningWork.Value != null) {
            // A running work overrides the argument: its item name plus "_working" picks the
            // sprite. If no sprite matches, the prefab's own sprite stays.
            item_name = runningWork.Value.WorkType.FetchWorkItem() + "_working";
        }
        showingItem = Linker.Get<CloneObjectCreater>().Create(workItemPrefab,
                                                              Linker.Get<RoomsController>().WorkingItemPos);

        foreach (Sprite s in workItemSprites) {
            if (s.name == item_name) {
                showingItem.GetComponent<Image>().sprite = s;
                break;
            }
        }
        showingItem.GetComponent<Image>().SetNativeSize();
        showingItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 80, 0);
    }

    public void DestroyShowingWorkItem() {
        if (showingItem == null) {
            Debug.Log("現在表示している労働アイテムはない");
            return;
        }

        // Destroy does not clear showingItem, but once the object is destroyed Unity's null check
        // treats it as null.
        Destroy(showingItem);
    }

    public void SetUpWorkList( GameObject showingList = null) {
        if (showingList == null) {
            Debug.Log("労働リストは空");
            return;
        }
        // The page's scroll list becomes the parent of every row created below.
        Transform parent = showingList.GetComponent<WorkListPage>().ScrollList;

        foreach (WorkModel model in workModels) {
            GameObject obj = Linker.Get<CloneObjectCreater>().Create(workModelPrefab, parent);
            WorkUI ui = obj.GetComponent<WorkUI>();
            ui.init(model);
            // UnlockedSelectWork searches Works. Calling this again without CloseWorkList adds
            // duplicate entries.
            Works.Add(ui);
        }
    }

    public void CloseWorkList(GameObject showingList = null) {
        if (showingList == null) {
            Debug.Log("労働リストは開いていない");
            return;
        }

        Destroy(showingList);
        Works.Clear();
    }
}
