/*
 * Sends a login request through the PHPWrapper and checks its descriptor each frame. On success it
 * can save the credentials through Settings and moves the model to the GetFilmsByDate state; on
 * failure it only logs.
 */
using UnityEngine;

public class LoginController : MonoBehaviour{
    private Model model;
    private PHPWrapper php;
    private PHPWrapper.LoginDesc Logindesc;

    void Start()
    {
        model = FindObjectOfType<Model>();
        php = FindObjectOfType<PHPWrapper>();
    }

    void Update()
    {
        if (Logindesc != null && Logindesc.done)
        {
            if (Logindesc.success)
            {
                Debug.Log("rem after: " + (bool)Logindesc.tag);
                // The tag holds the boxed remember flag set in Login, so this cast only works for
                // descriptors created there.
                if((bool)Logindesc.tag == true)
                {
                    Debug.Log("save pw");
                    Settings.SetUserLogin(Logindesc.user, Logindesc.pw);
                }
                model.CurState = Model.State.GetFilmsByDate;
            }
            else
            {
                Debug.Log("error Login");
            }

            Logindesc = null;
        }
    }

    public void Login(string username , string hashPw, bool remember = false)
    {
        // Requests are ignored outside the Login state, so once a login succeeds and the state
        // changes, later calls do nothing.
        if (model.CurState == Model.State.Login)
        {
            Logindesc = new PHPWrapper.LoginDesc(username, hashPw);
            Logindesc.tag = remember;
            php.AsyncLogin(Logindesc);
        }
    }
}
