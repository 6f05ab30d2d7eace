using UnityEngine;

/// <summary>
/// Fixed game texts and the "ask again" flags of the confirmation tips.
/// </summary>
public class Config : Singleton<Config>
{
    /// <summary>
    /// Rich-text colour per quality, indexed by quality_id - 1.
    /// </summary>
    public string[] GAME_COLOR = new string[] { "#FFFFFF", "#00FF00", "#0096FF", "#C800FF", "#FF9600", "#FF0000" };

    /// <summary>
    /// Name per equipment quality, indexed by quality_id - 1.
    /// </summary>
    public string[] EQUIPTITLES = new string[] { "凡品", "良品", "上品", "极品", "绝品", "神品" };

    /// <summary>
    /// Name per weapon type; 0 is bare hands.
    /// </summary>
    public string[] WEAPONTYPE = new string[] { "拳掌", "刀", "剑", "棍", "枪", "扇", "暗器" };

    /// <summary>
    /// Name per battle effect type of the battle log (0 to 22).
    /// </summary>
    public string[] buffEffect = new string[] { "普通攻击", "体术", "法术", "物攻", "生命", "根骨", "身法", "内功", "力道", "最大攻击", "速度", "内力", "生命", "防御", "命中", "闪避", "会心", "会心倍率", "卸力", "发挥", "最小攻击", "攻击出招值", "防守出招值" };

    /// <summary>
    /// Name per attribute a pill raises, indexed by the prop's property value.
    /// </summary>
    public string[] danyaoName = new string[] { "", "经验", "根骨", "身法", "内功", "力道", "生命", "内力", "最小攻击", "最大攻击", "防御", "速度", "命中", "闪避", "会心", "会心倍率", "卸力", "发挥", "攻击出招值", "防守出招值" };

    public bool Tips_Sell = true;

    public bool Tips_Resolve = true;

    public bool Tips_CostSilver = true;

    public bool Tips_CostAcer = true;

    public bool Tips_DelMember = true;

    public bool Tips_JiuGuan = true;

    private string[] surnames = new string[] { "赵", "钱", "孙", "李", "周", "吴", "郑", "王", "欧阳", "慕容" };

    private string[] givenNames = new string[] { "无忌", "逍遥", "长风", "青云", "不凡", "一刀", "落雁", "惊鸿", "天行", "若水" };

    private string[] bossTitles = new string[] { "黑风寨主", "血刀老祖", "铁掌帮主", "五毒教主", "天魔尊者" };

    /// <summary>
    /// Lines the tavern keeper says, picked by the refresh count (0 to 4).
    /// </summary>
    private string[] dialogs = new string[] { "客官里边请，今日来了几位好汉。", "这几位都是江湖上响当当的人物。", "客官眼光不错，不妨招一位入门。", "好酒配好汉，客官再看看？", "人来人往，总有合客官心意的。" };

    /// <summary>
    /// A random name for an ordinary or elite opponent.
    /// </summary>
    public string getName()
    {
        return surnames[Random.Range(0, surnames.Length)] + givenNames[Random.Range(0, givenNames.Length)];
    }

    /// <summary>
    /// A random title for a boss.
    /// </summary>
    public string getBossName()
    {
        return bossTitles[Random.Range(0, bossTitles.Length)];
    }

    public string getDialogByindex(int index)
    {
        return dialogs[index];
    }
}
