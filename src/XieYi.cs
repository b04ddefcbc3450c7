/*
 * Shows one of two bundled text documents, chosen by the saved "c" preference, and loads the named
 * scene when the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.Events;
public class XieYi : MonoBehaviour
{
    
    public GameObject text;
    public GameObject btn;
    
   
    void Start()
    {
        // Only the two portrait orientations may auto-rotate, and landscape is switched off.
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToLandscapeLeft = false;
        btn.GetComponent<Button>().onClick.AddListener(delegate () {
            SceneManager.LoadSceneAsync("logo场景");
        });

        // GetInt returns 0 for a missing key, so the Text/a resource is shown until "c" is saved
        // as nonzero.
        if (PlayerPrefs.GetInt("c") == 0)
        {

            text.GetComponent<Text>().text = "字初始隐私政策";
            TextAsset textasset = Resources.Load("Text/a") as TextAsset;

            Debug.Log(textasset.text);
            // The title goes on the separate text object, and the document body goes on this
            // object's own Text.
            this.gameObject.GetComponent<Text>().text = textasset.text;

        }
        else
        {
            text.GetComponent<Text>().text = "字初始用户服务协议";
            TextAsset textasset = Resources.Load("Text/b") as TextAsset;

            Debug.Log(textasset.text);
            this.gameObject.GetComponent<Text>().text = textasset.text;
        }
       

    }

   
    
  

    void Update()
    {
        
    }
    
}
