/*
 * Locks the screen to left landscape and gates the move to the next scene behind an agreement
 * toggle. PlayerPrefs key f set to 1 marks acceptance: later launches hide this object and Plane
 * and load the scene after two seconds. On a first launch, the OK button either schedules that
 * load and stores the flag, or shows a native Android toast when the toggle is off.
 */
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Toggle = UnityEngine.UI.Toggle;

public class LoadMain : MonoBehaviour
{
    private AndroidJavaObject _jo;
    public GameObject Plane;
    void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Screen.autorotateToPortrait = false; //不允许自动旋转为纵向
        Screen.autorotateToPortraitUpsideDown = false; //不允许倒置纵向
        Screen.autorotateToLandscapeLeft = true; //允许向左横屏
        Screen.autorotateToLandscapeRight = false; //不允许横屏为右向

        if (PlayerPrefs.GetInt("f") == 1)
        {
            transform.gameObject.SetActive(false);
            Plane.SetActive(false);
            // Invoke finds LoadCheck by name, so renaming that method breaks both delayed loads.
            Invoke("LoadCheck",2f);
        }
        else
        {
            _jo = new AndroidJavaObject("com.example.myandroidsdk.MainActivity");
            Button okBtn = transform.gameObject.transform.Find("Button").GetComponent<Button>();
        
            okBtn.onClick.AddListener(() =>
            {
                if (transform.gameObject.transform.Find("Toggle").GetComponent<Toggle>().isOn)
                {
                    Invoke("LoadCheck",2f);
                    PlayerPrefs.SetInt("f",1);
                }
                else
                {
                    showToast("请同意用户协议");
                }
            });
        }
        
        
    }
    private void showToast(string toast)//创建弹窗
    {
        _jo.Call ("showToast",toast);
    }
    void LoadCheck()
    {
        SceneManager.LoadScene("App场景");
    }
}
