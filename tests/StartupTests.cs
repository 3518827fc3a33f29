/*
 * Checks startup and the GameManager state switch against Client.Started, plus the local save
 * file. Tests run one after another (the assembly turns off parallelism), so tests that leave the
 * state elsewhere switch back to Login. Client.SaveFolder holds localsave.txt, which startup
 * creates.
 */
using System.IO;
using System.Linq;
using Protocol;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartReachesLoginAndTipsThatTheServerIsDown()
    {
        Client.Started();
        Assert.Equal(GAME_STATE.Login, GameManager.Instance.CurrentGameState);
        Assert.True(Client.ServerDownTipShown);
        Assert.True(File.Exists(Path.Combine(Client.SaveFolder, "localsave.txt")));
    }

    [Fact]
    public void DeferredSwitchWaitsForTheNextFrameAndForcedSwitchIsAtOnce()
    {
        Client.Started();
        GameStateBase kOld = GameManager.Instance.m_kGameState;
        // A switch that is not forced returns null and keeps the current state object until frames
        // are pumped.
        Assert.Null(GameManager.Instance.ChangeGameState(GAME_STATE.Login));
        Assert.Same(kOld, GameManager.Instance.m_kGameState);
        Pump.For(50);
        Assert.NotSame(kOld, GameManager.Instance.m_kGameState);
        Assert.IsType<GameStateLogin>(GameManager.Instance.m_kGameState);

        // A forced switch returns the new state at once, and it is already the current one and not
        // marked for destroy.
        GameStateBase kForced = GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        Assert.Same(kForced, GameManager.Instance.m_kGameState);
        Assert.False(kForced.m_bDestroy);
    }

    [Fact]
    public void EndGameStateGoesToTheStatesDefaultNext()
    {
        Client.Started();
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        // Ending Login moves to Loading with Main queued next. Login is forced back afterwards for
        // the following tests.
        GameManager.Instance.EndGameState(true);
        Assert.Equal(GAME_STATE.Loading, GameManager.Instance.CurrentGameState);
        Assert.Equal(GAME_STATE.Main, GameManager.Instance.m_kGameState.m_kNextState);
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
    }

    [Fact]
    public void SaveRoundTripAndMissingFile()
    {
        Client.Started();
        string kPath = Path.Combine(Client.SaveFolder, "localsave.txt");
        LocalSave.Instance.m_kSaveData.m_kUser.m_UserName = "player01";
        // The save runs off the calling thread, so the file is polled until the new name shows up.
        LocalSave.Instance.DoThreadSave();
        Assert.True(Pump.Until(() => File.ReadAllText(kPath).Contains("player01")));
        Assert.Equal("player01", FileUtils.ReadJsonFile<SaveData>(kPath, true).m_kUser.m_UserName);

        string kMissing = Path.Combine(Client.SaveFolder, "sub", "missing.txt");
        // With true, a missing file gives a default SaveData (default gateway ID 1) and writes it
        // out, creating the "sub" folder too. With false, a missing file just gives null.
        SaveData kNew = FileUtils.ReadJsonFile<SaveData>(kMissing, true);
        Assert.Equal(1, kNew.m_kUser.m_iDefaultGatewayID);
        Assert.True(File.Exists(kMissing));
        Assert.Null(FileUtils.ReadJsonFile<SaveData>(kMissing + ".none", false));
    }
}
