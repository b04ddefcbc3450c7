/*
 * Runs the home screen and a first-use SMS login. The scan button opens a popup whose two buttons
 * each load a scene. The send button calls getCode and starts a countdown, and the login button
 * calls commitCode. The SDK answers through onComplete or onError because this component is its
 * handler. A successful CommitCode stores first and phone in PlayerPrefs, hides the login panel
 * and posts the phone number to userInfoUrl.
 */
using System.Collections;
using System.Collections.Generic;
using cn.SMSSDK.Unity;
using Main.Script.AR;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Debug = UnityEngine.Debug;
using InputField = UnityEngine.UI.InputField;

public class MainScence : MonoBehaviour,SMSSDKHandler
{
    private GameObject _zhuYe; //主页
    private Button _saoYiSao; // 扫一扫
    private SMSSDK smssdk; //验证码

    /// <summary>
    /// Seconds left on the send button; CountDown counts it from 60 through 0 and then resets it,
    /// so only one countdown may run at a time.
    /// </summary>
    private int TotalTime = 60; //倒计时
    string result;
    /// <summary>
    /// Android Java object whose showToast method displays the messages passed to showToast.
    /// </summary>
    private AndroidJavaObject _jo;
    private InputField _phone;
    private InputField _yanZm;
    private Button _loginSend;
    private GameObject _login;
    private Transform _perSonSet;
    private Button _saoYiSaoDL;
    private Button _shizi;
    private Button _shiwu;
    public string userInfoUrl = "http://203.0.113.10/develop/userinfo/list";

    private void Start()
    {
        _jo = new AndroidJavaObject("com.example.myandroidsdk.MainActivity");
        // GameObject.Find only returns active objects, so the home object must be active when
        // Start runs.
        _zhuYe = GameObject.Find("主页").gameObject;
        _saoYiSao = _zhuYe.transform.Find("扫一扫").GetComponent<Button>();
        _saoYiSaoDL = _zhuYe.transform.Find("扫一扫弹窗").GetComponent<Button>();
        _shizi = _saoYiSaoDL.transform.Find("识字").transform.Find("Button").GetComponent<Button>();
        _shiwu = _saoYiSaoDL.transform.Find("识物").transform.Find("Button").GetComponent<Button>();

        setOnclickListener();
        smssdk = GetComponent<SMSSDK>();
        // Registering this component routes SDK results to onComplete and onError.
        smssdk.setHandler(this);
        // The key stays 0 until a CommitCode succeeds, so the login panel reappears on every
        // launch until then; _login, _phone and _perSonSet are only assigned inside InitLogin,
        // which onComplete and WebPost rely on.
        if (PlayerPrefs.GetInt("first") != 1)
        {
            InitLogin();
        }
        
    }

    private void setOnclickListener()
    {
        
        _saoYiSao.onClick.AddListener((() =>
        {
            _saoYiSaoDL.gameObject.SetActive(true);
        }));
        _shizi.onClick.AddListener((() =>
        {
            SceneManager.LoadScene("扫描场景");
            Debug.Log("VAR");
        }));
        _shiwu.onClick.AddListener((() =>
        {
            SceneManager.LoadScene("识物场景");
            Debug.Log("VAR2");
        }));

        
    }

    //验证码登录
    private void InitLogin()
    {
        _login = _zhuYe.transform.Find("弹窗").Find("登录").gameObject;

        _perSonSet = _zhuYe.transform.Find("弹窗").Find("个人设置");

        _login.SetActive(true);
        //相关初始化
        Toggle yinSi = _login.transform.Find("同意隐私协议").GetComponent<Toggle>();
        // Consent is cleared each time the panel opens, so it must be ticked again.
        yinSi.isOn = false;
        _phone = _login.transform.Find("手机号").GetComponent<InputField>();
        _yanZm = _login.transform.Find("验证码").GetComponent<InputField>();
        Button login = _login.transform.Find("登录按钮").GetComponent<Button>();
        _loginSend = _login.transform.Find("发送按钮").GetComponent<Button>();
        // A four-character code or an eleven-character phone number ends editing of that field.
        _yanZm.onValueChanged.AddListener((arg0 =>
        {
            if (arg0.Length == 4)
            {
                _yanZm.DeactivateInputField();
            }
        }));
        _phone.onValueChanged.AddListener((arg0 =>
        {
            if (arg0.Length == 11)
            {
                _phone.DeactivateInputField();
            }
        }));
        // Checks run in order: empty phone, empty code, then consent. The first failure shows its
        // toast and stops without calling the SDK.
        login.onClick.AddListener(() =>
        {
            if (_phone.text.Length == 0)
            {
                showToast("请先输入手机号");
                return;
            }

            if (_yanZm.text.Length == 0)
            {
                showToast("请输入验证码");
                return;
            }
            if (!yinSi.isOn)
            {
                showToast("请同意隐私协议");
                return;
            }

            Debug.Log("提交验证码");
            smssdk.commitCode(_phone.text, "86", _yanZm.text);
        });
        _loginSend.onClick.AddListener(() =>
        {
            // Sending needs exactly 11 characters, while logging in only needs a non-empty phone
            // field.
            if (_phone.text.Length != 11)
            {
                showToast("手机号长度不正确");
                return;
            }

            if (!yinSi.isOn)
            {
                showToast("请同意隐私协议");
                return;
            }

            smssdk.submitPolicyGrantResult(true);
            smssdk.getCode(CodeType.TextCode, _phone.text, "86", "");
            showToast("已发送验证码");
            // The button stays disabled until CountDown finishes, which keeps a second countdown
            // from sharing TotalTime.
            _loginSend.interactable = false;
            StartCoroutine(CountDown());
        });
        
    }

