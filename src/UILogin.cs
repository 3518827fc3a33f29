/*
 * The login screen looks up its three fields in the view during Start and pre-fills the name and
 * password from the local save. Login and register run the same field checks, and register then
 * also checks the confirmation field. Each request is sent on the login gateway's session.
 * UserName and Password read the fields live, and GameStateLogin uses them to save the account
 * after a login reply.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login screen: the account from the local save is filled in; login and register check the
/// fields with StringHelper before the request goes to the login server.
/// </summary>
public class UILogin : UIBase
{
    private InputField m_kInputUserName;
    private InputField m_kInputPassword;
    private InputField m_kInputConfirmPassword;

    /// <summary>
    /// These are read from the fields at call time, so they return whatever the fields hold right
    /// then.
    /// </summary>
    public string UserName => m_kInputUserName.text;
    public string Password => m_kInputPassword.text;

    public override void Start(params object[] p)
    {
        base.Start(p);
        m_kInputUserName = m_kRcScript.Get("InputField_UserName").GetComponent<InputField>();
        m_kInputPassword = m_kRcScript.Get("InputField_Password").GetComponent<InputField>();
        m_kInputConfirmPassword = m_kRcScript.Get("InputField_ConfirmPassword").GetComponent<InputField>();
        m_kRcScript.Get("Button_Login").GetComponent<Button>().onClick.AddListener(onClickButton_Login);
        m_kRcScript.Get("Button_Register").GetComponent<Button>().onClick.AddListener(onClickButton_Register);
        UserInfo kUser = LocalSave.Instance.m_kSaveData.m_kUser;
        // A null saved value becomes an empty field.
        m_kInputUserName.text = kUser.m_UserName ?? "";
        m_kInputPassword.text = kUser.m_Password ?? "";
    }

    /// <summary>
    /// The first failing check shows its tip and stops the request.
    /// </summary>
    private bool checkAccount()
    {
        CLIENT_ERROR? kError = null;
        // The order decides which tip shows. An empty name hides any password problem, and each
        // field's length is checked before its format.
        if (string.IsNullOrEmpty(UserName))
            kError = CLIENT_ERROR.UserNameEmpty;
        else if (string.IsNullOrEmpty(Password))
            kError = CLIENT_ERROR.PasswordEmpty;
        else if (!StringHelper.CheckUserNameSize(UserName))
            kError = CLIENT_ERROR.UserNameLengthError;
        else if (!StringHelper.CheckUserNameFormat(UserName))
            kError = CLIENT_ERROR.UserNameFormatError;
        else if (!StringHelper.CheckPasswordSize(Password))
            kError = CLIENT_ERROR.PasswordLengthError;
        else if (!StringHelper.CheckPasswordFormat(Password))
            kError = CLIENT_ERROR.PasswordFormatError;
        if (kError == null)
            return true;
        LogTipsManager.Instance.AddTipsContent(kError.Value);
        return false;
    }

    private Session loginSession()
    {
        // With no login gateway or no session, the disconnect tip shows and null is returned to
        // the caller.
        Session kSession = NetManager.Instance.NetworkACLoginGateway?.GetAutoConnectedSession();
        if (kSession == null)
            LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.LoginDisConnect);
        return kSession;
    }

    private void onClickButton_Login()
    {
        if (!checkAccount())
            return;
        AutoGen.Client2LoginServer_ReqLogin_Sender kSender = new AutoGen.Client2LoginServer_ReqLogin_Sender();
        kSender.m_kMessage.UserName = UserName;
        kSender.m_kMessage.Password = Password;
        // The name and password are sent as typed, and the reply is handled in GameStateLogin.
        kSender.Send(loginSession());
    }

    private void onClickButton_Register()
    {
        if (!checkAccount())
            return;
        // The confirmation checks run only after the shared checks pass: first that it is not
        // empty, then that it exactly matches Password.
        if (string.IsNullOrEmpty(m_kInputConfirmPassword.text))
        {
            LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.ConfirmPasswordEmpty);
            return;
        }
        if (m_kInputConfirmPassword.text != Password)
        {
            LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.ConfirmPasswordError);
            return;
        }
        AutoGen.Client2LoginServer_ReqRegister_Sender kSender = new AutoGen.Client2LoginServer_ReqRegister_Sender();
        kSender.m_kMessage.UserName = UserName;
        kSender.m_kMessage.Password = Password;
        kSender.Send(loginSession());
    }
}
