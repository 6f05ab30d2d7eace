using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login scene's script (on "Canvas"): the login form with account name and password, login
/// and register. The account is kept in GsGameData.useraccount, which every reconnect sends again
/// (clientBind); the password goes as the sign.
/// </summary>
public class GsLogin : MonoBehaviour
{
    private InputField accountInput;
    private InputField passwordInput;

    private void Awake()
    {
        GameObject panel = Instantiate(Resources.Load("Prefabs/Login/login_panel")) as GameObject;
        panel.name = "login_panel";
        panel.transform.SetParent(transform, false);
        accountInput = panel.transform.Find("account").GetComponent<InputField>();
        passwordInput = panel.transform.Find("password").GetComponent<InputField>();
        EventTriggerListener.Get(panel.transform.Find("btn_login").gameObject).onClick = OnClickLogin;
        EventTriggerListener.Get(panel.transform.Find("btn_register").gameObject).onClick = OnClickRegister;
    }

    private void OnClickLogin(GameObject go)
    {
        KeepAccount();
        Singleton<GsGameData>.Instance.gamenet.SendLogin(accountInput.text, passwordInput.text);
    }

    private void OnClickRegister(GameObject go)
    {
        KeepAccount();
        Singleton<GsGameData>.Instance.gamenet.sendReg(accountInput.text, passwordInput.text, SystemInfo.deviceUniqueIdentifier);
    }

    private void KeepAccount()
    {
        Singleton<GsGameData>.Instance.useraccount.userName = accountInput.text;
        Singleton<GsGameData>.Instance.useraccount.secretUserName = passwordInput.text;
    }
}
