using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A scrolling list's content: for each index of the data it binds a row made from its item view
/// (the view named by the "item" attribute) and raises m_kActiveItem; rows are kept for reuse.
/// </summary>
public class VirtualList : MonoBehaviour
{
    public UnityEvent<GameObject, int> m_kActiveItem = new UnityEvent<GameObject, int>();
    public float m_fItemHeight = 62.5f;
    private string m_kItemView;
    private GameObject m_kItemTemplate;
    private readonly List<GameObject> m_kItems = new List<GameObject>();

    protected override void Load(XmlElement kNode) => m_kItemView = kNode.GetAttribute("item");

    protected override void CopyFrom(Component kSource) => m_kItemView = ((VirtualList)kSource).m_kItemView;

    public void InitData(IList kDataList)
    {
        if (m_kItemTemplate == null)
            m_kItemTemplate = Resources.Load<GameObject>("UI/" + m_kItemView);
        RectTransform kRect = gameObject.GetComponent<RectTransform>();
        kRect.sizeDelta = new Vector2(kRect.sizeDelta.x, kDataList.Count * m_fItemHeight);
        for (int i = 0; i < m_kItems.Count; i++)
            m_kItems[i].SetActive(i < kDataList.Count);
        for (int i = 0; i < kDataList.Count; i++)
        {
            if (i == m_kItems.Count)
                m_kItems.Add(Object.Instantiate(m_kItemTemplate, transform));
            m_kActiveItem.Invoke(m_kItems[i], i);
        }
    }
}
