/*
 * Writes the string given as the first Start argument into the Text_Tip label, logs it and
 * schedules End two seconds later.
 */
using UnityEngine;

/// <summary>
/// A floating tip: shows its text, then ends itself.
/// </summary>
public class UISubTips_Log : UISubBase
{
    public bool m_bDestory;
    private const float m_fShowSeconds = 2f;

    public override void Start(params object[] p)
    {
        string kText = (string)p[0];
        m_kRcScript.Get("Text_Tip").GetComponent<UnityEngine.UI.Text>().text = kText;
        Common.LoggerLib.Info("提示：" + kText);
        UtilsLib.InvokeDelay(End, new WaitForSeconds(m_fShowSeconds));
    }

    public override void End()
    {
        // Later calls return here, so base.End runs at most once.
        if (m_bDestory)
            return;
        m_bDestory = true;
        base.End();
    }
}
