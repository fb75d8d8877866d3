using UnityEngine;
 
public class Singleton<T>  : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	
	private static object _lock  = new object();
 
	public static T Instance
	{
		get
		{
			if (applicationIsQuitting) 
			{
				return null;
			}
 
			lock(_lock)
			{
				if (_instance == null)
				{
					_instance = (T) FindObjectOfType(typeof(T));
					// If more than one T exists, the first found is returned and no object is
					// created or removed.
					if (FindObjectsOfType(typeof(T)).Length > 1)
					{
						return _instance;
					}
					if (_instance == null)
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) " + typeof(T).ToString();
						//경고 : 아래 메서드를 호출 하지 않는다면, _instance 할당 시 아래 오브젝트가 생성 됨. 그리고 계속 생성 됨.
						DontDestroyOnLoad(singleton);
					}
				}
				return _instance;
			}
		}
	}
	
	/// <summary>
	/// The flag is static and never reset, so after any instance is destroyed, Instance returns
	/// null.
	/// </summary>
	public void OnDestroy ()
	{
		applicationIsQuitting = true;
	}
 
	protected static bool applicationIsQuitting = false;
}
