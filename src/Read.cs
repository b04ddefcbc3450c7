using UnityEngine;
using UnityEngine.SceneManagement;
using Button = UnityEngine.UI.Button;

public class Read : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject Text; //隐私政策
    public GameObject Text2; //用户协议
    void Start()
    {
        Button privacyButton = Text.GetComponent<Button>();
        Button agreementButton = Text2.GetComponent<Button>();
        privacyButton.onClick.AddListener((() =>
        {
            // "c" tells the agreement scene which text to show: 0 for the privacy policy, 1 for
            // the user agreement.
            PlayerPrefs.SetInt("c",0);
            SceneManager.LoadScene("协议场景");
        }));
        agreementButton.onClick.AddListener((() =>
        {
            PlayerPrefs.SetInt("c",1);
            SceneManager.LoadScene("协议场景");
        }));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
