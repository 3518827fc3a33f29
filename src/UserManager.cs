/*
 * Holds the player's session state as a lazily created singleton: the user asset, a cache of
 * detailed fight records filled from an event, and reconnect bookkeeping. Start must run before
 * Update or the data properties, since it creates the asset and cache and registers the listener.
 * Each Update checks reachability and heartbeat timing, and once a reconnect is flagged a
 * two-second delayed callback either retries the gateway or returns to login.
 */
using Protocol;
using System.Collections.Generic;
using UnityEngine;
using Common;
public class UserManager
{
    private static UserManager m_kInstance;
    public static UserManager Instance
    {
        get
        {
            if (m_kInstance == null)
            {
                m_kInstance = new UserManager();
            }
            return m_kInstance;
        }
    }
    public UserAsset m_kUserAsset;
    public bool m_bNeedReConnect;
    public int m_iReConnectCount;
    private const int MaxReConnectCount = 10;
    private bool m_bReConnecting;
    public Dictionary<long, ST_FIGHT_RECORD_DETAILED_DATA> m_kFightRecordCacheDic;
    private NetworkReachability m_kNetWorkSignal;
    public void Start()
    {
        m_bNeedReConnect = false;
        m_iReConnectCount = 0;
        m_bReConnecting = false;
        m_kUserAsset = new UserAsset();
        // Seeding the last heartbeat reply with the current tick keeps the heartbeat check below
        // from tripping right after start.
        m_kUserAsset.m_iLastHeartRltBeatTime = TimerManager.Instance.Tick;
        m_kFightRecordCacheDic = new Dictionary<long, ST_FIGHT_RECORD_DETAILED_DATA>();
        EventLib.AddListener<long, ST_FIGHT_RECORD_DETAILED_DATA>(UserManagerEvent.CacheFightRecord, onEventCallBack_CacheFightRecord);
    }
    private void onEventCallBack_CacheFightRecord(long iFightLogicID, ST_FIGHT_RECORD_DETAILED_DATA kRecord)
    {
        // The indexer overwrites an existing record with the same ID rather than throwing.
        m_kFightRecordCacheDic[iFightLogicID] = kRecord;
    }
    public void Update(float unscaledDeltaTime)
    {
        CheckNetWorkSignal(unscaledDeltaTime);
    }

    #region 数据
    /// <summary>
    /// 角色逻辑ID，全局唯一，不可重复
    /// </summary>
    public long RoleLogicID { get => m_kUserAsset.m_iRoleID; }
    public int CharacterID { get => m_kUserAsset.m_kRoleDetailedData.CharacterID; }
    public Config_PlayerCharacter_Object PlayerCharacterObject
    {
        get
        {
            var obj = Config_PlayerCharacter.Instance.Get(CharacterID);
            if (obj == null)
            {
                LoggerLib.Error($"配置缺失 Config_PlayerCharacter{CharacterID}");
                return null;
            }
            return obj;
        }
    }
    /// <summary>
    /// These dereference PlayerCharacterObject directly, so a missing config entry throws here
    /// after the error is logged.
    /// </summary>
    public string TalkBodyIcon { get => PlayerCharacterObject.kTalkBodyIcon; }
    public int EnterDialogue { get => PlayerCharacterObject.iEnterDialogue; }
    public int WinDialogue { get => PlayerCharacterObject.iWinDialogue; }
    public int LoseDialogue { get => PlayerCharacterObject.iLoseDialogue; }
    #endregion

    private void CheckNetWorkSignal( float unscaledDeltaTime)
    {
        if (!m_bNeedReConnect)
        {
            // The field starts as NotReachable, so the first pass only records the current signal;
            // coming back from no network is likewise recorded without a reconnect.
            if (m_kNetWorkSignal == NetworkReachability.NotReachable)
            {
                m_bNeedReConnect = false;
                m_kNetWorkSignal = UtilsLib.GetNetWorkSignal();
            }
            else
            {
                if (m_kNetWorkSignal != UtilsLib.GetNetWorkSignal()) //监听网络变化
                {
                    m_bNeedReConnect = true;
                    LogTipsManager.Instance.Debug("网络波动 重连中....");
                    m_kNetWorkSignal = UtilsLib.GetNetWorkSignal();
                }
            }

            //监听心跳
            if (NetManager.Instance.m_iReqHeartBeatTime - UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime > 2 * NetManager.HeartBeatInterval)
            {
                LogTipsManager.Instance.Debug("未收到心跳 重连中....");
                m_bNeedReConnect = true;
            }
            
        }
        
        // m_bReConnecting keeps at most one delayed attempt pending at a time.
        if (m_bNeedReConnect && !m_bReConnecting)
        {
            m_bReConnecting = true;
            UtilsLib.InvokeDelay(() =>
            {
                // The flag is public and rechecked, since it may be cleared during the wait.
                if (m_bNeedReConnect)
                {
                    // Counts 0 through 10 each retry, so 11 attempts run before the next pass
                    // falls back to login.
                    if (m_iReConnectCount > MaxReConnectCount)
                    {
                        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
                    }
                    else
                    {
                        m_iReConnectCount++;
                        NetManager.Instance.ReConnectGameGateway();
                    }
                }
                m_bReConnecting = false;
            }, new WaitForSeconds(2));
        }
    }
}
