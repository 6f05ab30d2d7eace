/*
 * Client network layer for the game: Content registers handlers with MsgCenter and opens the
 * socket, and Update pumps MsgCenter.HandleMsgs so those handlers run. Each Send method builds an
 * Assets.BaseRQ with an action name and a JSON body. The three receive dispatchers, OnRecv,
 * OnRecvWar and OnRecvServerMessage, decode a MessageRP and route it by action to its handler.
 * Handlers write results into the Singleton<GsGameData> store, adjust currency counters locally
 * and refresh whichever forms are open in UIManager.UIFormMap. Handlers take request context, such
 * as ids, slots, costs and callbacks, from private fields set by the matching Send method, not
 * from the reply, so a later request that writes the same field changes what an earlier reply's
 * handler uses.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Framework;
using DG.Tweening;
using LitJson;
using MsgPack;
using UNet.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A plain class, not a MonoBehaviour, so Unity does not call Start or Update on it by itself. Its
/// owner must construct it, call InitBottomCanvas and Content, and call Update regularly so queued
/// network events reach the handlers below.
/// </summary>
public class GsGameNet
{
    /// <summary>
    /// Set true by ConnectSuccess and false only by OnClose after a successful Close; ConnectError
    /// and SendError leave it as it was.
    /// </summary>
    public bool isConnect;

    /// <summary>
    /// Re-found with GameObject.Find each time a handler needs the storage panel, so this only
    /// holds the last lookup.
    /// </summary>
    private Transform cangkuPanel;
    /// <summary>
    /// Stays null until InitBottomCanvas runs; onRecvGetReCharge, OnUpEquip and OnRecvLockEquip
    /// pass it to TestShowMessage.
    /// </summary>
    private Transform bottomCanvas;
    private Transform chuangdangPanel;
    /// <summary>
    /// The type string sent by the last sendStudyzcwx; onRecvStudyzcwx uses it to choose which cost
    /// to deduct, "low" or "high".
    /// </summary>
    private string studyType = string.Empty;
    public int messageCode;
    /// <summary>
    /// One completion slot shared by SendConfig, SendSellProp, SendStrengthenEquipment, SendAttack
    /// and SendSynthetic. Each of them overwrites it, so a reply handler invokes whichever callback
    /// was stored most recently, not necessarily the one passed with its own request.
    /// </summary>
    private TweenCallback myComplete;
    private int _updataCount;                   //当前版本需要更新的配置表数量 
    private int _count;                         //检查版本配置表中配置表是否更新
    private bool _isDone;                       //检查版本配置表是否能解析
    /// <summary>
    /// Guide step sent by sendUpdateGuide; onRecvUpdateguide appends it to guideList once the
    /// server answers.
    /// </summary>
    private int _lastGuideCode;
    /// <summary>
    /// Silver cost passed to sendRebuilding; onRecvRebuilding subtracts it from the local silver
    /// total.
    /// </summary>
    private int silver;
    /// <summary>
    /// Chooses what OnRecvGetProp refreshes after rebuilding the prop list: 0 calls PropBoxInit, 1
    /// calls SkillInfoInit, 2 skips the storage panel entirely.
    /// </summary>
    private int proptype;
    /// <summary>
    /// Selects the branch of OnRecvSellProp: 1 applies the item effect described in the reply, 2
    /// credits the silver the reply reports.
    /// </summary>
    private int selltype;
    private int effectType;
    /// <summary>
    /// Quantity sent by SendSellProp; the experience message multiplies the reply's per-item value
    /// by it.
    /// </summary>
    private int danyaouseNum;
    /// <summary>
    /// Number of cards bought by SendBuyExpendCard; the reply handler charges 10 acer for each.
    /// </summary>
    private int buyNum;
    /// <summary>
    /// Last item or member id written by many Send methods (member equipment, player info,
    /// formation, equipment change, study, strengthen). Every handler that reads it sees the most
    /// recent of those writes.
    /// </summary>
    private int id;
    /// <summary>
    /// Slot position from SendFormationUp or SendUpEquip; read back by the formation-up handler and
    /// by OnDownEquip as the equipMap key.
    /// </summary>
    private int _mpos;
    /// <summary>
    /// Equipment-change mode from SendUpEquip; OnRecvEquipChange treats 1 as equipping and 3 as
    /// removing.
    /// </summary>
    private int type;
    /// <summary>
    /// Skill code from SendChangeSkillPos, used to look the skill up again when the reply arrives.
    /// </summary>
    private int _lastSkillCode;
    /// <summary>
    /// Combined skill slot from SendChangeSkillPos: attack slots keep their number, defend slots
    /// are offset by 5.
    /// </summary>
    private int _lastSkillPlace;
    /// <summary>
    /// Raw place from SendChangeSkillPos; 0 means the skill is being taken off.
    /// </summary>
    private int _place;
    private int _isatk;
    /// <summary>
    /// Silver price given to SendStrengthenEquipment; deducted on the reply whether the attempt
    /// succeeded or not.
    /// </summary>
    private int strengthenSilver;
    /// <summary>
    /// Equipment slot used to find the item on the member when it is not in the inventory map.
    /// </summary>
    private int equipPos;
    /// <summary>
    /// Stage code from SendAttack, handed to GsBattle.OnInit together with the battle log.
    /// </summary>
    private int levelCode;
    /// <summary>
    /// Expansion kind sent by SendBuyPanel ("equipment", "skill" or "member"), which picks the
    /// capacity counter to raise.
    /// </summary>
    private string buyname;
    private int buynum;
    /// <summary>
    /// Member id shared by rebuild, sell-prop, equip, quick-equip, strengthen and hide requests;
    /// each handler reads the value of the latest of these sends.
    /// </summary>
    private int memberId;
    /// <summary>
    /// Group id of the last sendMilepost; it is the fallback key when the reply's list is empty.
    /// </summary>
    private int _lastPostGropuId;
    /// <summary>
    /// Group id of the last gift claim; onRecvGetMilepostgift requests that group again to refresh
    /// it.
    /// </summary>
    private int _lastGropuId;
    /// <summary>
    /// Refresh flag from sendGetShopItem; a value of 1 lets onRecvGetShopItem charge 50 acer when a
    /// refresh count is already recorded.
    /// </summary>
    private int flush;
    /// <summary>
    /// Requested friend-request setting; copied into canAddfriend only after the server accepts it.
    /// </summary>
    private bool addFriendConfig;
    private int _auditId;
    /// <summary>
    /// Friend id from the last send or receive of chivalrous points, passed to
    /// FriendsPanel.recvChivalrous.
    /// </summary>
    private int chivalousId;
    /// <summary>
    /// Mail id whose attachment was claimed last, so the mail panel can mark it.
    /// </summary>
    private int _lastMailId;
    /// <summary>
    /// Recruit-list flag; 1 makes RecvGetRecruitList deduct 20 acer for the refresh.
    /// </summary>
    private int flag;

    void Start()
    {

    }
    /// <summary>
    /// GameObject.Find returns null when no active object has this name, so this must run while
    /// bottomCanvas is active or the transform access fails.
    /// </summary>
    public void InitBottomCanvas(){
        bottomCanvas = GameObject.Find("bottomCanvas").transform;
    }

    /// <summary>
    /// Registers every handler before connecting, so the connect result and all later replies have
    /// a receiver when HandleMsgs dispatches them. The three response codes map to the three
    /// dispatchers: MsgRespone to OnRecv, MsgWarRespone to OnRecvWar, MsgServerMessage to
    /// OnRecvServerMessage.
    /// </summary>
    public void Content()
    {
        MsgCenter.RegHandler((short)MsgInfo.ConnectSuccess, ConnectSuccess);
        MsgCenter.RegHandler((short)MsgInfo.ConnectError, ConnectError);
        MsgCenter.RegHandler((short)MsgInfo.SendError, SendError);
        MsgCenter.RegHandler((short)MsgInfo.RevError, RevError);
        MsgCenter.RegHandler((short)MsgInfo.MsgRespone, OnRecv);
        MsgCenter.RegHandler((short)MsgInfo.MsgWarRespone, OnRecvWar);
        MsgCenter.RegHandler((short)MsgInfo.MsgServerMessage, OnRecvServerMessage);
        Debuger.Log("OnContent");
        // The host and port are fixed; SendError reconnects to the same pair.
        UNetClient.Connect("gameserver.example", 6666);
    }

    /// <summary>
    /// On every successful connection, including reconnects started by SendError, the client
    /// re-binds the session with the stored account via SendReLogin.
    /// </summary>
    private void ConnectSuccess(byte[] data)
    {
        Singleton<UIManager>.Instance.ShowMessage("网络连接成功");
        isConnect = true;
        SendReLogin();
        Debuger.Log("连接成功");
    }

    private void ConnectError(byte[] data)
    {
        // Only informs the player; nothing here retries, unlike SendError.
        Singleton<UIManager>.Instance.ShowMessage("网络连接失败,请确认是否连上wifi或打开移动数据开关");

        Debuger.Log("连接失败");
    }

    private void SendError(byte[] data)
    {
        Singleton<UIManager>.Instance.ShowMessage("网络已断开，正在重新连接");
        // Reconnecting leads back to ConnectSuccess, which sends the clientBind request again.
        UNetClient.Connect("gameserver.example", 6666);
        Debuger.Log("发送失败");
    }

    /// <summary>
    /// Receive failures are only logged; the connection is neither closed nor retried here.
    /// </summary>
    private void RevError(byte[] data)
    {
        Debuger.Log("接受失败");
    }

    public void Update()
    {
        // Handlers run only when this is called, so replies wait in MsgCenter until the owner
        // ticks Update.
        MsgCenter.HandleMsgs();
    }

    public void OnClose()
    {
        // Any exception from Close is swallowed; in that case isConnect is not reset because the
        // assignment comes after Close.
        try
        {
            if (UNetClient.Connected)
            {
                UNetClient.Close();
                isConnect = false;
                Debuger.Log("网络断开");
            }
        }
        catch (Exception e)
        {
            
        }
    }

    #region ServerMessage
    /// <summary>
    /// Entry point for messages the server pushes on its own (chat, notices, new mail, payment
    /// notices, login elsewhere), decoded from the same MessageRP envelope as ordinary replies.
    /// </summary>
    public void OnRecvServerMessage(byte[] data)
    {
        Assets.MessageRP rq = Assets.SerializerHelper.Deserialize<Assets.MessageRP>(data);
        Debuger.Log("action:"+rq.action+" msgcode:"+rq.msgcode);
        // Unlike OnRecv, no nonzero code passes through here, so every handler below receives
        // msgcode 0.
        if (rq.msgcode != 0)
        {
            //Start->errorcode log->json data msgcode
            OnRecvError((short)rq.msgcode);
            return;
        }
        //Analyze->json string
        JsonData json = JsonMapper.ToObject(rq.json);
        switch (rq.action)
        {
            case "getmsg":
                OnRecvChatMessage((short)rq.msgcode, json);
                break;
            case "getnotice":
                OnRecvGetServerMessage((short)rq.msgcode, json);
                break;
            case "getmail":
                onRecvMail((short)rq.msgcode, json);
                break;
            case "getpaynotice":
                onRecvGetReCharge((short)rq.msgcode, json);
                break;
            // Acknowledged but deliberately given no action.
            case "noticemsgcode":
                break;
            case "otherload":
                // Only shows the message; the connection is left open.
                Singleton<UIManager>.Instance.ShowMessage("你已在另一个设备上登陆");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Routes a system notice by its place value: 0 posts it into the chat panel only, 1 only
    /// scrolls it as a rolling message runnum times, any other value does both.
    /// </summary>
    public void OnRecvGetServerMessage(short code, JsonData json)
    {
        Debuger.Log("OnRecvGetServerMessage:" + json);
        JsonData notice = json["notice"];
        int runnum = (int)notice["runnum"];
        string content = (string)notice["content"];
        int place = (int)notice["place"] ;
        if (place == 0)
        {
            // The chat line is added only if the chat form is currently open; otherwise the notice
            // is dropped for place 0.
            if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
            {
                GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
                ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
                chatpanel.CreateChatItem("[系统公告]:", content);
            }
        }
        else if (place == 1)
        {
            Singleton<UIManager>.Instance.RollMessage(content,runnum);
        }
        else
        {
            if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
            {
                GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
                ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
                chatpanel.CreateChatItem("[系统公告]:",content);
            }
            Singleton<UIManager>.Instance.RollMessage(content,runnum);
        }
    }

    /// <summary>
    /// Applies a payment notice locally: vip is replaced with the server's level while acer and
    /// tolmoney are incremented. For example, with 100 acer stored and a notice carrying acer 60,
    /// the stored value becomes 160.
    /// </summary>
    public void onRecvGetReCharge(short code,JsonData json)
    {
        Debuger.Log("onRecvGetReCharge:"+json.ToJson());
        Singleton<UIManager>.Instance.TestShowMessage(bottomCanvas,"充值成功");
        // A credit of exactly 888 acer also sets the onetimeticketcode property to 1.
        if ((int)json["acer"] == 888) {
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("onetimeticketcode", 1);
        }
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("vip", (int)json ["vip"]);
        int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", acer + (int)json ["acer"]);
        int tolmoney = Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("tolmoney");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("tolmoney", tolmoney + (int)json ["money"]);
        // The main page is refreshed only if it is open; its vip label gets the raw value from the
        // notice.
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel")) {
            MainPage main = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
            main.updateCharge ();
            main.SetGoldText ();
            main.vipLvText.text = json ["vip"].ToString();
        }
        // Requests the pay item list again so the recharge panel reflects the purchase.
        sendGetpayitem ();
    }

    #endregion
    #region 服务器返回

    /// <summary>
    /// Dispatcher for replies on MsgRespone: decodes the envelope, filters error codes, parses the
    /// JSON body and calls the handler named by the action.
    /// </summary>
    public void OnRecv(byte[] data)
    {
        Assets.MessageRP rq = Assets.SerializerHelper.Deserialize<Assets.MessageRP>(data);
        Debuger.Log("action:"+rq.action+" msgcode:"+rq.msgcode);
        // Codes 10025, 10017 and 10055 are let through because OnRecvStudySkill,
        // OnRecvSyntheticEquip and OnRecvStrengthenEquipment branch on them themselves. Every
        // other nonzero code goes to OnRecvError and the action's handler is not called.
        if (rq.msgcode != 0 && rq.msgcode != 10025 && rq.msgcode != 10017 && rq.msgcode != 10055)
        {
            //Start->errorcode log->json data msgcode
            OnRecvError((short)rq.msgcode);
            return;
        }
        //Analyze->json string
        JsonData json = JsonMapper.ToObject(rq.json);

        // Each case passes the envelope code and parsed body; actions with no case here, such as
        // the clientBind reply, fall to the default and are ignored.
        switch (rq.action)
        {
            case "getversion":
                OnRecvGetClientVersion((short)rq.msgcode, json);
                break;
            case "getconfigversion":
                OnRecvConfigVersion((short)rq.msgcode, json);
                break;
            case "getconfig":
                OnRecvConfig((short)rq.msgcode, json);
                break;
            case "login":
                OnRecvLogin((short)rq.msgcode, json);
                break;
            case "reg":
                OnRecvReg((short)rq.msgcode, json);
                break;
            case "createPlayer":
                onRecvCreatePlayer ((short)rq.msgcode, json);
                break;
			case "getGuideGift":
				onRecvGetGuideGift ((short)rq.msgcode, json);
				break;
            case "newMessage":
				onRecvNewMessage ((short)rq.msgcode, json);
                break;
            case "getAllMember":
                OnRectGetAllMember((short)rq.msgcode, json);
                break;
            case "getOfflineMember":
                OnRecvGetPlayerMember((short)rq.msgcode, json);
                break;
            case "getAllProperty":
                OnRecvGetAllProperty((short)rq.msgcode, json);
                break;
            case "reduceProperty":
                OnRecvSellProp((short)rq.msgcode, json);
                break;


            case "getEquipment":
                OnRecvGetEquipment((short)rq.msgcode, json);
                break;
            case "oneKeyFacelift":
                OnRecvQuickUpEquip((short)rq.msgcode, json);
                break;
            case "getallProplist":
                OnRecvGetProp((short)rq.msgcode, json);
                break;
            case "getMemberEquip":
                OnRecvGetMemberEquip((short)rq.msgcode, json);
                break;
            case "changePos":
                OnRecvFormationChangePos((short)rq.msgcode, json);
                break;
            case "getPlayerInfo":
                OnRecvGetPlayerInfo((short)rq.msgcode, json);
                break;
            case "formationDown":
                OnRecvFormationDown((short)rq.msgcode, json);
                break;
            case "formationUp":
                OnRecvFormationUp((short)rq.msgcode, json);
                break;
            case "equipmentlockOrunlock":
                OnRecvLockEquip((short)rq.msgcode, json);
                break;
            case "changeEquipPos":
                OnRecvEquipChange((short)rq.msgcode, json);
                break;
            case "changeSkillPos":
                OnRecvChangeSkill((short)rq.msgcode, json);
                break;
            case "sellEquipment":
                OnRecvSellEuipment((short)rq.msgcode, json);
                break;
            case "strengthenEquipment":
               OnRecvStrengthenEquipment((short)rq.msgcode, json);
                break;
            case "disassembleEquipment":
               OnRecvResolveEuipment((short)rq.msgcode,json);
                break;

            // Saving the attack settings needs no local update, so the reply is only logged.
            case "saveClintConfig":
			Debuger.Log ("发送成功");
                break;
            case "extendedPackage":
                OnRecvBuyPanel((short)rq.msgcode, json);
                break;
                case "zenSkill":
                OnRecvLearnSkill((short)rq.msgcode, json);
                break;
                case "studySkill":
                OnRecvStudySkill((short)rq.msgcode, json);
                break;
                case "hidePlayerMember":
                OnRecvhideplayerMember((short)rq.msgcode, json);
                break;
                case "synthetic":
                OnRecvSyntheticEquip((short)rq.msgcode, json);
                break;
                case "buyExtendcard":
                RecvGetBuyExpendCard((short)rq.msgcode, json);
                break;
            case "studyzcwx":
                onRecvStudyzcwx((short)rq.msgcode, json);
                break;
            case "myFriendlist":
                onRecvMyFriendlist((short)rq.msgcode, json);
                break;
            case "myFriendlistForwait":
                onRecvMyFriendlistForwait((short)rq.msgcode, json);
                break;
            case "findfriendinfo":
                onRecvFindFriendInfo((short)rq.msgcode, json);
                break;
            case "addfriend":
                onRecvAddfriend((short)rq.msgcode, json);
                break;
            case "auditfriend":
                onRecvAuditfriend((short)rq.msgcode, json);
                break;
            case "delfriend":
                onRecvDelfriend((short)rq.msgcode, json);
                break;
            case "sendChivalrous":
                onRecvSendChivalrous((short)rq.msgcode, json);
                break;
            case "receiveChivalrous":
                onRecvReceiveChivalrous((short)rq.msgcode, json);
                break;
            case "setaddfriendconf":
                onRecvSetAddFriendConf((short)rq.msgcode, json);
                break;
            case "reincarnation":
                onRecvReincarnation((short)rq.msgcode, json);
                break;
            case "rebuiding":
                onRecvRebuilding((short)rq.msgcode, json);
                break;
            case "reallocation":
                onRecvRebuildLianti((short)rq.msgcode, json);
                break;
            case "getshopitem":
                onRecvGetShopItem((short)rq.msgcode, json);
                break;
            case "buyshopitem":
                onRecvBuyShopItem((short)rq.msgcode, json);
                break;
            case "maillist":
                onRecvMailList((short)rq.msgcode, json);
                break;
            case "getMailAttach":
                onRecvGetMailAttach((short)rq.msgcode, json);
                break;
            case "readMail":
                onRecvReadMail((short)rq.msgcode, json);
                break;
            case "sendMail":
                onRecvSendMail((short)rq.msgcode, json);
                break;
            case "delMail":
                onRecvDelMail((short)rq.msgcode, json);
                break;
            case "milepost":
                onRecvMielpost((short)rq.msgcode, json);
                break;
            case "getMilepostgift":
                onRecvGetMilepostgift((short)rq.msgcode, json);
                break;
            case "updateguide":
                onRecvUpdateguide((short)rq.msgcode, json);
                break;
            case "getpayitem":
                onRecvGetPayItem((short)rq.msgcode, json);
                break;
            case "createPayorder":
                break;
            case "exchange":
			OnRecvCDkey((short)rq.msgcode,json);
    		break;
            case "getRecruitList":
                RecvGetRecruitList((short)rq.msgcode,json);
                break;
            case "recruit":
                RecvRecruitMember((short)rq.msgcode,json);
                break;
            case "activitylist":
                RecvGetActivityList((short)rq.msgcode,json);
                break;
            case "activity":
                RecvGetActivity((short)rq.msgcode,json);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Dispatcher for replies on MsgWarRespone (fights, profit, duels); same envelope handling as
    /// OnRecv.
    /// </summary>
    public void OnRecvWar(byte[] data)
    {
        Assets.MessageRP rq = Assets.SerializerHelper.Deserialize<Assets.MessageRP>(data);
        Debuger.Log("action:"+rq.action+" msgcode:"+rq.msgcode);
        // 10082 is let through because OnRecvAttact reports it itself and also plays a failure
        // sound.
        if (rq.msgcode != 0 && rq.msgcode != 10082)
        {
            //Start->errorcode log->json data msgcode
            OnRecvError((short)rq.msgcode);
            return;
        }
        //Analyze->json string
        JsonData json = JsonMapper.ToObject(rq.json);

        switch (rq.action)
        {
            //For Action
            case "quickfight":
                OnRecvGetquickAttack((short)rq.msgcode, json);
                break;
			case "getprofit":
				OnRecvGetProfit ((short)rq.msgcode, json);
				break;
			case "getWarLog":
                OnRecvAttact((short)rq.msgcode,json);
                break;
            case "getPklist":
                RecvGetPKList((short)rq.msgcode, json);
                break;
            case "pk":
                RecvGetPKWar((short)rq.msgcode, json);
                break;
            case "getpkhistory":
                RecvGetPKHistory((short)rq.msgcode, json);
                break;
            case "pkPlayback":
                RecvGetPkWarByID((short)rq.msgcode, json);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Common error path: stops the loading indicator so it does not stay up after a failed
    /// request, then shows a message for the code.
    /// </summary>
    public void OnRecvError(short code)
    {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log("error:" + code);
        string key = code.ToString();
        string msg ="未知错误:"+key;
        // errorCfgMap is keyed by the decimal text of the code, e.g. 10055 looks up "10055"; an
        // unknown code falls back to the default text with the code appended.
        if (Singleton<GsGameData>.Instance.errorCfgMap.ContainsKey(key))
        {
            msg = Singleton<GsGameData>.Instance.errorCfgMap[key].msg;
        }
        Singleton<UIManager>.Instance.ShowMessage(msg);
       
    }
    #endregion

    #region config
    /// <summary>
    /// Starts the config update: both counters are reset before the request so OnRecvConfig counts
    /// only this round's downloads.
    /// </summary>
    public void SendConfigVersion()
    {
        _updataCount = 0;
        _count = 0;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getconfigversion";
        rq._code = (ushort)MsgInfo.MsgIng;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("SendConfigVersion");
    }

    /// <summary>
    /// Compares each server table version with the locally loaded configCfgMap and requests every
    /// table whose version string differs.
    /// </summary>
    public void OnRecvConfigVersion(short code, JsonData json)
    {
        Debuger.Log("OnRecvConfigVersion：" + json.ToJson());
        string tableName = string.Empty;
        string value = string.Empty;
        JsonData versOjson = json["configversion"];
        for (int i = 0; i < versOjson.Count; i++)
        {
            tableName = (string)versOjson[i]["table"];
            value = (string)versOjson[i]["value"];
            // Tables the client does not already know are skipped, so only known, changed tables
            // are downloaded.
            if (Singleton<GsGameData>.Instance.configCfgMap.ContainsKey(tableName) && !Singleton<GsGameData>.Instance.configCfgMap[tableName].value.Equals(value))
            {
                _count++;
                // Every outdated table uses onLoadCfg as completion; OnRecvConfig calls it once
                // all of them have arrived.
                SendConfig(tableName, onLoadCfg);
            }
            // Marks that the version list has been walked, so OnRecvConfig will not fire the
            // completion while _isDone is still false.
            _isDone = true;
        }
        // With no outdated tables the load proceeds at once and nothing is written.
        if (_count == 0)
        {
            onLoadCfg();
        }
        //保存到本地
        else
        {
            // The new version list is saved only when downloads are pending. Example: three tables
            // listed, two outdated, so _count is 2, two getconfig requests go out and this file is
            // written; the second OnRecvConfig reply then triggers onLoadCfg.
            MySingleton<FileUtils>.Instance.WriteFile("configversion.txt", json.ToJson());
        }
    }
    /// <summary>
    /// Hands control back to the GsLogo component on the Main Camera, which loads the config files.
    /// </summary>
    public void onLoadCfg()
    {
        Debuger.Log("开始加载");
        GameObject.Find("Main Camera").GetComponent<GsLogo>().startLoadCfg();
    }
    /// <summary>
    /// Requests one config table by name and stores the completion in the shared myComplete slot.
    /// </summary>
    public void SendConfig(string name, TweenCallback myComplete)
    {
        this.myComplete = myComplete;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getconfig";
        rq._code = (ushort)MsgInfo.MsgIng;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        
        JsonData json = new JsonData();
        json["table"] = name;
        rq.json = json.ToJson();

        rq.Send();
        Debuger.Log("SendConfig");
    }

    /// <summary>
    /// Saves the table as "&lt;table&gt;.txt" and counts it; when the count equals the number
    /// requested in OnRecvConfigVersion, the stored completion is invoked.
    /// </summary>
    public void OnRecvConfig(short code, JsonData json)
    {
        Debuger.Log("OnRecvConfig:" + json.ToJson());
        string tableName = (string)json["table"];
        MySingleton<FileUtils>.Instance.WriteFile(tableName+".txt", json.ToJson());
        _updataCount++;
        // Example: _count 2; the first reply makes _updataCount 1 and nothing happens, the second
        // makes it 2 and myComplete runs.
        if (_updataCount == _count && _isDone)
        {
            myComplete();
        }
    }
    /// <summary>
    /// First step of start-up: asks for the current client version for this build's channel key.
    /// </summary>
    public void SendGetClientVersion()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getversion";
        rq._code = (ushort)MsgInfo.MsgIng;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["gamekey"] = Singleton<GsGameData>.Instance.apkChannel;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendGetClientVertion");
    }

    /// <summary>
    /// Stores the server version and marks the check done; a matching build continues with the
    /// config update, a different one hands the download URL to the Android activity.
    /// </summary>
    public void OnRecvGetClientVersion(short code, JsonData json)
    {
        Debuger.Log("OnRecvConfig:" + json.ToJson());
        string version = (string)json["version"];
        Singleton<GsGameData>.Instance.version = version;
        Singleton<GsGameData>.Instance.isCheck = true;
        // An exact string comparison, so any difference in text, even formatting only, counts as a
        // different version.
        if (Application.version == Singleton<GsGameData>.Instance.version) //版本相同
        {
            SendConfigVersion();
        }
        else
        {//版本不同
            // Uses the Android JNI bridge: reads UnityPlayer.currentActivity and calls its
            // "download" method with apkDownLoadUrl; the using blocks release both Java
            // references.
            using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("download", Singleton<GsGameData>.Instance.apkDownLoadUrl);
                }
            }
        }
    }

    #endregion


    #region 账户相关
    /// <summary>
    /// Registration request sent on the login channel; device defaults to an empty string.
    /// </summary>
    public void sendReg(string username, string pw, string device = "")
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "reg";
        rq._code = (ushort)MsgInfo.MsgLogin;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;

        JsonData json = new JsonData();
        json["username"] = username;
        json["password"] = pw;
        json["Device"] = device;
        rq.json = json.ToJson();

        rq.Send();
        Debuger.Log("reg");
    }

    /// <summary>
    /// Any reply that passes the OnRecv code filter moves straight to the create-player scene; the
    /// body is only logged.
    /// </summary>
    public void OnRecvReg(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvReg "+json.ToJson());
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsCreatePlayer,false,true);
    }
    /// <summary>
    /// The JSON string is sent as given, so the caller builds the whole body.
    /// </summary>
    public void SendCreatePlayer(string json)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "createPlayer";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.json = json;
        rq.Send();
        Debuger.Log("SendCreatePlayer " + json);
    }
    /// <summary>
    /// Forwards the result to the GsCreatePlayer component on the object named "GameObject", if it
    /// has one.
    /// </summary>
    public void onRecvCreatePlayer(short code, JsonData json)
    {
        Debuger.Log("onRecvCreatePlayer " + json.ToJson());
        GsCreatePlayer GsCreatePlayer = GameObject.Find("GameObject").GetComponent<GsCreatePlayer>();
        if (GsCreatePlayer!=null)
        {
            GsCreatePlayer.onRecvCreatPlayer();
        }
    }

    /// <summary>
    /// Login request carrying the channel key, user name, optional sign and the device's unique
    /// identifier.
    /// </summary>
    public void SendLogin(string username, string sign = "")
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "login";
        rq._code = (ushort)MsgInfo.MsgLogin;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["come"] = Singleton<GsGameData>.Instance.apkChannel;
        json["username"] = username;
        json["sign"] = sign;
        json["Device"] = SystemInfo.deviceUniqueIdentifier;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("Login");
    }


    /// <summary>
    /// Loads the completed guide steps and acer, then either fetches the full player state or sends
    /// a player without a character to the create-player scene.
    /// </summary>
    public void OnRecvLogin(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvLogin " + json.ToJson());
        // An empty guidelist leaves guideList as it was; otherwise "1,3,7" becomes the entries
        // "1", "3" and "7".
        if(json["guidelist"].ToString() != string.Empty){
            Singleton<GsGameData>.Instance.guideList = json["guidelist"].ToString().Split(',').ToList<string>();
        }
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer", (int)json["acer"]);
        int createPlayer = (int)json["createPlayer"];
        // createPlayer 1 continues into SendGetAllProperty, whose handler switches to the main
        // game scene.
        if (createPlayer == 1) //1有角色 0没有
        {
            SendGetAllProperty();
        }
        else
        {
            Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsCreatePlayer, false, true);
        }
    }
    /// <summary>
    /// Rebinds the connection to the account stored in GsGameData.useraccount, using the clientBind
    /// action on the login channel.
    /// </summary>
    public void SendReLogin()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "clientBind";
        rq._code = (ushort)MsgInfo.MsgLogin;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["username"] = Singleton<GsGameData>.Instance.useraccount.userName;
        json["sign"] = Singleton<GsGameData>.Instance.useraccount.secretUserName;
        json["come"] = Singleton<GsGameData>.Instance.apkChannel;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("Login");
    }

	/// <summary>
	/// residentid is included only when it is nonzero, so the default call sends just the code.
	/// </summary>
	public void sendGetGuideGift(int code,int residentid=0)
	{
		Assets.BaseRQ rq = new Assets.BaseRQ();
		rq.action = "getGuideGift";
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData();
        if (residentid != 0) json["residentid"] = residentid;
        json["code"] = code;
		rq.json = json.ToJson();
		rq.Send();
		Debuger.Log("sendGetGuideGift code:" + code);
	}

	/// <summary>
	/// Only a reply that lists props triggers a prop reload, with type 2 so no storage panel
	/// refresh runs.
	/// </summary>
	public void onRecvGetGuideGift(short code,JsonData json) 
	{
		Debuger.Log ("onRecvGetGuildGift " + json.ToJson ());
		if (json.Contains ("plist")) {
			SendGetProp (2);
		}
	}


    /// <summary>
    /// Request for an initial gift of the given type; its reply handler reloads the full player
    /// state.
    /// </summary>
    public void sendGetInitGift(int type)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getInitGift";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["type"] = type;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("sendGetInitGift type:" + type);
    }
    
    public void onRecvGetInitGift(short code, JsonData json)
    {
        Debuger.Log("onRecvGetInitGift " + json.ToJson());
        SendGetAllProperty();
    }

    /// <summary>
    /// Stores the code before sending because the reply does not carry it back.
    /// </summary>
    public void sendUpdateGuide(int code)
    {
        _lastGuideCode = code;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "updateguide";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["code"] = code;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("sendUpdateGuide " + json.ToJson());
    }

    /// <summary>
    /// Marks the guide step as done only after the server confirms, using the code of the latest
    /// sendUpdateGuide.
    /// </summary>
    public void onRecvUpdateguide(short code, JsonData json )
    {
        Singleton<GsGameData>.Instance.guideList.Add(_lastGuideCode.ToString());
        Debuger.Log("onRecvUpdateguide " + json.ToJson());
    }

	/// <summary>
	/// Redeems a gift code; the code text is sent under the "code" key.
	/// </summary>
	public void SendCDkey (string str)
	{
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq.action = "exchange";
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["code"] = str;
		rq.json = json.ToJson ();
		rq.Send ();
	}
	public void OnRecvCDkey (short code, JsonData json)
	{
		Singleton<UIManager>.Instance.ShowMessage ("注意查收邮件");
	}
	#endregion

	#region 客户端相关

	/// <summary>
	/// Requests the new-content flags; several friend handlers call it again to refresh the badges.
	/// </summary>
	public void sendNewMessage()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "newMessage";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("sendNewMessage ");
    }

	/// <summary>
	/// Copies the three flags into NewMessageFlag and refreshes the main page badges if the page is
	/// open.
	/// </summary>
	public void onRecvNewMessage(short code,JsonData json)
	{
        if(json!=null){
            Singleton<GsGameData>.Instance.NewMessageFlag.SetIntValue("hasChivalrous", (int)json["hasChivalrous"]);
            Singleton<GsGameData>.Instance.NewMessageFlag.SetIntValue("friendforwait", (int)json["friendforwait"]);
            Singleton<GsGameData>.Instance.NewMessageFlag.SetIntValue("hasmilepost", (int)json["hasmilepost"]);
        }
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
        {
            MainPage main = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
            main.updateNewMessageFlag();
        }
		Debuger.Log ("onRecvNewMessage " + json.ToJson ());
	}
    #endregion

    #region 会员相关
    /// <summary>
    /// memberid and the silver price are stored because the reply carries neither; the loading
    /// indicator is shown here and cleared in onRecvRebuilding.
    /// </summary>
    public void sendRebuilding(int memberid,int silver = 0)
    {
        memberId = memberid;
        this.silver = silver;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "rebuiding";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["playerid"] = memberid;
        rq.json = json.ToJson();
        Singleton<UIManager>.Instance.startLoading();
        rq.Send();
        Debuger.Log("send rebuilding");
    }

    /// <summary>
    /// Updates the stored member's reincarnation and point values from the reply, refreshes the
    /// panel and subtracts the stored price.
    /// </summary>
    public void onRecvRebuilding(short code,JsonData json)
    {
        Debuger.Log ("onRecvRebuilding " + json.ToJson ());
        Singleton<UIManager>.Instance.endLoading();
        zMember member = Singleton<GsGameData>.Instance.memberMap[memberId];
        member.reincarnation = (int)json["reincarnation"];
        // Points are copied by index, so the member's lianti_points must have room for every value
        // the reply sends.
        for (int i = 0; i < json ["points"].Count; i++) {
            member.lianti_points[i] = (int)json ["points"] [i];
        }
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey ("lianti_panel")) {
			GameObject lianti_panel = Singleton<UIManager>.Instance.UIFormMap ["lianti_panel"];
			Lianti lianti = lianti_panel.GetComponent<Lianti> ();
			lianti.ShowLianTiInfo (memberId);
		}
        // Example: 10000 silver stored and sendRebuilding given 2000, so 8000 remains.
        int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver - this.silver);
    }

    /// <summary>
    /// Reallocation request for one member; the id is kept for the reply.
    /// </summary>
    public void sendRebuildLianti(int memberid)
    {
        memberId = memberid;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "reallocation";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["playerid"] = memberid;
        rq.json = json.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
    }

    /// <summary>
    /// Same point update as onRecvRebuilding, but the cost is a fixed 50 acer rather than a stored
    /// price.
    /// </summary>
    public void onRecvRebuildLianti(short code, JsonData json)
    {
        Debuger.Log("lianti:"+json.ToJson());
        Singleton<UIManager>.Instance.endLoading();
        zMember member = Singleton<GsGameData>.Instance.memberMap[memberId];
        for (int i = 0; i < json["points"].Count; i++) {
            member.lianti_points[i] = (int)json["points"][i];
        }
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey ("lianti_panel")) {
            GameObject lianti_panel = Singleton<UIManager>.Instance.UIFormMap ["lianti_panel"];
			Lianti lianti = lianti_panel.GetComponent<Lianti> ();
			lianti.ShowLianTiInfo (memberId);
		}
		int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
		Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer",acer-50 );
    }

    /// <summary>
    /// Request with no body; the reply sends the player back to character creation.
    /// </summary>
    public void sendReincarnation()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "reincarnation";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("send reincarnation");
    }

    /// <summary>
    /// Closes every form and clears recvOfflineMember before switching to the create-player scene.
    /// </summary>
    public void onRecvReincarnation(short code,JsonData json)
    {
        Debuger.Log ("onRecvReincarnation " + json.ToJson ());
        Singleton<UIManager>.Instance.CloseAllForm ();
        Singleton<GsGameData>.Instance.recvOfflineMember = false;
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsCreatePlayer, false, true);

    }

    //################player as member########

    public void SendGetAllProperty()
    {
        // Requests the whole account state; OnRecvGetAllProperty stores it and starts the
        // remaining reloads.
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getAllProperty";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("getAllProperty");
    }
    
    /// <summary>
    /// Loads the account fields into GameProperty, then requests members, equipment, shop items and
    /// props and switches to the main game scene.
    /// </summary>
    public void OnRecvGetAllProperty(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvGetAllProperty:" + json.ToJson());
        JsonData user = json["user"];
        int termforce = (int)user["termforce"];
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("onetimeticketcode", (int)user["onetimeticketcode"]);
        if (json!=null)
        {
            // Each field is stored under its own key; "force" takes the user's termforce and
            // "cangetprofit" comes from the top level of the reply, not from user.
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer", (int)user["acer"]);
            Singleton<GsGameData>.Instance.GameProperty.SetStringValue("nickname", (string)user["nickname"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("uid",(int)user["uid"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("playerid",(int)user["playerid"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver",(int)user["silver"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("force",(int)user["termforce"]);
		    Singleton<GsGameData>.Instance.GameProperty.SetIntValue("maxwarcode",(int)user["maxwarcode"]);
		    Singleton<GsGameData>.Instance.GameProperty.SetIntValue("lastwarcode",(int)user["lastwarcode"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("quickfightnum",(int)user["quickfightnum"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type1num",(int)user["stat"]["type1num"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type2num",(int)user["stat"]["type2num"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type3num",(int)user["stat"]["type3num"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("statgroupid",(int)user["stat"]["groupid"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("cangetprofit",(int)json["cangetprofit"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("pass_num",(int)user["pass_num"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("equipmentNum",(int)user["equipmentNum"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("playerNum",(int)user["playerNum"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("wxNum",(int)user["wxNum"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("tolacer",(int)user["tolacer"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("tolsilver",(int)user["tolsilver"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("vip",(int)user["vip"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("chivalrous",(int)user["chivalrous"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("tolmoney",(int)user["tolmoney"]);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("prestige",(int)user["prestige"]);
            // Head values are copied by index into myHead.Heads, which must be at least as long as
            // diyface.
            for (int i = 0; i < user["diyface"].Count; i++)
            {
                Singleton<GsGameData>.Instance.myHead.Heads[i] = (int)user["diyface"][i];
            }
            JsonData user_config = user["config"];
            // Each config row is appended to atkSetList as an int array; an empty row becomes an
            // empty array.
            for (int i = 0; i < user_config.Count; i++)
            {
                int[] temp = new int[user_config[i].Count];
                for (int j = 0; j < user_config[i].Count; j++)
                {
                    temp[j] = (int)user_config[i][j];
                }
                Singleton<GsGameData>.Instance.atkSetList.Add(temp);
            }
            // Empty rows 0 and 1 default to six ones and row 2 to five ones; indices 0 to 2 must
            // exist, so the reply has to supply at least three rows.
            if (Singleton<GsGameData>.Instance.atkSetList[0].Length == 0)
            {
                Singleton<GsGameData>.Instance.atkSetList[0] = new int[6] { 1, 1, 1, 1, 1, 1 };
            }
            if (Singleton<GsGameData>.Instance.atkSetList[1].Length == 0)
            {
                Singleton<GsGameData>.Instance.atkSetList[1] = new int[6] { 1, 1, 1, 1, 1, 1 };
            }
            if (Singleton<GsGameData>.Instance.atkSetList[2].Length == 0)
            {
                Singleton<GsGameData>.Instance.atkSetList[2] = new int[5] { 1, 1, 1, 1, 1 };
            }
            
            // Formation values are copied by index into myFormation.
            JsonData formation = user["formation"];
            for (int i = 0; i < formation.Count; i++)
            {
                Singleton<GsGameData>.Instance.myFormation[i] = (int)formation[i];
            }

        }
        //获取角色 
        //获取阵型
        SendAllGetMember();
        //获取装备
        SendGetEquipment();
        // Part of a batch of reload requests; their replies are handled later and independently,
        // while the scene switch below happens immediately.
        sendGetShopItem ();
        //获取道具
        SendGetProp(2);
        // Closing all forms before the scene change discards any form left from the login screens.
        Singleton<UIManager>.Instance.CloseAllForm();
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsMainGame, false, true);

    }

    /// <summary>
    /// uid 0 requests the player's own members with no body; a nonzero uid asks for another
    /// player's members and shows the loading indicator.
    /// </summary>
    public void SendAllGetMember(int uid = 0)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getAllMember";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        if (uid != 0)
        {
            JsonData json = new JsonData();
            json["uid"] = uid;
            rq.json = json.ToJson();
            Singleton<UIManager>.Instance.startLoading();
        }
        rq.Send();
        Debuger.Log("SendAllGetMember uid:" + uid);
    }

    /// <summary>
    /// Splits on the reply's uid: a nonzero uid fills dicmember for the friends view, while 0 or no
    /// uid rebuilds the player's own member and skill stores.
    /// </summary>
    public void OnRectGetAllMember(short code, JsonData json = null)
    {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log("OnRectGetAllMember :" + json.ToJson());
        JsonData mList = json["mlist"];
        int uid = 0;
        if(json.Contains("uid")){
            uid  = (int)json["uid"];
        }
        // Another player's members are built with initMember so their skills and equipment come
        // along, and the list is handed to FriendsPanel.
        if (uid !=0)    //其他玩家
        {   
            List<zMember> memberList = new List<zMember>();
            Singleton<GsGameData>.Instance.dicmember.Clear();
            for (int m = 0; m < mList.Count; m++)
            {
                zMember member = initMember(mList[m]);
                memberList.Add(member);
                Singleton<GsGameData>.Instance.dicmember.Add(member.id, member);
            }
            GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
            if (findFriendPanel != null)
            {
                FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
                findFriend.showFriendInfo(uid, memberList);
            }
            
        }
        else //玩家自己  
        {    
            // The player's own stores are emptied first so members or skills that disappeared on
            // the server do not linger.
            Singleton<GsGameData>.Instance.memberMap.Clear();
            Singleton<GsGameData>.Instance.memberList.Clear();
            Singleton<GsGameData>.Instance.zcSkillData.Clear();
            Singleton<GsGameData>.Instance.skillData.Clear();
            for (int m = 0; m < mList.Count; m++)
            {
                int memberId  = (int)mList[m]["id"];
                zMember member = new zMember()
                {
                    id = memberId,
                    nickname = (string)mList[m]["nickname"],
                    place = (int)mList[m]["place"],
                    dodge = (int)mList[m]["dodge"],
                    attack_rate = (int)mList[m]["attack_skill_rate"],
                    mp = (int)mList[m]["mp"],
                    defend_rate = (int)mList[m]["defend_skill_rate"],
                    level = (int)mList[m]["level"],
                    hp  = (int)mList[m]["hp"],
                    shenfa_points = (int)mList[m]["shenfa_points"],
                    critchance = (int)mList[m]["critchance"],
                    max_attack = (int)mList[m]["max_attack"],
                    speed = (int)mList[m]["speed"],
                    lidao_points = (int)mList[m]["lidao_points"],
                    hit  = (int)mList[m]["hit"],
                    min_attack = (int)mList[m]["min_attack"],
                    exert = (int)mList[m]["exert"],
                    crit = (int)mList[m]["crit"],
                    combat = (int)mList[m]["force"],
                    gengu_points = (int)mList[m]["gengu_points"],
                    defense = (int)mList[m]["defense"],
                    unload = (int)mList[m]["unload"],
                    neigong_points = (int)mList[m]["neigong_points"],
                    reincarnation = (int)mList[m]["reincarnation"],
                    life = (int)mList[m]["life"],
                    userdanyaonum = (int)mList[m]["userdanyaonum"],
                    exp = (int)mList[m]["exp"],
                    levelexp = (int)mList[m]["levelexp"]
                };
                for (int i = 0; i < mList[m]["diyface"].Count; i++)
                {
                    member.mHead.Heads[i]=(int)mList[m]["diyface"][i];
                }
                for (int i = 0; i < mList[m]["points"].Count; i++)
                {
                    member.lianti_points[i] = (int)mList[m]["points"][i];
                }
                // Skills are loaded only for the member whose id matches the stored playerid, the
                // player's own character.
                if(uid == 0 && memberId == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid")){
                    for (int n = 0; n < mList[m]["slist"].Count; n++)
                    {
                        zSkill skill = LitJson.JsonMapper.ToObject<zSkill>(mList[m]["slist"][n].ToJson());
                        // A skill counts as used when it sits in any attack or defend place.
                        if (skill.attack_place == 0 && skill.defend_place == 0)
                            skill.used = false;
                        else
                            skill.used = true;
						skill.skilltype = 1;
						Debuger.Log(skill.code);
						// skillCfgMap_1 must contain every skill code the server sends, since
						// quality and weapon type come from it.
						skill.quality = Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code].quality_id;
						skill.weapontype= Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code].weapontype;
                        Singleton<GsGameData>.Instance.skillData.Add(skill.code,skill);
                    }
                }
                
                Singleton<GsGameData>.Instance.memberMap.Add(member.id,member);
                Singleton<GsGameData>.Instance.memberList.Add(member);
            }
        }
    }

    /// <summary>
    /// Builds a member from one JSON entry, including skills in skillMap and equipment in equipMap
    /// when the entry carries them.
    /// </summary>
    public zMember initMember(JsonData myjson)
    {
        zMember member = new zMember()
        {
            id = (int)myjson["id"],
            nickname = (string)myjson["nickname"],
            place = (int)myjson["place"],
            dodge = (int)myjson["dodge"],
            attack_rate = (int)myjson["attack_skill_rate"],
            mp = (int)myjson["mp"],
            defend_rate = (int)myjson["defend_skill_rate"],
            level = (int)myjson["level"],
            hp  = (int)myjson["hp"],
            shenfa_points = (int)myjson["shenfa_points"],
            critchance = (int)myjson["critchance"],
            max_attack = (int)myjson["max_attack"],
            speed = (int)myjson["speed"],
            lidao_points = (int)myjson["lidao_points"],
            hit  = (int)myjson["hit"],
            min_attack = (int)myjson["min_attack"],
            exert = (int)myjson["exert"],
            crit = (int)myjson["crit"],
            combat = (int)myjson["force"],
            gengu_points = (int)myjson["gengu_points"],
            defense = (int)myjson["defense"],
            unload = (int)myjson["unload"],
            neigong_points = (int)myjson["neigong_points"],
            reincarnation = (int)myjson["reincarnation"]
        };
        
        for (int i = 0; i < myjson["diyface"].Count; i++)
        {
            member.mHead.Heads[i]=(int)myjson["diyface"][i];
        }
        for (int i = 0; i < myjson["points"].Count; i++)
        {
            member.lianti_points[i] = (int)myjson["points"][i];
        }
        
        // Self-created skills are read before learned ones, so when both claim the same slot the
        // self-created skill keeps it.
        if (myjson.Contains("zcslist"))
        {
            JsonData zslist = myjson["zcslist"];
            
            for (int n = 0; n < zslist.Count; n++)
            {
                
                JsonData myzskill = zslist[n];
                zcSkill myskill = new zcSkill();
                myskill.attack_place= (int)myzskill["attack_place"];
                myskill.defend_place= (int)myzskill["defend_place"];
                myskill.id= (int)myzskill["id"];
                myskill.code= (int)myzskill["code"];
                // An empty name becomes a fixed prefix followed by the code, e.g. code 4 gives
                // that prefix plus "4".
                myskill.name=(string) myzskill["name"] == string.Empty? "自创"+myzskill["code"] : (string) myzskill["name"]; 
                myskill.attack_range= (int)myzskill["attack_range"];
                myskill.attack_num= (int)myzskill["attack_num"];
                myskill.player_id= (int)myzskill["uid"];
                myskill.state= (int)myzskill["state"];
                myskill.used = false;

                zcSkill zskill = myskill;
                // Slot number: defend places become 6 and up, attack places keep their number.
                // Example: defend_place 2 gives slot 7; defend_place 0 with attack_place 3 gives
                // slot 3; both 0 gives slot 0, which is skipped.
                int skillid = zskill.defend_place>0? zskill.defend_place+5: zskill.attack_place;
                // Only the first skill for a slot is kept; later ones for the same slot are
                // dropped without error.
                if (skillid != 0 && !member.skillMap.ContainsKey(skillid))
                {
                    zskill.used = true;
                    zskill.skilltype = 2;
                    member.skillMap.Add(skillid, zskill);
                }
            }
        }

        if (myjson.Contains("slist"))
        {
            JsonData slist = myjson["slist"];
            
            for (int n = 0; n < slist.Count; n++)
            {
                zSkill skill = LitJson.JsonMapper.ToObject<zSkill>(slist[n].ToJson());
                skill.used = false;
                // Same slot formula as above; a learned skill is marked used only if it gets a
                // slot.
                int skillid = skill.defend_place>0? skill.defend_place+5: skill.attack_place;
                if (skillid != 0 && !member.skillMap.ContainsKey(skillid))
                {
                    skill.used = true;
                    skill.skilltype = 1;
                    member.skillMap.Add(skillid, skill);
                }
            }
        }

        //装备数据初始化
        if (myjson.Contains("elist"))
        {
            JsonData elist = myjson["elist"];
            for (int n = 0; n < elist.Count; n++)
            {
                int equipcode = (int)elist[n]["code"];
                zEquipmentDate equipData = new zEquipmentDate()
                {
                    id = (int)elist[n]["id"],
                    code = equipcode,
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].weapontype
                };
                // Equipment is keyed by the slot from equipCfgMap; a second item for an occupied
                // slot is ignored.
                if (!member.equipMap.ContainsKey(equipData.pos))
                {
                    member.equipMap.Add(equipData.pos, equipData);
                }
            }
        }

        return member;
    }

    

    /// <summary>
    /// Requests offline members; only rpcode is set on this request.
    /// </summary>
    public void SendGetPlayerMember()
    {   
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getOfflineMember";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("SendGetPlayerMember");
    }

    /// <summary>
    /// Adds each returned member that is not already in memberMap; existing members are left
    /// unchanged.
    /// </summary>
    public void OnRecvGetPlayerMember(short code, JsonData json = null)
    {
        JsonData mList = json["mlist"];
        if (json == null)
        {
            return;
        }
        for (int m = 0; m < mList.Count; m++)
        {
            int memberId = (int)mList[m]["id"];
            zMember member = new zMember()
            {
                id = memberId,
                nickname = (string)mList[m]["nickname"],
                place = (int)mList[m]["place"],
                dodge = (int)mList[m]["dodge"],
                attack_rate = (int)mList[m]["attack_skill_rate"],
                mp = (int)mList[m]["mp"],
                defend_rate = (int)mList[m]["defend_skill_rate"],
                level = (int)mList[m]["level"],
                hp  = (int)mList[m]["hp"],
                shenfa_points = (int)mList[m]["shenfa_points"],
                critchance = (int)mList[m]["critchance"],
                max_attack = (int)mList[m]["max_attack"],
                speed = (int)mList[m]["speed"],
                lidao_points = (int)mList[m]["lidao_points"],
                hit  = (int)mList[m]["hit"],
                min_attack = (int)mList[m]["min_attack"],
                exert = (int)mList[m]["exert"],
                crit = (int)mList[m]["crit"],
                combat = (int)mList[m]["force"],
                gengu_points = (int)mList[m]["gengu_points"],
                defense = (int)mList[m]["defense"],
                unload = (int)mList[m]["unload"],
                neigong_points = (int)mList[m]["neigong_points"],
                reincarnation = (int)mList[m]["reincarnation"],
                life = (int)mList[m]["life"],
                userdanyaonum = (int)mList[m]["userdanyaonum"],
                exp = (int)mList[m]["exp"],
                levelexp = (int)mList[m]["levelexp"]
            };
            for (int i = 0; i < mList[m]["diyface"].Count; i++)
            {
                member.mHead.Heads[i]=(int)mList[m]["diyface"][i];
            }
            for (int i = 0; i < mList[m]["points"].Count; i++)
            {
                member.lianti_points[i] = (int)mList[m]["points"][i];
            }
            if (!Singleton<GsGameData>.Instance.memberMap.ContainsKey(member.id))
            {
                Singleton<GsGameData>.Instance.memberMap.Add(member.id, member);
                Singleton<GsGameData>.Instance.memberList.Add(member);
            }
        }
    }
    //#########prop#############
    public void SendGetProp(int type = 0)
    {
        // The type is remembered because the reply decides which panel to refresh from it.
        proptype = type;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getallProplist";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("getallProplist");
    }

    /// <summary>
    /// Rebuilds propList and propData from the reply, then refreshes the storage panel as chosen by
    /// proptype.
    /// </summary>
    public void OnRecvGetProp(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvGetProp:" + json.ToJson());
        JsonData propList = json["plist"];
        if (propList != null)
        {
           
            // Both stores are emptied before the loop so props used up on the server disappear
            // locally.
            Singleton<GsGameData>.Instance.propList.Clear();
            Singleton<GsGameData>.Instance.propData.Clear();
            for (int e = 0; e < propList.Count; e++)
            {
                int code1 = (int)propList[e]["code"];
                uProp uProp = new uProp()
                {
                    id = (int)propList[e]["id"],
                    code = code1,
                    num = (int)propList[e]["num"],
                    quality = Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id,
                    type = Singleton<GsGameData>.Instance.propCfgMap[code1].type,
                };

                Singleton<GsGameData>.Instance.propList.Add(uProp);
                Singleton<GsGameData>.Instance.propData.Add(uProp.id, uProp);
            }
        }
        // For proptype 0 or 1 the storage panel must exist, since its transform is read without a
        // null check; type 2 skips this block.
        if (proptype != 2)
        {
            cangkuPanel = GameObject.Find("cangku_panel").transform;
            PlayerStorage cangkuPanelScript = cangkuPanel.GetComponent<PlayerStorage>();
            if (proptype == 0)
            {
                cangkuPanelScript.PropBoxInit();
            }
            if (proptype == 1)
            {
                cangkuPanelScript.SkillInfoInit();
            }
        }


    }

    /// <summary>
    /// One request covers both using and selling a prop; type, quantity, member and callback are
    /// stored for OnRecvSellProp.
    /// </summary>
    public void SendSellProp( int code, int num, int type,int memberid=0,TweenCallback myComplete = null)
    {
        selltype = type;
        danyaouseNum = num;
        memberId = memberid;
        this.myComplete = myComplete;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "reduceProperty";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["code"] = code;
        json["num"] = num;
        json["type"] = type;
        json["playerid"] = memberid;
        rq.json = json.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("reduceProperty");
    }
    /// <summary>
    /// With selltype 1, a reply carrying plist lists the gained props and reloads. A property of 20
    /// adds chivalrous points; property 1 reports experience; any other nonzero property reports a
    /// permanent attribute gain and refreshes the member. With selltype 2 the reported silver is
    /// credited.
    /// </summary>
    public void OnRecvSellProp(short code, JsonData json)
    {
        Debuger.Log("OnRecvSellProp:" + json.ToJson());
        Singleton<UIManager>.Instance.endLoading();
        if (selltype == 1)
        {
            if (json.Contains("plist")) //重生
            {
                JsonData propList = json["plist"];
                if (propList != null)
                {
                    for (int e = 0; e < propList.Count; e++)
                    {
                        int code1 =(int)propList[e]["code"];
                        int num1 = (int)propList[e]["num"];
                        string name = Singleton<GsGameData>.Instance.propCfgMap[code1].name;
                    // Each gain is queued as a tip coloured by quality; GAME_COLOR is indexed from
                    // 0, so quality 1 uses the first colour.
                    Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id - 1]+">"+name+"*"+num1+"</color>");
                    }
                    Singleton<UIManager>.Instance.ShowMessage(string.Empty);
                SendGetProp(0);
                    return;
                }
            }
            int value = (int)json["propertyvalue"];
            int type = (int)json["property"];
            if (type == 20) //侠义
            {
                int chivalrous = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous");
                // Chivalrous points are capped at 200. Example: 190 stored plus 30 gives 220, so
                // 200 is stored.
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("chivalrous", chivalrous + value > 200 ? 200 : chivalrous + value);
                if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
                {
                    GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
                    ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
                    chatpanel.setChivalrous();
                }
                Singleton<UIManager>.Instance.ShowMessage("获得" + value + "点侠义值");
                SendGetProp(0);
                return;
            }
            if (type == 1)
            {
                // The experience shown is per-item value times quantity, e.g. 3 items worth 100
                // each show 300.
                Singleton<UIManager>.Instance.ShowMessage("获得" + danyaouseNum * value + "点经验");
            }
            else if (type != 20 && type != 0)
            {
                // danyaoName is indexed by the property type number, so it needs an entry for
                // every type the server can return.
                Singleton<UIManager>.Instance.ShowMessage("永久" + Singleton<Config>.Instance.danyaoName[type] + "属性 +" + value);
                SendGetPlayerInfo(memberId);
            }
            SendGetPlayerInfo(memberId);
            // The stored callback runs only on this path; the plist, chivalrous and sell paths
            // return or end without calling it.
            if (myComplete != null)
            {
                myComplete();
            }
        }
        else if (selltype == 2)
        {
            int SellerSilver = (int)json["silver"];
            int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
            // The sale price reported by the server is added to the local silver, then the prop
            // list is reloaded.
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", SellerSilver + silver);
            SendGetProp(0);
            Singleton<UIManager>.Instance.ShowMessage("获得"+SellerSilver+"银两");
        }

    }

    /// <summary>
    /// The quantity is kept because the reply does not repeat it.
    /// </summary>
    public void SendBuyExpendCard(int num)
    {
        buyNum = num;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "buyExtendcard";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["num"] = num;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("buyexpendcard");
    }

    public void RecvGetBuyExpendCard(short code, JsonData json)
    {
        Debuger.Log("getbuyExpendCard:" + json.ToJson());
        int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
        // Charges 10 acer per card, e.g. 3 cards cost 30.
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer", acer - buyNum * 10);
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
        SendGetProp(2);
    }

    //###########equipment############
    public void SendGetEquipment()
    {
        // Requests the full equipment inventory; OnRecvGetEquipment replaces equipmentList and
        // equipData with it.
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getEquipment";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("getEquipment");
    }

    /// <summary>
    /// Rebuilds the inventory from elist, reading the stat bonuses of each item from its attach
    /// object.
    /// </summary>
    public void OnRecvGetEquipment(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvGetEquipment:" + json.ToJson());
        JsonData elist = json["elist"];
        if (json!=null)
        {
            Singleton<GsGameData>.Instance.equipmentList.Clear();
            Singleton<GsGameData>.Instance.equipData.Clear();
            for (int n = 0; n < elist.Count; n++)
            {
                int equipcode = (int)elist[n]["code"];
                zEquipmentDate equipData = new zEquipmentDate()
                {
                    id = (int)elist[n]["id"],
                    code = equipcode,
                    grade = (int)elist[n]["force"],
                    strengthenlevel = (int)elist[n]["strengthenlimit"],
                    locked = (int)elist[n]["locked"],
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].weapontype
                };

                // attach is re-parsed through ToJson so Contains can be used on it; only the
                // fourteen listed stat keys are copied and any other key is ignored.
                JsonData data = LitJson.JsonMapper.ToObject(elist[n]["attach"].ToJson());
                if (data.Contains("min_attack"))
                {
                    int addmin_attack = (int)data["min_attack"];
                    equipData.addvalueMap.Add("min_attack", addmin_attack);
                }
                if (data.Contains("max_attack"))
                {
                    int addmax_attack = (int)data["max_attack"];
                    equipData.addvalueMap.Add("max_attack", addmax_attack);
                }
                if (data.Contains("hp"))
                {
                    int addhp = (int)data["hp"];
                    equipData.addvalueMap.Add("hp", addhp);
                }
                if (data.Contains("mp"))
                {
                    int addmp = (int)data["mp"];
                    equipData.addvalueMap.Add("mp", addmp);
                }
                if (data.Contains("speed"))
                {
                    int addspeed = (int)data["speed"];
                    equipData.addvalueMap.Add("speed", addspeed);
                }
                if (data.Contains("exert"))
                {
                    int addexert = (int)data["exert"];
                    equipData.addvalueMap.Add("exert", addexert);
                }
                if (data.Contains("crit"))
                {
                    int addcrit = (int)data["crit"];
                    equipData.addvalueMap.Add("crit", addcrit);
                }
                if (data.Contains("critchance"))
                {
                    int addcritchance = (int)data["critchance"];
                    equipData.addvalueMap.Add("critchance", addcritchance);
                }
                if (data.Contains("hit"))
                {
                    int addhit = (int)data["hit"];
                    equipData.addvalueMap.Add("hit", addhit);
                }
                if (data.Contains("dodge"))
                {
                    int adddodge = (int)data["dodge"];
                    equipData.addvalueMap.Add("dodge", adddodge);
                }
                if (data.Contains("unload"))
                {
                    int addunload = (int)data["unload"];
                    equipData.addvalueMap.Add("unload", addunload);
                }
                if (data.Contains("defend_rate"))
                {
                    int adddefend_rate = (int)data["defend_rate"];
                    equipData.addvalueMap.Add("defend_rate", adddefend_rate);
                }
                if (data.Contains("attack_rate"))
                {
                    int addattack_rate = (int)data["attack_rate"];
                    equipData.addvalueMap.Add("attack_rate", addattack_rate);
                }
                if (data.Contains("defense"))
                {
                    int adddefense = (int)data["defense"];
                    equipData.addvalueMap.Add("defense", adddefense);
                }

                Singleton<GsGameData>.Instance.equipmentList.Add(equipData);
                Singleton<GsGameData>.Instance.equipData.Add(equipData.id, equipData);
            }
        }
        // The storage panel is refreshed only if it exists; the inventory data is updated either
        // way.
        if(GameObject.Find("cangku_panel"))
        {
            cangkuPanel = GameObject.Find("cangku_panel").transform;
            PlayerStorage cangkuscript = cangkuPanel.GetComponent<PlayerStorage>();
            cangkuscript.EquipInfoInit();
        }
    }

    /// <summary>
    /// The member id is stored for the reply, which contains only the equipment and skills.
    /// </summary>
    public void SendGetMemberEquip(int id)
    {
        Debuger.Log("id:" + id);
        this.id = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        JsonData json = new JsonData();
        json["playerid"] = id;
        rq.action = "getMemberEquip";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.json = json.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("getMemberEquip");
    }

    /// <summary>
    /// Replaces one member's equipment and skills with the server's copy and refreshes the view
    /// that matches whose member it is.
    /// </summary>
    public void OnRecvGetMemberEquip(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvGetMemberEquip:"+json.ToJson());
        Singleton<UIManager>.Instance.endLoading();
        if (json == null)
        {
            return;
        }
        Debuger.Log("this.id:" + this.id);
        bool his = false;
        bool ismy =false;
         zMember member = null;
        // Own members are in memberMap; otherwise the member must already be in dicmember, filled
        // by SendAllGetMember with a uid.
        if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(this.id)){
                member = Singleton<GsGameData>.Instance.memberMap[this.id];
                ismy=true;
        }else{
                member = Singleton<GsGameData>.Instance.dicmember[this.id];
                his = true;   
        }
        // Records that this member's equipment has been fetched; the flag is added once and not
        // changed later.
        if(!Singleton<GsGameData>.Instance.equipCallFlags.ContainsKey(this.id))
        {
            Singleton<GsGameData>.Instance.equipCallFlags.Add(this.id, true);
        }
        // Clearing first lets removed items disappear; each item is then keyed by its slot from
        // equipCfgMap.
        member.equipMap.Clear();
        if (json.Contains("elist"))
        {
            JsonData elist = json["elist"];
            
            for (int i = 0; i < elist.Count; i++)
            {
                int equipcode = (int)elist[i]["code"];
                zEquipmentDate zequip = new zEquipmentDate()
                {
                    code = equipcode,
                    id = (int)elist[i]["id"],
                    grade = (int)elist[i]["force"],
                    strengthenlevel = (int)elist[i]["strengthenlimit"],
                    locked = (int)elist[i]["locked"],
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].weapontype
                };
                // Same fourteen stat keys as in OnRecvGetEquipment.
                JsonData attach = LitJson.JsonMapper.ToObject(elist[i]["attach"].ToJson());
                if (attach.Contains("min_attack"))
                {
                    int min_attack = (int)attach["min_attack"];
                    zequip.addvalueMap.Add("min_attack",min_attack);
                }
                if (attach.Contains("max_attack"))
                {
                    int max_attack = (int)attach["max_attack"];
                    zequip.addvalueMap.Add("max_attack", max_attack);
                }
                if (attach.Contains("hp"))
                {
                    int hp = (int)attach["hp"];
                    zequip.addvalueMap.Add("hp", hp);
                }
                if (attach.Contains("mp"))
                {
                    int mp = (int)attach["mp"];
                    zequip.addvalueMap.Add("mp", mp);
                }
                if (attach.Contains("speed"))
                {
                    int speed = (int)attach["speed"];
                    zequip.addvalueMap.Add("speed", speed);
                }
                if (attach.Contains("exert"))
                {
                    int exert = (int)attach["exert"];
                    zequip.addvalueMap.Add("exert", exert);
                }
                if (attach.Contains("crit"))
                {
                    int crit = (int)attach["crit"];
                    zequip.addvalueMap.Add("crit", crit);
                }
                if (attach.Contains("critchance"))
                {
                    int critchance = (int)attach["critchance"];
                    zequip.addvalueMap.Add("critchance", critchance);
                }
                if (attach.Contains("hit"))
                {
                    int hit = (int)attach["hit"];
                    zequip.addvalueMap.Add("hit", hit);
                }
                if (attach.Contains("dodge"))
                {
                    int dodge = (int)attach["dodge"];
                    zequip.addvalueMap.Add("dodge", dodge);
                }
                if (attach.Contains("unload"))
                {
                    int unload = (int)attach["unload"];
                    zequip.addvalueMap.Add("unload", unload);
                }
                if (attach.Contains("defend_rate"))
                {
                    int defend_rate = (int)attach["defend_rate"];
                    zequip.addvalueMap.Add("defend_rate", defend_rate);
                }
                if (attach.Contains("attack_rate"))
                {
                    int attack_rate = (int)attach["attack_rate"];
                    zequip.addvalueMap.Add("attack_rate", attack_rate);
                }
                if (attach.Contains("defense"))
                {
                    int defense = (int)attach["defense"];
                    zequip.addvalueMap.Add("defense", defense);
                }
                zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[zequip.code];
                member.equipMap.Add(equipCfg.pos, zequip);
            }
        }

        // skillList is rebuilt together with skillMap but receives learned skills only.
        member.skillMap.Clear();
        member.skillList.Clear();

        if (json.Contains("slist"))
        {
            JsonData slist = json["slist"];
            
            for (int i = 0; i < slist.Count; i++)
            {
                zSkill skill = LitJson.JsonMapper.ToObject<zSkill>(slist[i].ToJson());
                // Slot number as in initMember: defend places become 6 and up. Example:
                // attack_place 2, defend_place 0 gives slot 2.
                int placeId  = skill.defend_place==0? skill.attack_place: skill.defend_place+5 ;
                if (placeId != 0)
                {
                    // skilltype 1 keeps the deserialised zSkill; skilltype 2 deserialises the same
                    // JSON again as zcSkill so its extra fields are filled; other types are
                    // skipped.
                    if (skill.skilltype == 1)
                    {
                        member.skillMap.Add(placeId, skill);
                        member.skillList.Add(skill);
                    }
                    else if (skill.skilltype == 2)
                    {
                        zcSkill zcskill = LitJson.JsonMapper.ToObject<zcSkill>(slist[i].ToJson());
                        member.skillMap.Add(placeId, zcskill);
                    }
                }
            }
        }


        // Own members refresh the character panel; other players' members refresh the friend
        // detail panel.
        if (ismy)
        {
            ismy = false;
            GameObject playerPro = GameObject.Find("Canvas/container/juese_panel");
            if (playerPro != null)
            {
                Debuger.Log("OnRecv go");
                PlayerProperty cangkuscript = playerPro.GetComponent<PlayerProperty>();
                cangkuscript.OnRecvGetMemberEquip(this.id);
            }
        }
        if (his)
        {
            his = true;
            GameObject myFriend = GameObject.Find("bottomCanvas/FriendsPanel/FriendsInfo");
            if (myFriend != null)
            {
                myFriend.GetComponent<FriendDetailPanel>().ShowFriendMember();
            }
        }
     
    }



    /// <summary>
    /// Stores the id so the reply's stats land on the right member; id defaults to 0.
    /// </summary>
    public void SendGetPlayerInfo(int id = 0)
    {
        this.id = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getPlayerInfo";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["playerid"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("getMemberInfo");
    }

    /// <summary>
    /// Copies fresh stats onto memberMap[this.id] and the account-wide force; the id must belong to
    /// one of the player's own members.
    /// </summary>
    public void OnRecvGetPlayerInfo(short code, JsonData json)
    {
        Debuger.Log("OnRecvGetPlayerInfo:" + json.ToJson());
        JsonData player = json["player"];
        int force = (int)json["termforce"];
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("force", force);
        zMember member = Singleton<GsGameData>.Instance.memberMap[this.id] ;
            member.level = (int)player["level"];
            member.dodge = (int)player["dodge"];
            member.attack_rate = (int)player["attack_skill_rate"];
            member.mp = (int)player["mp"];
            member.defend_rate = (int)player["defend_skill_rate"];
            member.hp = (int)player["hp"];
            member.shenfa_points = (int)player["shenfa_points"];
            member.critchance = (int)player["critchance"];
            member.max_attack = (int)player["max_attack"];
            member.speed = (int)player["speed"];
            member.lidao_points = (int)player["lidao_points"];
            member.hit = (int)player["hit"];
            member.min_attack = (int)player["min_attack"];
            member.exert = (int)player["exert"];
            member.crit = (int)player["crit"];
            member.combat = (int)player["force"];
            member.gengu_points = (int)player["gengu_points"];
            member.defense = (int)player["defense"];
            member.unload = (int)player["unload"];
            member.neigong_points = (int)player["neigong_points"];
            member.reincarnation = (int)player["reincarnation"];
            member.exp = (int)player["exp"];
            member.levelexp = (int)player["levelexp"];
            member.userdanyaonum = (int)player["userdanyaonum"];
        // The character panel is refreshed only when it is open.
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("juese_panel"))
        {
            GameObject playerPanel = Singleton<UIManager>.Instance.UIFormMap["juese_panel"];
            PlayerProperty scriptPanel = playerPanel.GetComponent<PlayerProperty>();
            scriptPanel.ShowPlayerInfo(this.id);
            scriptPanel.ShowMemberPro(this.id);
        }
    }

    /// <summary>
    /// The array is wrapped in a Hashtable under "pos" so JsonMapper writes it as a JSON array.
    /// </summary>
    public void SendFormationChangePos(int[] arr)
    {
        Hashtable table = new Hashtable();
        table.Add("pos", arr);
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "changePos";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = LitJson.JsonMapper.ToJson(table);
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("SendFormationChangePos :" + rq.json);
    }


    /// <summary>
    /// No local state changes; the caller is expected to have arranged the positions already.
    /// </summary>
    public void OnRecvFormationChangePos(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvFormationChangePos");

    }

    /// <summary>
    /// pos defaults to 0; the member id is kept for the reply.
    /// </summary>
    public void SendFormationDown(int id,int pos=0)
    {
        this.id = id;
        JsonData data = new JsonData();
        data["id"] = id;
        data["pos"] = pos;
        this.id = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "formationDown";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = data.ToJson();
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("SendFormationDown " + rq.json);
        Singleton<UIManager>.Instance.startLoading();
    }


    /// <summary>
    /// Takes the member off the formation by setting its place to 0, tells the change panel, then
    /// refreshes the leader's stats.
    /// </summary>
    public void OnRecvFormationDown(short code, JsonData json)
    {
        Debuger.Log("OnRecvFormationDown ");
        Singleton<UIManager>.Instance.endLoading();
        if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(this.id))
        {
            zMember member = Singleton<GsGameData>.Instance.memberMap[this.id];
            member.place = 0;
        }
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("changePanel"))
        {
            GameObject changePanel = Singleton<UIManager>.Instance.UIFormMap["changePanel"];
            if (changePanel!=null)
            {
                ChangeMember scriptPanel = changePanel.GetComponent<ChangeMember>();
                scriptPanel.OnRecvFormationDown(this.id);
            }
            
        }
       // The leader's stats are reloaded because a formation change can affect them.
       SendGetPlayerInfo(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid"));
    }



    /// <summary>
    /// Both id and target position are kept; the handler writes the position onto the member.
    /// </summary>
    public void SendFormationUp(int id, int pos)
    {
        this.id = id;
        _mpos = pos;
        JsonData data = new JsonData();
        data["id"] = id;
        data["pos"] = pos;
        this.id = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "formationUp";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = data.ToJson();
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("SendFormationUp " + rq.json);
    }


    /// <summary>
    /// Puts the member at the stored position, tells the change panel, then reloads that member's
    /// stats and equipment.
    /// </summary>
    public void OnRecvFormationUp(short code, JsonData json)
    {
        

        Singleton<UIManager>.Instance.endLoading();
        if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(this.id))
        {
            zMember member = Singleton<GsGameData>.Instance.memberMap[this.id];
            member.place = _mpos;
        }
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("changePanel"))
        {
            GameObject changePanel = Singleton<UIManager>.Instance.UIFormMap["changePanel"];
            if (changePanel!=null)
            {
                ChangeMember scriptPanel = changePanel.GetComponent<ChangeMember>();
                scriptPanel.OnRecvFormationUp(this.id,this._mpos);
            }
        }
        Debuger.Log("OnRecvFormationUp ");
        SendGetPlayerInfo(this.id);
        SendGetMemberEquip(this.id);
    }

    /// <summary>
    /// Stores mode, member, item and slot before sending, because both equip paths need them to
    /// move the item locally.
    /// </summary>
    public void SendUpEquip(int type, int memberid,int id, int pos)
    {
        memberId = memberid;
        this.id = id;
        this.type = type;
        _mpos = pos;
        JsonData data = new JsonData();
        data["type"] = type;
        data["id"] = id;
        data["playerid"] = memberid;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "changeEquipPos";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = data.ToJson();
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("SendUpEquip " + rq.json);
    }

    /// <summary>
    /// Mode 1 equips, mode 3 unequips; every mode then reloads the member's stats.
    /// </summary>
    public void OnRecvEquipChange(short code,JsonData json)
    {
        Singleton<UIManager>.Instance.endLoading();
        if (type == 1)
        {
            OnUpEquip(json);
        }
        else if (type == 3)
        {
            OnDownEquip(json);
        }
		SendGetPlayerInfo (memberId);
    }

    /// <summary>
    /// Moves the item from inventory onto the member. If the slot is taken, the old item goes back
    /// into equipData and equipmentList before the new one takes its place; otherwise the new item
    /// simply leaves the inventory.
    /// </summary>
    private void OnUpEquip(JsonData json)
    {
        Debuger.Log("OnRecvUpEquip:" + this.id);
        // The item must be in equipData, which is where inventory items are kept.
        zEquipmentDate zequip =Singleton<GsGameData>.Instance.equipData[id];
            zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[zequip.code];
            if (equipCfg != null)
            {
                zMember member = Singleton<GsGameData>.Instance.memberMap[memberId];
                if (member.equipMap.ContainsKey(equipCfg.pos))
                {
                    
                    zEquipmentDate tmp = member.equipMap[equipCfg.pos];
                    Singleton<GsGameData>.Instance.equipData.Add(tmp.id,tmp);
                    member.equipMap[equipCfg.pos] = zequip;
                    Singleton<GsGameData>.Instance.equipData.Remove(zequip.id);
                    Singleton<GsGameData>.Instance.RemoveEquip(zequip.id);
                    Singleton<GsGameData>.Instance.equipmentList.Add(tmp);
                }
                else
                {
                    member.equipMap.Add(equipCfg.pos, zequip);
                    Singleton<GsGameData>.Instance.equipData.Remove(zequip.id);
                    Singleton<GsGameData>.Instance.RemoveEquip(zequip.id);
                }
                if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("juese_panel"))
                {
                    GameObject playerPro = Singleton<UIManager>.Instance.UIFormMap["juese_panel"];
                    PlayerProperty cangkuscript = playerPro.GetComponent<PlayerProperty>();
                    cangkuscript.OnUpEquip(memberId, zequip);
                }
                if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("equipSelectPanel"))
                {
                    GameObject equipmentSelectPanel = Singleton<UIManager>.Instance.UIFormMap["equipSelectPanel"];
                    EquipmentSelect equipSelect = equipmentSelectPanel.GetComponent<EquipmentSelect>();
                    equipSelect.OnRecvUpEquip(zequip);
                }
                //界面刷新
            }
		// Shown on the bottom canvas, so InitBottomCanvas must have run.
		Singleton<UIManager>.Instance.TestShowMessage (bottomCanvas,"装备成功");
    }

    /// <summary>
    /// Moves the item in the stored slot back into the inventory and notifies any open equipment
    /// panels.
    /// </summary>
    private void OnDownEquip(JsonData json)
    {
        Debuger.Log("OnDownEquip:" + this.id);
        zMember member = Singleton<GsGameData>.Instance.memberMap[memberId];
        // _mpos is used as the slot key, so the slot sent with the request must match the one the
        // item occupies.
        zEquipmentDate tmp = member.equipMap[_mpos];
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[tmp.code];
        member.equipMap.Remove(equipCfg.pos);
        Singleton<GsGameData>.Instance.equipData.Add(tmp.id,tmp);
        Singleton<GsGameData>.Instance.equipmentList.Add(tmp);
        // This Find result is used without a null check, so the character panel must be active
        // when unequipping.
        PlayerProperty cangkuscript = GameObject.Find("Canvas/container/juese_panel").GetComponent<PlayerProperty>();
        if (cangkuscript != null)
        {
            cangkuscript.OnDownEquip(memberId, tmp.id, this._mpos);
        }
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("equipmentDetailsPanel"))
        {
            GameObject equipmentDetailsPanel = Singleton<UIManager>.Instance.UIFormMap["equipmentDetailsPanel"];
            EquipmentInfo info = equipmentDetailsPanel.GetComponent<EquipmentInfo >();
            info.OnRecvDown();
        }
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("equipSelectPanel"))
        {
            GameObject equipmentSelectPanel = Singleton<UIManager>.Instance.UIFormMap["equipSelectPanel"];
            EquipmentSelect equipSelect = equipmentSelectPanel.GetComponent<EquipmentSelect>();
            equipSelect.OnRecvDown(tmp);
        }
        //界面刷新
    } 


    /// <summary>
    /// Asks the server to equip the best items automatically for one member.
    /// </summary>
    public void SendQuickUpEquip(int memberid)
    {
        memberId = memberid;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "oneKeyFacelift";
        JsonData json = new JsonData();
        json["playerid"] = memberid;
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = json.ToJson();
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
    }

    /// <summary>
    /// The server reply is a new inventory list, so it is rebuilt as in OnRecvGetEquipment before
    /// the member's equipment and stats are fetched again.
    /// </summary>
    public void OnRecvQuickUpEquip(short code, JsonData json)
    {
        Debuger.Log("OnRecvQuickUpEquip:" + json.ToJson());
        JsonData elist = json["elist"];
        if (json != null)
        {
            
            Singleton<GsGameData>.Instance.equipmentList.Clear();
            Singleton<GsGameData>.Instance.equipData.Clear();
            for (int n = 0; n < elist.Count; n++)
            {
                int equipcode = (int)elist[n]["code"];
                zEquipmentDate equipData = new zEquipmentDate()
                {
                    id = (int)elist[n]["id"],
                    code = equipcode,
                    grade = (int)elist[n]["force"],
                    strengthenlevel = (int)elist[n]["strengthenlimit"],
                    locked = (int)elist[n]["locked"],
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].weapontype
                };

                // Same fourteen stat keys as in OnRecvGetEquipment.
                JsonData data = LitJson.JsonMapper.ToObject(elist[n]["attach"].ToJson());
                if (data.Contains("min_attack"))
                {
                    int addmin_attack = (int)data["min_attack"];
                    equipData.addvalueMap.Add("min_attack", addmin_attack);
                }
                if (data.Contains("max_attack"))
                {
                    int addmax_attack = (int)data["max_attack"];
                    equipData.addvalueMap.Add("max_attack", addmax_attack);
                }
                if (data.Contains("hp"))
                {
                    int addhp = (int)data["hp"];
                    equipData.addvalueMap.Add("hp", addhp);
                }
                if (data.Contains("mp"))
                {
                    int addmp = (int)data["mp"];
                    equipData.addvalueMap.Add("mp", addmp);
                }
                if (data.Contains("speed"))
                {
                    int addspeed = (int)data["speed"];
                    equipData.addvalueMap.Add("speed", addspeed);
                }
                if (data.Contains("exert"))
                {
                    int addexert = (int)data["exert"];
                    equipData.addvalueMap.Add("exert", addexert);
                }
                if (data.Contains("crit"))
                {
                    int addcrit = (int)data["crit"];
                    equipData.addvalueMap.Add("crit", addcrit);
                }
                if (data.Contains("critchance"))
                {
                    int addcritchance = (int)data["critchance"];
                    equipData.addvalueMap.Add("critchance", addcritchance);
                }
                if (data.Contains("hit"))
                {
                    int addhit = (int)data["hit"];
                    equipData.addvalueMap.Add("hit", addhit);
                }
                if (data.Contains("dodge"))
                {
                    int adddodge = (int)data["dodge"];
                    equipData.addvalueMap.Add("dodge", adddodge);
                }
                if (data.Contains("unload"))
                {
                    int addunload = (int)data["unload"];
                    equipData.addvalueMap.Add("unload", addunload);
                }
                if (data.Contains("defend_rate"))
                {
                    int adddefend_rate = (int)data["defend_rate"];
                    equipData.addvalueMap.Add("defend_rate", adddefend_rate);
                }
                if (data.Contains("attack_rate"))
                {
                    int addattack_rate = (int)data["attack_rate"];
                    equipData.addvalueMap.Add("attack_rate", addattack_rate);
                }
                if (data.Contains("defense"))
                {
                    int adddefense = (int)data["defense"];
                    equipData.addvalueMap.Add("defense", adddefense);
                }

                Singleton<GsGameData>.Instance.equipmentList.Add(equipData);
                Singleton<GsGameData>.Instance.equipData.Add(equipData.id, equipData);
            }
        }
        SendGetMemberEquip(memberId);
        //刷新界面
        SendGetPlayerInfo(memberId);
    }

    //###########skill############

    public void sendStudyzcwx(int sid,string name,string type){
		// The type string is remembered so the reply can charge the matching cost.
		JsonData json = new JsonData ();
		json ["id"] = sid;
		json ["name"] = name;
		json ["type"] = type;
        studyType = type;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq.action = "studyzcwx";
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.json = json.ToJson();
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.Send ();
		Debuger.Log ("sendStudyzcwx " + rq.json);
	}

	/// <summary>
	/// Builds the new self-created skill, puts it into the player's own skill slot and into
	/// zcSkillData, charges the study cost and hands the result to the learning panel.
	/// </summary>
	public void onRecvStudyzcwx(short code, JsonData json)
	{
		Debuger.Log ("dev >>>> onRecvStudyzcwx:" +json.ToJson());

		if (!json.Contains ("skill")) {
			return;
		}
		JsonData skillJson = json ["skill"];
		string[] skills = new string[skillJson["skills"].Count];
		for (int i = 0; i < skillJson["skills"].Count; i++) {
			// Each component becomes "code_num", e.g. code 5 with num 2 gives "5_2".
			skills [i] = skillJson ["skills"] [i] ["code"] + "_" + skillJson ["skills"] [i] ["num"];
		}
		zcSkill skill = new zcSkill () {
			attack_place = (int)skillJson ["attack_place"],
			defend_place = (int)skillJson ["defend_place"],
			id = (int)skillJson ["id"],
			code = (int)skillJson ["code"],
			name = (string)skillJson ["name"],
			attack_range = (int)skillJson ["attack_range"],
			attack_num = (int)skillJson ["attack_num"],
			player_id = (int)skillJson ["uid"],
			state = (int)skillJson ["state"],
			skills = skills,
			used = false
		};
		zSkill zskill = skill;
		int playermember = Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("playerid");
		zMember member = Singleton<GsGameData>.Instance.memberMap [playermember];
		// Slot formula as in initMember; slot 0 means the skill is not placed.
		int skillplace = zskill.defend_place>0? zskill.defend_place+5: zskill.attack_place;
		if (skillplace != 0)
		{
			// An existing skill in that slot is removed so the Add cannot hit a duplicate key.
			if(member.skillMap.ContainsKey(skillplace))
			{
				member.skillMap.Remove(skillplace);
			}
			zskill.used = true;
			zskill.skilltype = 2;
			member.skillMap.Add(skillplace, zskill);
		}
		// Replacing the entry keeps one record per skill code.
		if (Singleton<GsGameData>.Instance.zcSkillData.ContainsKey (skill.code)) {
			Singleton<GsGameData>.Instance.zcSkillData.Remove(skill.code);
		}
		Singleton<GsGameData>.Instance.zcSkillData.Add(skill.code, skill);
        // "low" takes 30000 silver and 30 know, "high" takes 50 acer and 30 know; any other type
        // charges nothing.
        switch (studyType)
        {
            case "low":
                int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
                int know = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("know");
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver",silver-30000);
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("know",know-30);
                break;
            case "high":
                int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
                int know1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("know");
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer",acer-50);
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("know",know1-30);
                break;
            default:
                break;
        }

        int bof = (int)skillJson["buffcode"];
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey ("LearnSkillPanel")) {
			GameObject pannel = Singleton<UIManager>.Instance.UIFormMap ["LearnSkillPanel"];
			if (pannel!=null)
			{			
				LearnSkill script = pannel.GetComponent<LearnSkill>();
                script.onRecvStudyzcwx(skill,bof);
			}
		}
	}


    /// <summary>
    /// Stores the skill code, the combined slot, attack flag and raw place, since the handler works
    /// only from these.
    /// </summary>
    public void SendChangeSkillPos(int id, int place, int skillType, int isatk, int code)
    {
        _lastSkillCode = code;
        // Example: isatk 1 with place 3 gives slot 3; isatk 0 with place 2 gives slot 7.
        _lastSkillPlace = (isatk == 1 ? place : place + 5);
        _isatk = isatk;
        _place = place;
        JsonData data = new JsonData();
        data["id"] = id;
        data["place"] = place;
        data["skilltype"] = skillType;
        data["isatk"] = isatk;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "changeSkillPos";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.json = data.ToJson();
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("changeSkillPos " + rq.json);
        
    }



    /// <summary>
    /// Updates the player's own skillMap after a move: place 0 clears the skill, any other place
    /// installs it into the stored slot.
    /// </summary>
    public void OnRecvChangeSkill(short code,JsonData json)
    {
        Singleton<UIManager>.Instance.endLoading();
        zMember MyMember = Singleton<GsGameData>.Instance.memberMap[Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid")];
        // Codes above 12 are looked up in skillData, the others in zcSkillData; the code must
        // exist in the map chosen.
        zSkill zskill =_lastSkillCode > 12?Singleton<GsGameData>.Instance.skillData[_lastSkillCode] : Singleton<GsGameData>.Instance.zcSkillData[_lastSkillCode];
        if (_place == 0)
        {
            zskill.used = false;
            // The slot is worked out from the skill's current places, before they are reset below.
            int skillID = zskill.defend_place == 0 ? zskill.attack_place : zskill.defend_place + 5;
            if (MyMember.skillMap.ContainsKey(skillID))
            {
                zskill.attack_place = 0;
                zskill.defend_place = 0;
                MyMember.skillMap.Remove(skillID);
            }
        }
        else
        {
            zskill.used = true;
            // Example: slot 7 gives attack_place 0 and defend_place 2; slot 3 gives attack_place 3
            // and defend_place 0.
            zskill.attack_place = this._lastSkillPlace <= 5 ? this._lastSkillPlace : 0;
            zskill.defend_place = this._lastSkillPlace > 5 ? this._lastSkillPlace - 5 : 0;
            // The slot is already taken, so the skill in it is reset to unused with no place
            // before the new one goes in. Otherwise the Add below would throw on a duplicate key.
            // A learned skill is reset in skillData; a self-created one is the slot's own.
            if (MyMember.skillMap.ContainsKey(this._lastSkillPlace))
            {
                
                int tmpCode = MyMember.skillMap[this._lastSkillPlace].code;
                zSkill tmp = tmpCode > 12 ? Singleton<GsGameData>.Instance.skillData[tmpCode] : MyMember.skillMap[this._lastSkillPlace];
                tmp.used = false;
                tmp.attack_place = 0;
                tmp.defend_place = 0;
                MyMember.skillMap.Remove(this._lastSkillPlace);
            } 

            MyMember.skillMap.Add(this._lastSkillPlace, zskill);
        }
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("skillSelectPanel"))
        {
            GameObject skillSelectPanel = Singleton<UIManager>.Instance.UIFormMap["skillSelectPanel"];
            SelectSkillPanel panelScript = skillSelectPanel.GetComponent<SelectSkillPanel>();
            panelScript.onRecvChangeSkill();
        }

        // This Find result is used without a null check, so the character panel must be active.
        PlayerProperty cangkuscript = GameObject.Find("Canvas/container/juese_panel").GetComponent<PlayerProperty>();
        if (cangkuscript!=null)
        {
            cangkuscript.onChangeSkill();
        }
    }

    /// <summary>
    /// Callback, member, price, item id and slot are stored for the reply.
    /// </summary>
    public void SendStrengthenEquipment(int id,int memberid,int silver,int pos,TweenCallback myComplete)
    {
        this.myComplete = myComplete;
        memberId = memberid;
        strengthenSilver= silver;
        this.id = id;
        equipPos = pos;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "strengthenEquipment";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendStrengthenEquipment:"+id);
    }

    /// <summary>
    /// A successful reply raises the item's strengthen level by 1 and takes its new grade from
    /// "combat", then calls the stored callback. Code 10055 only shows the failure text.
    /// </summary>
    public void OnRecvStrengthenEquipment(short code,JsonData json)
    {
        if (code == 0)
        {
            Debuger.Log("code:" + code);
            zEquipmentDate tmp;
            // Items in the inventory are found by id; equipped items are found on the member by
            // slot.
            if (Singleton<GsGameData>.Instance.equipData.ContainsKey(this.id))
            {
                tmp = Singleton<GsGameData>.Instance.equipData[this.id];
            }
            else
            {
                zMember leftmember =  Singleton<GsGameData>.Instance.memberMap[this.memberId];
                tmp = leftmember.equipMap[this.equipPos];
            }
            tmp.strengthenlevel += 1;
            tmp.grade = (int)(json["combat"]);
            Singleton<UIManager>.Instance.ShowMessage("强化成功");
            myComplete();
        }
        else if (code == 10055)
        {
            Debuger.Log("code:" + code);
            Singleton<UIManager>.Instance.ShowMessage("强化失败");
        }

        // The price is deducted on both outcomes, e.g. 5000 silver with price 1200 leaves 3800.
        int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver",silver-this.strengthenSilver);
        
        SendGetProp(2);
    }


    //########attack################
    public void SendAttack(int levelCode,TweenCallback myComplete)
    {
        // The stage code is stored for GsBattle and the callback for the end of the reply.
        this.myComplete = myComplete;
        JsonData data = new JsonData();
        this.levelCode = levelCode;
        data["code"] = levelCode;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getWarLog";
        rq._code = (ushort)MsgInfo.MsgWar;
        rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
        rq.json = data.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("SendAttack "+rq.json);
    }

    /// <summary>
    /// On success shows the battle log in the attack panel, stores chivalrous points and calls the
    /// stored callback. On 10082 it reports the error and plays the failure sound.
    /// </summary>
    public void OnRecvAttact(short code, JsonData json)
    {
        Singleton<UIManager>.Instance.endLoading();
        if(code == 0)
        {
            Debuger.Log("OnRecvAttact:" + json.ToJson());
            // The attack prefab is created once and kept in GsGameData, then reattached for each
            // battle.
            if (Singleton<GsGameData>.Instance.atkObj == null)
            {
                Singleton<GsGameData>.Instance.atkObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Attack/attack")) as GameObject;
            }
            GsBattle ga = Singleton<GsGameData>.Instance.atkObj.GetComponent<GsBattle>();
            GameObject attack_container = GameObject.Find("Canvas/container/chuangdang_panel/chuangdangContainer/attack_panel");
            // SetParent with false keeps the prefab's local layout under the new parent.
            Singleton<GsGameData>.Instance.atkObj.transform.SetParent(attack_container.transform, false);
            ga.OnInit(json, levelCode);
            int chivalrous = (int)json["chivalrous"];
            // The server's chivalrous value replaces the local one.
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("chivalrous", chivalrous);
            myComplete();
        }
        else if (code == 10082)
        {
            OnRecvError(code);
            if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
            {
                GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
                ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
                Singleton<SoundManager>.Instance.playAudio(chatpanel.audiosource,"failure",2,false);
            }
        }
    }
    #endregion

    #region 聊天
    /// <summary>
    /// Sent on the war channel with no body; OnRecvWar has no case for it.
    /// </summary>
    public void SendWorldChatSwitch()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "canReceiveMsg";
        rq._code = (ushort)MsgInfo.MsgWar;
        rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
        rq.Send();
        Debuger.Log("SendWorldChatSwitch");
    }
    /// <summary>
    /// Sends one world chat line; incoming chat arrives through OnRecvServerMessage as "getmsg".
    /// </summary>
    public void SendWorldChat(string str)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "sendMsg";
        rq._code = (ushort)MsgInfo.MsgWar;
        rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
        JsonData json = new JsonData();
        json["msg"] = str;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendWorldChat:"+str);
    }

    /// <summary>
    /// Adds a chat line with the sender's vip, prestige level and organisation, only if the chat
    /// form is open.
    /// </summary>
    public void OnRecvChatMessage(short code, JsonData json)
    {
        Debuger.Log("OnRecvChatMessage:" + json.ToJson());
        JsonData msg = json["msg"];
        string name = (string)msg["nickname"];
        string str = (string)msg["msg"];
        int vip = (int)msg["vip"];
        string orgname = (string)msg["orgName"];
        int prestigelevel = (int)msg["prestigeLevel"];
        if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel")){
            GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
            ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
            chatpanel.CreateChatInfoItem(name,vip,prestigelevel,orgname,str);
        }
    }
    #endregion

    #region fastAddtack
    /// <summary>
    /// Requests a quick fight for the given group and shows the loading indicator.
    /// </summary>
    public void SendGetquickAttack(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "quickfight";
        rq._code = (ushort)MsgInfo.MsgWar;
        rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
        JsonData json = new JsonData();
        json["groupid"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("quickfight");
        Singleton<UIManager>.Instance.startLoading();
    }

    /// <summary>
    /// Charges the fight cost, credits silver and any equipment, queues reward tips and plays a
    /// sound.
    /// </summary>
    public void OnRecvGetquickAttack(short code, JsonData json = null)
    {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log("OnRecvquickAttack:" + json.ToJson());
        int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");

        int num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("quickfightnum");
        // Cost grows by 5 per fight already taken: with quickfightnum 3 it is 20 + 15 = 35 acer,
        // and the count becomes 4.
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer", acer - (20+5*(num)));
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("quickfightnum",++num);
        JsonData warlog = json["warlog"];
        int canAddequipment = (int)(warlog["canAddequipment"]);
        int silver = (int)(warlog["silver"]);
        JsonData elist = warlog["elist"];
        JsonData plist = warlog["plist"];
        int silver1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver + silver1);
        // Equipment is added only when canAddequipment is nonzero and elist exists.
        if (canAddequipment != 0 && elist!=null)
        {
            for (int n = 0; n < elist.Count; n++)
            {
                int equipcode = (int)elist[n]["code"];
                zEquipmentDate equipData = new zEquipmentDate()
                {
                    id = (int)elist[n]["id"],
                    code = (int)elist[n]["code"],
                    grade = (int)elist[n]["force"],
                    strengthenlevel = (int)elist[n]["strengthenlimit"],
                    locked = (int)elist[n]["locked"],
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[equipcode].weapontype
                };

                // Same fourteen stat keys as in OnRecvGetEquipment.
                JsonData data = LitJson.JsonMapper.ToObject(elist[n]["attach"].ToJson());
                if (data.Contains("min_attack"))
                {
                    int addmin_attack = (int)data["min_attack"];
                    equipData.addvalueMap.Add("min_attack", addmin_attack);
                }
                if (data.Contains("max_attack"))
                {
                    int addmax_attack = (int)data["max_attack"];
                    equipData.addvalueMap.Add("max_attack", addmax_attack);
                }
                if (data.Contains("hp"))
                {
                    int addhp = (int)data["hp"];
                    equipData.addvalueMap.Add("hp", addhp);
                }
                if (data.Contains("mp"))
                {
                    int addmp = (int)data["mp"];
                    equipData.addvalueMap.Add("mp", addmp);
                }
                if (data.Contains("speed"))
                {
                    int addspeed = (int)data["speed"];
                    equipData.addvalueMap.Add("speed", addspeed);
                }
                if (data.Contains("exert"))
                {
                    int addexert = (int)data["exert"];
                    equipData.addvalueMap.Add("exert", addexert);
                }
                if (data.Contains("crit"))
                {
                    int addcrit = (int)data["crit"];
                    equipData.addvalueMap.Add("crit", addcrit);
                }
                if (data.Contains("critchance"))
                {
                    int addcritchance = (int)data["critchance"];
                    equipData.addvalueMap.Add("critchance", addcritchance);
                }
                if (data.Contains("hit"))
                {
                    int addhit = (int)data["hit"];
                    equipData.addvalueMap.Add("hit", addhit);
                }
                if (data.Contains("dodge"))
                {
                    int adddodge = (int)data["dodge"];
                    equipData.addvalueMap.Add("dodge", adddodge);
                }
                if (data.Contains("unload"))
                {
                    int addunload = (int)data["unload"];
                    equipData.addvalueMap.Add("unload", addunload);
                }
                if (data.Contains("defend_rate"))
                {
                    int adddefend_rate = (int)data["defend_rate"];
                    equipData.addvalueMap.Add("defend_rate", adddefend_rate);
                }
                if (data.Contains("attack_rate"))
                {
                    int addattack_rate = (int)data["attack_rate"];
                    equipData.addvalueMap.Add("attack_rate", addattack_rate);
                }
                if (data.Contains("defense"))
                {
                    int adddefense = (int)data["defense"];
                    equipData.addvalueMap.Add("defense", adddefense);
                }

                Singleton<GsGameData>.Instance.equipmentList.Add(equipData);
                Singleton<GsGameData>.Instance.equipData.Add(equipData.id, equipData);
                // Equipment tips use the quality colour and name from equipCfgMap.
                Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.equipCfgMap[equipcode].quality_id - 1] + ">" + Singleton<GsGameData>.Instance.equipCfgMap[equipcode].name + "</color>");
            }
        }
        if(plist!=null)
        {
            for (int n = 0; n < plist.Count; n++)
            {
                int code1 = (int)plist[n]["code"];
                int num1 = (int)plist[n]["num"];
                string name = Singleton<GsGameData>.Instance.propCfgMap[code1].name;
                Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id - 1]+">"+name+"*"+num1+"</color>");
            }
        }
        Singleton<UIManager>.Instance.tips.Enqueue("获得银两："+silver);
        // ShowMessage is called after all tips are queued.
        Singleton<UIManager>.Instance.ShowMessage();
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
        {
            GameObject chuangdangPanel = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
            ChuangDangPage chatpanel = chuangdangPanel.GetComponent<ChuangDangPage>();
            Singleton<SoundManager>.Instance.playAudio(chatpanel.audiosource,"get_prop",2,false);
        }

    }
    #endregion

    #region 奖励
    /// <summary>
    /// Claims accumulated profit; the reply comes on the war channel.
    /// </summary>
    public void SendGetProfit()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "getprofit";
        rq._code = (ushort)MsgInfo.MsgWar;
        rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
        rq.Send();
        Debuger.Log("getprofit");
    }

    /// <summary>
    /// Credits silver and experience; members with level-ups are refetched from the server, others
    /// get their experience added locally.
    /// </summary>
    public void OnRecvGetProfit(short code, JsonData json = null)
    {
        Debuger.Log("OnRecvGetProfit:" + json.ToJson());
        if (json.Contains("warlog")) {
            JsonData warlog = json["warlog"];
            int silver = (int)warlog["silver"];
            int exp = (int)warlog["exp"];
            JsonData expinfo = warlog["expinfo"];
            int silver1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver + silver1);
            for (int i = 0; i < expinfo.Count; i++) {
                zMember member = Singleton<GsGameData>.Instance.memberMap [(int)expinfo [i] ["playerid"]];
                int levelnum = (int)expinfo[i]["levelnum"];
                // A level-up adds the levels locally and reloads the member's stats.
                if (levelnum>0) {
                    member.level += levelnum;
                    Singleton<GsGameData>.Instance.gamenet.SendGetPlayerInfo (member.id);
                } else {
                    member.exp += (int)expinfo [i] ["exp"];
                }
            }
            Singleton<UIManager>.Instance.tips.Enqueue("获得经验：" + exp);
            Singleton<UIManager>.Instance.tips.Enqueue("获得银两：" + silver);
            Singleton<UIManager>.Instance.ShowMessage();
        } else {
            // A reply without warlog only shows a retry message.
            Singleton<UIManager>.Instance.ShowMessage("请稍后再试!");
        }
    }
    #endregion
    #region 助战
    /// <summary>
    /// Sends the three attack-setting rows; atkSetList must hold at least three rows.
    /// </summary>
    public void SendClintConfig()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "saveClintConfig";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        Hashtable hash = new Hashtable();
         hash["p"] = Singleton<GsGameData>.Instance.atkSetList[0];
         hash["e"] = Singleton<GsGameData>.Instance.atkSetList[1];
         hash["l"] = Singleton<GsGameData>.Instance.atkSetList[2];
        // The settings are serialised to a string first, so "jsonData" holds JSON text inside the
        // outer JSON.
        json["jsonData"] = LitJson.JsonMapper.ToJson(hash);
        rq.json = json.ToJson();
        rq.Send();
    }
    #endregion

    #region EquipmentInventory
    /// <summary>
    /// Sells one item by id; the reply is handled by OnRecvSellEuipment.
    /// </summary>
    public void SendSellSingelEquipment(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "sellEquipment";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
    }

    /// <summary>
    /// Sells all items of the listed qualities under the same action.
    /// </summary>
    public void SendSellAllEquipment(string str)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "sellEquipment";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["qualityids"] = str;
        rq.json = json.ToJson();
        rq.Send();
    }

    /// <summary>
    /// Credits the reported silver and shows how many items were sold.
    /// </summary>
    public void OnRecvSellEuipment(short code, JsonData json)
    {
        Debuger.Log("OnRecvSellEuipment:" + json.ToJson());
        int type = (int)(json["type"]);
        int silver = (int)(json["silver"]);
        int sellnum = (int)(json["sellnum"]);
        int silver1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver+silver1);
        Singleton<UIManager>.Instance.ShowMessage("出售了"+ sellnum + "件装备,获得了" + silver+"银两");
        // With reply type 2 the inventory is reloaded from the server.
        if (type ==2)
        {
            SendGetEquipment();
        }
    }

    /// <summary>
    /// Toggles the lock on one item; the server decides the new state.
    /// </summary>
    public void SendLockOrUnLockEquip(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "equipmentlockOrunlock";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendLearnSkill");
    }

    /// <summary>
    /// Only confirms; the locked flag in local data is not changed here.
    /// </summary>
    public void OnRecvLockEquip(short code, JsonData json)
    {
        Debuger.Log("OnRecvLockEquip:" + json.ToJson());
        Singleton<UIManager>.Instance.TestShowMessage(bottomCanvas,"操作成功！");
    }

    /// <summary>
    /// Takes apart one item by id.
    /// </summary>
    public void SendResolveSingelEquipment(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "disassembleEquipment";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
    }

    /// <summary>
    /// Takes apart all items of the listed qualities.
    /// </summary>
    public void SendResolveAllEquipment(string str)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "disassembleEquipment";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["qualityids"] = str;
        rq.json = json.ToJson();
        rq.Send();
    }

    /// <summary>
    /// Shows tips for the props gained, reloads the inventory when reply type is 2, then reloads
    /// props.
    /// </summary>
    public void OnRecvResolveEuipment(short code,JsonData json)
    {
        
        Debuger.Log("OnRecvResolveEuipment:" + json.ToJson());
        int num = (int)json["num"];
        int type = (int)json["type"];
        JsonData plist = json["plist"];
        // plist may be absent; then no tips are shown, but the reloads still run.
        if (plist != null)
        {
            for (int i = 0; i < plist.Count; i++)
            {
                int code1 =(int)plist[i]["code"];
                int num1 = (int)plist[i]["num"];
                string name = Singleton<GsGameData>.Instance.propCfgMap[code1].name;
            Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id - 1]+">"+name+"*"+num1+"</color>");
            }
            Singleton<UIManager>.Instance.ShowMessage();
        }
        if (type == 2)
        {
            SendGetEquipment();
        }
        SendGetProp(2);
    }

    /// <summary>
    /// The expansion kind and amount are kept for the reply.
    /// </summary>
    public void SendBuyPanel(int num,string str)
    {
        buyname = str;
        buynum = num;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "extendedPackage";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["num"] = num;
        json["type"] = str;
        rq.json = json.ToJson();
        rq.Send();
    }

    /// <summary>
    /// Raises the capacity counter for the stored kind by the stored amount and adds that many
    /// boxes to the storage panel, which must exist.
    /// </summary>
    public void OnRecvBuyPanel(short code, JsonData json)
    {
        Debuger.Log("RecvBuyPanel:" + json.ToJson());
        int num = 0;
        switch (buyname)
        {
            case "equipment":
                 // Example: equipmentNum 40 and buynum 10 give 50.
                 num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum");
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("equipmentNum",num+buynum);
                break;
            case "skill":
                 num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum");
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("wxNum",num+buynum);
                break;
            case "member":
                 num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum");
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("playerNum",num+buynum);
                break;
            default:
                break;
        }
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        PlayerStorage cangkuscript = cangkuPanel.GetComponent<PlayerStorage>();
        cangkuscript.addCangkuBox(buynum, buyname,1);
        SendGetProp(2);
    }

    /// <summary>
    /// Stores the callback that reports the result of the combine.
    /// </summary>
    public void SendSynthetic(int code,TweenCallback mycomplete)
    {
        myComplete = mycomplete;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "synthetic";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["code"] = code;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendLearnSkill");
    }

    /// <summary>
    /// Code 0 adds the new item and sets isSuccessSynth true; 10017 sets it false. Both run the
    /// callback, and props are reloaded in every case.
    /// </summary>
    public void OnRecvSyntheticEquip(short code, JsonData json)
    {
        Debuger.Log("OnRecvLearnSkill:" + json.ToJson());
        if (code == 0)
        {
            // The key is looked up exactly as "equiment".
            if (json.Contains("equiment"))
            {
                JsonData elist = json["equiment"];
                int codeEquip = (int)elist["code"];
                zEquipmentDate equipData = new zEquipmentDate()
                {
                    id = (int)elist["id"],
                    code = codeEquip,
                    grade = (int)elist["force"],
                    strengthenlevel = (int)elist["strengthenlimit"],
                    locked = (int)elist["locked"],
                    pos = Singleton<GsGameData>.Instance.equipCfgMap[codeEquip].pos,
                    weapontype = Singleton<GsGameData>.Instance.equipCfgMap[codeEquip].weapontype
                };

                // Same fourteen stat keys as in OnRecvGetEquipment.
                JsonData data = LitJson.JsonMapper.ToObject(elist["attach"].ToJson());
                if (data.Contains("min_attack"))
                {
                    int addmin_attack = (int)data["min_attack"];
                    equipData.addvalueMap.Add("min_attack", addmin_attack);
                }
                if (data.Contains("max_attack"))
                {
                    int addmax_attack = (int)data["max_attack"];
                    equipData.addvalueMap.Add("max_attack", addmax_attack);
                }
                if (data.Contains("hp"))
                {
                    int addhp = (int)data["hp"];
                    equipData.addvalueMap.Add("hp", addhp);
                }
                if (data.Contains("mp"))
                {
                    int addmp = (int)data["mp"];
                    equipData.addvalueMap.Add("mp", addmp);
                }
                if (data.Contains("speed"))
                {
                    int addspeed = (int)data["speed"];
                    equipData.addvalueMap.Add("speed", addspeed);
                }
                if (data.Contains("exert"))
                {
                    int addexert = (int)data["exert"];
                    equipData.addvalueMap.Add("exert", addexert);
                }
                if (data.Contains("crit"))
                {
                    int addcrit = (int)data["crit"];
                    equipData.addvalueMap.Add("crit", addcrit);
                }
                if (data.Contains("critchance"))
                {
                    int addcritchance = (int)data["critchance"];
                    equipData.addvalueMap.Add("critchance", addcritchance);
                }
                if (data.Contains("hit"))
                {
                    int addhit = (int)data["hit"];
                    equipData.addvalueMap.Add("hit", addhit);
                }
                if (data.Contains("dodge"))
                {
                    int adddodge = (int)data["dodge"];
                    equipData.addvalueMap.Add("dodge", adddodge);
                }
                if (data.Contains("unload"))
                {
                    int addunload = (int)data["unload"];
                    equipData.addvalueMap.Add("unload", addunload);
                }
                if (data.Contains("defend_rate"))
                {
                    int adddefend_rate = (int)data["defend_rate"];
                    equipData.addvalueMap.Add("defend_rate", adddefend_rate);
                }
                if (data.Contains("attack_rate"))
                {
                    int addattack_rate = (int)data["attack_rate"];
                    equipData.addvalueMap.Add("attack_rate", addattack_rate);
                }
                if (data.Contains("defense"))
                {
                    int adddefense = (int)data["defense"];
                    equipData.addvalueMap.Add("defense", adddefense);
                }

                Singleton<GsGameData>.Instance.equipmentList.Add(equipData);
                Singleton<GsGameData>.Instance.equipData.Add(equipData.id, equipData);
            }
            Singleton<GsGameData>.Instance.isSuccessSynth = true;
            myComplete();
        }
        else if(code == 10017)
        {
            Singleton<GsGameData>.Instance.isSuccessSynth = false;
            myComplete();
        }
        SendGetProp(2);
    }
    #endregion

    #region skillInventory
    /// <summary>
    /// Converts one skill book by id; the reply reports the silver gained.
    /// </summary>
    public void SendLearnSkill(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "zenSkill";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendLearnSkill");
    }

    /// <summary>
    /// Same action for all books of the listed qualities.
    /// </summary>
    public void SendLearnAllSkill(string str)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "zenSkill";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["qualityids"] = str;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendLearnALLSkill");
    }

    /// <summary>
    /// Credits the reported silver and reloads props with type 1, which refreshes the skill view.
    /// </summary>
    public void OnRecvLearnSkill(short code,JsonData json)
    {
        Debuger.Log("OnRecvLearnSkill:" + json.ToJson());
        int silver = (int)(json["silver"]);
        int silver1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver",silver+silver1);
        Singleton<UIManager>.Instance.ShowMessage( "获得"+silver+"银两" );
        SendGetProp(1);
    }

    /// <summary>
    /// The item id is kept so the used book can be removed from propList when the reply arrives.
    /// </summary>
    public void SendStudySkill(int id)
    {
        this.id = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.action = "studySkill";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendStudySkill:"+id);
    }

    /// <summary>
    /// Removes the used book, refreshes the skill view, then adds the new skill on code 0 or shows
    /// a failure on 10025.
    /// </summary>
    public void OnRecvStudySkill(short code, JsonData json)
    {
        Debuger.Log("OnRecvStudySkill:" + json.ToJson());
        int place = 0;
        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {
            if(Singleton<GsGameData>.Instance.propList[i].id == id)
            {
                place = i;
                break;
            }
        }
        // The book is removed on both success and failure.
        Singleton<GsGameData>.Instance.propList.RemoveAt(place);
        // The storage panel must exist here, since its transform is read without a check.
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        PlayerStorage cangkuscript = cangkuPanel.GetComponent<PlayerStorage>();
        cangkuscript.SkillInfoInit();
        if (code == 0)
        {
            JsonData skill = json["skill"];
            int code1 = (int)skill["code"];
            zSkill zcskill = new zSkill()
            {
                code = code1,
                id = (int)skill["id"],
                attack_place = (int)skill["attack_place"],
                defend_place = (int)skill["defend_place"],
                used = false,
                skilltype = 1,
                quality = Singleton<GsGameData>.Instance.skillCfgMap_1[code1].quality_id
            };

            // skillData is keyed by skill code, so the code must not already be present.
            Singleton<GsGameData>.Instance.skillData.Add(zcskill.code, zcskill);
            Singleton<UIManager>.Instance.ShowMessage("你学会一样新技能");
        }
        else if (code == 10025)
        {
            Singleton<UIManager>.Instance.ShowMessage("习武失败");
        }
    }

    #endregion

    #region 归隐
    /// <summary>
    /// The member id is kept for the reply.
    /// </summary>
    public void SendHidePlayerMember(int id)
    {
        memberId = id;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "hidePlayerMember";
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("hidePlayerMember");
    }

    /// <summary>
    /// Drops the member from memberMap and memberList and refreshes the member view of the storage
    /// panel.
    /// </summary>
    public void OnRecvhideplayerMember(short code,JsonData json)
    {
        Debuger.Log("OnRecvhideplayerMember:" + json.ToJson());
        zMember player = Singleton<GsGameData>.Instance.memberMap[memberId];
        Singleton<GsGameData>.Instance.memberMap.Remove(memberId);
        Singleton<GsGameData>.Instance.memberList.Remove(player);
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        PlayerStorage cangkuscript = cangkuPanel.GetComponent<PlayerStorage>();
        cangkuscript.MemberInfoInit();
        Singleton<UIManager>.Instance.ShowMessage("归隐成功");
    }

    #endregion

    /// <summary>
    /// Requests one milestone group; the group id is kept as a fallback key.
    /// </summary>
    public void sendMilepost(int groupId) {
        _lastPostGropuId = groupId;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.action = "milepost";
        JsonData json = new JsonData();
        json["groupid"] = groupId;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("sendMilepost " + json.ToJson());
        Singleton<UIManager>.Instance.startLoading();
    }

    /// <summary>
    /// Rebuilds the new-milestone group list, stores each entry under "groupid_subid", and records
    /// count and progress for the group.
    /// </summary>
    public void onRecvMielpost(short code ,JsonData json) {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log ("onRecvMailpost " + json.ToJson());
        int groupId = _lastPostGropuId;
        Singleton<GsGameData>.Instance.newMileGroupId.Clear ();
        if (json.Contains ("groupids")) {
            // The comma list is split and empty parts are skipped, so "3,5," yields "3" and "5".
            string[] ids = json["groupids"].ToString ().Split (',');
            foreach (string id in ids) {
                if (id != string.Empty) {
                    Singleton<GsGameData>.Instance.newMileGroupId.Add (id);
                }
            }
			if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
			{
				MainPage main = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
				main.updateNewMail();
			}
        }
        if (json.Contains ("list")) {
            for (int i = 0; i < json ["list"].Count; i++) {
                // groupId takes the value of each entry, so count and progress are stored under
                // the last entry's group.
                groupId = (int)json ["list"] [i] ["groupid"];
                zMilePost milepost = LitJson.JsonMapper.ToObject <zMilePost>(json ["list"] [i].ToJson ());
                if (Singleton<GsGameData>.Instance.milePostMap.ContainsKey (milepost.groupid + "_" + milepost.subid)) {
                    Singleton<GsGameData>.Instance.milePostMap.Remove (milepost.groupid + "_" + milepost.subid);
                }
                // An existing entry with the same key is replaced, not duplicated.
                Singleton<GsGameData>.Instance.milePostMap.Add (milepost.groupid + "_" + milepost.subid, milepost);
            }
            // Count and progress are removed together because they are added together below.
            if (Singleton<GsGameData>.Instance.mileProgress.ContainsKey (groupId)) {
                Singleton<GsGameData>.Instance.MilePostCount.Remove (groupId);
                Singleton<GsGameData>.Instance.mileProgress.Remove (groupId);
            }
            // Example: a list of 4 entries for group 2 stores a count of 4 and the reply's
            // progress under key 2.
            Singleton<GsGameData>.Instance.MilePostCount.Add (groupId, json ["list"].Count);
            Singleton<GsGameData>.Instance.mileProgress.Add (groupId, (int)json ["progress"]);
			if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("MilestoneView"))
			{
				GameObject MilestonePanel = Singleton<UIManager>.Instance.UIFormMap["MilestoneView"];
				MilestoneView script = MilestonePanel.GetComponent<MilestoneView> ();
				script.onChangeLabel(groupId);
			}       
        }
    }

    /// <summary>
    /// The group id is kept so its milestones can be fetched again after the claim.
    /// </summary>
    public void sendGetMilepostgift(string id,int groupId) {
		_lastGropuId = groupId;
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.action = "getMilepostgift";
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        Singleton<UIManager>.Instance.startLoading();
        rq.Send();
    }

    /// <summary>
    /// Credits acer, silver and props from the reply with a tip for each, refreshes the main page
    /// and requests the group again.
    /// </summary>
    public void onRecvGetMilepostgift(short code,JsonData json) {
        Singleton<UIManager>.Instance.endLoading();
		Singleton<UIManager>.Instance.tips.Enqueue("领取成功");
		if ((int)json["acer"] > 0) {
			int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
			Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", acer + (int)json["acer"]);
			Singleton<UIManager>.Instance.tips.Enqueue("获得元宝："+(int)json["acer"]);
		}
		if ((int)json["silver"] > 0) {
			int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
			Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver + (int)json["silver"]);
			Singleton<UIManager>.Instance.tips.Enqueue("获得银两："+(int)json["silver"]);
		}
		if (json.Contains ("plist") && json ["plist"].Count > 0) {
			JsonData plist = json["plist"];
			if (plist != null)
			{
				for (int i = 0; i < plist.Count; i++)
				{
					int code1 =(int)plist[i]["code"];
					int num1 = (int)plist[i]["num"];
					string name = Singleton<GsGameData>.Instance.propCfgMap[code1].name;
					Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id - 1]+">"+name+"*"+num1+"</color>");
				}
			}
			SendGetProp(2);
		}
		Singleton<UIManager>.Instance.ShowMessage();
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
		{
			MainPage main = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
			main.SetGoldText();
			main.SetSliverText();
		}
		// Reloads the claimed group so its entries show their new state.
		sendMilepost (_lastGropuId);
    }

	/// <summary>
	/// Requests the list of purchasable pay items.
	/// </summary>
	public void sendGetpayitem() {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.action = "getpayitem" ;
		rq.Send ();
		Debuger.Log ("sendGetpayitem");
	}

	/// <summary>
	/// The items string is split on commas into payItemList, and the recharge panel is refreshed if
	/// open.
	/// </summary>
	public void onRecvGetPayItem(short code,JsonData json) {
		Debuger.Log ("onRecvGetpayitem " + json.ToJson ());
		string str = json ["items"].ToString ();
		string[] strs = str.Split (',');
		Singleton<GsGameData>.Instance.payItemList = new System.Collections.Generic.List<string> (strs);
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("RechargePanel"))
		{
			GameObject chargepanel = Singleton<UIManager>.Instance.UIFormMap["RechargePanel"];
			RechargePanel script = chargepanel.GetComponent<RechargePanel> ();
			script.setupRecharge ();
		}
	}

	/// <summary>
	/// Creates a pay order for the given item code.
	/// </summary>
	public void sendCreatePayorder(int code) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.action = "createPayorder";
		JsonData json = new JsonData ();
		json ["code"] = code;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("sendCreatePayorder " + json.ToJson ());
	}

	public void onRecvCreatePayorder(short code,JsonData json) {
		Debuger.Log ("onRecvCreatePayorder " + json.ToJson ());
	}

	/// <summary>
	/// flash 0 only reads the shop; the value is kept for the charge check in the reply.
	/// </summary>
	public void sendGetShopItem(int flash = 0) {
        flush = flash;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.action = "getshopitem" ;
		JsonData json = new JsonData ();
		json ["flash"] = flash;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("sendGetShopItem" + json.ToJson ());
	}

	/// <summary>
	/// Rebuilds shopItems from the listed ids, stores prices and the refresh count, charges for a
	/// paid refresh and updates the vip config.
	/// </summary>
	public void onRecvGetShopItem(short code,JsonData json) {
		Debuger.Log ("onRecvGetShopItem " + json.ToJson ());
		string shopitems = (string)json ["shopitems"];
		// Empty parts are removed; each remaining part must parse as an integer, and only ids in
		// shopItemCfgs are kept.
		string[] shops = shopitems.Split (new Char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		Singleton<GsGameData>.Instance.shopItems.Clear ();
		for (int i = 0; i < shops.Length; i++) {
            if(Singleton<GsGameData>.Instance.shopItemCfgs.ContainsKey(int.Parse(shops[i])))
            {
                Debuger.Log("add into"+i);
                Singleton<GsGameData>.Instance.shopItems.Add (int.Parse (shops [i]), Singleton<GsGameData>.Instance.shopItemCfgs [int.Parse (shops [i])]);
            }
		}
		Singleton<GsGameData>.Instance.reduceSliver = (int)json ["reduceSliver"];
		Singleton<GsGameData>.Instance.reduceAcer = (int)json ["reduceAcer"];
        // The check reads the previous shopFlash before the next line overwrites it, so a refresh
        // is charged 50 acer only when a count was already recorded.
        if(Singleton<GsGameData>.Instance.shopFlash >0 && flush == 1)
        {
            int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", acer-50);
        }
		Singleton<GsGameData>.Instance.shopFlash = (int)json ["flash"];
		// The vip config is replaced from the reply on every shop load.
		Singleton<GsGameData>.Instance.vipConfig = LitJson.JsonMapper.ToObject <zVipConfig>(json["vipconfig"].ToJson());
        GameObject shoppanel =GameObject.Find("Canvas/container/shop_panel");
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shop_panel"))
        {
            Debuger.Log("refresh shopPanel");
            GameShop shopPanel = Singleton<UIManager>.Instance.UIFormMap["shop_panel"].GetComponent<GameShop>();
            shopPanel.refreshPanel();
        }
	}

	/// <summary>
	/// Buys one shop item by id and shows the loading indicator.
	/// </summary>
	public void sendBuyShopItem(int id){
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.action = "buyshopitem" ;
		JsonData json = new JsonData ();
		json ["id"] = id;
		rq.json = json.ToJson ();
		rq.Send ();
		Singleton<UIManager>.Instance.startLoading ();
	}

	/// <summary>
	/// Stores new prices, rebuilds shopItems, subtracts the acer and silver totals from the reply
	/// and refreshes the shop.
	/// </summary>
	public void onRecvBuyShopItem(short code,JsonData json) {
		Debuger.Log ("onRecvBuyShopItem " + json.ToJson ());
		Singleton<UIManager>.Instance.endLoading ();
		Singleton<GsGameData>.Instance.reduceAcer = (int)json ["reduceAcer"];
		Singleton<GsGameData>.Instance.reduceSliver = (int)json ["reduceSliver"];
		JsonData shopsitems = json ["shopitems"];
		// Empty parts are skipped before parsing.
		string[] strs = shopsitems.ToString ().Split (',');
		Singleton<GsGameData>.Instance.shopItems.Clear ();
		foreach (string str in strs) {
			if (str != string.Empty && Singleton<GsGameData>.Instance.shopItemCfgs.ContainsKey (int.Parse (str))) {
				Singleton<GsGameData>.Instance.shopItems.Add (int.Parse (str), Singleton<GsGameData>.Instance.shopItemCfgs [int.Parse (str)]);
			}
		}

		int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("acer");
		// Example: 500 acer stored and tolacer 120 leave 380.
		Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", acer - (int)json ["tolacer"]);
		int sliver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("silver");
		Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("silver", sliver - (int)json ["tolsliver"]);
		GameObject shoppanel =GameObject.Find("Canvas/container/shop_panel");
		if (shoppanel!=null)
		{
			Debuger.Log("refresh shopPanel");
			GameShop shopPanel = shoppanel.GetComponent<GameShop>();
			shopPanel.refreshPanel();
        }
        Singleton<UIManager>.Instance.ShowMessage("购买成功");
	}

	/*
	 * Friend 系统
	 */
	public void sendMyFriendlist(){
		type = type;
		// Requests the friend list; the reply replaces friendMap.
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "myFriendlist" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.Send ();
		Debuger.Log ("sendMyFriendlist");
	}

	/// <summary>
	/// Rebuilds friendMap keyed by friend id and tells the friends panel if it is open.
	/// </summary>
	public void onRecvMyFriendlist(short code,JsonData json) {
		Debuger.Log ("onRecvMyFriendlist:" + json.ToJson ());
		Singleton<GsGameData>.Instance.friendMap.Clear ();
		for (int i = 0; i < json ["list"].Count; i++) {
			zFriend friend = LitJson.JsonMapper.ToObject <zFriend>(json ["list"] [i].ToJson ());
			Singleton<GsGameData>.Instance.friendMap.Add (friend.id, friend);
		}

		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("FriendsPanel"))
		{
			GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
			FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
			findFriend.onRecvMyFriends();
		}
	}

	/// <summary>
	/// Requests pending friend requests.
	/// </summary>
	public void sendMyFriendlistForwait(){
		type = type;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "myFriendlistForwait" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		rq.Send ();
		Debuger.Log ("sendMyFriendlistForwait");
	}

	/// <summary>
	/// Returns early on a nonzero code; otherwise rebuilds applyFriendMap and the setting that
	/// allows new requests.
	/// </summary>
	public void onRecvMyFriendlistForwait(short code, JsonData json)
	{
		Debuger.Log ("onRecvMyFriendlistForwait:" + json.ToJson ());
		if (code != 0) {
			return;
		}
		Singleton<GsGameData>.Instance.applyFriendMap.Clear ();
		for (int i = 0; i < json ["list"].Count; i++) {
			zFriend friend = LitJson.JsonMapper.ToObject <zFriend>(json ["list"] [i].ToJson ());
			Singleton<GsGameData>.Instance.applyFriendMap.Add (friend.id, friend);
		}
		// A server value of 0 means requests are allowed, the same mapping sendSetAddFriendConf
		// uses when sending.
		Singleton<GsGameData>.Instance.canAddfriend = (int)json ["canaddfriend"] == 0;
		GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
		if (findFriendPanel != null)
		{
			FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
			findFriend.onRecvApplyFriends();
		}
	}

	/// <summary>
	/// Sends true as 0 and false as 1, matching how onRecvMyFriendlistForwait reads the setting.
	/// </summary>
	public void sendSetAddFriendConf(bool config){
		addFriendConfig = config;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "setaddfriendconf" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["canaddfriend"] = config ? 0 : 1;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("sendSetAddFriendConf config：" + config);
	}

	/// <summary>
	/// The setting is applied locally only when the server accepts it.
	/// </summary>
	public void onRecvSetAddFriendConf(short code, JsonData json)
	{
		if (code != 0) {
			return;
		}
		Singleton<GsGameData>.Instance.canAddfriend = addFriendConfig;
		Debuger.Log ("onRecvSetAddFriendConf addFriendConfig:" + addFriendConfig);
	}


	/// <summary>
	/// Searches for a player by the given key.
	/// </summary>
	public void sendFindfriendinfo(string name){
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "findfriendinfo" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["key"] = name;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("sendFindfriendinfo " + json.ToJson ());
	}

	/// <summary>
	/// Returns on a nonzero code or when the friends panel is not open; otherwise clears the
	/// previous search and shows the match's head, name, organisation, force and online state.
	/// </summary>
	public void onRecvFindFriendInfo(short code, JsonData json)
	{
		Debuger.Log ("onRecvFindFriendInfo:" + json.ToJson ());
		if (code != 0) {
			return;
		}
		GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
		if (findFriendPanel == null)
		{
			return;
		}
		FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
		findFriend.findFriendUid = (int)json ["uid"];
		findFriend.findFriendMap.Clear ();
		findFriend.FindFriendMemerList.Clear ();
        // A new PlayerHead receives the match's head values by index.
        PlayerHead myhead = new PlayerHead ();
        for (int i = 0; i < json ["diyface"].Count; i++) {
            myhead.Heads[i] = (int)json ["diyface"] [i];
        }
        findFriend.onFindFriend (myhead,
            json ["nickname"].ToString (), 
            json ["orgname"].ToString (), (int)json ["termforce"],(int)json["online"] );
	}

	/// <summary>
	/// Sends a friend request to the named player.
	/// </summary>
	public void sendAddfriend(string friend) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "addfriend" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["friend"] = friend;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >> addfriend " + friend);
	}

	public void onRecvAddfriend(short code, JsonData json) {
		Debuger.Log ("onRecvAddfriend:" + json.ToJson ());
		Singleton<UIManager>.Instance.ShowMessage("申请发送成功");
	}

	/// <summary>
	/// Answers a friend request with the given status.
	/// </summary>
	public void sendAuditfriend(int status, int id) {
		_auditId = id;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "auditfriend" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["status"] = status;
		json ["id"] = id;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendAuditfriend id:" + id + " status:" + status);
	}

	/// <summary>
	/// Clears both friend maps and requests the lists and flags again, so the panel shows the
	/// server's state.
	/// </summary>
	public void onRecvAuditfriend(short code, JsonData json) {
		Debuger.Log ("onRecvMyFriendlistForwait:" + json.ToJson ());
		Singleton<GsGameData>.Instance.applyFriendMap.Clear ();
		Singleton<GsGameData>.Instance.friendMap.Clear ();
		sendMyFriendlistForwait();
		sendMyFriendlist ();
        sendNewMessage ();
	}

	/// <summary>
	/// Removes a friend by id.
	/// </summary>
	public void sendDelfriend(int id) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "delfriend" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["id"] = id;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> delfriendinfo id:" + id);
	}

	/// <summary>
	/// Clears friendMap and reloads it from the server.
	/// </summary>
	public void onRecvDelfriend(short code, JsonData json) {
		Debuger.Log ("onRecvDelfriendifo:" + json.ToJson ());
		Singleton<GsGameData>.Instance.friendMap.Clear ();
		sendMyFriendlist ();
	}

	/// <summary>
	/// Sends chivalrous points to a friend; the id is kept for the panel update.
	/// </summary>
	public void sendChivalrous(int id) {
		chivalousId = id;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "sendChivalrous" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["id"] = id;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendChivalrous id:" + id);
	}
	/// <summary>
	/// Stores the remaining send count and marks the friend in the panel as sent.
	/// </summary>
	public void onRecvSendChivalrous(short code, JsonData json) {
		Singleton<GsGameData>.Instance.sendchivalrousnum = (int)json["sendchivalrousnum"];
        Singleton<UIManager>.Instance.ShowMessage("赠送成功");
		GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
		if (findFriendPanel != null)
		{
			FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
			findFriend.recvChivalrous(chivalousId, "send");
		}
	}

	/// <summary>
	/// Collects chivalrous points from a friend; the id is kept for the panel update.
	/// </summary>
	public void sendReceiveChivalrous(int id) {
		chivalousId = id;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "receiveChivalrous" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["id"] = id;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendReceiveChivalrous id:" + id);
	}
	/// <summary>
	/// Marks the friend as collected in the panel and refreshes the new-message flags.
	/// </summary>
	public void onRecvReceiveChivalrous(short code, JsonData json) {
		Debuger.Log ("onRecvReceiveChivalrous " +json.ToJson());
        Singleton<UIManager>.Instance.ShowMessage("收取成功");
		GameObject findFriendPanel = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
		if (findFriendPanel != null)
		{
			FriendsPanel findFriend = findFriendPanel.GetComponent<FriendsPanel>();
			findFriend.recvChivalrous(chivalousId, "get");
		}
        sendNewMessage();
    }


	/*
	 * 邮件 系统
	 */

	public void onRecvMail(short code,JsonData json) {
		// Server push for new mail: sets the newMail flag and adds the mail unless its msgid is
		// already stored.
		Debuger.Log("onRecvMail " + json.ToJson());
		Singleton<GsGameData>.Instance.NewMessageFlag.SetIntValue ("newMail", 1);
		if (!Singleton<GsGameData>.Instance.mailData.ContainsKey ((int)json ["mail"] ["msgid"])) {
			zMail mail = LitJson.JsonMapper.ToObject<zMail> (json ["mail"].ToJson ());
			Singleton<GsGameData>.Instance.mailData.Add (mail.msgid, mail);
		}
        Singleton<UIManager>.Instance.ShowMessage("有一封新的邮件");
	}

	/// <summary>
	/// Sends a mail of the given type to a user id.
	/// </summary>
	public void sendSendMail(int msgtype, int touid, string msg) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "sendMail" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["msgtype"] = msgtype;
		json ["toid"] = touid;
		json ["msg"] = msg;
		rq.json = json.ToJson ();
		rq.Send ();

		Debuger.Log("dev >>> sendSendMail " + json.ToJson());
	}

	/// <summary>
	/// Confirms and closes the send form if it is open.
	/// </summary>
	public void onRecvSendMail(short code,JsonData json) {
		Debuger.Log ("onRecvSendMail " + json.ToJson ());
		Singleton<UIManager>.Instance.ShowMessage("邮件发送成功");
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("SendMailPanel")) {
			GameObject mailSendPanel = Singleton<UIManager>.Instance.UIFormMap ["SendMailPanel"];
			SendMailPanel script = mailSendPanel.GetComponent<SendMailPanel> ();
			script.OnClose (mailSendPanel);
		}
	}


	/// <summary>
	/// maxId 0 requests the list from the start.
	/// </summary>
	public void sendMaillist(int maxId = 0) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "maillist" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["maxid"] = maxId;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendMaillist id:" + maxId);
	}

	/// <summary>
	/// Replaces mailData with the returned list, keyed by msgid, and stores the reply's maxid.
	/// </summary>
	public void onRecvMailList(short code,JsonData json) {
		Debuger.Log ("onRecvMailList " + json.ToJson ());
		Singleton<GsGameData>.Instance.maxid = (int)json ["maxid"];
		Singleton<GsGameData>.Instance.mailData.Clear ();
		for (int i = 0; i < json ["maillist"].Count; i++) {
			zMail mail = LitJson.JsonMapper.ToObject<zMail> (json ["maillist"] [i].ToJson ());
			Singleton<GsGameData>.Instance.mailData.Add (mail.msgid, mail);
		}

		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("MailPanel")) {
			GameObject mealPanel = Singleton<UIManager>.Instance.UIFormMap ["MailPanel"];
			MailListPanel script = mealPanel.GetComponent<MailListPanel>();
			script.addMailItem();
		}
	}

	/// <summary>
	/// The mail id is kept so the panel can mark the mail once the attachment is claimed.
	/// </summary>
	public void sendGetMailAttach(int mailId) {
		_lastMailId = mailId;
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "getMailAttach" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["id"] = mailId;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendGetMailAttach id:" + mailId);
	}

	/// <summary>
	/// Credits acer, silver, props and equipment from the attachment with a tip for each, reloads
	/// the affected stores and marks the mail in the panel.
	/// </summary>
	public void onRecvGetMailAttach(short code,JsonData json) {
		Debuger.Log ("onGetMailAttach " + json.ToJson ());
		Singleton<UIManager>.Instance.tips.Enqueue("附件领取成功");
		if ((int)json["acer"] > 0) {
			int acer = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
			Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", acer + (int)json["acer"]);
			Singleton<UIManager>.Instance.tips.Enqueue("获得元宝："+(int)json["acer"]);
		}
		if ((int)json["silver"] > 0) {
			int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
			Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", silver + (int)json["silver"]);
			Singleton<UIManager>.Instance.tips.Enqueue("获得银两："+(int)json["silver"]);
		}
		if (json.Contains ("plist") && json ["plist"].Count > 0) {
			JsonData plist = json["plist"];
			if (plist != null)
			{
				for (int i = 0; i < plist.Count; i++)
				{
					int code1 =(int)plist[i]["code"];
					int num1 = (int)plist[i]["num"];
					string name = Singleton<GsGameData>.Instance.propCfgMap[code1].name;
					Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code1].quality_id - 1]+">"+name+"*"+num1+"</color>");
				}
			}
			SendGetProp(2);
		}
		// Equipment is only shown as tips here; the inventory itself is reloaded from the server.
		if (json.Contains ("elist") && json ["elist"].Count > 0) {
			JsonData elist = json ["elist"];
			for (int i = 0; i < elist.Count; i++) {
				int equipcode = (int)elist[i]["code"];
				Singleton<UIManager>.Instance.tips.Enqueue("获得<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.equipCfgMap[equipcode].quality_id - 1] + ">" + Singleton<GsGameData>.Instance.equipCfgMap[equipcode].name + "</color>");
			}
			SendGetEquipment ();
		}
		Singleton<UIManager>.Instance.ShowMessage();
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey ("MailPanel")) {
			GameObject mealPanel = Singleton<UIManager>.Instance.UIFormMap ["MailPanel"];
			MailListPanel script = mealPanel.GetComponent<MailListPanel>();
			script.getAttachById(_lastMailId);
		}
	}

	/// <summary>
	/// Marks a mail as read on the server; no local data changes.
	/// </summary>
	public void sendReadMail(string mailId){
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "readMail" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["id"] = mailId;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendReadMail id:" + mailId);
	}

	public void onRecvReadMail(short code, JsonData json){
		Debuger.Log ("onRecvReadMail " + json.ToJson ());
	}

	/// <summary>
	/// Deletes the listed mails; ids is sent as one string.
	/// </summary>
	public void sendDelMail(string ids) {
		Assets.BaseRQ rq = new Assets.BaseRQ ();
		rq._code = (ushort)MsgInfo.MsgServer;
		rq.action = "delMail" ;
		rq.rpcode = (ushort)MsgInfo.MsgRespone;
		JsonData json = new JsonData ();
		json ["ids"] = ids;
		rq.json = json.ToJson ();
		rq.Send ();
		Debuger.Log ("dev >>> sendDelMail" + json.ToJson ());
	}

	/// <summary>
	/// Clears mailData and reloads the list from the start.
	/// </summary>
	public void onRecvDelMail(short code, JsonData json){
		Debuger.Log ("onRecvDelMail " + json.ToJson ());
		Singleton<UIManager>.Instance.ShowMessage("邮件删除成功");
		Singleton<GsGameData>.Instance.mailData.Clear ();
		sendMaillist (0);
	}
	//Duel PK System
	public void SendGetPkList()
	{
		// Requests the duel opponent list on the war channel.
		Assets.BaseRQ rq = new Assets.BaseRQ();
		rq.action = "getPklist";
		rq._code = (ushort)MsgInfo.MsgWar;
		rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
		rq.Send();
		Singleton<UIManager>.Instance.startLoading();
		Debuger.Log("SendGetPkList");
	}

	/// <summary>
	/// Passes the reply to the duel form when it is open.
	/// </summary>
	public void RecvGetPKList(short code, JsonData json)
	{
		Singleton<UIManager>.Instance.endLoading();
		Debuger.Log("RecvGetPKList:"+json.ToJson());
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("DuelGround"))
		{
			GameObject duel = Singleton<UIManager>.Instance.UIFormMap["DuelGround"];
			DuelScript script = duel.GetComponent<DuelScript>();
			script.Init(json);
		}
	}

	/// <summary>
	/// Starts a duel against the given user id.
	/// </summary>
	public void SendGetPkWar(int uid)
	{
		Assets.BaseRQ rq = new Assets.BaseRQ();
		rq.action = "pk";
		rq._code = (ushort)MsgInfo.MsgWar;
		rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
		JsonData json = new JsonData();
		json["touid"] = uid;
		rq.json = json.ToJson();
		rq.Send();
		Singleton<UIManager>.Instance.startLoading();
		Debuger.Log("SendGetPkList:"+uid);
	}

	/// <summary>
	/// Stores the acer value the reply contains, then passes the battle log to the duel form.
	/// </summary>
	public void RecvGetPKWar(short code, JsonData json)
	{
		Singleton<UIManager>.Instance.endLoading();
		Debuger.Log("RecvGetPKWar:" + json.ToJson());
		if (json.Contains("acer"))
		{
			// The server's acer value replaces the local total rather than being added to it.
			int acer =(int)json["acer"];
			Singleton<GsGameData>.Instance.GameProperty.SetIntValue("acer",acer);
			if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
			{
				GameObject shouyePanel = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"];
				MainPage main = shouyePanel.GetComponent<MainPage>();
				main.SetGoldText();
			}
		}
		JsonData war = json["warlog"];
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("DuelGround"))
		{
			GameObject duel = Singleton<UIManager>.Instance.UIFormMap["DuelGround"];
			DuelScript script = duel.GetComponent<DuelScript>();
			script.InitPKWar(war);
		}
	}


	/// <summary>
	/// Requests the duel history.
	/// </summary>
	public void SendGetPkHistory()
	{
		Assets.BaseRQ rq = new Assets.BaseRQ();
		rq.action = "getpkhistory";
		rq._code = (ushort)MsgInfo.MsgWar;
		rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
		rq.Send();
		Singleton<UIManager>.Instance.startLoading();
		Debuger.Log("SendGetPkHistory");
	}

	/// <summary>
	/// Hands the history list to the DuelAttackLog child of the duel form.
	/// </summary>
	public void RecvGetPKHistory(short code, JsonData json)
	{
		Singleton<UIManager>.Instance.endLoading();
		Debuger.Log("RecvGetPKHistory:" + json.ToJson());
		JsonData list = json["list"];
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("DuelGround"))
		{
			GameObject duel = Singleton<UIManager>.Instance.UIFormMap["DuelGround"];
			DuelAttackLog log = duel.transform.Find("DuelAttackLog").GetComponent<DuelAttackLog>();
			log.InitPkWarLog(list);
		}
	}

	/// <summary>
	/// Requests the replay of one recorded duel.
	/// </summary>
	public void SendGetPkWarByID(int id)
	{
		Assets.BaseRQ rq = new Assets.BaseRQ();
		rq.action = "pkPlayback";
		rq._code = (ushort)MsgInfo.MsgWar;
		rq.rpcode = (ushort)MsgInfo.MsgWarRespone;
		JsonData json = new JsonData();
		json["id"] = id;
		rq.json = json.ToJson();
		rq.Send();
		Singleton<UIManager>.Instance.startLoading();
		Debuger.Log("SendGetPkList:" + id);
	}

	/// <summary>
	/// Hands the replay log to the DuelAttackLog child of the duel form.
	/// </summary>
	public void RecvGetPkWarByID(short code, JsonData json)
	{
		Singleton<UIManager>.Instance.endLoading();
		Debuger.Log("RecvGetPkWarByID:" + json.ToJson());
		JsonData war = json["warlog"];
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("DuelGround"))
		{
			GameObject duel = Singleton<UIManager>.Instance.UIFormMap["DuelGround"];
			DuelAttackLog log = duel.transform.Find("DuelAttackLog").GetComponent<DuelAttackLog>();
			log.OnInitWar(war);
		}
	}


    /// <summary>
    /// flush goes to the server as "flash"; flag 1 makes the reply charge for the refresh.
    /// </summary>
    public void SendGetRecruitList(int flush ,int flag = 0)
    {
        this.flag = flag;
        Assets.BaseRQ rq = new Assets.BaseRQ ();
        rq.action = "getRecruitList";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["flash"] = flush;
        rq.json = json.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("SendGetRecruitList");
    }

    /// <summary>
    /// Shows the recruit list; with flag 1 deducts 20 acer and refreshes the gold text on the main
    /// page, which must be open.
    /// </summary>
    public void RecvGetRecruitList(short code, JsonData json)
    {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log("RecvGetRecruitList:" + json.ToJson());
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("jiuguan_panel"))
        {
            GameObject duel = Singleton<UIManager>.Instance.UIFormMap["jiuguan_panel"];
            JiuGuanScript log = duel.GetComponent<JiuGuanScript>();
            log.InitRecruitInfo(json);
        }
        if (flag == 1)
        {
            int cost = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue ("acer", cost-20);
            MainPage main = Singleton<UIManager>.Instance.UIFormMap ["shouye_panel"].GetComponent<MainPage>();
            main.SetGoldText ();
        }
    }

    /// <summary>
    /// Recruits the candidate with the given id.
    /// </summary>
    public void SendRecruitMember(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ ();
        rq.action = "recruit";
        rq._code = (ushort)MsgInfo.MsgServer;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Singleton<UIManager>.Instance.startLoading();
        Debuger.Log("SendGetRecruitList");
    }

    /// <summary>
    /// Adds the recruited member to the tavern form, then reloads the list with flag 0 so no
    /// refresh charge is made.
    /// </summary>
    public void RecvRecruitMember(short code, JsonData json)
    {
        Singleton<UIManager>.Instance.endLoading();
        Debuger.Log("RecvGetRecruitList:" + json.ToJson());
        int playerid = (int)json ["playerid"];
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("jiuguan_panel"))
        {
            GameObject panel = Singleton<UIManager>.Instance.UIFormMap["jiuguan_panel"];
            JiuGuanScript script = panel.GetComponent<JiuGuanScript>();
            script.AddToMember (playerid);
        }
        SendGetRecruitList (0);
    }

    /// <summary>
    /// Requests the activity list.
    /// </summary>
    public void SendGetActivityList()
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "activitylist";
        rq._code = (ushort)MsgInfo.MsgIng;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        rq.Send();
        Debuger.Log("SendGetActivityList");
    }

   


    /// <summary>
    /// The activity form must be open, since it is read from UIFormMap and used without a check.
    /// </summary>
    public void RecvGetActivityList(short code,JsonData json)
    {
        Debuger.Log("RecvGetActivityList:" + json.ToJson());
        GameObject panel = Singleton<UIManager>.Instance.UIFormMap["ActivityPanel"];
        ActivityPanel script = panel.GetComponent<ActivityPanel>();
        script.loadActivityList(json["list"]);
    }

    /// <summary>
    /// Requests the details of one activity.
    /// </summary>
    public void SendGetActivityById(int id)
    {
        Assets.BaseRQ rq = new Assets.BaseRQ();
        rq.action = "activity";
        rq._code = (ushort)MsgInfo.MsgIng;
        rq.rpcode = (ushort)MsgInfo.MsgRespone;
        JsonData json = new JsonData();
        json["id"] = id;
        rq.json = json.ToJson();
        rq.Send();
        Debuger.Log("SendGetActivityById");
    }

    /// <summary>
    /// Shows the activity details in the activity form, which must be open.
    /// </summary>
    public void RecvGetActivity(short code, JsonData json)
    {
        Debuger.Log("RecvGetActivity:" + json.ToJson());
        GameObject panel = Singleton<UIManager>.Instance.UIFormMap["ActivityPanel"];
        ActivityPanel script = panel.GetComponent<ActivityPanel>();
        script.ShowActivityInfo(json["activity"]);
    }



#region send
	
	/// <summary>
	/// Overload that sends the given JSON string unchanged under the createPlayer action, setting
	/// only rpcode.
	/// </summary>
	public void SendFormationUp(string json)
	{
			Assets.BaseRQ rq = new Assets.BaseRQ();
			rq.action = "createPlayer" ;
			rq.rpcode = (ushort)MsgInfo.MsgRespone;
			rq.json = json;
			rq.Send();
	}

#endregion
}
