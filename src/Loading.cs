/*
 * Shows a shared loading overlay while at least one named request is open. Enable registers a name
 * and Disable removes it, and both call CheckInstance. CheckInstance creates the overlay from the
 * Loading asset when it is needed, or, once no names remain, starts the shrink animation that
 * Update finishes by destroying the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    /// <summary>
    /// Entries are only ever set to true here, so the overlay stays up exactly while some name is
    /// present, and enabling the same name twice still needs only one Disable.
    /// </summary>
    static Dictionary<string, bool> m_list = new Dictionary<string, bool>();
    static Loading m_instance = null;
    static public Loading Instance { get { return m_instance; } }
    static public bool isEnable { get { return (m_instance != null) && (m_instance.m_hideAnim == false); } }

    public Transform loadingPanel;

    bool m_hideAnim = false;
    public float m_hideAnimTime = 0.3f;
    public float m_hideAnimTimer = 0;

    static void CheckInstance()
    {
        bool IsNeedLoading = false;

        if (m_list.Count > 0)
        {
            foreach (var temp in m_list)
            {
                if (temp.Value)
                {
                    IsNeedLoading = true;
                    break;
                }
            }
        }
        
        if (IsNeedLoading)
        {
            if (m_instance == null)
            {
                var loadingClient = ResourcesManager.LoadAsset<GameObject>("Loading");
                m_instance = GameObject.Instantiate(loadingClient).GetComponent<Loading>();
            }
            m_instance.init();
        }
        else if (m_instance != null)
        {
            if (m_instance.gameObject.activeSelf && m_instance.loadingPanel != null)
            {
                // Destruction is left to Update so the panel can shrink first, while an inactive
                // object or one without a panel is destroyed at once.
                m_instance.m_hideAnim = true;
            }
            else
            {
                UnityEngine.GameObject.Destroy(m_instance.gameObject);
                m_instance = null;
            }
        }
    }

    static public void Disable(string name)
    {
        if (m_list.ContainsKey(name))
        {
            m_list.Remove(name);
        }
        CheckInstance();

    }

    static public void Enable(string name)
    {
        if (m_list.ContainsKey(name))
        {
            m_list[name] = true;
        }
        else
        {
            m_list.Add(name, true);
        }
        CheckInstance();
    }

    void init()
    {
        m_hideAnim = false;
        m_hideAnimTimer = 0;
        m_hideAnimTime = 0.3f;
        if (loadingPanel != null)
        {
            loadingPanel.localScale = Vector3.one;
        }
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_hideAnim)
        {
            m_hideAnimTimer += Time.deltaTime;
            var per = m_hideAnimTimer / m_hideAnimTime;
            per = per <= 1 ? per : 1;

            if (loadingPanel != null)
            {
                loadingPanel.localScale = Vector3.one * Easing.EaseInOut(1 - per, EasingType.Cubic);
            }

            // With the default 0.3 s, per reaches 0.6 after 0.18 s, so the object is destroyed
            // before the scale animation has run its full course.
            if (per >= 0.6)
            {
                UnityEngine.GameObject.Destroy(m_instance.gameObject);
                m_instance = null;
            }
        }
    }
}
