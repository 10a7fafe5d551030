using System;
using UniRx;

public class DialogModel
{
    /// <summary>
    /// Created on first request, then shared by all subscribers.
    /// </summary>
    private Subject<bool> onClicked = null;
    private Subject<Unit> onClose = null;

    public IObservable<bool> OnClickedDialogButton()
    {
        return this.onClicked ?? (this.onClicked = new Subject<bool> ());
    }
    
    public IObservable<Unit> OnClose()
    {
        return onClose ?? (onClose = new Subject<Unit> ());
    }
    
    public void OnClickAnyButton(bool isYesButton)
    {
        // Forwards the button choice to subscribers of OnClickedDialogButton.
        this.onClicked.OnNext(isYesButton);
    }

    public void CloseDialog()
    {
        // Unit.Default carries no data; only the close event matters.
        this.onClose.OnNext(Unit.Default);
    }
}
