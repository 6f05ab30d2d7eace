using UnityEngine;

public enum FORM_LV
{
    LV1,
}

/// <summary>
/// Base of the game's forms. UIManager.CreateForm loads a form, registers it under its name and
/// calls OnLoad; OnClose closes it. When the form is destroyed, by OnClose or otherwise, it leaves
/// UIManager.UIFormMap and OnDestory runs.
/// </summary>
public class GsUIForm : MonoBehaviour
{
    protected Transform myParentPanel;

    public FORM_LV formLv;

    public virtual void Awake()
    {
    }

    /// <summary>
    /// Called by UIManager.CreateForm once the form is instantiated and registered.
    /// </summary>
    public virtual void OnLoad()
    {
    }

    /// <summary>
    /// Called when the form is destroyed.
    /// </summary>
    public virtual void OnDestory()
    {
    }

    private void OnDestroy()
    {
        UIManager.RemoveForm(gameObject);
        OnDestory();
    }

    /// <summary>
    /// Closes this form, whichever object go is (a close button, the form itself, or null).
    /// </summary>
    public void OnClose(GameObject go)
    {
        UIManager.RemoveForm(gameObject);
        Destroy(gameObject);
    }
}
