/*
 * Holds the game's shared client state in one singleton: config tables read from JSON files, the
 * signed-in player's runtime data, avatar sprites and user settings. On Start it allocates every
 * container and loads the config-version table, then sorts the avatar sprites into one list per
 * face part. The other config tables are filled one at a time through loadGameCfg; each loader
 * reads a named file through FileUtils and parses it with LitJson into a keyed dictionary or list.
 * Update forwards each frame to the network object. ClearData empties player data but keeps
 * config, while OnSubDiscard closes the network, clears both, and leaves the config tables and
 * several data collections null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;


/// <summary>
/// RandHead reads the sprite lists through Singleton&lt;GsGameData&gt;.Instance rather than this,
/// so it only sees sprites if the registered instance is the one whose Start ran LoadHeadImg.
/// </summary>
public class GsGameData : Singleton<GsGameData>
{
    public string apkChannel = "gw";

    public string apkDownLoadUrl = "http://download.example/game/game.apk";

    public sGameProperty GameProperty;

    public sNewMessageFlag NewMessageFlag;

    /// <summary>
    /// Starts at EquipScore, and memberSort below starts at Combat; both are plain settings with no
    /// logic attached in this class.
    /// </summary>
    public GsGameData.EquipSort equipSort = GsGameData.EquipSort.EquipScore;

    public GsGameData.MemberSort memberSort = GsGameData.MemberSort.Combat;

    public bool bgmSwitch = true;

    public bool effetMusicSwitch = true;

    /// <summary>
    /// Created with the object itself; OnInitData neither replaces it nor does any teardown clear
    /// it.
    /// </summary>
    public UserAccount useraccount = new UserAccount();

    /// <summary>
    /// Created in OnInitData and pumped by Update each frame; OnSubDiscard calls OnClose on it but
    /// leaves the field set.
    /// </summary>
    public GsGameNet gamenet;

    public zTermInfo termInfo;

    public int filterType = -1;

    /// <summary>
    /// Every sprite loaded from Design/CreatePlayer, kept after LoadHeadImg has sorted them into
    /// the per-part lists below.
    /// </summary>
    private Sprite[] sps;

    /// <summary>
    /// The per-part lists keep the order in which Resources.LoadAll returned the sprites, and
    /// RandHead stores indexes into them, so reordering the assets changes which sprite a stored
    /// index means.
    /// </summary>
    public List<Sprite> myHairList;

    public List<Sprite> myEyeList;

    public List<Sprite> myEyeBrowList;

    public List<Sprite> myFaceList;

    public List<Sprite> myMouthList;

    public List<Sprite> myNoseList;

    public List<Sprite> myOrnamentList;

    /// <summary>
    /// No initializer, so it starts at Level, the first SkillSort value.
    /// </summary>
    public GsGameData.SkillSort skillSort;

    public GameObject atkObj;

    public GameObject loadingMask;

    /// <summary>
    /// Keyed by each row's string code; filled by LoadErrorCfg from a root-level JSON array.
    /// </summary>
    public Dictionary<string, ErrorInfo> errorCfgMap;

    public string version;

    public bool isCheck;

    /// <summary>
    /// Table name to its ConfigVersion row, filled during OnInitData; names must be unique because
    /// rows are added with Add.
    /// </summary>
    public Dictionary<string, ConfigVersion> configCfgMap;

    public Dictionary<int, zEquipmentCfg> equipCfgMap;

    public Dictionary<int, zProp> propCfgMap;

    public Dictionary<int, zSkill> skillMap;

    public List<zMember> memberList;

    public PlayerHead myHead;

    public List<int[]> atkSetList;

    public Dictionary<int, zEnemyCfg> enemyCfgMap;

    public List<zBarrier> barrierCfgList;

    /// <summary>
    /// Holds the same rows as barrierCfgList, indexed by code; the list keeps file order.
    /// </summary>
    public Dictionary<int, zBarrier> barrierCfgMap;

    public Dictionary<int, zBarrierCfg> barrierGroupCfgMap;

    public Dictionary<int, zSkillCfg> skillCfgMap_1;

    public Dictionary<int, zShopItemCfg> shopItemCfgs;

    public Dictionary<string, zUpgrade> upgradeCfgs;

    public Dictionary<int, zAchievementCfg> achievementCfg;

    public Dictionary<int, zPayItemCfg> payItemCfg;

    public Dictionary<int, zVipConfigCfg> vipConfigCfgs;

    public Dictionary<int, zGuideCfg> guideCfgMap;

    public Dictionary<int, zBuffCfg> buffCfgMap;

    public Dictionary<int, zWuxue> wuxueCfgMap;

    /// <summary>
    /// quality_id to its strengthen limit, filled by LoadStrengthlimit.
    /// </summary>
    public Dictionary<int, int> strengthenlimitMap;

    public List<zStrengthen> strengthenList;

    public Dictionary<int, zExpandCfg> expandCfgMap;

    public Dictionary<int, zPropsynthetic> propsynCfgMap;

    public Dictionary<int, zEquipSynthetic> equisynCfgMap;

    public Dictionary<int, neuForce> forceData;

    public Dictionary<int, zEquipmentDate> equipData;

    public List<zEquipmentDate> equipmentList;

    public Dictionary<int, zSkill> skillData;

    public Dictionary<int, zcSkill> zcSkillData;

    public List<uProp> propList;

    public Dictionary<int, uProp> propData;

    /// <summary>
    /// Ten slots, allocated zeroed in OnInitData; ClearData leaves its contents as they are.
    /// </summary>
    public int[] myFormation;

    public zGamePlayer myPlayer;

    public Dictionary<int, zFriend> friendMap;

    public Dictionary<int, zFriend> applyFriendMap;

    public int sendchivalrousnum;

    public int getchivalrousnum;

    public int maxid;

    public Dictionary<int, zMail> mailData;

    public Dictionary<string, zMilePost> milePostMap;

    public Dictionary<int, int> mileProgress;

    public Dictionary<int, int> MilePostCount;

    public List<string> newMileGroupId;

    public List<string> payItemList;

    public List<string> guideList;

    public Dictionary<int, zMember> memberMap;

    public Dictionary<int, bool> equipCallFlags;

    /// <summary>
    /// ClearData resets this to false along with the player collections.
    /// </summary>
    public bool recvOfflineMember;

    public Dictionary<int, zShopItemCfg> shopItems;

    public int reduceAcer;

    public int reduceSliver;

    public int shopFlash;

    public zVipConfig vipConfig;

    public bool isSuccessSynth;

    public Dictionary<int, zMember> dicmember;

    private static Dictionary<string, int> bq;

    public bool canAddfriend
    {
        get;
        set;
    }

    public GsGameData()
    {
    }

    /// <summary>
    /// The order matters. OnInitData creates the sprite lists that LoadHeadImg appends to, so
    /// swapping the two calls would throw a NullReferenceException on the first matching sprite.
    /// </summary>
    private void Start()
    {
        this.OnInitData();
        this.LoadHeadImg();
    }

    private void Update()
    {
        // The check matters because gamenet exists only after OnInitData.
        if (this.gamenet != null)
        {
            this.gamenet.Update();
        }
    }

    private void LoadHeadImg()
    {
        this.sps = Resources.LoadAll<Sprite>("Design/CreatePlayer");
        Sprite[] array = this.sps;
        for (int i = 0; i < array.Length; i++)
        {
            Sprite sprite = array[i];
            // Only the text before the first '-' picks the part. For example, "hair-3" goes to
            // myHairList, a name with no '-' is matched whole, and names whose prefix is not
            // listed are skipped.
            string[] array2 = sprite.name.Split(new char[]
			{
				'-'
			});
            string text = array2[0];
            string text2 = text;
            switch (text2)
            {
                case "eye":
                    this.myEyeList.Add(sprite);
                    break;
                case "eyebrow":
                    this.myEyeBrowList.Add(sprite);
                    break;
                case "face":
                    this.myFaceList.Add(sprite);
                    break;
                case "hair":
                    this.myHairList.Add(sprite);
                    break;
                case "headOrnaments":
                    this.myOrnamentList.Add(sprite);
                    break;
                case "mouth":
                    this.myMouthList.Add(sprite);
                    break;
                case "nose":
                    this.myNoseList.Add(sprite);
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces every container with a new empty one, so calling this again drops all loaded config
    /// and player data. It then loads only the config-version table; the other config tables stay
    /// empty until loadGameCfg fills them.
    /// </summary>
    public void OnInitData()
    {
        this.GameProperty = new sGameProperty();
        this.NewMessageFlag = new sNewMessageFlag();
        this.myPlayer = new zGamePlayer();
        this.myHead = new PlayerHead();
        this.myHairList = new List<Sprite>();
        this.myEyeList = new List<Sprite>();
        this.myEyeBrowList = new List<Sprite>();
        this.myFaceList = new List<Sprite>();
        this.myMouthList = new List<Sprite>();
        this.myNoseList = new List<Sprite>();
        this.myOrnamentList = new List<Sprite>();
        this.gamenet = new GsGameNet();
        this.configCfgMap = new Dictionary<string, ConfigVersion>();
        this.equipCfgMap = new Dictionary<int, zEquipmentCfg>();
        this.propCfgMap = new Dictionary<int, zProp>();
        this.enemyCfgMap = new Dictionary<int, zEnemyCfg>();
        this.barrierCfgList = new List<zBarrier>();
        this.barrierCfgMap = new Dictionary<int, zBarrier>();
        this.barrierGroupCfgMap = new Dictionary<int, zBarrierCfg>();
        this.skillCfgMap_1 = new Dictionary<int, zSkillCfg>();
        this.shopItemCfgs = new Dictionary<int, zShopItemCfg>();
        this.buffCfgMap = new Dictionary<int, zBuffCfg>();
        this.wuxueCfgMap = new Dictionary<int, zWuxue>();
        this.errorCfgMap = new Dictionary<string, ErrorInfo>();
        this.upgradeCfgs = new Dictionary<string, zUpgrade>();
        this.achievementCfg = new Dictionary<int, zAchievementCfg>();
        this.payItemCfg = new Dictionary<int, zPayItemCfg>();
        this.vipConfigCfgs = new Dictionary<int, zVipConfigCfg>();
        this.guideCfgMap = new Dictionary<int, zGuideCfg>();
        this.equipData = new Dictionary<int, zEquipmentDate>();
        this.equipmentList = new List<zEquipmentDate>();
        this.skillData = new Dictionary<int, zSkill>();
        this.zcSkillData = new Dictionary<int, zcSkill>();
        this.propList = new List<uProp>();
        this.propData = new Dictionary<int, uProp>();
        this.atkSetList = new List<int[]>();
        this.myFormation = new int[10];
        this.forceData = new Dictionary<int, neuForce>();
        this.shopItems = new Dictionary<int, zShopItemCfg>();
        this.vipConfig = new zVipConfig();
        this.termInfo = new zTermInfo();
        this.skillMap = new Dictionary<int, zSkill>();
        this.memberMap = new Dictionary<int, zMember>();
        this.friendMap = new Dictionary<int, zFriend>();
        this.applyFriendMap = new Dictionary<int, zFriend>();
        this.equipCallFlags = new Dictionary<int, bool>();
        this.memberList = new List<zMember>();
        this.dicmember = new Dictionary<int, zMember>();
        this.mailData = new Dictionary<int, zMail>();
        this.milePostMap = new Dictionary<string, zMilePost>();
        this.mileProgress = new Dictionary<int, int>();
        this.MilePostCount = new Dictionary<int, int>();
        this.newMileGroupId = new List<string>();
        this.guideList = new List<string>();
        this.payItemList = new List<string>();
        this.strengthenlimitMap = new Dictionary<int, int>();
        this.strengthenList = new List<zStrengthen>();
        this.expandCfgMap = new Dictionary<int, zExpandCfg>();
        this.propsynCfgMap = new Dictionary<int, zPropsynthetic>();
        this.equisynCfgMap = new Dictionary<int, zEquipSynthetic>();
        this.LoadConfigCfg();
    }

    /// <summary>
    /// Order matters in this teardown. ClearConfig and ClearData call Clear on their collections,
    /// so they must run before the fields below are set to null. memberMap, friendMap, mailData and
    /// the other collections not nulled here stay allocated but empty.
    /// </summary>
    public override void OnSubDiscard()
    {
        Debuger.Log("OnSubDiscard");
        if (this.gamenet != null)
        {
            this.gamenet.OnClose();
        }
        this.ClearConfig();
        this.ClearData();
        if (this.myPlayer != null)
        {
            this.myPlayer = null;
        }
        if (this.vipConfig != null)
        {
            this.vipConfig = null;
        }
        this.myHead = null;
        this.memberList = null;
        this.equipmentList = null;
        this.propList = null;
        this.propData = null;
        this.atkSetList = null;
        this.equipData = null;
        this.skillData = null;
        this.zcSkillData = null;
        this.forceData = null;
        this.shopItems = null;
        this.guideList = null;
        this.payItemList = null;
        this.dicmember=null;
    }

    /// <summary>
    /// Empties and then nulls every config table. After this, any loader, or a second call to
    /// ClearConfig, throws until OnInitData allocates the tables again.
    /// </summary>
    public void ClearConfig()
    {
        this.configCfgMap.Clear();
        this.configCfgMap = null;
        this.equipCfgMap.Clear();
        this.equipCfgMap = null;
        this.propCfgMap.Clear();
        this.propCfgMap = null;
        this.enemyCfgMap.Clear();
        this.enemyCfgMap = null;
        this.barrierCfgList.Clear();
        this.barrierCfgList = null;
        this.barrierCfgMap.Clear();
        this.barrierCfgMap = null;
        this.barrierGroupCfgMap.Clear();
        this.barrierGroupCfgMap = null;
        this.skillCfgMap_1.Clear();
        this.skillCfgMap_1 = null;
        this.shopItemCfgs.Clear();
        this.shopItemCfgs = null;
        this.upgradeCfgs.Clear();
        this.upgradeCfgs = null;
        this.achievementCfg.Clear();
        this.achievementCfg = null;
        this.payItemCfg.Clear();
        this.payItemCfg = null;
        this.vipConfigCfgs.Clear();
        this.vipConfigCfgs = null;
        this.guideCfgMap.Clear();
        this.guideCfgMap = null;
        this.buffCfgMap.Clear();
        this.buffCfgMap = null;
        this.wuxueCfgMap.Clear();
        this.wuxueCfgMap = null;
        this.strengthenlimitMap.Clear();
        this.strengthenlimitMap = null;
        this.strengthenList.Clear();
        this.strengthenList = null;
        this.expandCfgMap.Clear();
        this.expandCfgMap = null;
        this.propsynCfgMap.Clear();
        this.propsynCfgMap = null;
        this.equisynCfgMap.Clear();
        this.equisynCfgMap = null;
        this.errorCfgMap.Clear();
        this.errorCfgMap = null;
    }

    /// <summary>
    /// Empties player-side data but leaves the config tables, the sprite lists and myFormation
    /// untouched.
    /// </summary>
    public void ClearData()
    {
        this.skillMap.Clear();
        // OnDestory runs for each member in memberMap before the map is cleared; memberList and
        // dicmember are only emptied. OnDestory must not change memberMap, because changing a
        // Dictionary while its Values are being enumerated throws.
        foreach (zMember current in this.memberMap.Values)
        {
            current.OnDestory();
        }
        this.memberMap.Clear();
        this.mailData.Clear();
        this.milePostMap.Clear();
        this.mileProgress.Clear();
        this.MilePostCount.Clear();
        this.newMileGroupId.Clear();
        this.guideList.Clear();
        this.payItemList.Clear();
        this.friendMap.Clear();
        this.applyFriendMap.Clear();
        this.equipCallFlags.Clear();
        this.dicmember.Clear();
        this.memberList.Clear();
        this.equipmentList.Clear();
        this.equipData.Clear();
        this.propList.Clear();
        this.propData.Clear();
        this.atkSetList.Clear();
        this.skillData.Clear();
        this.zcSkillData.Clear();
        this.forceData.Clear();
        this.shopItems.Clear();
        this.recvOfflineMember = false;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so with 5 hair sprites the hair
    /// index is 0 to 4, and an empty list gives 0. The slots are fixed as 0 eye, 1 eyebrow, 2 face,
    /// 3 hair, 4 ornament, 5 mouth and 6 nose, which is not the order the indexes are drawn in.
    /// </summary>
    public PlayerHead RandHead()
    {
        int num = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myFaceList.Count);
        int num2 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myHairList.Count);
        int num3 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myEyeList.Count);
        int num4 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myEyeBrowList.Count);
        int num5 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myNoseList.Count);
        int num6 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myMouthList.Count);
        int num7 = UnityEngine.Random.Range(0, Singleton<GsGameData>.Instance.myOrnamentList.Count);
        PlayerHead result = new PlayerHead();
        result.Heads[0] = num3;
        result.Heads[1] = num4;
        result.Heads[2] = num;
        result.Heads[3] = num2;
        result.Heads[4] = num7;
        result.Heads[5] = num6;
        result.Heads[6] = num5;
        return result;
    }

    /// <summary>
    /// Runs one config loader per index. Index 10, and any value outside 0 to 17, matches no case
    /// and does nothing, and LoadPropsynCfg has no index here. Running the same index twice throws
    /// on the first repeated key, because the loaders use Dictionary.Add; LoadStrengthen instead
    /// appends to a list, so its rows are duplicated.
    /// </summary>
    public void loadGameCfg(int index)
    {
        switch (index)
        {
            case 0:
                this.LoadEquipCfg();
                break;

            case 1:
                this.LoadGuideCfg();
                break;

            case 2:
                this.LoadEnemyCfg();
                break;

            case 3:
                this.LoadBarrierCfg();
                break;

            case 4:
                this.LoadBarrierGroupCfg();
                break;

            case 5:
                this.LoadSkillCfg();
                break;

            case 6:
                this.LoadShopItemCfg();
                break;

            case 7:
                this.LoadStrengthen();
                break;

            case 8:
                this.LoadStrengthlimit();
                break;

            case 9:
                this.LoadExpandCfg();
                break;

            case 11:
                this.LoadequipSynthtic();
                break;

            case 12:
                this.LoadErrorCfg();
                break;

            case 13:
                this.LoadUpgradeCfg();
                break;

            case 14:
                this.LoadAchievementCfg();
                break;

            case 15:
                this.LoadPayItemCfg();
                break;

            case 16:
                this.LoadVipConfigCfgs();
                break;

            case 17:
                this.LoadPropCfg();
                break;
        }
    }

    /// <summary>
    /// Matches entries on their id field and takes each matching element out with List.Remove,
    /// which removes the first element equal to it.
    /// </summary>
    public void RemoveEquip(int id)
    {
        for (int i = 0; i < this.equipmentList.Count; i++)
        {
            if (this.equipmentList[i].id == id)
            {
                this.equipmentList.Remove(this.equipmentList[i]);
            }
        }
    }

    /// <summary>
    /// Only reruns LoadConfigCfg, so configCfgMap must be emptied first, or the first table name
    /// already present throws ArgumentException.
    /// </summary>
    public void LoadConfigVersion()
    {
        this.LoadConfigCfg();
    }

    /// <summary>
    /// Expects a root object holding a "configversion" array of rows with string fields table and
    /// value. An empty file leaves the map unchanged, and a non-string table or value makes its
    /// explicit cast throw.
    /// </summary>
    public void LoadConfigCfg()
    {
        string text = FileUtils.Instance.ReadFile("configversion");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["configversion"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                ConfigVersion configVersion = new ConfigVersion
                {
                    table = (string)jsonData2[i]["table"],
                    value = (string)jsonData2[i]["value"]
                };
                this.configCfgMap.Add(configVersion.table, configVersion);
            }
        }
    }

    /// <summary>
    /// Most loaders follow this pattern: read the named file, take data.list, turn each row back
    /// into JSON text with ToJson, map it onto the typed class with JsonMapper, and add it under
    /// one of its fields. A duplicate key throws partway through, leaving the earlier rows loaded.
    /// </summary>
    public void LoadEquipCfg()
    {
        string text = FileUtils.Instance.ReadFile("equipment");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zEquipmentCfg item = JsonMapper.ToObject<zEquipmentCfg>(jsonData2[i].ToJson());
                this.equipCfgMap.Add(item.code, item);
            }
        }
        // This log line runs even when the file was empty and nothing was loaded.
        Debuger.Log("装备加载完毕");
    }

    /// <summary>
    /// Follows the LoadEquipCfg pattern, reading the property file and keying rows by code.
    /// </summary>
    public void LoadPropCfg()
    {
        string text = FileUtils.Instance.ReadFile("property");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zProp item = JsonMapper.ToObject<zProp>(jsonData2[i].ToJson());
                this.propCfgMap.Add(item.code, item);
            }
        }
        Debuger.Log("道具加载完毕");
    }

    /// <summary>
    /// Fields are mapped by hand. code and type must be JSON ints and name must be a string, or the
    /// explicit casts throw.
    /// </summary>
    public void LoadEnemyCfg()
    {
        string text = FileUtils.Instance.ReadFile("enemy");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zEnemyCfg zEnemyCfg = new zEnemyCfg();
                zEnemyCfg.code = (int)jsonData2[i]["code"];
                zEnemyCfg.name = (string)jsonData2[i]["name"];
                zEnemyCfg.type = (int)jsonData2[i]["type"];
                // icon arrives as a string that holds a JSON array and is parsed a second time, so
                // "[3,7]" becomes the int[] {3, 7}.
                zEnemyCfg.icon = JsonMapper.ToObject<int[]>((string)jsonData2[i]["icon"]);
                this.enemyCfgMap.Add(zEnemyCfg.code, zEnemyCfg);
            }
        }
        Debuger.Log("怪物加载完毕");
    }

    /// <summary>
    /// Each row goes into barrierCfgList in file order and into barrierCfgMap by code. A duplicate
    /// code throws after that row has already been appended to the list, so the two collections
    /// then differ by one row.
    /// </summary>
    public void LoadBarrierCfg()
    {
        string text = FileUtils.Instance.ReadFile("barrier");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zBarrier zBarrier = JsonMapper.ToObject<zBarrier>(jsonData2[i].ToJson());
                this.barrierCfgList.Add(zBarrier);
                this.barrierCfgMap.Add(zBarrier.code, zBarrier);
            }
        }
        Debuger.Log("关卡配置");
    }

    /// <summary>
    /// Keyed by groupId, so the file may hold only one row per group.
    /// </summary>
    public void LoadBarrierGroupCfg()
    {
        string text = FileUtils.Instance.ReadFile("barriercfg");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zBarrierCfg zBarrierCfg = JsonMapper.ToObject<zBarrierCfg>(jsonData2[i].ToJson());
                this.barrierGroupCfgMap.Add(zBarrierCfg.groupId, zBarrierCfg);
            }
        }
        Debuger.Log("通关条件");
    }

    /// <summary>
    /// Keyed by each row's id, where most other loaders use code.
    /// </summary>
    public void LoadShopItemCfg()
    {
        string text = FileUtils.Instance.ReadFile("shopitem");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zShopItemCfg item = JsonMapper.ToObject<zShopItemCfg>(jsonData2[i].ToJson());
                this.shopItemCfgs.Add(item.id, item);
            }
        }
        Debuger.Log("商店道具");
    }

    /// <summary>
    /// Fills skillCfgMap_1 keyed by code; skillMap and skillData are separate player collections
    /// that this loader does not touch.
    /// </summary>
    public void LoadSkillCfg()
    {
        string text = FileUtils.Instance.ReadFile("skills");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zSkillCfg zSkillCfg = JsonMapper.ToObject<zSkillCfg>(jsonData2[i].ToJson());
                this.skillCfgMap_1.Add(zSkillCfg.code, zSkillCfg);
            }
        }
        Debuger.Log("系统技能配置");
    }

    /// <summary>
    /// Appends rows in file order with no key, so a repeated call duplicates every row instead of
    /// throwing.
    /// </summary>
    public void LoadStrengthen()
    {
        string text = FileUtils.Instance.ReadFile("strengthen");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zStrengthen item = JsonMapper.ToObject<zStrengthen>(jsonData2[i].ToJson());
                this.strengthenList.Add(item);
            }
        }
        Debuger.Log("强化配置");
    }

    /// <summary>
    /// Unlike the other loaders, the rows sit under a root-level "list" rather than data.list. Only
    /// quality_id and strengthenlimit are kept, as a plain int map, and nothing is logged.
    /// </summary>
    public void LoadStrengthlimit()
    {
        string text = FileUtils.Instance.ReadFile("strengthenlimit");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zStrengthenlimit zStrengthenlimit = JsonMapper.ToObject<zStrengthenlimit>(jsonData2[i].ToJson());
                this.strengthenlimitMap.Add(zStrengthenlimit.quality_id, zStrengthenlimit.strengthenlimit);
            }
        }
    }

    /// <summary>
    /// Builds each recipe by hand. The material rows become strings, while code, silver, ecode,
    /// rate and etype must be JSON ints for their casts to succeed.
    /// </summary>
    public void LoadequipSynthtic()
    {
        string text = FileUtils.Instance.ReadFile("modesynthetic");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                JsonData jsonData3 = jsonData2[i]["list"];
                List<string> list = new List<string>();
                for (int j = 0; j < jsonData3.Count; j++)
                {
                    // Each material is flattened to objid_objtype_num using ToJson; for example
                    // objid 1001, objtype 2 and num 3 give "1001_2_3". A field stored as a JSON
                    // string would keep its quotes in the result. Materials keep their file order.
                    string item = string.Concat(new string[]
					{
						jsonData3[j]["objid"].ToJson(),
						"_",
						jsonData3[j]["objtype"].ToJson(),
						"_",
						jsonData3[j]["num"].ToJson()
					});
                    list.Add(item);
                }
                zEquipSynthetic zEquipSynthetic = new zEquipSynthetic
                {
                    code = (int)jsonData2[i]["code"],
                    silver = (int)jsonData2[i]["silver"],
                    ecode = (int)jsonData2[i]["ecode"],
                    materials = list,
                    rate = (int)jsonData2[i]["rate"],
                    etype = (int)jsonData2[i]["etype"]
                };
                this.equisynCfgMap.Add(zEquipSynthetic.code, zEquipSynthetic);
            }
        }
    }

    /// <summary>
    /// Reads the packextend file and keys rows by their No field.
    /// </summary>
    public void LoadExpandCfg()
    {
        string text = FileUtils.Instance.ReadFile("packextend");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zExpandCfg item = JsonMapper.ToObject<zExpandCfg>(jsonData2[i].ToJson());
                this.expandCfgMap.Add(item.No, item);
            }
        }
    }

    /// <summary>
    /// Keys rows by propertyid; loadGameCfg has no index that calls this loader.
    /// </summary>
    public void LoadPropsynCfg()
    {
        string text = FileUtils.Instance.ReadFile("propsynthetic");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zPropsynthetic item = JsonMapper.ToObject<zPropsynthetic>(jsonData2[i].ToJson());
                this.propsynCfgMap.Add(item.propertyid, item);
            }
        }
    }

    /// <summary>
    /// The key is upgrade_id and life joined by '_', so (1, 23) gives "1_23" and (12, 3) "12_3".
    /// </summary>
    public void LoadUpgradeCfg()
    {
        string text = FileUtils.Instance.ReadFile("upgrade");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zUpgrade item = JsonMapper.ToObject<zUpgrade>(jsonData2[i].ToJson());
                this.upgradeCfgs.Add(item.upgrade_id.ToString() + "_" + item.life.ToString(), item);
            }
        }
    }

    /// <summary>
    /// Keyed by each row's id.
    /// </summary>
    public void LoadAchievementCfg()
    {
        string text = FileUtils.Instance.ReadFile("achievement");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zAchievementCfg item = JsonMapper.ToObject<zAchievementCfg>(jsonData2[i].ToJson());
                this.achievementCfg.Add(item.id, item);
            }
        }
    }

    /// <summary>
    /// Keyed by each row's code.
    /// </summary>
    public void LoadPayItemCfg()
    {
        string text = FileUtils.Instance.ReadFile("payitem");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zPayItemCfg item = JsonMapper.ToObject<zPayItemCfg>(jsonData2[i].ToJson());
                this.payItemCfg.Add(item.code, item);
            }
        }
    }

    /// <summary>
    /// Keyed by viplevel, so the file may hold only one row per VIP level.
    /// </summary>
    public void LoadVipConfigCfgs()
    {
        string text = FileUtils.Instance.ReadFile("vipconfig");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zVipConfigCfg item = JsonMapper.ToObject<zVipConfigCfg>(jsonData2[i].ToJson());
                this.vipConfigCfgs.Add(item.viplevel, item);
            }
        }
    }

    /// <summary>
    /// Keyed by each row's code.
    /// </summary>
    public void LoadGuideCfg()
    {
        string text = FileUtils.Instance.ReadFile("guide");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            JsonData jsonData2 = jsonData["data"]["list"];
            for (int i = 0; i < jsonData2.Count; i++)
            {
                zGuideCfg item = JsonMapper.ToObject<zGuideCfg>(jsonData2[i].ToJson());
                this.guideCfgMap.Add(item.code, item);
            }
        }
    }

    /// <summary>
    /// The error file's root is itself the array, with no data.list wrapper, and rows are keyed by
    /// their string code.
    /// </summary>
    public void LoadErrorCfg()
    {
        string text = FileUtils.Instance.ReadFile("error");
        if (text != string.Empty)
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            for (int i = 0; i < jsonData.Count; i++)
            {
                ErrorInfo item = JsonMapper.ToObject<ErrorInfo>(jsonData[i].ToJson());
                this.errorCfgMap.Add(item.code, item);
            }
        }
    }

    public enum EquipSort
    {
        BodyParts,
        EquipScore
    }

    public enum MemberSort
    {
        Level,
        Combat
    }

    public enum SkillSort
    {
        Level,
        Quality
    }
}
