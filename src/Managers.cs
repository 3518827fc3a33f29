using System;

public class AchievementManager
{
    private static AchievementManager m_kInstance;
    public static AchievementManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new AchievementManager()); }
    }

    public void Update(float dt) => throw new NotImplementedException("fight issue");
    public void CheckGatherNew(Action kCallBack) => throw new NotImplementedException("fight issue");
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
