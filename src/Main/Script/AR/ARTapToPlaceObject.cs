/*
 * Drives an AR screen for scanning printed Chinese characters and looking each one up. A tap on
 * the scan button captures the on-screen frame on Android and sends it to Baidu OCR on a worker
 * Task. That Task only fills shared fields (_textDataObjs, _resultSize, _showNotFound), and Update
 * turns them into a scrollable character panel or a "nothing found" toast. Picking a character
 * makes a 3D explanation panel and starts three coroutines: one fetches the meaning and pinyin,
 * one checks for a stroke video, and one fetches word combinations. Speech is requested from an
 * Android object through _jo, and TextClip polls that object's code/id fields every frame to pick
 * up and play the returned audio.
 */
using Baidu.Aip.Ocr;
using CircularScrollView;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

namespace Main.Script.AR
{
    /// <summary>
    /// Expects _PingMuUi to be assigned in the scene and an ARCameraManager to exist, because Start
    /// looks up every other UI piece from those two by child name.
    /// </summary>
    public class ARTapToPlaceObject : MonoBehaviour
    {
        //平面UI
        public GameObject _PingMuUi;
        //悬字Ui
        private GameObject _xuanZiUi;
        /// <summary>
        /// The live copy of the character selection panel, made by AddTextBox and destroyed by its
        /// own close button or by the back button.
        /// </summary>
        private GameObject _inXuanZiUi;
        //识别按钮
        private Button _shiBieButton;
        //笔画动画
        private VideoPlayer _playMp4;
        //语音翻译
        private AudioSource _Source;
        //提示框
        private Text _tiShiKuang;
        //识别框
        private GameObject _shiBieKuang;
        /// <summary>
        /// The character panel is placed at the selection panel's position and hidden while the
        /// explanation panel is open, so only one of the two is visible at a time.
        /// </summary>
        private Button[] _cells;
        // 语音ui
        private GameObject _soureUi;
        private Button _sourePlay;
        private Button _soureStop;
        /// <summary>
        /// Holds the speech for the current explanation (reply id 1), so the explanation button can
        /// replay it without a new request; PostWord sets it to null before asking for new speech.
        /// </summary>
        private AudioClip _jieShiClip;
        //悬字数组
        public static List<GameDataObj> _textDataObjs = new List<GameDataObj>();
        /// <summary>
        /// The word combinations for the character that is shown; PostCiYu clears it and refills it
        /// with at most six entries.
        /// </summary>
        private static List<CiYuObj> _ciYuObjs = new List<CiYuObj>();
        //词语面板
        private GameObject _zuCiUi;
        //解释ui
        private GameObject _jieShiui;
        /// <summary>
        /// Last id read from the Android object: 1 marks explanation speech and 2 marks word
        /// speech, matching the second argument passed to GETAudioData.
        /// </summary>
        private int _handerId;

        /// <summary>
        /// Seconds since the explanation panel was last moved to the template's pose; PostCheck
        /// resets it every three seconds.
        /// </summary>
        float _snapTimer;
        private ARCameraManager _arCameraManager;
        private GameObject _inJieShiUi;
        private Transform _notFound;
        /// <summary>
        /// Set off the main thread and handled on the next Update, which shows the toast and brings
        /// back the scan controls.
        /// </summary>
        private bool _showNotFound;

        /// <summary>
        /// Static, so it is shared by all instances, and each Start replaces it.
        /// </summary>
        private static Ocr _client;
        //安卓交互
        private AndroidJavaObject _jo;
        /// <summary>
        /// Goes up once per capture and down once per OCR reply, and only the reply that brings it
        /// back to zero fills the results; with two requests in flight, the first reply is dropped.
        /// </summary>
        private int _sendTextCount = 0;
        //截图
        int _resultSize;
        /*退出*/
        private Button _backText;
        private Button _exit;
        /*退出解释*/
        private Button _inJieShiCloseUi;
        /*控制*/
        private bool _soundDisabled;

