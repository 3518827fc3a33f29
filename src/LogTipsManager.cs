/*
 * Queues short text tips and shows them one at a time as UISubTips_Log popups. Messages arrive
 * through AddTipsContent in several ways: as plain text, from two EventLib events subscribed in
 * the constructor, or as client and protocol codes mapped to fixed Chinese messages. Update is
 * called with a time delta. Once the interval timer has run out, it takes the oldest queued
 * message, closes the previous popup if it is still alive, and restarts the timer. Start must run
 * first, because it finds the canvas root and creates the queue.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;

public class LogTipsManager
{
    private static LogTipsManager _instance;
    List<string> m_kContentList;
    GameObject m_kRoot = null;
    /// <summary>
    /// This counts down to the next allowed tip; at zero or below, the next queued message is shown
    /// on the following Update.
    /// </summary>
    float m_fCheckFloatWordStartTime = 0;
    UISubTips_Log m_kCurrentTipLog;
    /// <summary>
    /// Each shown tip holds the slot for this amount, counted down by the dt passed to Update.
    /// </summary>
    const float m_fFloatWordInterval = 1000;
    public static LogTipsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LogTipsManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Subscribing here means the first access to Instance wires up the handlers. The handlers add
    /// to the queue, which only exists after Start.
    /// </summary>
    public LogTipsManager()
    {
        EventLib.AddListener<string>(UserAsset_Event.NormalHint, onEventCallBack_NormalHint);
        EventLib.AddListener<int>(AssetItemsHelper_Event.AssetItemHint, onEventCallBack_Hint);
    }
    void onEventCallBack_NormalHint(string kString)
    {
        AddTipsContent(kString);
    }
    void onEventCallBack_Hint(int iConfigId)
    {
        // The message is the configured asset item's name followed by a shortage suffix, so Get
        // must return an item for this ID.
        string kString = Config_AssetItem.Instance.Get(iConfigId).kName + " 不足";
        AddTipsContent(kString);
    }
    public void Start()
    {
        if (m_kRoot == null)
        {
            m_kRoot = GameObject.Find("App/Canvas/Root_1");
        }
        if (m_kRoot == null)
        {
            LoggerLib.Error("找不到UI组件根节点:App/Canvas/Root_1");
            return;
        }
        m_kContentList = new List<string>();
    }

    public void Update(float dt)
    {
        // The timer only decreases while it is positive, so it stops at the first value at or
        // below zero. For example, with the timer at 1000, once the dt values add up past 1000 the
        // next queued tip appears in that same call.
        if (m_fCheckFloatWordStartTime > 0)
        {
            m_fCheckFloatWordStartTime -= dt;
        }
        if (m_kContentList.Count > 0)
        {
            if (m_fCheckFloatWordStartTime <= 0)
            {
                // The previous popup is ended when a new one replaces it, so at most one tip from
                // this manager is on screen at a time.
                if (m_kCurrentTipLog !=  null  && !m_kCurrentTipLog.m_bDestory)
                {
                    m_kCurrentTipLog.End();
                }
                m_kCurrentTipLog = UIManager.Instance.CreateUI<UISubTips_Log>(UI_LAYOUT.Top,m_kRoot  , m_kContentList[0]);
                m_kContentList.RemoveAt(0);
                m_fCheckFloatWordStartTime = m_fFloatWordInterval;
            }      
        }   
    }

    public void End()
    {

    }
    public void Debug(string kContent)
    {
        LoggerLib.Debug(kContent);
        AddTipsContent(kContent);
    }
    public void AddTipsContent(string kContent)
    {
        // A message that is already waiting is not queued again; once it has been shown and
        // removed, the same text can be queued again.
        if (!m_kContentList.Contains(kContent)) {
            m_kContentList.Add(kContent);
        }
    }
    public void RemoveTipsContent(string kContent)
    {
        if (m_kContentList.Contains(kContent))
        {
            m_kContentList.Remove(kContent);
        }
    }
    /// <summary>
    /// These overloads turn a code into a fixed message and then queue it like plain text. Any
    /// value without a case falls back to a generic unknown message.
    /// </summary>
    public void AddTipsContent(CLIENT_TIP kCode, params object[] kParams)
    {
        string kContent = "";
        switch (kCode)
        {
            case CLIENT_TIP.LoginSuccess: kContent = "登录成功"; break;
            case CLIENT_TIP.ReConnect: kContent = "申请重新连接"; break;
            default: kContent = "未知提示"; break;
        }
        AddTipsContent(kContent);
    }
    public void AddTipsContent(CLIENT_ERROR kCode, params object[] kParams)
    {
        string kContent = "";
        switch (kCode)
        {
            case CLIENT_ERROR.LoginDisConnect: kContent = "断开连接"; break;
            case CLIENT_ERROR.GameDisConnect: kContent = "断开连接"; break;
            case CLIENT_ERROR.UserNameEmpty: kContent = "请输入用户名"; break;
            case CLIENT_ERROR.PasswordEmpty: kContent = "请输入密码"; break;
            case CLIENT_ERROR.ConfirmPasswordEmpty: kContent = "请二次输入密码"; break;
            case CLIENT_ERROR.UserNameLengthError: kContent = "用户名长度为6-11位"; break;
            case CLIENT_ERROR.PasswordLengthError: kContent = "密码长度为6-11位"; break;
            case CLIENT_ERROR.UserNameFormatError: kContent = "用户名只能为字母或数字"; break;
            case CLIENT_ERROR.PasswordFormatError: kContent = "密码只能为字母或数字"; break;
            case CLIENT_ERROR.ConfirmPasswordError: kContent = "两次密码不一致"; break;
            default: kContent = "未知错误"; break;
        }
        AddTipsContent(kContent); 
    }
    public void AddTipsContent(Protocol.GameError kCode)
    {
        string kContent = "";
        switch (kCode)
        {
            // Even the no-error value produces a visible tip.
            case Protocol.GameError.GeNone: kContent = "空"; break;
            case Protocol.GameError.GeUnknown: kContent = "未知错误"; break;
            case Protocol.GameError.GeOpearTimeout: kContent = "登录超时"; break;
            case Protocol.GameError.GeOtherLogin: kContent = "其他人登录"; break;
            case Protocol.GameError.GeRoleNameExist: kContent = "角色名已存在"; break;
            case Protocol.GameError.GeMatchingRepeat: kContent = "正在匹配中"; break;
            case Protocol.GameError.GeFightRepeat: kContent = "正在战斗中"; break;
            case Protocol.GameError.GeRecordInFight: kContent = "该战斗还在进行中"; break;
            case Protocol.GameError.GeRecordMiss: kContent = "战报已过期"; break;
            default: kContent = "未知错误"; break;
        }
        AddTipsContent(kContent); 
    }
    public void AddTipsContent(Protocol.LoginError kCode) {
        string kContent = "";
        switch (kCode)
        {
            case Protocol.LoginError.LeNone: kContent = "空"; break;
            case Protocol.LoginError.LeUnknown: kContent = "未知错误"; break;
            case Protocol.LoginError.LeUsernameExist: kContent = "该账号已被注册，请核实后重新注册"; break;
            case Protocol.LoginError.LeUsernameNotFound: kContent = "账号不存在，请核实后重新登录"; break;
            case Protocol.LoginError.LePasswordWrong: kContent = "账号密码错误，请核实后重新登录"; break;
            case Protocol.LoginError.LeGameServerNotStart: kContent = "游戏服务器未启动"; break;
            case Protocol.LoginError.LeOpearRepeat: kContent = "操作重复"; break;
            case Protocol.LoginError.LeOpearTimeout: kContent = "请求超时"; break;
            case Protocol.LoginError.LeOtherLogin: kContent = "该账号在其他设备已登录"; break;
            default: kContent = "未知错误"; break;
        }
        AddTipsContent(kContent); 
    }
}
