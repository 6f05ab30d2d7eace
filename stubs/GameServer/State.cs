// Stand-in for the game's server: the accounts and players it keeps in memory, seeded from
// Data/accounts.json. The field names are the ones the JSON files and the replies use. The classes
// are partial so that an area file can add the fields it needs in its own file.
using System.Collections.Generic;

namespace GameServer
{
    public partial class World
    {
        public List<Account> accounts = new List<Account>();

        private int lastId;
        private int lastUid;

        public Account FindAccount(string username)
        {
            return accounts.Find(a => a.username == username);
        }

        public Player FindPlayer(int uid)
        {
            Account account = accounts.Find(a => a.player != null && a.player.uid == uid);
            return account == null ? null : account.player;
        }

        public Player FindPlayerByName(string nickname)
        {
            Account account = accounts.Find(a => a.player != null && a.player.nickname == nickname);
            return account == null ? null : account.player;
        }

        /// <summary>
        /// A new id for a member, equipment, item or skill; ids are unique across the whole server.
        /// </summary>
        public int NextId()
        {
            return ++lastId;
        }

        public int NextUid()
        {
            return ++lastUid;
        }

        /// <summary>
        /// Makes the id counters continue after the highest ids of the seed.
        /// </summary>
        public void CountIds()
        {
            foreach (Account account in accounts)
            {
                Player p = account.player;
                if (p == null) continue;
                lastUid = System.Math.Max(lastUid, p.uid);
                foreach (Member m in p.members)
                {
                    lastId = System.Math.Max(lastId, m.id);
                    foreach (Skill s in m.skills) lastId = System.Math.Max(lastId, s.id);
                }
                foreach (Equip e in p.equips) lastId = System.Math.Max(lastId, e.id);
                foreach (Item i in p.items) lastId = System.Math.Max(lastId, i.id);
                foreach (ZcSkill z in p.zcskills) lastId = System.Math.Max(lastId, z.id);
            }
        }
    }

    public partial class Account
    {
        public string username;
        public string password;
        public string device;
        /// <summary>
        /// null until the account has created its player.
        /// </summary>
        public Player player;
    }

    public partial class Player
    {
        public int uid;
        public string nickname;
        /// <summary>
        /// The main member's id (the member with place 1).
        /// </summary>
        public int playerid;
        public int acer;
        public int silver;
        public int vip;
        public int tolmoney;
        public int tolacer;
        public int tolsilver;
        public int chivalrous;
        public int prestige;
        public int onetimeticketcode;
        public int maxwarcode;
        public int lastwarcode;
        public int pass_num;
        public int quickfightnum;
        public Stat stat = new Stat();
        public int equipmentNum;
        public int playerNum;
        public int wxNum;
        public int[] diyface = new int[7];
        /// <summary>
        /// Battle settings: kung-fu switches (6), equipment-quality switches (6), log switches (5).
        /// </summary>
        public int[][] config = new int[][] { new int[0], new int[0], new int[0] };
        /// <summary>
        /// Ten grid cells; a value 1..5 is the place of the member standing there.
        /// </summary>
        public int[] formation = new int[10];
        /// <summary>
        /// Finished tutorial codes; login sends them comma-joined.
        /// </summary>
        public List<int> guidelist = new List<int>();
        /// <summary>
        /// Shop ids on offer (shopitem table), the refreshes used, acer and silver spent there.
        /// </summary>
        public List<int> shopitems = new List<int>();
        public int shopflash;
        public int shopacer;
        public int shopsilver;
        /// <summary>
        /// 1 once the starting gift (getInitGift) was given.
        /// </summary>
        public int initgift;
        /// <summary>
        /// Uids whose friend requests wait for an answer, and uids whose chivalry gift can be
        /// collected: the friend and chivalry badges of newMessage.
        /// </summary>
        public List<int> friendwait = new List<int>();
        public List<int> chivalrousin = new List<int>();
        public List<Member> members = new List<Member>();
        /// <summary>
        /// All equipment: worn (member = the member's id) and in the bag (member = 0).
        /// </summary>
        public List<Equip> equips = new List<Equip>();
        public List<Item> items = new List<Item>();
        /// <summary>
        /// Self-created skills (codes 1..11).
        /// </summary>
        public List<ZcSkill> zcskills = new List<ZcSkill>();

        public Member FindMember(int id)
        {
            return members.Find(m => m.id == id);
        }

        public Item AddItem(World world, int code, int num)
        {
            Item item = items.Find(i => i.code == code);
            if (item == null)
            {
                item = new Item { id = world.NextId(), code = code };
                items.Add(item);
            }
            item.num += num;
            return item;
        }

        /// <summary>
        /// Takes num of the stack (the caller has checked there are that many); an empty stack goes.
        /// </summary>
        public void TakeItem(Item item, int num)
        {
            item.num -= num;
            if (item.num <= 0) items.Remove(item);
        }

        // The milestones area implements this in its own file to light the milestone badge.
        partial void MilepostFlag(Server server, ref int hasmilepost);

        public int HasMilepost(Server server)
        {
            int flag = 0;
            MilepostFlag(server, ref flag);
            return flag;
        }
    }

    public class Stat
    {
        public int type1num;
        public int type2num;
        public int type3num;
        public int groupid;
    }

    public partial class Member
    {
        public int id;
        public string nickname;
        /// <summary>
        /// 0 = reserve, 1..5 = lineup, 1 = the main member.
        /// </summary>
        public int place;
        public int level;
        public int exp;
        public int levelexp;
        public int life;
        public int reincarnation;
        public int userdanyaonum;
        public int hp;
        public int mp;
        public int min_attack;
        public int max_attack;
        public int defense;
        public int speed;
        public int hit;
        public int dodge;
        public int crit;
        public int critchance;
        public int exert;
        public int unload;
        public int attack_skill_rate;
        public int defend_skill_rate;
        public int shenfa_points;
        public int lidao_points;
        public int gengu_points;
        public int neigong_points;
        public int[] diyface = new int[7];
        /// <summary>
        /// Refining points: lidao, shenfa, neigong, gengu.
        /// </summary>
        public int[] points = new int[4];
        /// <summary>
        /// Learned skills (codes from 13); place 0 = not equipped.
        /// </summary>
        public List<Skill> skills = new List<Skill>();
    }

    public partial class Equip
    {
        public int id;
        public int code;
        /// <summary>
        /// The +N strengthen level.
        /// </summary>
        public int strengthen;
        public int locked;
        /// <summary>
        /// The wearer's member id, 0 in the bag.
        /// </summary>
        public int member;
        public Dictionary<string, int> attach = new Dictionary<string, int>();
    }

    public partial class Item
    {
        public int id;
        public int code;
        public int num;
    }

    public partial class Skill
    {
        public int id;
        public int code;
        public int attack_place;
        public int defend_place;
    }

    public partial class ZcSkill : Skill
    {
        public string name;
        public int attack_range;
        public int attack_num;
        public int state;
    }
}
