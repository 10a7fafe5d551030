// Stand-in for the native plug-ins' singleton bases SA_Singleton<T> (Android) and ISN_Singleton<T> (iOS):
// one lazily made instance per type.
public abstract class SA_Singleton<T> where T : class, new()
{
	private static T current;
	public static T Instance => current ?? (current = new T());
	public static T instance => Instance;
}

public abstract class ISN_Singleton<T> where T : class, new()
{
	private static T current;
	public static T Instance => current ?? (current = new T());
}
