using System;
using System.Collections.Generic;
using Common;

/// <summary>
/// New achievements gathered in play; a rise in rank tier is one. CheckGatherNew shows those not
/// yet shown, then calls back.
/// </summary>
public class AchievementManager
{
    private static AchievementManager m_kInstance;
    public static AchievementManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new AchievementManager()); }
    }

    private readonly List<string> m_kGatherNewList = new List<string>();

    public AchievementManager()
    {
        EventLib.AddListener<int, int, int>(UserAsset_Event.ScoreRaceRankChange, onEventCallBack_ScoreRaceRankChange);
    }

    private void onEventCallBack_ScoreRaceRankChange(int iRankScore, int iRank, int iChange)
    {
        Config_ScoreRaceRank_Object kObject = Config_ScoreRaceRank.Instance.Get(iRank);
        if (iChange > 0 && kObject != null)
            m_kGatherNewList.Add("段位提升：" + kObject.kSmallName);
    }

    public void CheckGatherNew(Action kCallBack)
    {
        foreach (string kContent in m_kGatherNewList)
            LogTipsManager.Instance.AddTipsContent(kContent);
        m_kGatherNewList.Clear();
        kCallBack?.Invoke();
    }

    public void Update(float dt)
    {
    }
}

public class AudioManager
{
    private static AudioManager m_kInstance;
    public static AudioManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new AudioManager()); }
    }

    /// <summary>
    /// The engine stand-in has no sound: a played clip is only logged.
    /// </summary>
    public void PlayAudioEffect(string kName, int iLoop)
    {
        Common.LoggerLib.Debug("音效 " + kName);
    }

    public void Update(float dt)
    {
    }
}

public class EffectManager
{
    private static EffectManager m_kInstance;
    public static EffectManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new EffectManager()); }
    }

    public void Update(float dt)
    {
    }
}
