/*
 * Holds a Hashtable in memory and stores it as JSON in Application.persistentDataPath, wrapped in
 * an object with a single "data" key. LoadData() must run before SaveData(). It reads the main
 * file, falls back to the backup file, and otherwise starts with an empty table. SaveData skips
 * writing while the Locker holds any key. Before overwriting, it copies the current file to the
 * backup, but only if that file still parses.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using System.IO;

public class DataStorage : MonoBehaviour 
{
	public string fileName 	= "replace me";

	/// <summary>
	/// Any key held here, from any caller, makes SaveData return without writing; nothing is queued
	/// for later.
	/// </summary>
	public Locker locker 	= new Locker();

	Hashtable _data;
	public Hashtable data {
		get {
			return _data;
		}
	}

	public bool isLoaded {
		get {
			return _data != null;
		}
	}



	string filePath {
		get {
			return Path.Combine( Application.persistentDataPath , this.fileName + ".json" );
		}
	}

	string fileBackupPath {
		get {
			return Path.Combine( Application.persistentDataPath , this.fileName + "_backup.json" );
		}
	}

	/// <summary>
	/// Returns false only when reading or parsing throws, including text with no "data" entry. A
	/// missing file counts as success with an empty table, so the caller never tries the backup in
	/// that case.
	/// </summary>
	public bool LoadData(string path)
	{
		Hashtable loaded;

		try {
			if (File.Exists(path))
			{
				loaded = new Hashtable( Json.Deserialize(File.ReadAllText(path)) as IDictionary );

				_data = new Hashtable( loaded["data"] as IDictionary );
			}
			else
			{
				Debug.LogWarning("_data is new hashtable");
				_data = new Hashtable();
			}

			return true;
		} catch {
			return false;
		}

	}

	public void LoadData()
	{
		// Once any table exists, even an empty one, later calls do nothing.
		if (isLoaded) {
			return;
		}

		if (!this.LoadData (this.filePath))
		{
			if (Debug.isDebugBuild) {
				Debug.LogWarning( this.fileName + " loaded failed...try backup load" , this);
			}

			if (!this.LoadData(this.fileBackupPath))
			{
				if (Debug.isDebugBuild) {
					Debug.LogWarning(this.fileName + " loaded backup failed" , this);
				}

				// Both files failed, so the storage continues with an empty table that the next
				// save will write over the main file.
				_data = new Hashtable ();

			}
			else
			{
				if (Debug.isDebugBuild) {
					Debug.Log( this.fileName + " loaded backup.", this);
				}
			}
		} 
		else
		{
			if (Debug.isDebugBuild) {
				Debug.Log( this.fileName + " loaded.", this);
			}
		}
	}

	public void SaveData()
	{
		if (string.IsNullOrEmpty (this.fileName)) {
			if (Debug.isDebugBuild) {
				Debug.LogError ("FileName Undefined！", this);
			}
			return;
		}

		if (!this.isLoaded) {
			if (Debug.isDebugBuild) {
				Debug.LogError ("SaveData failed！ The data has not yet loaded.", this);
			}
			return;
		}

		if (this.locker.isLocked) {
			if (Debug.isDebugBuild) {
				Debug.Log ("The data cannot be saved because GameStorage is currently locked.", this);
			}
			return;
		}

		var dict = new Hashtable ();
		dict.Add ("data", this._data);

		// The file is parsed only as a check, so a main file that no longer parses is not copied
		// over a good backup.
		if (File.Exists (this.filePath)) {
			try {
				Json.Deserialize(File.ReadAllText( this.filePath ));
				File.Copy (this.filePath, this.fileBackupPath, true);

				if (Debug.isDebugBuild) {
					Debug.Log ("SaveData backup");
				}

			} catch {
				if (Debug.isDebugBuild) {
					Debug.LogWarning ("SaveData broken. Don't backup");
				}
			}
		}

		// The main file is written even when the backup step failed or was skipped.
		File.WriteAllText (this.filePath, Json.Serialize (dict));

		if (Debug.isDebugBuild) {
			Debug.Log( this.fileName + " saved.", this);
		}
	}

	public void Drop()
	{
		FileInfo info = new FileInfo (this.filePath);
		// Only the main file is deleted. The backup and the loaded table remain, so a later
		// SaveData writes the file again.
		if (info != null) {
			Debug.Log ("Delete: " + info);
			info.Delete ();
		}

	}
}
