/*
 * Registers logging handlers on SPFacebook's static init and auth completion events, then starts
 * the init, so the handlers exist before either completes.
 */
using UnityEngine;

public class FacebookHelper : MonoBehaviour
{

    void Start()
    {
        SPFacebook.OnInitCompleteAction += () =>
        {
            Debug.Log("FacebookHelper OnInitCompleteAction");
        };
        SPFacebook.OnAuthCompleteAction += (obj) =>
        {
            Debug.Log("FAcebookHelper OnAuthCompleteAction" + obj.IsSucceeded);
        };

        SA_Singleton<SPFacebook>.Instance.Init();
    }
}
