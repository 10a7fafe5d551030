/*
 * Connects a Download component to the UI. It opens a downloading page on the first start signal
 * and shows a dialog on failure; closing that dialog calls Retry. Finish and succeed-count changes
 * are logged.
 */
using UnityEngine;
using UniRx;
using ObdeNex.AttributeLoader;

public class DownloadTest : AttributeLoaderBaseBehaviour
{
    [CurrentComponent]
    Download download;

    string progress = string.Empty;
    string succeedCount = string.Empty;
    bool enableRetry;

    GameObject downloadingPage;

    void Start()
    {
        download.StartAsObservable().Subscribe(_ => {
            // This guard keeps repeated start signals, such as those after a retry, from opening a
            // second page.
            if (downloadingPage == null) {
                downloadingPage = Linker.Get<MainSceneController>().CreateDownLoadingPage();
            }
        }).AddTo(this);
        download.FinishedAsObservable().Subscribe(_ => {
            Debug.Log("DownloadTest Finished");
        }).AddTo(this);
		download.FailedAsObservable().Subscribe(_ => {
            GameObject dialog = Linker.Get<DialogController>().CreateDialog("ダウンロード失敗しました","リトライしてください",false,Linker.Get<MainSceneController>().transform.parent);
            // The close subscription is bound to the dialog, so it ends when the dialog is
            // destroyed.
            dialog.GetComponent<DialogUI>().MyDialogModel.OnClose().Subscribe(__ => {
                download.Retry();
            }).AddTo(dialog);
            Debug.Log("DownloadTest Failed");
        }).AddTo(this);
        download.Progress.Subscribe(value => {
        }).AddTo(this);
        download.SucceedCount.Subscribe(a => {
            Debug.Log("DownloadTest SucceedCount " + a);
            succeedCount = a.ToString();
        }).AddTo(this);
    }
}
