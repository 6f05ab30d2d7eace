using UnityEngine;
using UnityEngine.UI;


public class MemDelete : MonoBehaviour {
    Transform parentPanel;
    Transform cangkuPanel;

    Button btnConfirm;
    Button btnClose;
    Button btnCancel;
    int memberId;

    void Awake() {
        parentPanel = transform;
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        btnClose = parentPanel.Find("content/btnClose").GetComponent<Button>();
        btnConfirm = parentPanel.Find("content/btn_set_panel/btnSetSave").GetComponent<Button>();
        btnCancel = parentPanel.Find("content/btn_set_panel/btnCancel").GetComponent<Button>();

        
        btnClose.onClick.AddListener(OnClose);
        btnCancel.onClick.AddListener(OnClose);
        btnConfirm.onClick.AddListener(OnConfirm);
    }

    /// <summary>
    /// Must be called before confirming; otherwise memberId stays 0.
    /// </summary>
    public void Init(int id)
    {
        memberId = id;
    }

    /// <summary>
    /// The request is sent before the dialog destroys itself.
    /// </summary>
    void OnConfirm()
    {
        Singleton<GsGameData>.Instance.gamenet.SendHidePlayerMember(memberId);
        OnClose();
    }

    void OnClose()
    {
        Destroy(gameObject);
    }

}
