/*
 * Loads JSON config tables from Unity resources on first use and looks their rows up by iID. Each
 * table class passes itself as TTable, which gives it its own static instance and makes its class
 * name the resource name under Config/. The row classes below only declare fields, which
 * Newtonsoft.Json fills from the JSON properties of the same names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Config
{
    /// <summary>
    /// A config table: the rows of Resources/Config/{table}.json, a JSON array of objects with an
    /// iID, kept by iID in file order.
    /// </summary>
    public abstract class ConfigTable<TTable, TObject> where TTable : ConfigTable<TTable, TObject>, new() where TObject : ConfigObject
    {
        /// <summary>
        /// There is one of these per closed generic type, so each table class keeps its own
        /// instance.
        /// </summary>
        private static TTable m_kInstance;

        public static TTable Instance
        {
            get
            {
                // Lazy and unsynchronized: the first access creates and loads the table, and later
                // accesses return it even if loading found no asset.
                if (m_kInstance == null)
                {
                    m_kInstance = new TTable();
                    m_kInstance.Load();
                }
                return m_kInstance;
            }
        }

        public Dictionary<int, TObject> m_kAllObject = new Dictionary<int, TObject>();

        private void Load()
        {
            // For example, Config_Skill loads the resource Config/Config_Skill.
            string kName = typeof(TTable).Name;
            UnityEngine.TextAsset kAsset = UnityEngine.Resources.Load("Config/" + kName) as UnityEngine.TextAsset;
            if (kAsset == null)
            {
                // A missing asset leaves the table empty, so every Get returns null rather than
                // throwing.
                Common.LoggerLib.Error("配置缺失 " + kName);
                return;
            }
            foreach (TObject kObject in JsonConvert.DeserializeObject<List<TObject>>(kAsset.text))
            {
                // Indexer assignment is used, so a repeated iID keeps the last row rather than
                // throwing.
                m_kAllObject[kObject.iID] = kObject;
            }
        }

        public TObject Get(int iID)
        {
            // An unknown id gives default(TObject), which is null.
            m_kAllObject.TryGetValue(iID, out TObject kObject);
            return kObject;
        }
    }

    public class ConfigObject
    {
        /// <summary>
        /// Key of the row in m_kAllObject.
        /// </summary>
        public int iID;
    }
}

public class Config_AssetItem : Config.ConfigTable<Config_AssetItem, Config_AssetItem_Object> { }
/// <summary>
/// Fields absent from a JSON row keep their defaults: 0 for ints, null for strings and lists.
/// </summary>
public class Config_AssetItem_Object : Config.ConfigObject
{
    public string kName;
}

public class Config_Skill : Config.ConfigTable<Config_Skill, Config_Skill_Object> { }
public class Config_Skill_Object : Config.ConfigObject
{
    public int iQuality;
}

public class Config_SkillEffect : Config.ConfigTable<Config_SkillEffect, Config_SkillEffect_Object> { }
public class Config_SkillEffect_Object : Config.ConfigObject
{
    public int iEffectType;
    public int iEffectValue;
    public int iAppendEffectValue;
    public int iProp;
}

public class Config_LotterySkillPool : Config.ConfigTable<Config_LotterySkillPool, Config_LotterySkillPool_Object> { }
public class Config_LotterySkillPool_Object : Config.ConfigObject
{
    /// <summary>
    /// List fields are null, not empty, when a row omits them, so code reading them must check.
    /// </summary>
    public List<int> kCostAsset;
    public List<int> kDiscountRatio;
    public int iDiscountDuring;
    public int iReplaceCount;
    public int iReplaceID;
    public List<int> kSpecialSkillUpProp;
    public int iOrangeSkillProp;
    public int iPurpleSkillProp;
    public int iBlueSkillProp;
    public int iGreenSkillProp;
    public int iWhiteSkillProp;
}

public class Config_SkillGroup : Config.ConfigTable<Config_SkillGroup, Config_SkillGroup_Object> { }
public class Config_SkillGroup_Object : Config.ConfigObject
{
    public List<int> kGroup1;
    public List<int> kGroup2;
    public List<int> kGroup3;
    public List<int> kGroup4;
    public int iProp1;
    public int iProp2;
    public int iProp3;
    public int iProp4;
}

public class Config_FightReward : Config.ConfigTable<Config_FightReward, Config_FightReward_Object> { }
public class Config_FightReward_Object : Config.ConfigObject
{
    public int iExp;
    public int iEloScore;
    public int iRankScore;
    public List<int> kAssetReward;
}

public class Config_ScoreRaceRank : Config.ConfigTable<Config_ScoreRaceRank, Config_ScoreRaceRank_Object> { }
public class Config_ScoreRaceRank_Object : Config.ConfigObject
{
    public int iScore;
    public string kSmallIcon;
    public string kSmallName;
}

public class Config_PlayerCharacter : Config.ConfigTable<Config_PlayerCharacter, Config_PlayerCharacter_Object> { }
public class Config_PlayerCharacter_Object : Config.ConfigObject
{
    public string kModel;
    public string kTalkBodyIcon;
    public int iEnterDialogue;
    public int iWinDialogue;
    public int iLoseDialogue;
}

public class Config_PlayerCharacterAsset_HeadIcon : Config.ConfigTable<Config_PlayerCharacterAsset_HeadIcon, Config_PlayerCharacterAsset_HeadIcon_Object> { }
public class Config_PlayerCharacterAsset_HeadIcon_Object : Config.ConfigObject
{
    public string kAssetName;
}

public class Config_PlayerCharacterAsset_Frame : Config.ConfigTable<Config_PlayerCharacterAsset_Frame, Config_PlayerCharacterAsset_Frame_Object> { }
public class Config_PlayerCharacterAsset_Frame_Object : Config.ConfigObject
{
    public string kAssetName;
}
