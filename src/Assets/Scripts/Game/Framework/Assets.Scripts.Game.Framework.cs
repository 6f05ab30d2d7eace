/*
 * Defines plain data records for the game: player and member stats, equipment, props, skills,
 * buffs, stages, shop and pay rows, organisations, mail, friends and error replies. The only
 * behaviour is in zMember, whose scalar state sits behind pass-through properties, and its
 * OnDestory. Inheritance lets one object carry two field sets: zGamePlayer extends zPlayer,
 * zEquipmentCfg and zMember extend zProperty, and zcSkill extends zSkill. Some arrays and maps are
 * allocated where they are declared, so new instances start with fixed sizes or empty maps. Other
 * reference fields start null until a caller assigns them.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Internal and without members, so it holds no data and cannot be reached from outside this
	/// assembly.
	/// </summary>
	internal class GameCode
	{
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Wraps a fixed block of seven ints. zPlayer, zMember, zTerm, OrgSimpleInfo and
	/// OrgBattleMember each hold one.
	/// </summary>
	public class PlayerHead
	{
		/// <summary>
		/// Allocated zero-filled with length 7, so indexes 0 to 6 are valid on a new instance.
		/// Assigning another array replaces that length.
		/// </summary>
		public int[] Heads = new int[7];

		public PlayerHead()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Pairs a table string with a value string. Both start null.
	/// </summary>
	public class ConfigVersion
	{
		public string table;

		public string value;

		public ConfigVersion()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Both name fields start null and autoLogin starts at 0. autoLogin is an int rather than a
	/// bool, so any nonzero value is left to callers to interpret.
	/// </summary>
	public class UserAccount
	{
		public string userName;

		public string secretUserName;

		public int autoLogin;

		public UserAccount()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// myHead is created with each instance, so it is not null until reassigned. lv, hp, mp and atk
	/// start at 0.
	/// </summary>
	public class zPlayer
	{
		public PlayerHead myHead = new PlayerHead();

		public int lv;

		public int hp;

		public int mp;

		public int atk;

		public zPlayer()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Shared stat block inherited by zEquipmentCfg and zMember. Every field is an int defaulting
	/// to 0, and nothing here links min_attack to max_attack.
	/// </summary>
	public class zProperty
	{
		public int min_attack;

		public int max_attack;

		public int hp;

		public int mp;

		public int speed;

		public int exert;

		public int crit;

		public int critchance;

		public int hit;

		public int dodge;

		public int unload;

		public int defend_rate;

		public int attack_rate;

		public int defense;

		public zProperty()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Adds nothing to zPlayer, so an instance carries exactly the base fields, including its own
	/// myHead.
	/// </summary>
	public class zGamePlayer : zPlayer
	{
		public zGamePlayer()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Inherits every zProperty stat, so one instance carries those stats alongside the fields
	/// below.
	/// </summary>
	public class zEquipmentCfg : zProperty
	{
		public int code;

		public int weapontype;

		public string name;

		public string icon;

		public int pos;

		public int sellprice;

		public int quality_id;

		public int synthetic_price;

		public int attack_range;

		public zEquipmentCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zProp
	{
		public int id;

		public int code;

		public string icon;

		public string name;

		public int compose;

		public int canused;

		public int type;

		public int sellType;

		public int sellprice;

		public string desc;

		public string effect;

		public int property;

		public int property_value;

		public int quality_id;

		public int maxstackNum;

		public zProp()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class uProp
	{
		public int id;

		public int num;

		public int code;

		public int quality;

		public int type;

		public uProp()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Its only collection, addvalueMap, starts empty for each instance.
	/// </summary>
	public class zEquipmentDate
	{
		public int id;

		public int code;

		public int locked;

		public int grade;

		public int strengthenlevel;

		public int pos;

		public int weapontype;

		/// <summary>
		/// String keys map to ints. Add throws on a repeated key, while the indexer overwrites the
		/// existing value.
		/// </summary>
		public Dictionary<string, int> addvalueMap = new Dictionary<string, int>();

		public zEquipmentDate()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Both arrays are sized at construction and zero-filled: place has 10 slots (0 to 9) and
	/// playerids has 5 (0 to 4).
	/// </summary>
	public class zTermInfo
	{
		public int uid;

		public int id;

		public int lastwarcode;

		public int[] place = new int[10];

		public int[] playerids = new int[5];

		public zTermInfo()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zEnemyCfg
	{
		public int code;

		public int level;

		public string name;

		public int type;

		/// <summary>
		/// Left null until assigned, unlike the arrays that other records allocate at declaration,
		/// so readers must check for null before indexing.
		/// </summary>
		public int[] icon;

		public zEnemyCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zStrengthenlimit
	{
		public int quality_id;

		public string name;

		public int strengthenlimit;

		public zStrengthenlimit()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zStrengthen
	{
		public int level;

		public int quality_id;

		public int silver;

		public int stonenum;

		public zStrengthen()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// mapconfig starts as an empty string, while name and icon start null.
	/// </summary>
	public class zBarrier
	{
		public int code;

		public int pass_num;

		public string mapconfig = string.Empty;

		public int groupid;

		public string name;

		public string icon;

		public int type;

		public zBarrier()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zBarrierCfg
	{
		public int groupId;

		public int type1num;

		public int type2num;

		public int type3num;

		public zBarrierCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zShopItemCfg
	{
		public int code;

		public int price;

		public int num;

		public int pricetype;

		public int id;

		public zShopItemCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zUpgrade
	{
		public int life;

		public int upgrade_id;

		public int gaoneigonghit;

		public int gaoshenhit;

		public int gaogenhit;

		public int gaolidaohit;

		public int hp;

		public int mp;

		public int playerforce;

		public string name;

		public zUpgrade()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// The three discount fields are double while the day fields are int, so reading a discount
	/// into an int needs an explicit conversion.
	/// </summary>
	public class zVipConfig
	{
		public int dayacer1;

		public int dayacer2;

		public int dayacer3;

		public int daysilver1;

		public int daysilver2;

		public int daysilver3;

		public double discount1;

		public double discount2;

		public double discount3;

		public int tolmoney;

		public int viplevel;

		public string goods;

		public string privilege;

		public zVipConfig()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Holds viplevel, tolmoney and privilege, the same names and types as in zVipConfig, without
	/// the day and discount fields.
	/// </summary>
	public class zVipConfigCfg
	{
		public int viplevel;

		public int tolmoney;

		public string privilege;

		public zVipConfigCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zGuideCfg
	{
		public int code;

		public string pageid;

		public string picdesc;

		public string triggerid;

		public string par;

		public string catmodel;

		public string arrowmodel;

		public string buttonmodel;

		public string bubblemodel;

		public string targetmodel;

		public string icon1model;

		public string icon2model;

		public int repeat;

		public zGuideCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zAchievementCfg
	{
		public int id;

		public int groupid;

		public int subid;

		public string groupname;

		public string descript;

		public int target;

		public string goods;

		public string nums;

		public string icons;

		public zAchievementCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zPayItemCfg
	{
		public int code;

		public int acer;

		public int amount;

		public int icon;

		public int place;

		public zPayItemCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zSkill
	{
		public int attack_place;

		public int code;

		public int defend_place;

		public int id;

		public int skilltype;

		public bool used;

		public int quality;

		public int weapontype;

		public zSkill()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Adds range, count, name, owner and state fields to zSkill. skills is a string array that
	/// stays null until assigned.
	/// </summary>
	public class zcSkill : zSkill
	{
		public int attack_range;

		public int attack_num;

		public string name;

		public int player_id;

		public string[] skills;

		public int state;

		public zcSkill()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// Combines the zProperty stats with per-member state: a head record, a four-slot lianti_points
	/// array, equipment and skill maps keyed by int, and a skill list. Scalar values live in
	/// private _Uni fields exposed through properties that read and write them directly.
	/// </summary>
	public class zMember : zProperty
	{
		public PlayerHead mHead = new PlayerHead();

		/// <summary>
		/// Fixed at four zero-filled slots, indexes 0 to 3.
		/// </summary>
		public int[] lianti_points = new int[4];

		public Dictionary<int, zEquipmentDate> equipMap = new Dictionary<int, zEquipmentDate>();

		/// <summary>
		/// skillMap and skillList both hold zSkill objects, but nothing in this class keeps the two
		/// in step, so callers that add to one must update the other themselves.
		/// </summary>
		public Dictionary<int, zSkill> skillMap = new Dictionary<int, zSkill>();

		public List<zSkill> skillList = new List<zSkill>();

		/// <summary>
		/// The properties below add no checks, so negative or out-of-range values are stored
		/// exactly as given.
		/// </summary>
		private int level_Uni;

		private string nickname_Uni;

		private int id_Uni;

		private int used_Uni;

		private int place_Uni;

		private int shenfa_points_Uni;

		private int lidao_points_Uni;

		private int gengu_points_Uni;

		private int neigong_points_Uni;

		private int combat_Uni;

		private int reincarnation_Uni;

		private int exp_Uni;

		private int levelexp_Uni;

		private int userdanyaonum_Uni;

		private int life_Uni;

		public int level
		{
			get
			{
				return this.level_Uni;
			}
			set
			{
				this.level_Uni = value;
			}
		}

		public string nickname
		{
			get
			{
				return this.nickname_Uni;
			}
			set
			{
				this.nickname_Uni = value;
			}
		}

		public int id
		{
			get
			{
				return this.id_Uni;
			}
			set
			{
				this.id_Uni = value;
			}
		}

		public int used
		{
			get
			{
				return this.used_Uni;
			}
			set
			{
				this.used_Uni = value;
			}
		}

		public int place
		{
			get
			{
				return this.place_Uni;
			}
			set
			{
				this.place_Uni = value;
			}
		}

		public int shenfa_points
		{
			get
			{
				return this.shenfa_points_Uni;
			}
			set
			{
				this.shenfa_points_Uni = value;
			}
		}

		public int lidao_points
		{
			get
			{
				return this.lidao_points_Uni;
			}
			set
			{
				this.lidao_points_Uni = value;
			}
		}

		public int gengu_points
		{
			get
			{
				return this.gengu_points_Uni;
			}
			set
			{
				this.gengu_points_Uni = value;
			}
		}

		public int neigong_points
		{
			get
			{
				return this.neigong_points_Uni;
			}
			set
			{
				this.neigong_points_Uni = value;
			}
		}

		public int combat
		{
			get
			{
				return this.combat_Uni;
			}
			set
			{
				this.combat_Uni = value;
			}
		}

		public int reincarnation
		{
			get
			{
				return this.reincarnation_Uni;
			}
			set
			{
				this.reincarnation_Uni = value;
			}
		}

		public int exp
		{
			get
			{
				return this.exp_Uni;
			}
			set
			{
				this.exp_Uni = value;
			}
		}

		public int levelexp
		{
			get
			{
				return this.levelexp_Uni;
			}
			set
			{
				this.levelexp_Uni = value;
			}
		}

		public int userdanyaonum
		{
			get
			{
				return this.userdanyaonum_Uni;
			}
			set
			{
				this.userdanyaonum_Uni = value;
			}
		}

		public int life
		{
			get
			{
				return this.life_Uni;
			}
			set
			{
				this.life_Uni = value;
			}
		}

		/// <summary>
		/// Empties and then drops the three collections. Afterwards equipMap, skillMap and
		/// skillList are null, so any later access, including a second call, throws
		/// NullReferenceException. mHead and lianti_points are left as they were.
		/// </summary>
		public void OnDestory()
		{
			// Clearing before nulling empties the collection for any other holder of the same
			// reference, not just for this member.
			this.equipMap.Clear();
			this.equipMap = null;
			this.skillMap.Clear();
			this.skillMap = null;
			this.skillList.Clear();
			this.skillList = null;
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zTerm
	{
		/// <summary>
		/// Not allocated here, unlike zPlayer.myHead, so it is null until assigned.
		/// </summary>
		public PlayerHead head;

		public int No;

		public int code;

		public int mp;

		public int hp;

		public int x;

		public int y;

		public string type;

		public string name;

		public int life;

		public int weapontype;

		public string termname;

		public zTerm()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zSkillCfg
	{
		public int code;

		public int attack_range;

		public int mp;

		public string attack_buffs;

		public string icon;

		public int weapontype;

		public int defense_range;

		public int attack_num;

		public int defense_num;

		public int quality_id;

		public string name;

		public string defense_buffs;

		public int success_rate;

		public string shortdesc;

		public string desc;

		public int contribution;

		public double mppercent;

		public zSkillCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zBuffCfg
	{
		public int valuetype;

		public int chance;

		public int propertysource;

		public int effecticon;

		public int type;

		public int priority;

		public int buff_id;

		public int round;

		public int effect;

		public string name;

		public int property;

		public int attack_obj;

		public int value;

		public zBuffCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zWuxue
	{
		public int valuetype;

		public int code;

		public int mp;

		public int propertysource;

		public int chance;

		public int effecticon;

		public int addMaxNum;

		public int weight;

		public int type;

		public int priority;

		public int addType;

		public int round;

		public int effect;

		public int property;

		public int id;

		public int attack_obj;

		public string descript;

		public int value;

		public int roundway;

		public double mppercent;

		public zWuxue()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zEquipSynthetic
	{
		public int rate;

		public int code;

		public int silver;

		public int ecode;

		public int etype;

		/// <summary>
		/// Null until assigned, so the list must be created before materials are added.
		/// </summary>
		public List<string> materials;

		public zEquipSynthetic()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zFriend
	{
		public int uid;

		public int id;

		public string nickname;

		public string orgName;

		public int termforce;

		public int online;

		public int sendState;

		public int getState;

		public string diyface;

		public zFriend()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zMail
	{
		public string msg;

		public int createtime;

		/// <summary>
		/// Starts as an empty string, while msg and attach start null.
		/// </summary>
		public string nickname = string.Empty;

		public int hasget;

		public int msgid;

		public int astatus;

		public string attach;

		public int msgtype;

		public zMail()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zMilePost
	{
		public int groupid;

		public int subid;

		public int hasget;

		public int id;

		public zMilePost()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zExpandCfg
	{
		public int No;

		public int skillnum;

		public int equipmentnum;

		public int playernum;

		public zExpandCfg()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zPropsynthetic
	{
		public int num;

		public int silver;

		public int propertyid;

		public int topropertyid;

		public zPropsynthetic()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class neuForce
	{
		public int code;

		public int opend;

		public int vip;

		public int orgid;

		public string orgname;

		public string desc;

		public neuForce()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zForce
	{
		public int code;

		public string name;

		public string danyaoids;

		public string npcs;

		public string buffcode;

		public zForce()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zForceBuff
	{
		public int code;

		public string name;

		public int type;

		public string icon;

		public int level;

		public string description;

		public int contribution;

		public int silver;

		public int buffcode;

		public zForceBuff()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class OrgInfo
	{
		public int orgId;

		public int leaderId;

		public string orgName;

		public int level;

		public int shoplevel;

		public int exp;

		public int levelexp;

		public int sliver;

		public int memberBaseNum;

		public int attackBaseNum;

		public int attackNum;

		public int canjoin;

		public string notice;

		public string foceID;

		public int num;

		public OrgInfo()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class zOrgShopItem
	{
		public int code;

		public int id;

		public int contribution;

		public int goodstype;

		public zOrgShopItem()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class OrgSimpleInfo
	{
		public int orgId;

		public string name;

		public string orgName;

		public int memberNum;

		public int memberBaseNum;

		/// <summary>
		/// head and forceIds both start null, so a caller must assign them before reading their
		/// contents.
		/// </summary>
		public PlayerHead head;

		public int level;

		public string[] forceIds;

		public OrgSimpleInfo()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class OrgMember
	{
		public string name;

		public int contribution;

		public int flag;

		public int id;

		public int combat;

		public int online;

		public int level;

		public OrgMember()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class OrgBattleMember
	{
		public string name;

		public int memberId;

		/// <summary>
		/// Null until assigned, since OrgBattleMember does not create a PlayerHead of its own.
		/// </summary>
		public PlayerHead head;

		public int combat;

		public int state;

		public int uid;

		public int level;

		public int life;

		public int place;

		public OrgBattleMember()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class ForceWarInfo
	{
		public string orgname;

		public int orgid;

		public int orgsilver;

		public int orgflag;

		public int isown;

		public int canget;

		public ForceWarInfo()
		{
		}
	}
}
namespace Assets.Scripts.Game.Framework
{
	public class ErrorInfo
	{
		/// <summary>
		/// code is a string, not an int, so callers compare it as text.
		/// </summary>
		public string code;

		public string msg;

		public ErrorInfo()
		{
		}
	}
}
