using System;
using Protocol;

public class GameStateLaunch : GameStateBase
{
    public GameStateLaunch()
    {
        m_kCurrentState = GAME_STATE.Launch;
        m_kNextState = GAME_STATE.Login;
    }
    public override void Start() => throw new NotImplementedException("start-up issue");
    public override void Update(float dt) => throw new NotImplementedException("start-up issue");
    public override void End() => throw new NotImplementedException("start-up issue");
}

public class GameStateLogin : GameStateBase
{
    public GameStateLogin()
    {
        m_kCurrentState = GAME_STATE.Login;
        m_kNextState = GAME_STATE.Loading;
    }
    public override void Start() => throw new NotImplementedException("login issue");
    public override void Update(float dt) => throw new NotImplementedException("login issue");
    public override void End() => throw new NotImplementedException("login issue");
}

public class GameStateLoading : GameStateBase
{
    public GameStateLoading()
    {
        m_kCurrentState = GAME_STATE.Loading;
        m_kNextState = GAME_STATE.Main;
    }
    public override void Start() => throw new NotImplementedException("login issue");
    public override void Update(float dt) => throw new NotImplementedException("login issue");
    public override void End() => throw new NotImplementedException("login issue");
}

public class GameStateMain : GameStateBase
{
    public GameStateMain()
    {
        m_kCurrentState = GAME_STATE.Main;
        m_kNextState = GAME_STATE.FightLoading;
    }
    public override void Start() => throw new NotImplementedException("main screen issue");
    public override void Update(float dt) => throw new NotImplementedException("main screen issue");
    public override void End() => throw new NotImplementedException("main screen issue");
}

public class GameStateFightLoading : GameStateBase
{
    public GameStateFightLoading()
    {
        m_kCurrentState = GAME_STATE.FightLoading;
        m_kNextState = GAME_STATE.Fight;
    }
    public override void Start() => throw new NotImplementedException("fight issue");
    public override void Update(float dt) => throw new NotImplementedException("fight issue");
    public override void End() => throw new NotImplementedException("fight issue");
    public void ReStart(MG_CG_NOTIFY_FIGHT_RE_START kMessage) => throw new NotImplementedException("fight issue");
}

public class GameStateFightPlayBack : GameStateBase
{
    public GameStateFightPlayBack()
    {
        m_kCurrentState = GAME_STATE.FightPlayBack;
        m_kNextState = GAME_STATE.Main;
    }
    public override void Start() => throw new NotImplementedException("fight issue");
    public override void Update(float dt) => throw new NotImplementedException("fight issue");
    public override void End() => throw new NotImplementedException("fight issue");
}
