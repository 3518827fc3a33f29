/*
 * The post-fight result state. Start shows a logo UI on the tip layer, and when the logo's
 * completion event fires it runs the achievement check, whose callback opens the result screen.
 * Each frame it ticks the shared managers but not FightManager. End calls FightManager.End and
 * removes the logo's listeners, and the default next state is Main.
 */
using Common;
using Protocol;
using UnityEngine.Events;

public class GameStateFightAcount : GameStateBase
{
    UIFightAccountLogo m_kUIFightAccountLogo;

    public GameStateFightAcount()
    {
        m_kCurrentState = GAME_STATE.FightAccount;
        m_kNextState = GAME_STATE.Main;
    }

    public override void Start()
    {
        m_kUIFightAccountLogo = UIManager.Instance.CreateUI<UIFightAccountLogo>(UI_LAYOUT.Tip);
        m_kUIFightAccountLogo.m_kOnComplete.AddListener(OnActionCallBack_FightResult);
    }

    private void OnActionCallBack_FightResult()
    {
        // The result screen is created only from the CheckGatherNew callback, after the
        // achievement check has run.
        AchievementManager.Instance.CheckGatherNew(OnActionCallBack_CheckGatherNew);
    }
    private void OnActionCallBack_CheckGatherNew()
    {
        UIManager.Instance.CreateUI<UIFightAccount>(UI_LAYOUT.Normal);
    }
    public override void Update(float unscaledDeltaTime)
    {
        NetManager.Instance.Update(unscaledDeltaTime);
        UserManager.Instance.Update(unscaledDeltaTime);
        AchievementManager.Instance.Update(unscaledDeltaTime);
        AudioManager.Instance.Update(unscaledDeltaTime);
        UIManager.Instance.Update(unscaledDeltaTime);
        EffectManager.Instance.Update(unscaledDeltaTime);
        LogTipsManager.Instance.Update(unscaledDeltaTime);
        TimerManager.Instance.Update(unscaledDeltaTime);
    }

    public override void End()
    {
        FightManager.Instance.End();
        m_kUIFightAccountLogo.m_kOnComplete.RemoveAllListeners();
    }
}
