/*
 * Drives one icon cell in the UI. Awake caches the child images and text it finds by name. OnInit
 * then picks the icon sprite and the rarity-frame sprite from the resource manager's maps by icon
 * kind, and toggles the lock and count overlays. changeIcon and showLockImg adjust an already
 * initialised cell, and every method relies on the references cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class GsGameItem : MonoBehaviour {
    private Transform parentPanel;
    private Image iconImg;
    private Image boxImg;
    private Image lockImg;
    private Image unlockImg;
    private Text numtext;

    /// <summary>
    /// Both sprites start null and are always assigned at the end, so a missing icon key or a
    /// MEMBER type clears earlier sprites. The frame key joins rare and the box enum's value: rare
    /// 3 with BOX gives "rata_0003_1". That key is read without a ContainsKey check.
    /// </summary>
    public void  OnInit(ICON_TYPE type,string name, string icon , int rare = 0 , int locked = 0 ,BOX_TYPE boxType = BOX_TYPE.BOX , string num = "", bool click = false)
    {
        Sprite iconSprite = null;
        Sprite boxSprite = null;
        switch (type)
        {
            case ICON_TYPE.EQUIP:
                if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(icon))
                {
                    iconSprite = Singleton<GsResourceManager>.Instance.iconMap[icon];
                    boxSprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + rare + "_" + (int)boxType];
                }
                // This only turns the lock on, so a lock shown by an earlier call stays visible
                // when locked is 0.
                if (locked == 1)
                {
                    lockImg.gameObject.SetActive(true);
                }
                break;
                case ICON_TYPE.ITEM:
                if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(icon))
                {
                    // A rarity of 0 is reported through the message box and replaced by 1 before
                    // the frame key is built.
                    if(rare == 0)
                    {
                        Singleton<UIManager>.Instance.ShowMessage("策划配置错误！icon：" + icon + " rata = 0");
                        rare = 1;
                    }
                    iconSprite = Singleton<GsResourceManager>.Instance.iconMap[icon];
                    boxSprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + rare + "_" + (int)boxType];
                }
                // An empty num leaves the count text untouched.
                if (num != string.Empty)
                {
                    numtext.text = num;
                    numtext.gameObject.SetActive(true);
                }
                break;
            
            case ICON_TYPE.MEMBER:

                break;
                case ICON_TYPE.SKILL:
                if (Singleton<GsResourceManager>.Instance.skillResMap.ContainsKey(icon))
                {
                    iconSprite = Singleton<GsResourceManager>.Instance.skillResMap[icon];
                    boxSprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + rare + "_" + (int)boxType];
                }
                lockImg.gameObject.SetActive(false);
                break;
            default:
                break;
        }
        iconImg.sprite = iconSprite;
        boxImg.sprite = boxSprite;
        
        if (click)
        {
            // The info prefab becomes a child of this cell; passing false keeps its local layout
            // instead of its world position.
            GameObject gm = Instantiate(Resources.Load("Prefabs/Base/ItemInfo")) as GameObject;
            gm.transform.SetParent(parentPanel,false);
        }
    }
    public void changeIcon(string icon)
    {
        // The dictionary indexer throws KeyNotFoundException when icon isn't in iconMap.
        iconImg.sprite = Singleton<GsResourceManager>.Instance.iconMap[icon];
    }
    /// <summary>
    /// With isShow, locked 1 shows the lock and any other value shows the unlock image; without it,
    /// both are hidden.
    /// </summary>
    public void showLockImg(int locked ,bool isShow = true)
    {
        if (isShow)
        {
            if (locked == 1)
            {
                lockImg.gameObject.SetActive(true);
                unlockImg.gameObject.SetActive(false);
            }
            else
            {
                lockImg.gameObject.SetActive(false);
                unlockImg.gameObject.SetActive(true);
            }
        }else
        {
            lockImg.gameObject.SetActive(false);
            unlockImg.gameObject.SetActive(false);

        }
    }
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// If a child name is absent, Find returns null and the GetComponent call throws.
    /// </summary>
    public void Awake()
    {
        parentPanel = transform;
        iconImg = parentPanel.Find("iconImg").GetComponent<Image>();
        boxImg = parentPanel.Find("iconBox").GetComponent<Image>();
        lockImg = parentPanel.Find("iconLock").GetComponent<Image>();
        unlockImg = parentPanel.Find("iconunLock").GetComponent<Image>();
        numtext = parentPanel.Find("num").GetComponent<Text>();
    }

    /// <summary>
    /// The integer value of this enum (NOBOX 0, BOX 1) is the last part of the frame sprite key.
    /// </summary>
    public enum BOX_TYPE
    {
        NOBOX,
        BOX
    }
    public enum ICON_TYPE
    {
        EQUIP,
        ITEM,
        SKILL,
        MEMBER
    }
}
