/*
 * Builds a character head from layered part images and manages the optional level, rank and name
 * labels and the background behind the head. Awake finds the parts, hides the level and rank
 * panels and clears the name. SetHeadImg then picks each part's sprite from the player's part
 * lists by index, and the other setters show, hide, tint or swap single pieces.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;

public class sHeadIcon : MonoBehaviour {

    public Dictionary<int,Sprite> headBox;
    public Sprite[] boxs;
    Transform parentPanel;
    Image faceImg;
    Image hairImg;
    Image noseImg;
    Image mouthImg;
    Image eyeImg;
    Image eyeBrowImg;
    Image ornamentImg;
    public Sprite[] headBg;
   

    Text LvText;
    Text ranText;
    Text nameText;
    enum HeadType
    { 
        HeadOnly,
        HeadLv,
        HeadRan,
    }

	// Use this for initialization
	void Start () {
	
	}

    void Awake()
    {
        parentPanel = transform;
        faceImg = parentPanel.Find("faceImg").GetComponent<Image>();
        hairImg = parentPanel.Find("hairImg").GetComponent<Image>();
        noseImg = parentPanel.Find("noseImg").GetComponent<Image>();
        mouthImg = parentPanel.Find("mouthImg").GetComponent<Image>();
        eyeImg = parentPanel.Find("eyeImg").GetComponent<Image>();
        eyeBrowImg = parentPanel.Find("eyebrowImg").GetComponent<Image>();
        ornamentImg = parentPanel.Find("ornamentsImg").GetComponent<Image>();
        LvText = parentPanel.Find("lvPanel/Text").GetComponent<Text>();
        LvText.transform.parent.gameObject.SetActive(false);
        ranText = parentPanel.Find("ran/Text").GetComponent<Text>();
        ranText.transform.parent.gameObject.SetActive(false);
        nameText = parentPanel.Find("name").GetComponent<Text>();
        nameText.text = System.String.Empty;
    }
    

    /// <summary>
    /// Heads must hold at least seven indexes, read as 0 eye, 1 eyebrow, 2 face, 3 hair, 4
    /// ornament, 5 mouth and 6 nose, and each must be valid in its part list.
    /// </summary>
    public void SetHeadImg(PlayerHead head, bool isShowBack = false)
    {
        faceImg.sprite = Singleton<GsGameData>.Instance.myFaceList[head.Heads[2]];
        hairImg.sprite = Singleton<GsGameData>.Instance.myHairList[head.Heads[3]];
        eyeImg.sprite = Singleton<GsGameData>.Instance.myEyeList[head.Heads[0]];
        eyeBrowImg.sprite = Singleton<GsGameData>.Instance.myEyeBrowList[head.Heads[1]];
        noseImg.sprite = Singleton<GsGameData>.Instance.myNoseList[head.Heads[6]];
        mouthImg.sprite = Singleton<GsGameData>.Instance.myMouthList[head.Heads[5]];
        ornamentImg.sprite = Singleton<GsGameData>.Instance.myOrnamentList[head.Heads[4]];

        // Every call shows or hides the background, so setHeadBg must come after this call for its
        // image to stay visible.
        parentPanel.Find("head_shadow").gameObject.SetActive(isShowBack);
    }

    /// <summary>
    /// Reveals the level panel that Awake hid.
    /// </summary>
    public void SetLv(int lv)
    {
        LvText.transform.parent.gameObject.SetActive(true);
        LvText.text = lv.ToString();
    }

    public void setGrey(bool grey) 
    {
        // Passing true sets only the red channel to 0 and leaves green and blue at 1; passing
        // false restores full white.
        float value = grey ? 0 : 1;
        faceImg.color = new Color(value, 1, 1);
        hairImg.color = new Color(value, 1, 1);
        noseImg.color = new Color(value, 1, 1);
        mouthImg.color = new Color(value, 1, 1);
        eyeImg.color = new Color(value, 1, 1);
        eyeBrowImg.color = new Color(value, 1, 1);
        ornamentImg.color = new Color(value, 1, 1);
        // The background is tinted as well, whether it is shown or not.
        parentPanel.Find("head_shadow").GetComponent<Image>().color = new Color(value, 1, 1);
    }

    public void setRan(int ran)
    {
        ranText.transform.parent.gameObject.SetActive(true);
        // Shows the rank followed by a colon, e.g. 3 becomes "3:".
        ranText.text = ran + ":";
    }

    /// <summary>
    /// Maps life 1 to 5 onto headBg[0] to headBg[4]; any other value uses headBg[3], the same
    /// sprite as 4, so headBg needs five sprites.
    /// </summary>
    public void setHeadBg(int life)
    {
        // Activates the background even after an earlier hindBack.
        parentPanel.Find("head_shadow").gameObject.SetActive(true);
        switch (life)
        { 
            case 1:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[0];
                break;
            case 2:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[1];
                break;
            case 3:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[2];
                break;
            case 4:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[3];
                break;
            case 5:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[4];
                break;
            default:
                parentPanel.Find("head_shadow").GetComponent<Image>().sprite = headBg[3];
                break;
        }
    }

    public void setName(string name)
    {
        nameText.text = name;
    }


    /// <summary>
    /// Clears the text rather than hiding the object, which is the state Awake leaves.
    /// </summary>
    public void hideName()
    {
        nameText.text = System.String.Empty;
    }

    public void hideLv()
    {
        LvText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the rank panel again, returning to the state Awake leaves.
    /// </summary>
    public void hindRan()
    {
        ranText.transform.parent.gameObject.SetActive(false);
    }

    public void hindBack() 
    {
        parentPanel.Find("head_shadow").gameObject.SetActive(false);
    }

    public void setBackType()
    { 
    
    }
	// Update is called once per frame
	void Update () {
	
	}
}
