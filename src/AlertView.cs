/*
 * A confirm dialog: onInit looks up its buttons and label, shows the message, and wires OK to onOk
 * and both cancel and close to closeView. Each handler raises its event if anyone has subscribed,
 * then destroys the dialog, so one click ends it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertView : MonoBehaviour
{

    private Button btnOk;
    private Button btnCancel;
    private Button btnClose;
    private Text infoLable;

    public delegate void onClick(GameObject go);
    public event onClick OnClickOk;
    public event onClick OnClickCancel;

    public bool onInit(string info, string title = "")
    {
        btnCancel = transform.Find("content/btnCancel").GetComponent<Button>();
        btnOk = transform.Find("content/btnOK").GetComponent<Button>();
        btnClose = transform.Find("bt_close").GetComponent<Button>();
        infoLable = transform.Find("content/info").GetComponent<Text>();

        EventTriggerListener.Get(btnCancel.gameObject).onClick = closeView;
        EventTriggerListener.Get(btnClose.gameObject).onClick = closeView;
        EventTriggerListener.Get(btnOk.gameObject).onClick = onOk;
        infoLable.text = info;
        return true;
    }

    void onOk(GameObject go)
    {
        // The check is needed because an event with no subscribers is null.
        if(OnClickOk != null)
        {
            OnClickOk(go);
        }
        Destroy(gameObject);
    }

    void closeView(GameObject go)
    {
        if(OnClickCancel != null)
        {
            OnClickCancel(go);
        }
        Destroy(gameObject);
    }
}
