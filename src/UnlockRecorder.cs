/*
 * Tracks which characters and works are unlocked, as two lists of names saved under one key. The
 * Add methods skip names already present, so names added through them appear once. OnLoad appends
 * saved names after converting them with ToString.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnlockRecorder : MonoBehaviour, IRecorder {

    private List<string> unlockedCharacters = new List<string>();
    private List<string> unlockedWorks = new List<string>();

    public List<string> UnlockedCharacters{
        get{
            return unlockedCharacters;
        }
    }
    public List<string> UnlockedWorks{
        get{
            return unlockedWorks;
        }
    }

    /// <summary>
    /// Adding a name that is already unlocked only logs and leaves the list unchanged.
    /// </summary>
    public void AddUnlockCharacter(string name) {
        bool unlocked = this.characterIsUnlocked(name);
        if(unlocked){
            Debug.Log("the character is unlocked");
            return;
        }

        Debug.Log("unlock character");

        this.unlockedCharacters.Add(name);
    }

    public void AddUnlockWork(string name) {
         bool unlocked = this.workIsUnlocked(name);
        if(unlocked){
            Debug.Log("the character is unlocked");
            return;
        }

        Debug.Log("unlock character");

        this.unlockedWorks.Add(name);
    }

    public bool characterIsUnlocked(string name){
        return this.unlockedCharacters.Contains(name);
    }

    public bool workIsUnlocked(string name){
        return this.unlockedWorks.Contains(name);
    }
    
    /// <summary>
    /// The lists are cleared in place, so references taken earlier from UnlockedCharacters or
    /// UnlockedWorks now see empty lists.
    /// </summary>
    public void OnInitialize() {
        this.unlockedCharacters.Clear();
        this.unlockedWorks.Clear();
    }

    public string GetSaveKey() {
        return "unlock_area";
    }
    public object OnSave() {
        var data = new Hashtable();
        data.Add("unlocked_characters",unlockedCharacters);
        data.Add("unlocked_works",unlockedWorks);
        return data;
    }
    public void OnLoad(object source) {
        IDictionary data = source as IDictionary;
        // Both keys must hold lists. The as-cast gives null for anything else, and the loop cannot
        // run over null.
        var tmp = data["unlocked_characters"] as IList;
        foreach(var item in tmp) {
            unlockedCharacters.Add(item.ToString());
        }
        tmp = data["unlocked_works"] as IList;
        foreach(var item in tmp) {
            unlockedWorks.Add(item.ToString());
        }
    }

    
}
