using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

public class UIManager
{
    private static UIManager m_kInstance;
    public static UIManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new UIManager()); }
    }

    public T CreateUI<T>(UI_LAYOUT kLayout, GameObject kParent = null, params object[] p) where T : new() => throw new NotImplementedException("start-up issue");
    public void Update(float dt) => throw new NotImplementedException("start-up issue");
    public void Clear() => throw new NotImplementedException("start-up issue");
    public Sprite GetImageSprite(string kName, string kBundle) => throw new NotImplementedException("main screen issue");
    public SkeletonDataAsset GetSkeletonDataAsset(string kName, string kBundle) => throw new NotImplementedException("main screen issue");
}

/// <summary>
/// The view's named objects, as the screens look them up.
/// </summary>
public class ReferenceCollector : MonoBehaviour
{
    public GameObject Get(string kKey) => throw new NotImplementedException("start-up issue");
}

public class UIBase
{
    public ReferenceCollector m_kRcScript;
    public virtual void Start(params object[] p) => throw new NotImplementedException("start-up issue");
    public virtual void Update(float dt) => throw new NotImplementedException("start-up issue");
    public virtual void End() => throw new NotImplementedException("start-up issue");
}

public class UISubBase
{
    public ReferenceCollector m_kRcScript;
    public void Creator(GameObject kGameObject) => throw new NotImplementedException("start-up issue");
    public virtual void Start(params object[] p) => throw new NotImplementedException("start-up issue");
    public virtual void End() => throw new NotImplementedException("start-up issue");
}

public class UISubTips_Log : UISubBase
{
    public bool m_bDestory;
}

public class VirtualList : MonoBehaviour
{
    public UnityEvent<GameObject, int> m_kActiveItem = new UnityEvent<GameObject, int>();
    public void InitData(IList kDataList) => throw new NotImplementedException("main screen issue");
}

public class UIFight : UIBase { }

public class UIFightAccount : UIBase { }

public class UIFightAccountLogo : UIBase
{
    public UnityEvent m_kOnComplete = new UnityEvent();
}
