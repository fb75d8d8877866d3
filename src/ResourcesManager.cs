using UnityEngine;
using System.Collections.Generic;
using System;




public class ResourcesManager
{
	//  위치를 Dictionary에 넣어 둠
	private static Dictionary<string, object> m_cachedAsset = new Dictionary<string, object>();
	public static Dictionary<string,object> cachedAsset { get { return m_cachedAsset; } }

	/// <summary>
	/// Resources 폴더에서 에셋을 로드하고 경로별로 캐시한다.
	/// </summary>
    public static T LoadAsset<T>(string path)
    {
#if UNITY_ANDROID
        path = path.Replace("\\", "/");
#else
		path = path.Replace ('\\', '/');
#endif
        object resource = null;
		
		if(m_cachedAsset.ContainsKey(path) &&
		   m_cachedAsset[path] is T)
		{
			resource = m_cachedAsset[path];
		}
		else
		{
			resource = Resources.Load (path, typeof(T));
			
			// Cache된 파일이 아직 없으면 추가
			if(resource != null)
			{
				if(m_cachedAsset.ContainsKey(path) == false)
				{
					m_cachedAsset.Add(path,resource);
				}
				// 이름이 같지만 다른 타입으로 추가한 경우는 처리해 두기
				else
				{
					m_cachedAsset[path] = resource;
				}

			}
		}

		return (T)resource;
    }
}
