/*
 * Persists, as one boolean under its own save key, whether the tutorial has been completed. The
 * value starts false on initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialRecorder : MonoBehaviour, IRecorder {
    private bool tutorialCompleted;

    public bool TutorialCompleted {
        get{
            return tutorialCompleted;
        }

        set{
            tutorialCompleted = value;
        }
    }

    public string GetSaveKey() {
        return "Tutorial_Area";
    }

    public object OnSave() {
        Hashtable data = new Hashtable();
        data.Add("tutorial_completed",tutorialCompleted);
        return data;
    }

    public void OnLoad(object source) {
        var data = source as IDictionary;
        // A missing key reads as null from the dictionary, and Convert.ToBoolean turns null into
        // false.
        tutorialCompleted = Convert.ToBoolean(data["tutorial_completed"]);

    }

    public void OnInitialize() {
        this.tutorialCompleted = false;
    }
}
