using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite tables by sprite name: item and quality-frame icons (Resources/Icon), skill icons
/// (Resources/SkillIcon), battle buff icons (Resources/Buff) and tutorial images
/// (Resources/Tutorial).
/// </summary>
public class GsResourceManager : Singleton<GsResourceManager>
{
    public Dictionary<string, Sprite> iconMap;

    public Dictionary<string, Sprite> skillResMap;

    public Dictionary<string, Sprite> buffResMap;

    public Dictionary<string, Sprite> tutorialMap;

    private void Awake()
    {
        iconMap = LoadSprites("Icon");
        skillResMap = LoadSprites("SkillIcon");
        buffResMap = LoadSprites("Buff");
        tutorialMap = LoadSprites("Tutorial");
    }

    private Dictionary<string, Sprite> LoadSprites(string folder)
    {
        Dictionary<string, Sprite> map = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in Resources.LoadAll<Sprite>(folder))
        {
            map[sprite.name] = sprite;
        }
        return map;
    }
}