        const string AppID = "YOUR_APP_ID";
        const string APIKey = "YOUR_API_KEY";
        const string SecretKey = "YOUR_SECRET_KEY";
        public string PostUrlWord2 = "http://203.0.113.10:318/develop/word2/list"; //词解释
        public string PostUrlMp4 = "http://203.0.113.10:318/mp4/download?name=";//笔画动画
        private string _postUrlWord1 = "http://203.0.113.10:318/develop/word1/list";//部首
        public string PostUrlCiYu = "http://203.0.113.10:318/develop/ciyu/like"; //组词
        //接口代表
        int _handerCode = 500;
        // Start is called before the first frame update
        void Start()
        {
            //安卓接口
            _jo = new AndroidJavaObject("com.example.myandroidsdk.MainActivity");
            // The OCR client waits up to 60000 ms for a reply, and that wait happens on the worker
            // Task rather than in the frame loop.
            _client = new Ocr(APIKey, SecretKey) { Timeout = 60000 };
            _xuanZiUi = _PingMuUi.transform.Find("选字Ui").gameObject;
            _tiShiKuang = _PingMuUi.transform.Find("提示框").gameObject.GetComponent<Text>();
            
            //语音
            _soureUi = _PingMuUi.transform.Find("语音Ui").gameObject;
            _sourePlay = _soureUi.transform.Find("播放").GetComponent<Button>();
            _soureStop = _soureUi.transform.Find("暂停").GetComponent<Button>();
            _backText = _soureUi.transform.Find("选字").GetComponent<Button>();
            _Source = _PingMuUi.transform.Find("语音Ui").Find("声源").GetComponent<AudioSource>();
            _arCameraManager = FindObjectOfType<ARCameraManager>();
            // The explanation template is a child of the AR camera, so it moves with the view; new
            // panels are copied from it, and PostCheck uses its pose to move them along.
            _jieShiui = _arCameraManager.transform.Find("3dUi").gameObject;
            // The capture frame's RectTransform sets both the screen region that ScreenShot reads
            // and the size of the texture it makes.
            _shiBieKuang = _arCameraManager.transform.Find("Canvas").Find("截图").gameObject;


            _shiBieButton = _PingMuUi.transform.Find("识别按钮").GetComponent<Button>();
            _exit = _PingMuUi.transform.Find("退出").GetComponent<Button>();
            _exit.onClick.AddListener((() =>
            {
                SceneManager.LoadScene("App场景");
            }));
            _shiBieButton.onClick.AddListener(() =>
            {
                StartCoroutine(ScreenShot());
            });
            
            _sourePlay.onClick.AddListener((() =>
            {
                _sourePlay.gameObject.SetActive(false);
                _Source.Play();
                _soureStop.gameObject.SetActive(true);
            }));
            _soureStop.onClick.AddListener((() =>
            {
                _soureStop.gameObject.SetActive(false);
                _Source.Pause();
                _sourePlay.gameObject.SetActive(true);
            }));
            // The back button clears the reading session: it sets _soundDisabled so TextClip
            // throws away speech that arrives later, destroys both panels, and shows the scan
            // controls again.
            _backText.onClick.AddListener((() =>
            {
                _Source.Stop();
                _soundDisabled = true;
                _soureUi.SetActive(false);

                if (_inJieShiUi != null)
                {
                    DestroyImmediate(_inJieShiUi);
                }
                if (_inXuanZiUi != null)
                {
                    DestroyImmediate(_inXuanZiUi);
                }
                _shiBieButton.gameObject.SetActive(true);
                _shiBieKuang.gameObject.SetActive(true);
                _tiShiKuang.gameObject.SetActive(false);
            }));
        }

        // Update is called once per frame
        void Update()
        {
            //语音播放
            TextClip();
            //悬字面板
            AddTextBox();
            // Update runs TextClip before AddTextBox, so speech state is polled before any new
            // character panel is built in the same frame.
            PostCheck();
            // UpPicture cannot touch Unity objects or the Android toast from its Task, so it only
            // raises this flag, and this block does the work on the main thread and clears the
            // flag so it runs once.
            if (_showNotFound)
            {
                _jo.Call("showToast", "未识别到结果");
                _tiShiKuang.gameObject.SetActive(false);
                _shiBieButton.gameObject.SetActive(true);
                _shiBieKuang.gameObject.SetActive(true);
                _showNotFound = false;
            }
        }
        
