using UnityEngine;
using UnityEngine.UI;

public class ChangeBox : GsUIForm
{
    private Button btnClose;

    // Use this for initialization
    void Start()
    {

    }

    public override void Awake()
    {
        // The base Awake runs first, and then the panel root is set to this object.
        base.Awake();
        myParentPanel = transform;
        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();

        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
    }


    // Update is called once per frame
    void Update()
    {

    }
}
