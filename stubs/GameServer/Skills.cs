// Stand-in for the game's server: the main member's skill slots (protocol.md 2.D, changeSkillPos).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public static class Skills
    {
        /// <summary>
        /// Puts a learned (skilltype 1) or self-created (2) skill of the main member in attack
        /// (isatk 1) or defend (2) slot place 1..5, taking out what was there; place 0 takes it out.
        /// </summary>
        [Action("changeSkillPos")]
        public static JsonData ChangeSkillPos(Call call)
        {
            Player player = call.Player;
            List<Skill> skills = player.FindMember(player.playerid).skills.Concat(player.zcskills).ToList();
            int id = call.Int("id");
            int place = call.Int("place");
            int isatk = call.Int("isatk");
            Skill skill = skills.Find(s => s.id == id && (s is ZcSkill) == (call.Int("skilltype") == 2));
            if (skill == null || place < 0 || place > 5 || isatk < 1 || isatk > 2) throw new GameError(Errors.BadRequest);
            foreach (Skill other in skills)
            {
                if (place > 0 && (isatk == 1 ? other.attack_place : other.defend_place) == place)
                {
                    other.attack_place = 0;
                    other.defend_place = 0;
                }
            }
            skill.attack_place = isatk == 1 ? place : 0;
            skill.defend_place = isatk == 1 ? 0 : place;
            return J.Obj();
        }
    }
}