        /// <summary>
        /// Moves the open explanation panel to the camera-attached template about every three
        /// seconds, so between moves it stays still in the world. For example, at 60 fps the move
        /// happens about every 180 frames.
        /// </summary>
        public void PostCheck()
        {
            if (_snapTimer >= 3)
            {
                if (_inJieShiUi !=null)
                {
                    _inJieShiUi.transform.position = _jieShiui.transform.position;
                    _inJieShiUi.transform.rotation = _jieShiui.transform.rotation;
                }
                // The timer goes back to zero and still gets this frame's deltaTime on the next
                // line, so the next move comes three seconds from now.
                _snapTimer = 0;
            }
            _snapTimer += Time.deltaTime;
        }

        

        /// <summary>
        /// 词解释
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        IEnumerator PostWord(string word)
        {
            Debug.Log("调用词解释请求");
            //表单
            WWWForm form = new WWWForm();
            form.AddField("word", word);
            // The request posts the character as form field "word" and is read after the coroutine
            // resumes.
            UnityWebRequest _request =UnityWebRequest.Post(PostUrlWord2, form);
            yield return _request.SendWebRequest();  //同步请求
            if (_request.isHttpError || _request.isNetworkError)
            {
                Debug.LogError(_request.error);
            }
            else
            {
                JObject _jObject = JObject.Parse(_request.downloadHandler.text);
                //建立转化请求
                HtmlToText converter = new HtmlToText();
                // Only the first row of the reply is read, and a reply with no rows makes this
                // indexer throw inside the coroutine.
                string _string = _jObject["rows"][0]["jijie"].ToString();
                string _pingyinString = _jObject["rows"][0]["pinyin"].ToString();

                string valueStr = "发音: ";
                //多音字处理   跳最后一个字，判断是否是要查找的字
                string[] temp = Regex.Split(_string, word + "<br>", RegexOptions.None);
                for (int i = 1; i < temp.Length; i++)
                {
                    valueStr += temp[i];
                }
                //截取
                List<string> list = Regex.Split(valueStr, "笔顺编号", RegexOptions.None).ToList();
                //转化
                string _strTwo = converter.Convert(list[0]);

                // The plain text is cut into 50-character pieces. For example, with 120 characters
                // the pieces are 50, 50 and 20: the first piece is kept whole, and the second is
                // cut at its first "。" and gets "。" put back.
                string[] shuru = getstr(_strTwo, 50);

                // If the converted text is empty, getstr returns no pieces and the explanation
                // becomes an empty string.
                _strTwo = shuru.Length > 0 ? shuru[0] : "";
                if (shuru.Length > 1)
                {
                    _strTwo += Regex.Split(shuru[1], "。", RegexOptions.None).ToList()[0] + "。";
                }
                Debug.Log(_strTwo);
                // The dictionary text uses "~" in place of the character itself, so the character
                // is written back in before it is shown and spoken.
                _strTwo = _strTwo.Replace("~", word);
                // The panel may have been closed while the request was running; stopping here
                // keeps the coroutine from writing to a destroyed panel or asking for speech
                // nobody will see.
                if (_inJieShiUi == null)
                {
                    yield break;
                }
                // The old clip is cleared before new speech is requested, so the explanation
                // button does not replay the last character's audio until the id 1 reply arrives.
                _jieShiClip = null;
                //语音部分
                GETAudioData(_strTwo, 1);

                _inJieShiUi.transform.Find("解释Ui").Find("解释面板").Find("解释内容").Find("content").GetComponent<Text>().text = _strTwo;
                _inJieShiUi.transform.Find("解释Ui").Find("解释面板").Find("拼音").GetComponent<Text>().text = _pingyinString;
            }
        }