    /// <summary>
    /// Shows 60 down to 0 with a one-second wait after each, about 61 seconds in all. After the 0
    /// label TotalTime becomes -1, the loop ends, the value resets to 60 and the button is
    /// re-enabled.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (TotalTime>=0)
        {
            Debug.Log("执行中");
            _loginSend.GetComponentInChildren<Text>().text = TotalTime+"秒";
            yield return new WaitForSeconds(1);
            TotalTime--;
        }

        TotalTime = 60;
        _loginSend.interactable = true;
        _loginSend.GetComponentInChildren<Text>().text = "发送验证码";
    }

    public void onComplete(int action, object resp)
    {
        
        // The SDK reports the action as an int, which is cast to ActionType to choose a branch;
        // resp is cast to string in the branches that log it.
        ActionType actionType = (ActionType) action;

        if (resp != null) //如果返回信息为res
        {

            result = resp.ToString();//存储一下
        }

        if (actionType == ActionType.GetCode)
        {
            string isSmart = (string) resp;
            Debug.Log("isSmart :" + isSmart);
            Debug.Log("success GetCode\n" + isSmart);
        }
        else if (actionType == ActionType.GetVersion)
        {
            string version = (string) resp;
            Debug.Log("version :" + version);
            print("Demo*version*********" + version);
            Debug.Log("success GetVersion\n" + version);
        }
        else if (actionType == ActionType.GetSupportedCountries)
        {
            string zoneString = (string) resp;
            Debug.Log("zoneString :" + zoneString);
            Debug.Log("success GetSupportedCountries\n" + zoneString);
        }
        else if (actionType == ActionType.CommitCode)
        {
            string phone = (string) resp;
            Debug.Log("success CommitCode\n" + phone);
            showToast("登录成功！");
            _login.SetActive(false);

            // Setting first to 1 skips InitLogin on later launches; the stored phone is the
            // field's text at this moment.
            PlayerPrefs.SetInt("first", 1);
            PlayerPrefs.SetString("phone", _phone.text);
            
            
            StartCoroutine(WebPost());

        }
        else if (actionType == ActionType.ShowRegisterView)
        {
            string region = (string) resp;
            Debug.Log("showRegisterView :" + region);
            Debug.Log("success ShowRegisterView\n" + region);
        }
        else if (actionType == ActionType.SubmitPolicyGrantResult)
        {
            Debug.Log("success SubmitPolicyGrantResult\n隐私协议提交成功");
        }
        else if (actionType == ActionType.GetMobileAuthToken)
        {
            Debug.Log("success GetMobileAuthToken\n获取本机号认证token成功");
        }
        else if (actionType == ActionType.VerifyMobile)
        {
            Debug.Log("success VerifyMobile\n本机号认证成功");
        }
    }

    /// <summary>
    /// 提交用户信息
    /// </summary>
    /// <returns></returns>
    IEnumerator WebPost()
    {
        WWWForm form = new WWWForm();
        form.AddField("phone",_phone.text);

        UnityWebRequest request = UnityWebRequest.Post(userInfoUrl,form);

        yield return request.SendWebRequest();
        // On an HTTP or network error only the error is logged, and the panel state is left
        // unchanged.
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogError(request.error);
            yield break;
        }
        var data = JObject.Parse(request.downloadHandler.text);

        // The reply must be a JSON object with a total field; a total of 0 opens the _perSonSet
        // panel.
        if (int.Parse(data["total"].ToString()) == 0)
        {
            _perSonSet.gameObject.SetActive(true);
            _perSonSet.transform.Find("下一步").GetComponent<Button>().onClick.AddListener(() =>
            {
            });
        }


    }

    private void showToast(string toast)
    {
        _jo.Call ("showToast",toast);
    }
    /// <summary>
    /// resp is parsed as a JSON object and its detail field is shown as a toast.
    /// </summary>
    public void onError(int action, object resp)
    {
        Debug.Log("Error :" + resp);

        result = resp.ToString();
        JObject jObject = JObject.Parse(result);
        showToast(jObject["detail"].ToString());

        Debug.Log("onError:\n" + result);
        print("OnError ******resp" + resp);
    }
}
