/*
 * Quit-confirmation dialog: confirm exits the application, and close or cancel destroy the
 * dialog's own GameObject.
 */
using UnityEngine;

using UnityEngine.UI;




public class QuitGamePnael : MonoBehaviour {

    private Transform parentPanel;

    private Button btnConfirm;

    private Button btnCancel;

    private Button btnClose;

    void Start()
    {
    }

    void Awake()
    {
        parentPanel = this.transform;

        btnClose = parentPanel.Find("btnClose").GetComponent<Button>();

        btnConfirm = parentPanel.Find("content/btnSave").GetComponent<Button>();

        btnCancel = parentPanel.Find("content/btnCancel").GetComponent<Button>();

        btnClose.onClick.AddListener(OnClose);

        btnCancel.onClick.AddListener(OnCancel);

        btnConfirm.onClick.AddListener(OnConfirm);

    }

    /// <summary>
    /// Application.Quit has no effect in the editor; it only ends a built player.
    /// </summary>
    private void OnConfirm()
    {
        Application.Quit();
    }

    /// <summary>
    /// Close and cancel behave the same: the dialog removes itself.
    /// </summary>
    private void OnClose()
    {
        Destroy(this.gameObject);
    }

    private void OnCancel()
    {
        Destroy(this.gameObject);
    }
}
