/*
 * Captures the screen on a button press and uploads it as JPEG bytes to TrRunUrl, logging the
 * result. ScreenShot hides TakeButton and waits for the end of frame. Then, on Android only, it
 * reads the whole screen, shows the button again and hands the bytes to a background Task.
 * PostJsonData sends them as a multipart form, parses the JSON reply and returns HtmlToText's
 * conversion of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using System.Net.Http; //引用该命名空间
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Takepicture : MonoBehaviour
{
    public Button TakeButton;
    public string TrRunUrl = "http://192.168.1.222:8089/api/tr-run/"; //文字识别服务
    // Start is called before the first frame update
    void Start()
    {
        TakeButton.onClick.AddListener(test);
    }
    public void test()
    {
        StartCoroutine(ScreenShot());
    }
    /// <summary>
    /// 截屏并上传识别
    /// </summary>
    /// <returns></returns>
    public IEnumerator ScreenShot()
    {
        Debug.Log(DateTime.Now);
        Debug.Log("等帧结束");
        TakeButton.gameObject.SetActive(false);
        // ReadPixels copies from the frame being rendered, so waiting for the end of frame ensures
        // the frame is complete and that TakeButton, hidden above, is not in it.
        yield return new WaitForEndOfFrame();
        if (Application.platform == RuntimePlatform.Android)
        {
            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            TakeButton.gameObject.SetActive(true);
            byte[] bytes = texture.EncodeToJPG();
            Destroy(texture);
            // PostJsonData blocks on .Result, so running it in a Task keeps the wait off the main
            // thread.
            Task task = new Task(() =>
            {
                Debug.Log(Takepicture.PostJsonData(TrRunUrl, bytes, "1.png"));
            });
            task.Start();
        }
        
    }
    /// <summary>
    /// 发送POST请求
    /// </summary>
    /// <returns></returns>
    /// <param name="url">统一资源定位器 目的地址</param>
    /// <param name="fileBytes">图片字节</param>
    /// <param name="filename">上传的文件名</param>
    public static string PostJsonData(string url, byte[] fileBytes, string filename)
    {
        // Stays empty when any step below throws, since the catch only logs.
        String file = "";
        

        Debug.Log(DateTime.Now);
        try
        {
            using HttpClient hc = new HttpClient(); //实例HttpClient 
            //创建HttpContent 以form形式发送信息
            using MultipartFormDataContent mfc = new MultipartFormDataContent();
            mfc.Headers.Add("ContentType", "multipart/form-data ");
            //添加图片流
            mfc.Add(new ByteArrayContent(fileBytes), "file", filename);

            //发送请求
            using HttpResponseMessage hrm =hc.PostAsync(url, mfc).Result;
            
            string message = hrm.Content.ReadAsStringAsync().Result;
            
            // The reply must be JSON; it is reserialized and passed to HtmlToText.Convert, whose
            // output is returned.
            JObject json = JObject.Parse(message);
            file = new HtmlToText().Convert(json.ToString());
        }
        catch (Exception ex)
        {
            Debug.LogError("PostJsonData:" + ex);
        }

        Debug.Log(DateTime.Now);
        return file;
    }
   
}
