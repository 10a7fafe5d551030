/*
 * Tracks a set of lock keys and counts as locked while any key is held. The parameterless Lock and
 * Unlock share one private default key. Because keys form a set, locking the same key twice is
 * undone by one Unlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Key管理のロッカーみたいなもの
public class Locker {

	// キー

	HashSet<object> _keys = new HashSet<object>();
	public IEnumerable<object> keys {
		get {
			return _keys;
		}
	}
	 
	// デフォルトのキー
	object _defaultKey = new object ();

	// ロックされているかどうか

	public bool isLocked {
		get {
			return _keys.Any ();
		}
	}

	// ロック

	public void Lock()
	{
		Lock (_defaultKey);
	}
	public void Lock( object key )
	{
		_keys.Add (key);
	}

	// ロック解除
	public void Unlock()
	{
		Unlock (_defaultKey);
	}

	public void Unlock (object key)
	{
		_keys.Remove (key);
	}
}
