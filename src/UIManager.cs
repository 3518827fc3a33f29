/*
 * UIManager loads a view by type name, places it under the layout root or under a given parent,
 * and then calls Start. UIBase screens are kept in a list that Update ticks and Clear ends, while
 * UISubBase parts are started but never tracked. A UIBase leaves the list through End, which calls
 * Remove and then destroys its view. ReferenceCollector finds named objects by a depth-first
 * search under the view.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Creates screens from their views (Resources/UI/{class name}) under App/Canvas/Root_{layout} and
/// updates the open ones.
/// </summary>
public class UIManager
{
    private static UIManager m_kInstance;
    public static UIManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new UIManager()); }
    }

    private readonly List<UIBase> m_kUIList = new List<UIBase>();

    public T CreateUI<T>(UI_LAYOUT kLayout, GameObject kParent = null, params object[] p) where T : new()
    {
        if (kParent == null)
            kParent = GameObject.Find("App/Canvas/Root_" + (int)kLayout);
        GameObject kPrefab = Resources.Load<GameObject>("UI/" + typeof(T).Name);
        // A missing parent or view logs an error and returns default(T), which is null for a
        // class, before any instance is made.
        if (kParent == null || kPrefab == null)
        {
            Common.LoggerLib.Error("找不到UI " + typeof(T).Name);
            return default;
        }
        GameObject kGameObject = Object.Instantiate(kPrefab, kParent.transform);
        T kUI = new T();
        if (kUI is UIBase kBase)
        {
            kBase.m_kGameObject = kGameObject;
            kBase.m_kRcScript = ReferenceCollector.Of(kGameObject);
            // The screen is listed before Start, so it can already be found through Get while it
            // starts.
            m_kUIList.Add(kBase);
            kBase.Start(p);
        }
        else if (kUI is UISubBase kSub)
        {
            // UISubBase parts are not added to the list, so they get no Update from here and Clear
            // does not end them.
            kSub.Creator(kGameObject);
            kSub.Start(p);
        }
        return kUI;
    }

    public void Update(float dt)
    {
        // A copy is iterated because an Update may end its screen, and End removes that screen
        // from the list.
        foreach (UIBase kUI in m_kUIList.ToArray())
            kUI.Update(dt);
    }

    public void Remove(UIBase kUI)
    {
        m_kUIList.Remove(kUI);
    }

    /// <summary>
    /// Ends every open screen.
    /// </summary>
    public void Clear()
    {
        // The same copy is needed here, because each End removes its screen through Remove.
        foreach (UIBase kUI in m_kUIList.ToArray())
            kUI.End();
    }

    /// <summary>
    /// Returns the first open screen of type T, or null when there is none.
    /// </summary>
    public T Get<T>() where T : UIBase => (T)m_kUIList.Find(u => u is T);

    /// <summary>
    /// Art is not shipped: a blank placeholder.
    /// </summary>
    public Sprite GetImageSprite(string kName, string kBundle) => new Sprite { name = kName };

    public SkeletonDataAsset GetSkeletonDataAsset(string kName, string kBundle) => new SkeletonDataAsset { name = kName };
}

/// <summary>
/// The view's named objects, as the screens look them up.
/// </summary>
public class ReferenceCollector : MonoBehaviour
{
    /// <summary>
    /// Reuses the view's existing component, or adds one.
    /// </summary>
    public static ReferenceCollector Of(GameObject kGameObject) => kGameObject.GetComponent<ReferenceCollector>() ?? kGameObject.AddComponent<ReferenceCollector>();

    public GameObject Get(string kKey)
    {
        GameObject kFound = find(transform, kKey);
        if (kFound == null)
            Common.LoggerLib.Error($"找不到UI组件 {gameObject.name}/{kKey}");
        return kFound;
    }

    /// <summary>
    /// The search is depth-first: a child is checked, then its subtree, before the next sibling, so
    /// the first match in that order wins. The starting object itself is never matched.
    /// </summary>
    private static GameObject find(Transform kParent, string kKey)
    {
        for (int i = 0; i < kParent.childCount; i++)
        {
            Transform kChild = kParent.GetChild(i);
            GameObject kFound = kChild.gameObject.name == kKey ? kChild.gameObject : find(kChild, kKey);
            if (kFound != null)
                return kFound;
        }
        return null;
    }
}

public class UIBase
{
    public GameObject m_kGameObject;
    public ReferenceCollector m_kRcScript;

    public virtual void Start(params object[] p)
    {
    }

    public virtual void Update(float dt)
    {
    }

    public virtual void End()
    {
        // The screen leaves the list before its view is destroyed.
        UIManager.Instance.Remove(this);
        Object.Destroy(m_kGameObject);
    }
}

public class UISubBase
{
    public GameObject m_kGameObject;
    public ReferenceCollector m_kRcScript;

    public void Creator(GameObject kGameObject)
    {
        m_kGameObject = kGameObject;
        m_kRcScript = ReferenceCollector.Of(kGameObject);
    }

    public virtual void Start(params object[] p)
    {
    }

    public virtual void End()
    {
        Object.Destroy(m_kGameObject);
    }
}
