/*
 * Starts a game server in this process and drives the client UI against it by finding scene
 * objects by name. Started runs Client.Started first and builds the server only once. It then
 * drops any login gateway connection, forces the Login state and waits until a new gateway has an
 * auto-connected session. Stop clears Server so that the next Started builds a new one. Logs
 * collects every Unity log message from the moment the class is first used.
 */
using System.Collections.Generic;
using System.Linq;
using Protocol;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The server stand-in in this process (login gateway on the client's port 2001), with the client
/// connected to it from its login screen.
/// </summary>
public static class Servers
{
    public static GameServerStandIn Server { get; private set; }
    /// <summary>
    /// Picked once, when the type is initialised, so every server started in this run uses the same
    /// game port.
    /// </summary>
    private static readonly int m_iGamePort = Pump.FreeEndPoint().Port;
    public static readonly List<string> Logs = new List<string>();

    static Servers()
    {
        Application.logMessageReceived += (kText, kStack, kType) => Logs.Add(kText);
    }

    public static void Started()
    {
        Client.Started();
        if (Server != null)
            return;
        Server = new GameServerStandIn();
        Server.Start(GameServerStandIn.ConfigAddress(), m_iGamePort);
        // Dropping the old gateway lets the Pump.Until below wait for the gateway created when
        // Login is entered, not for a stale connection.
        NetManager.Instance.NetworkACLoginGateway?.Dispose();
        NetManager.Instance.NetworkACLoginGateway = null;
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        Pump.Until(() => NetManager.Instance.NetworkACLoginGateway?.GetAutoConnectedSession() != null);
    }

    public static void Stop()
    {
        Server?.Stop();
        Server = null;
    }

    /// <summary>
    /// GameObject.Find returns null for an unknown name, so a misspelt object name fails here with
    /// a NullReferenceException.
    /// </summary>
    public static void Type(string kObject, string kText) => GameObject.Find(kObject).GetComponent<InputField>().text = kText;

    public static void Click(string kObject) => GameObject.Find(kObject).GetComponent<Button>().onClick.Invoke();

    /// <summary>
    /// From the login screen, registers a new account and waits for Main.
    /// </summary>
    public static bool InMain(string kUserName)
    {
        Started();
        // An earlier test may have left the client in Main or elsewhere, and the field names below
        // exist only on the login screen.
        if (GameManager.Instance.CurrentGameState != GAME_STATE.Login)
            GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        Type("InputField_UserName", kUserName);
        Type("InputField_Password", "secret1");
        Type("InputField_ConfirmPassword", "secret1");
        Click("Button_Register");
        // The result is whatever Pump.Until reports for reaching Main, so callers should assert
        // it.
        return Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Main);
    }

    /// <summary>
    /// Compares the whole tip text, so a partial match does not count. The limit of 3000 is handed
    /// to Pump.Until.
    /// </summary>
    public static bool Tipped(string kText) => Pump.Until(() => Client.Tips().Any(t => Client.TipText(t) == kText), 3000);
}