        /// <summary>
        /// 播放笔画动画
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        IEnumerator PostMp4(string word)
        {

            Debug.Log("调用笔画动画请求");

            // The video player and its "404" marker are looked up before the request, while the
            // explanation panel that AddJieShiUi just made still exists.
            _playMp4 = _inJieShiUi.transform.Find("解释Ui").Find("笔画mp4").GetComponent<VideoPlayer>();
            _notFound = _inJieShiUi.transform.Find("解释Ui").Find("笔画mp4").Find("404");

            Debug.Log("调用词解释请求");
            UnityWebRequest _request = UnityWebRequest.Get(PostUrlWord2);              
                                                                                            //同步请求
            yield return _request.SendWebRequest();
            if (_request.isHttpError || _request.isNetworkError)
            {
                Debug.LogError(_request.error);
            }
            else
            {
                //接收消息并转化为Jbject
                JObject _requestBody = JObject.Parse(_request.downloadHandler.text);

                // Only the reply's "code" field is used: any value but 404 loads the stroke video,
                // and 404 shows the not-found marker instead of the player.
                int _code = int.Parse(_requestBody["code"].ToString());
                if (_code != 404)
                {
                    // The video file name is the character passed through GetUnicode plus ".mp4",
                    // so a non-ASCII character becomes its four-digit lowercase hex code.
                    _playMp4.url = PostUrlMp4 + GetUnicode(word) + ".mp4";
                    Debug.Log(_playMp4.url);
                    _playMp4.Play();
                }
                else
                {
                    _notFound.gameObject.SetActive(true);
                    _playMp4.gameObject.SetActive(false);
                }
                yield return null;
            }
        }

