/*
 * Persists a touch count under its own save key. The TouchedNumber setter adds the assigned value
 * instead of replacing the count, so TouchedNumber = 1 counts one touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TouchCounter : MonoBehaviour, IRecorder {

    private int touchedcount;


    public int TouchedNumber{

        get{
            return touchedcount; 
        }

        set{
            touchedcount += value;
        }

    }

    public void OnInitialize() {
        // A new game starts counting from zero.
        this.touchedcount = 0;
    }

    public string GetSaveKey() {
        return "touchCounter_area";
    }
    public object OnSave() {
        var data = new Hashtable();

        data.Add("touched_count",touchedcount);

        return data;
    }
    public void OnLoad(object source) {
        IDictionary data = source as IDictionary;

        touchedcount = Convert.ToInt32(data["touched_count"]);
    }
}
