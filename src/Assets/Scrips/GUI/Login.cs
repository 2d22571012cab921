/*
 * Handles the login form. At start it loads any remembered username and password from Settings.
 * TryLogin passes the credentials to the LoginController on the same object, then clears both
 * fields. Update slides the form out along x while the state is not Login and eases it back toward
 * x = 0 while it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class Login : MonoBehaviour {

    [Header("Login")]
    public InputField txt_loginUsername;
    public InputField txt_loginPw;
    public Toggle ToogleRememberMe;
   
    private LoginController LoginCon;

    private Model model;
    private RectTransform rectT;
    private string savedPw;
    private bool useSavedPw;

    void Start ()
    {
        model = FindObjectOfType<Model>();
        rectT = GetComponent<RectTransform>();
        LoginCon = GetComponent<LoginController>();

        string username;
        Settings.GetUserLogin(out username, out savedPw);
        // A remembered login shows a masked placeholder, and TryLogin then sends the stored value
        // instead of hashing the field.
        if (username != string.Empty)
        {
            txt_loginUsername.text = username;
            txt_loginPw.text = "*******";
            useSavedPw = true;
        }
    }

    void Update()
    {
        if (model.CurState != Model.State.Login)
        {
            rectT.localPosition = rectT.localPosition.NewX(rectT.localPosition.x - Time.deltaTime * (-rectT.InverseTransformPoint(new Vector3(0,0)).x + rectT.sizeDelta.x/2));
        }
        else
        {
            // Each frame removes a deltaTime fraction of x, so at 60 fps an x of 100 becomes about
            // 98.3.
            rectT.localPosition = rectT.localPosition.NewX(rectT.localPosition.x * (1-Time.deltaTime));
        }
    }

    public void TryLogin()
    {
        if (useSavedPw)
        {
            // The stored value is sent unchanged, with remember-me passed as false.
            LoginCon.Login(txt_loginUsername.text, savedPw, false);
        }
        else
            LoginCon.Login(txt_loginUsername.text, Hash.getHashSha256(txt_loginPw.text), ToogleRememberMe.isOn);

        txt_loginUsername.text = string.Empty;
        txt_loginPw.text = string.Empty;
    }

    public void OnPwChanged()
    {
        // Typing a new password drops the remembered one, so TryLogin hashes the field instead.
        useSavedPw = false;
    }
}
