using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registry of the open forms, plus the messages, dialogs and loading mask shown over every scene.
/// Toasts, the mask, alerts, notices and item details are children of this object, which is kept
/// across scene loads.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Open forms by name. A form leaves the map when it is closed or destroyed.
    /// </summary>
    public Dictionary<string, GameObject> UIFormMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Messages waiting for ShowMessage.
    /// </summary>
    public Queue<string> tips = new Queue<string>();

    /// <summary>
    /// Instantiates the prefab under parent, names it formName and registers it under that name,
    /// replacing any form registered before under the same name.
    /// </summary>
    public GameObject CreateForm(Transform parent, string formName, string prefabPath)
    {
        GameObject form = Instantiate(Resources.Load(prefabPath)) as GameObject;
        form.name = formName;
        form.transform.SetParent(parent, false);
        UIFormMap[formName] = form;
        GsUIForm script = form.GetComponent<GsUIForm>();
        if (script != null)
        {
            script.OnLoad();
        }
        return form;
    }

    public void CloseAllForm()
    {
        foreach (GameObject form in new List<GameObject>(UIFormMap.Values))
        {
            if (form != null)
            {
                Destroy(form);
            }
        }
        UIFormMap.Clear();
    }

    /// <summary>
    /// Takes a form out of the map, under whatever name it was registered.
    /// </summary>
    public static void RemoveForm(GameObject form)
    {
        if (instance == null)
        {
            return;
        }
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, GameObject> kv in instance.UIFormMap)
        {
            if (object.ReferenceEquals(kv.Value, form))
            {
                names.Add(kv.Key);
            }
        }
        foreach (string name in names)
        {
            instance.UIFormMap.Remove(name);
        }
    }

    /// <summary>
    /// Queues msg (unless it is empty) and shows every queued message.
    /// </summary>
    public void ShowMessage(string msg)
    {
        if (msg != string.Empty)
        {
            tips.Enqueue(msg);
        }
        ShowMessage();
    }

    /// <summary>
    /// Shows every queued message as a toast, one below the other.
    /// </summary>
    public void ShowMessage()
    {
        for (int i = 0; tips.Count > 0; i++)
        {
            GameObject toast = CreateToast(transform, tips.Dequeue());
            toast.transform.localPosition = new Vector3(0, -80 * i, 0);
        }
    }

    /// <summary>
    /// Shows msg as a toast under parent.
    /// </summary>
    public void TestShowMessage(Transform parent, string msg)
    {
        CreateToast(parent, msg);
    }

    private GameObject CreateToast(Transform parent, string msg)
    {
        GameObject toast = Instantiate(Resources.Load("Prefabs/Base/toast")) as GameObject;
        toast.name = "toast";
        toast.transform.SetParent(parent, false);
        toast.transform.Find("Text").GetComponent<Text>().text = msg;
        Destroy(toast, 2f);
        return toast;
    }

    /// <summary>
    /// Shows the loading mask (GsGameData.loadingMask), making it on first use.
    /// </summary>
    public void startLoading()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (data.loadingMask == null)
        {
            data.loadingMask = Instantiate(Resources.Load("Prefabs/Base/loading_mask")) as GameObject;
            data.loadingMask.name = "loading_mask";
            data.loadingMask.transform.SetParent(transform, false);
        }
        data.loadingMask.SetActive(true);
    }

    public void endLoading()
    {
        GameObject mask = Singleton<GsGameData>.Instance.loadingMask;
        if (mask != null)
        {
            mask.SetActive(false);
        }
    }

    /// <summary>
    /// Opens a confirmation dialog; onOk runs when its OK button is pressed.
    /// </summary>
    public void ShowAlertView(string content, string title, AlertView.onClick onOk)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Base/AlertView")) as GameObject;
        go.name = "AlertView";
        go.transform.SetParent(transform, false);
        AlertView view = go.GetComponent<AlertView>();
        view.onInit(content, title);
        view.OnClickOk += onOk;
    }

    /// <summary>
    /// Scrolls content across the top of the screen runnum times, then removes it.
    /// </summary>
    public void RollMessage(string content, int runnum)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Base/roll_notice")) as GameObject;
        go.name = "roll_notice";
        go.transform.SetParent(transform, false);
        Transform text = go.transform.Find("Text");
        text.GetComponent<Text>().text = content;
        text.localPosition = new Vector3(600, 0, 0);
        text.DOLocalMoveX(-600, 8f).SetEase(Ease.Linear).SetLoops(runnum).OnComplete(() => { Destroy(go); });
    }

    /// <summary>
    /// Shows the details of a prop (type 1) or a piece of equipment (any other type).
    /// </summary>
    public void showItemInfoByCode(int code, int type)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Base/ItemInfo")) as GameObject;
        go.name = "ItemInfo";
        go.transform.SetParent(transform, false);
        go.GetComponent<ItemInfoView>().onInit(code, type);
    }
}
