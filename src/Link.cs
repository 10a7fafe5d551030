/*
 * Lazily looks up the first Linker-registered instance of T and caches it, looking it up again
 * while the cache reads as null or destroyed.
 */
using UnityEngine;

// シーン間のゆるいリンク
public class Link<T> where T : MonoBehaviour
{
	private T _cache = null;

	public T me
	{
		get
		{
			var cache = this._cache;
			if (cache == null) cache = this.Cache();
			return cache;
		}
	}

	private T Cache()
	{
		this._cache = Linker.Get<T>();
		return this._cache;
	}
}
