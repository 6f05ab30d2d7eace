using UnityEngine;

/// <summary>
/// The main game scene's script (on "Canvas"): the five tabs under Canvas/container and the bottom
/// bar under bottomCanvas/bottom_panel that switches between them. A tab is made the first time it
/// is shown and registered under its name; switching hides the other tabs and shows the chosen
/// one, so each tab's OnEnable/OnDisable run as it comes and goes; the lobby shown again shows the
/// current acer and silver. The back key asks to quit.
/// </summary>
public class GsMainGame : MonoBehaviour
{
    private string[] tabNames = new string[] { "shouye_panel", "juese_panel", "cangku_panel", "chuangdang_panel", "shop_panel" };

    private string[] tabPrefabs = new string[] { "Prefabs/Main/shouye_panel", "Prefabs/Main/juese_panel", "Prefabs/Main/cangku_panel", "Prefabs/Main/chuangdang_panel", "Prefabs/Main/shop_panel" };

    private string[] tabButtons = new string[] { "btn_shouye", "btn_juese", "btn_cangku", "btn_chuangdang", "btn_shop" };

    private Transform container;

    private GameObject quitPanel;

    private void Start()
    {
        GameObject go = new GameObject("container");
        go.AddComponent<RectTransform>();
        container = go.transform;
        container.SetParent(transform, false);

        GameObject bottom = Instantiate(Resources.Load("Prefabs/Main/bottom_panel")) as GameObject;
        bottom.name = "bottom_panel";
        bottom.transform.SetParent(GameObject.Find("bottomCanvas").transform, false);
        for (int i = 0; i < tabButtons.Length; i++)
        {
            EventTriggerListener.Get(bottom.transform.Find("bottom_main/" + tabButtons[i]).gameObject).onClick = OnClickTab;
        }
        ShowTab(0);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && quitPanel == null)
        {
            quitPanel = Instantiate(Resources.Load("Prefabs/Base/QuitGamePnael")) as GameObject;
            quitPanel.name = "QuitGamePnael";
            quitPanel.transform.SetParent(GameObject.Find("bottomCanvas").transform, false);
        }
    }

    private void OnClickTab(GameObject go)
    {
        ShowTab(System.Array.IndexOf(tabButtons, go.name));
    }

    private void ShowTab(int index)
    {
        for (int i = 0; i < tabNames.Length; i++)
        {
            if (i != index && Singleton<UIManager>.Instance.UIFormMap.ContainsKey(tabNames[i]))
            {
                Singleton<UIManager>.Instance.UIFormMap[tabNames[i]].SetActive(false);
            }
        }
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey(tabNames[index]))
        {
            GameObject tab = Singleton<UIManager>.Instance.UIFormMap[tabNames[index]];
            tab.SetActive(true);
            MainPage main = tab.GetComponent<MainPage>();
            if (main)
            {
                main.SetGoldText();
                main.SetSliverText();
            }
        }
        else
        {
            Singleton<UIManager>.Instance.CreateForm(container, tabNames[index], tabPrefabs[index]);
        }
    }
}
