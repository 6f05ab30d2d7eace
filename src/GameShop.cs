using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop tab (shop_panel): one row per item of GsGameData.shopItems with its buy button, and
/// the refresh button. The first refresh is free; after that (shopFlash above 0) each costs 50
/// acer.
/// </summary>
public class GameShop : GsUIForm
{
    private Transform content;
    private Text refreshText;
    private List<GameObject> itemList = new List<GameObject>();

    public override void Awake()
    {
        myParentPanel = transform;
        content = myParentPanel.Find("scrollView/content");
        Transform btnRefresh = myParentPanel.Find("btn_refresh");
        refreshText = btnRefresh.Find("Text").GetComponent<Text>();
        EventTriggerListener.Get(btnRefresh.gameObject).onClick = OnClickRefresh;
    }

    private void Start()
    {
        refreshPanel();
    }

    /// <summary>
    /// Rebuilds the rows from GsGameData.shopItems. Each item's code is a prop code; pricetype 1
    /// is a price in silver, any other in acer.
    /// </summary>
    public void refreshPanel()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Destroy(itemList[i]);
        }
        itemList.Clear();
        foreach (zShopItemCfg cfg in Singleton<GsGameData>.Instance.shopItems.Values)
        {
            zProp prop = Singleton<GsGameData>.Instance.propCfgMap[cfg.code];
            GameObject item = Instantiate(Resources.Load("Prefabs/Shop/shop_item")) as GameObject;
            item.name = "shop_item_" + cfg.id;
            item.transform.SetParent(content, false);
            if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(prop.icon))
            {
                item.transform.Find("icon").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.iconMap[prop.icon];
            }
            item.transform.Find("name").GetComponent<Text>().text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[prop.quality_id - 1] + ">" + prop.name + "</color>";
            item.transform.Find("num").GetComponent<Text>().text = "x" + cfg.num;
            item.transform.Find("price").GetComponent<Text>().text = cfg.price + (cfg.pricetype == 1 ? "银两" : "元宝");
            int id = cfg.id;
            EventTriggerListener.Get(item.transform.Find("btn_buy").gameObject).onClick = delegate(GameObject go)
            {
                Singleton<GsGameData>.Instance.gamenet.sendBuyShopItem(id);
            };
            itemList.Add(item);
        }
        refreshText.text = Singleton<GsGameData>.Instance.shopFlash > 0 ? "50元宝刷新" : "免费刷新";
    }

    private void OnClickRefresh(GameObject go)
    {
        if (Singleton<GsGameData>.Instance.shopFlash > 0 && Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer") < 50)
        {
            Singleton<UIManager>.Instance.ShowMessage("元宝不足");
            return;
        }
        Singleton<GsGameData>.Instance.gamenet.sendGetShopItem(1);
    }
}
