using UnityEngine;

/// <summary>
/// The first instance to run Awake registers itself; a later copy is removed. isInstance tells only
/// whether an instance has registered (subclasses read it before base.Awake), while Instance also
/// finds a live object that has not run Awake yet. A destroyed instance compares equal to null, so
/// both forget it without an OnDestroy.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance != null) {
				return instance;
			}
			return Object.FindObjectOfType<T>();
		}
	}

	public static bool isInstance
	{
		get { return instance != null; }
	}

	protected void Awake()
	{
		if (instance == null) {
			instance = this as T;
		}
		else if (instance != this) {
			// A second copy (e.g. from a reloaded scene) gives way to the registered one.
			Destroy(this);
		}
	}
}
