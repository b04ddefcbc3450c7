/*
 * Proxies Android's DialogInterface.OnClickListener so that dialog button clicks reach C#,
 * forwarding each onClick to the assigned delegate.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine.Android;
using UnityEngine.SceneManagement;

public class DialogOnClickListener : AndroidJavaProxy
{
    public OnClickDelegate onClickDelegate;
    public DialogOnClickListener() : base("android.content.DialogInterface$OnClickListener")
    {
    }

    public delegate void OnClickDelegate(AndroidJavaObject dialog, int which); 

    public void onClick(AndroidJavaObject dialog, int which)
    {
        // A click that arrives with no delegate assigned is ignored.
        if (onClickDelegate != null)
        {
            onClickDelegate(dialog, which);
        }
    }
}
