/*
 * Records when the player last logged out. The time is set on initialization, stamped again on
 * every save and stored under one key through DateTimeSerializer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogoutRecorder : MonoBehaviour, IRecorder {
	public System.DateTime logoutTime;

	public void OnInitialize() {
		this.logoutTime = System.DateTime.Now;
	}

    public string GetSaveKey() {
    	return "logout_area";
    }
    public object OnSave() {
       	// Restamping here makes the saved value the time of the latest save.
       	this.logoutTime = System.DateTime.Now;
    	var data = new Hashtable();
    	data.Add("logout_field_time",DateTimeSerializer.Serialize(this.logoutTime));
        return data;
    }
    public void OnLoad(object source) {
       	IDictionary data = source as IDictionary;
        this.logoutTime = DateTimeSerializer.Deserialize( data["logout_field_time"] );
    }
}