        /// <summary>
        /// 字文体框
        /// </summary>
        private void AddTextBox()
        {
            // Returns at once unless a finished OCR result is waiting: _resultSize must be
            // non-zero and at least one Chinese character must have been found.
            if (_resultSize == 0)
            {
                return;
            }
            if (_textDataObjs.Count == 0)
            {
                return;
            }
            //平面转身悬字Ui

            _inXuanZiUi = Instantiate(_xuanZiUi, _PingMuUi.transform,true);
            // The copy is placed at the template's position, and the template stays inactive in
            // the scene.
            _inXuanZiUi.transform.position = _xuanZiUi.transform.position;
            _inXuanZiUi.gameObject.SetActive(true);
            _tiShiKuang.gameObject.SetActive(false);
            //按钮初始化
            _inXuanZiUi.transform.Find("关闭").GetComponent<Button>().onClick.AddListener(() => {
                DestroyImmediate(_inXuanZiUi);
                _shiBieButton.gameObject.SetActive(true);
                _shiBieKuang.gameObject.SetActive(true);
                _tiShiKuang.gameObject.SetActive(false);
            });

            //数组初始化
            UICircularScrollView uiCircularView = _inXuanZiUi.transform.Find("ScrollView")
                .GetComponent<UICircularScrollView>();
            // The view calls this for each cell it builds. Any index above zero reads element
            // index-1, and index 0 also reads element 0, so indexes 0 and 1 show the same
            // character.
            uiCircularView.Init((cell, index) =>
            {
                if (index == 0)
                {
                    cell.transform.Find("Text1").GetComponent<Text>().text = _textDataObjs[index].Words;
                }
                else
                {
                    cell.transform.Find("Text1").GetComponent<Text>().text = _textDataObjs[index - 1].Words;
                }

                //悬字点击
                cell.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Only one explanation panel may exist, so taps on other characters are
                    // ignored until it is closed.
                    if (_inJieShiUi==null)
                    {
                        AddJieShiUi(cell);
                    }
                        
                });
            });
            uiCircularView.colorInt = 1;
            uiCircularView.ShowList(_textDataObjs.Count);
            // Setting the size back to zero makes the next Update return early, so the panel is
            // built once per OCR result.
            _resultSize = 0;
        }

        /// <summary>
        /// 悬字点击
        /// </summary>
        /// <param name="g"></param>
        public void AddJieShiUi(GameObject g)
        {
            Debug.Log(g.name);
            // The character comes from the tapped cell's label, so what is shown is what gets
            // looked up.
            string _words = g.gameObject.transform.Find("Text1").GetComponent<Text>().text;
            //获取悬字的一个旋转值
            Quaternion _quaternion = Quaternion.identity;
            // The panel's rotation looks along the camera's forward direction with the camera's
            // up, so it faces the same way the camera does when it is made.
            _quaternion.SetLookRotation(Camera.main.transform.forward, Camera.main.transform.up);
            _inJieShiUi = Instantiate(_jieShiui, _jieShiui.transform.position, _quaternion);

            _inJieShiCloseUi = _inJieShiUi.transform.Find("关闭Ui").GetComponent<Button>();

            _inJieShiUi.SetActive(true);
            // Speech is allowed again here, since the back and close buttons set this flag to
            // block it.
            _soundDisabled = false;
            _shiBieKuang.SetActive(false);
            _inXuanZiUi.SetActive(false);
            _tiShiKuang.gameObject.SetActive(false);
            // Closing sets _inJieShiUi to null after destroying it, and that is the signal
            // PostWord and PostCiYu check to stop, and what lets a character cell open a panel
            // again.
            _inJieShiCloseUi.onClick.AddListener(() =>
            {
                //声音消失禁止
                _soundDisabled = true;
 
                //关闭解释ui
                DestroyImmediate(_inJieShiUi);
                _inJieShiUi = null;
                _Source.Stop();
                _soureUi.SetActive(false);
                _inXuanZiUi.SetActive(true);
            });
            //解释按钮
            _inJieShiUi.transform.Find("按钮Ui").transform.Find("解释").GetComponent<Button>().onClick.AddListener(() =>
            {
                //切换p面板
                _inJieShiUi.transform.Find("解释Ui").gameObject.SetActive(true);
                _inJieShiUi.transform.Find("组词Ui").gameObject.SetActive(false);
                //点击后首先重播语音
                if (_jieShiClip != null)
                {
                    // Stopping before changing the clip restarts the explanation from the
                    // beginning even if other speech is playing.
                    _Source.Stop();
                    _Source.clip = _jieShiClip;
                    _Source.Play();
                }


            });
            //组词按钮
            _inJieShiUi.transform.Find("按钮Ui").transform.Find("组词").GetComponent<Button>().onClick.AddListener(() => 
            {
                _inJieShiUi.transform.Find("解释Ui").gameObject.SetActive(false);
                _inJieShiUi.transform.Find("组词Ui").gameObject.SetActive(true);
            });

            //模型部分
            _inJieShiUi.transform.Find("模型Ui").GetComponent<VTextInterface>().RenderText = _words;

            //网络协成 笔画动画请求
             StartCoroutine(PostMp4(_words));
            /*网络协成 字解释请求*/
             StartCoroutine(PostWord(_words));

            /*网络协成 词组请求*/
             StartCoroutine(PostCiYu(_words));
        }

            /// <summary>
            /// 网络请求组词解释
            /// </summary>
            /// <param name="word"></param>
            /// <returns></returns>
            IEnumerator PostCiYu(string word)
            {
                // The list is static and shared, so it is cleared at once; the word panel built
                // later reads only this request's results.
                _ciYuObjs.Clear();

                Debug.Log("调用词语请求");
                WWWForm _jForm = new WWWForm();
                _jForm.AddField("ci", word);
                UnityWebRequest _request = UnityWebRequest.Post(PostUrlCiYu,_jForm);
                yield return _request.SendWebRequest(); //同步请求
                if (_request.isHttpError || _request.isNetworkError)
                {
                    Debug.LogError(_request.error);
                }
                else
                {
                    JObject _rJObject = JObject.Parse(_request.downloadHandler.text);
                    HtmlToText _converter = new HtmlToText();
                    // A total of zero skips the rows, which leaves the list empty; the word panel
                    // is still built with zero cells and an empty meaning.
                    int _value = int.Parse(_rJObject["total"].ToString());
                    if (_value != 0)
                    {
                        foreach (var _token in _rJObject["rows"])
                        {
                            string _tokenWords = _token["ci"].ToString();
                            // Only words shorter than three characters are kept, and at most six
                            // of them. For example, rows with words of length 2, 4 and 1 keep the
                            // first and the third.
                            if (_tokenWords.Length < 3 && _ciYuObjs.Count < 6)
                            {
                                _ciYuObjs.Add(new CiYuObj
                                {
                                    ci = _tokenWords,
                                    yi = _token["yi"].ToString(),
                                });
                            }
                        }

                    }

                    // If the panel was closed while waiting, it stops before looking up children
                    // of a destroyed object.
                    if (_inJieShiUi == null)
                    {
                        yield break;
                    }
                    //组词的第一个词
                    Text _ciText = _inJieShiUi.transform.Find("组词Ui").Find("词意").GetComponent<Text>();
                    UICircularScrollView _zuciScrollView = _inJieShiUi.transform.Find("组词Ui").Find("选词面板").Find("ScrollView")
                        .GetComponent<UICircularScrollView>();
                    // The meaning of the first word is shown at once, or an empty string if no
                    // word was kept.
                    _ciText.text = _ciYuObjs.Count > 0 ? _ciYuObjs[0].yi : "";
                    _zuciScrollView.Init((cell, index) =>
                        {
                            Text _gameObject = cell.transform.Find("Text1").GetComponent<Text>();
                            // The same index mapping as the character panel: index 0 and index 1
                            // both read element 0, and index 0 also starts out marked as chosen.
                            if (index == 0)
                            {
                                cell.transform.Find("选中").gameObject.SetActive(true);
                                _gameObject.text = _ciYuObjs[index].ci;
                            }
                            else
                            {
                                _gameObject.text = _ciYuObjs[index - 1].ci;
                            }

                            cell.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                //语音解释播报
                                if (index == 0)
                                {
                                    _ciText.text = _ciYuObjs[index].yi;
                                }
                                else
                                {
                                    _ciText.text = _ciYuObjs[index - 1].yi;
                                }

                                // Every chosen marker is cleared before this cell's marker is set,
                                // so only one word is shown as chosen.
                                _zuciScrollView.ClearChoose();
                                cell.transform.Find("选中").gameObject.SetActive(true);
                                // Asks for speech id 2 with the text "word，word的意思是，meaning", and
                                // TextClip plays it once when it arrives without storing it for
                                // replay.
                                GETAudioData(_gameObject.text + "，" + _gameObject.text + "的意思是，" + _ciText.text,2);
                            });
                            // Setting local z to zero and copying the panel's rotation keeps each
                            // word cell flat on the 3D panel, whatever pose the cell was made
                            // with.
                            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, cell.transform.localPosition.y, 0);
                            cell.transform.rotation = _inJieShiUi.transform.rotation;

                        }
                    );
                    //组词的部分
                    _zuciScrollView.colorInt = 2;
                    _zuciScrollView.ShowList(_ciYuObjs.Count);
                }

            }
        
        

        /// <summary>
        /// 截屏
        /// </summary>
        /// <returns></returns>
        IEnumerator ScreenShot()
        {
            // The counter is raised before the capture, so UpPicture can tell whether a later
            // request has started since this one.
            _sendTextCount++;
            //判重复轰
            _shiBieButton.gameObject.SetActive(false);
            _shiBieKuang.gameObject.SetActive(false);

            // The corners are taken in world space, and for a screen-space canvas corners[0], the
            // bottom-left corner, gives the pixel origin for ReadPixels.
            Vector3[] corners = new Vector3[4];
            RectTransform rectTransform = _shiBieKuang.gameObject.GetComponent<RectTransform>();
            rectTransform.GetWorldCorners(corners);

            // ReadPixels must run after the frame has rendered, and by then the button and frame
            // hidden above are no longer drawn, so they are not in the capture.
            yield return new WaitForEndOfFrame();

            // Capture and upload run only on Android, because the rest of the flow calls the
            // Android object.
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("width" + rectTransform.rect.width);
                Debug.Log("height" + rectTransform.rect.height);
                Texture2D screenTexture =
                    new Texture2D((int)rectTransform.rect.width, (int)rectTransform.rect.height, TextureFormat.RGB24, false);
                // The region read is the frame's rect size taken from its bottom-left corner, and
                // it is written to the texture at (0,0), whose size matches that rect.
                screenTexture.ReadPixels(new Rect(corners[0].x, corners[0].y, rectTransform.rect.width, rectTransform.rect.height), 0, 0);
                screenTexture.Apply();
                _tiShiKuang.gameObject.SetActive(true);
                byte[] dataBytes = screenTexture.EncodeToJPG();
                Destroy(screenTexture);
                // The JPG bytes are taken before the texture is destroyed, and the OCR call runs
                // on a Task so the network wait does not stall frames.
                Task _task = new Task(() => { UpPicture(dataBytes); });
                _task.Start();
            }
        }
        /// <summary>
        /// 百度文字识别
        /// </summary>
        /// <param name="imageBytes"></param>
        private void UpPicture(byte[] imageBytes)
        {
            JObject _jObject = null;
            try
            {
                Debug.Log("上传中");
                // Asking for "small" granularity makes each recognised line carry per-character
                // entries under "chars", which the loop below reads.
                Dictionary<string, object> options = new Dictionary<string, object>() { { "recognize_granularity", "small" } };
                // This runs on a worker Task, not the Unity main thread. It only sets fields
                // (_resultSize, _textDataObjs, _showNotFound) that Update reads on the next frames to
                // build the UI.
                _jObject = _client.General(imageBytes, options);
                Debug.Log(_jObject);
                // An older request that finishes while a newer one is still pending returns here,
                // so only the latest capture fills the list.
                _sendTextCount--;
                if (_sendTextCount!=0)
                {
                    return;
                }
                 // The shared list is cleared only for the reply that will be used, so a dropped
                 // reply leaves the last result in place.
                 _textDataObjs.Clear();
                foreach (var _jToken in _jObject["words_result"])
                {
                    foreach (var _token in _jToken["chars"])
                    {
                        GameDataObj gameDataObj = new GameDataObj
                        {
                            Words = _token["char"].ToString()
                        
                        };
                        // Characters whose first letter is outside the CJK range tested by
                        // IsChinese, such as digits or punctuation, are not added.
                        if (IsChinese(gameDataObj.Words))
                        {
                            _textDataObjs.Add(gameDataObj);
                        }
                    }
                    // Removes repeated characters and keeps the first of each, so "大大小" becomes
                    // "大", "小".
                    _textDataObjs = _textDataObjs.GroupBy(o => o.Words).Select(o => o.First()).ToList();
                } 
                // A non-zero _resultSize is the signal that makes AddTextBox build the character
                // panel in Update, so it is set once the list is filled.
                _resultSize = int.Parse(_jObject["words_result_num"].ToString());
                //自动恢复
                if (_textDataObjs.Count==0)
                {
                    // The toast and the button reset are done by Update when it sees _showNotFound,
                    // since this method is not on the main thread.
                    _resultSize = 0;
                    _showNotFound = true;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // A failed call is answered too: the counter goes down (once) and the scan controls come back.
                if (_jObject == null)
                {
                    // A null result means the OCR call itself threw before the counter went down,
                    // so it goes down here instead; a later parsing failure has already lowered
                    // it.
                    _sendTextCount--;
                }
                if (_sendTextCount == 0)
                {
                    _showNotFound = true;
                }
                // The exception is thrown again, so it ends the Task after the flag is set.
                throw;
            }
        }

        //文本截取
        public string[] getstr(string strs, int len)
        {
            // The piece count is the length divided by len, rounded up. For example, 10 characters
            // with len 4 give three pieces: "abcd", "efgh", "ij". An empty string gives no pieces.
            string[] words = new string[(int)Math.Ceiling((double)strs.Length / len)];
            for (int i = 0; i < words.Length; i++)
            {
                // On the last pass, len is cut to what is left, so the final piece can be shorter;
                // this changes the parameter for the rest of the loop.
                len = len <= strs.Length ? len : strs.Length;
                words[i] = strs.Substring(0, len);
                strs = strs.Substring(len, strs.Length - len);
            }

            return words;
        }
        //判断是否是汉字
        private static bool IsChinese(string str)
        {
            // Only the first character is tested, and the pattern is anchored at the start, so
            // "字a" passes and "a字" does not.
            return new Regex("^[一-龥]").IsMatch(str);
        }
            

        //文本转Unicode  (非中英文符号仍无法转义
        private static string GetUnicode(string text)
        {
            string result = "";
            
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Printable ASCII from 33 to 126 is copied as it is. Space (32) and everything
                // above 126 becomes four lowercase hex digits, so "a b" becomes "a0020b".
                if (c > 32 && c < 127) //中英文
                {
                    result += c;
                }
                else
                {
                    result += String.Format("{0:x4}", (int)c);
                }
            }

            return result;
        }
        

            /// <summary>
            /// 字模转成语音
            /// </summary>
            /// <param name="str"></param>
            private void GETAudioData(string str,int id)
            {
                Debug.Log("调用语音请求");
                // The Android side answers later through its code, id and bytes fields, and
                // TextClip reads those fields every frame.
                _jo.Call("getAudioData", str,id);
            }

            /// <summary>
            /// 语音播放状态与语音数据
            /// </summary>
            private void TextClip()
            {
                // The play and pause buttons follow the AudioSource's real state every frame,
                // which undoes any clicks that do not match playback.
                if (!_Source.isPlaying)
                {
                    _sourePlay.gameObject.SetActive(true);
                    _soureStop.gameObject.SetActive(false);
                }
                else
                {
                    _sourePlay.gameObject.SetActive(false);
                    _soureStop.gameObject.SetActive(true);
                }
                // A code of 200 means the Android side has speech ready; after it is consumed, the
                // code is set back to 500 so the same audio is not played twice.
                _handerCode = _jo.Get<int>("code");
                _handerId = _jo.Get<int>("id");
                // Speech that comes after the panel is closed is dropped, not played.
                if (_handerCode == 200 && _soundDisabled)
                {
                    _jo.Set("code", 500);
                    _handerCode = 500;
                }

                // Explanation speech is kept in _jieShiClip for replay, and it also shows the
                // speech controls and the close button.
                if (_handerCode == 200 && _handerId == 1)
                {

                    _soureUi.gameObject.SetActive(true);
                    _inJieShiCloseUi.gameObject.SetActive(true);


                    // The Java byte array comes back as sbyte[], and the cast through object
                    // reinterprets it as byte[] without copying, which the CLR allows for arrays
                    // of the same size.
                    _jieShiClip = WavUtility.ToAudioClip((byte[])(object)_jo.Get<sbyte[]>("bytes"), 0, "wav");
                    Debug.Log("拿到语音1数据");

                    _Source.clip = _jieShiClip;
                    _Source.Play();
                    _jo.Set("code", 500);

                }

                // Word speech replaces the current clip and plays it, but is not kept, so the
                // explanation button still replays the explanation clip.
                if (_handerCode == 200 && _handerId == 2)
                {
                    _soureUi.gameObject.SetActive(true);
                    _Source.clip = WavUtility.ToAudioClip((byte[])(object)_jo.Get<sbyte[]>("bytes"), 0, "wav");
                    Debug.Log("拿到语音2数据");
                    _Source.Play();
                    _jo.Set("code", 500);
                }
            }

            /// <summary>
            /// 再次扫描
            /// </summary>
            public void AgainClear()
            {
                // Clearing both the list and the size stops AddTextBox from building a panel from
                // an old result.
                _textDataObjs.Clear();
                _resultSize = 0;
            }


            /// <summary>
            /// One recognised character, as shown in a cell of the selection panel.
            /// </summary>
            public class GameDataObj
            {
                public string Words;
            }
            /// <summary>
            /// A word combination: ci is the word shown in a cell and yi is the meaning shown and
            /// spoken when that cell is tapped.
            /// </summary>
            public class CiYuObj
            {
                public string ci;
                public string yi;
            }
        }
    }
