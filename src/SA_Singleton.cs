/*
 * Gives each MonoBehaviour type T a single shared instance. On first access it searches the scene,
 * and if nothing is found it creates a GameObject named after the type. DontDestroyOnLoad is
 * reapplied on every access.
 */
using UnityEngine;

public abstract class SA_Singleton<T> :  EventDispatcher where T : MonoBehaviour
{
	private static T _instance;

	protected SA_Singleton(){}

	public static T instance
	{
		get
		{	
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if(_instance == null)
				{
					_instance = new GameObject().AddComponent<T>();
					_instance.gameObject.name = _instance.GetType().Name;
				}
			}
			DontDestroyOnLoad(_instance.gameObject);
			return _instance;
		}
	}

	public static bool IsDestroyed {
		get {
			if(_instance == null) {
				return true;
			} 
			
			return false;
		}
	}

}
