/*
 * Loads a scene by name when asked, refusing an empty name and only warning, without stopping the
 * load, when that scene is already active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ChangeSceneListener : MonoBehaviour {
    
    public void ToNextScene(string toScene = "")
    {  
        // The default argument is empty, so a call made without a name logs a warning and loads
        // nothing.
        if (toScene == string.Empty) 
       {
           Debug.LogWarning("cant change scene because nextSenceName is null");
           return;
       }
       
       if (toScene == SceneManager.GetActiveScene().name)
       {
           Debug.LogWarning("reload the same scene");
       }
       
       SceneManager.LoadScene(toScene);
   }       
}
