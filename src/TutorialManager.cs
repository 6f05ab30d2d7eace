using System.Linq;
using Assets.Scripts.Game.Framework;
using UnityEngine;

/// <summary>
/// Shows the tutorial steps. Each guide step (table guide) names in pageid the panel it belongs
/// to; a step is done once its code is in GsGameData.guideList.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// Opens TutorialPanel for the lowest-coded step of panelName not done yet, unless a tutorial
    /// is already open.
    /// </summary>
    public void tryGuide(string panelName)
    {
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("TutorialPanel"))
        {
            return;
        }
        GsGameData data = Singleton<GsGameData>.Instance;
        foreach (zGuideCfg cfg in data.guideCfgMap.Values.OrderBy(c => c.code))
        {
            if (cfg.pageid == panelName && !data.guideList.Contains(cfg.code.ToString()))
            {
                Transform bottomCanvas = GameObject.Find("bottomCanvas").transform;
                GameObject panel = Singleton<UIManager>.Instance.CreateForm(bottomCanvas, "TutorialPanel", "Prefabs/Base/TutorialPanel");
                panel.GetComponent<TutorialPanel>().initByCode(cfg.code);
                return;
            }
        }
    }

    /// <summary>
    /// Tells the server the step is done; its reply adds the code to guideList.
    /// </summary>
    public void finishGuile(int code)
    {
        Singleton<GsGameData>.Instance.gamenet.sendUpdateGuide(code);
    }
}
