// The scenes, as Unity's editor would lay them out: the objects the scripts look up by name, with the
// scripts and their settings (the servers point at the stand-in server).
using CircularScrollView;
using cn.SMSSDK.Unity;
using Main.Script.AR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.XR.ARFoundation;

/// <summary>
/// Scene builders: each method creates that scene's objects as new roots and wires script fields to
/// them, and Engine.Frame runs it after the previous scene's roots are destroyed.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The keys are the names passed to SceneManager.LoadScene.
        Engine.Scenes["logo场景"] = Logo;
        Engine.Scenes["协议场景"] = Policy;
        Engine.Scenes["App场景"] = App;
        Engine.Scenes["扫描场景"] = Scan;
        Engine.Scenes["识物场景"] = Photo;
    }

    /// <summary>
    /// The object starts as a root, and SetParent moves it under parent; shown false hides it and,
    /// through activeInHierarchy, all its children.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool shown = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        g.SetActive(shown);
        return g;
    }

    /// <summary>
    /// Returns the GameObject, not the component, so callers reach the component with GetComponent
    /// or add more to the same object.
    /// </summary>
    static GameObject Ui<T>(string name, GameObject parent = null, bool shown = true) where T : Component, new()
    {
        var g = Obj(name, parent, shown);
        g.AddComponent<T>();
        return g;
    }

    /// <summary>
    /// A Text with its string set; callers add a Button to make the label clickable.
    /// </summary>
    static GameObject Label(string name, GameObject parent, string text, bool shown = true)
    {
        var g = Ui<Text>(name, parent, shown);
        g.GetComponent<Text>().text = text;
        return g;
    }

    static GameObject ArCamera()
    {
        var camera = Ui<Camera>("ARCamera");
        // LookRotation aims forward at (0.3, -0.4, 1), so the camera looks to the right of
        // straight ahead and downward.
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0.3f, -0.4f, 1));
        return camera;
    }

    // A list with its template cell (Text1, 选中, a Button) and its Content.
    static void List(GameObject parent)
    {
        var list = Obj("ScrollView", parent);
        // The cell is hidden because it is only a template: ShowList copies it under Content,
        // names the copies 1, 2, … and shows them, and 选中 is the selected mark that ClearChoose
        // hides.
        var cell = Ui<Button>("Cell", list, false);
        Ui<Text>("Text1", cell);
        Obj("选中", cell, false);
        list.AddComponent<UICircularScrollView>().Cell = cell;
        // Content must be a direct child with exactly this name, because ShowList finds it by name
        // each time it runs; for the same reason it can be created after Cell is set.
        Obj("Content", list);
    }

    static void Logo()
    {
        var panel = Obj("协议面板");
        var load = panel.AddComponent<LoadMain>();
        // One object carries both the Text and the Button, so its path is 协议面板/Button.
        Label("Button", panel, "同意并进入").AddComponent<Button>();
        var toggle = Ui<Toggle>("Toggle", panel);
        toggle.AddComponent<ChangeToggle>();
        Ui<Image>("Checkmark", Ui<Image>("Background", toggle));
        var read = panel.AddComponent<Read>();
        read.Text = Label("隐私政策", panel, "《隐私政策》");
        read.Text2 = Label("用户协议", panel, "《用户协议》");
        read.Text.AddComponent<Button>();
        read.Text2.AddComponent<Button>();
        // Plane is a separate root, not under the panel.
        load.Plane = Obj("Plane");
    }

    static void Policy()
    {
        var page = Ui<Text>("协议");
        var xieYi = page.AddComponent<XieYi>();
        xieYi.text = Ui<Text>("标题", page);
        xieYi.btn = Label("返回", page, "返回");
        xieYi.btn.AddComponent<Button>();
    }

    static void App()
    {
        var home = Obj("主页");
        Label("扫一扫", home, "扫一扫").AddComponent<Button>();
        var popup = Ui<Button>("扫一扫弹窗", home, false);
        // Both buttons are named Button and are told apart by their parents: 主页/扫一扫弹窗/识字/Button
        // and 主页/扫一扫弹窗/识物/Button.
        Label("Button", Obj("识字", popup), "识字").AddComponent<Button>();
        Label("Button", Obj("识物", popup), "识物").AddComponent<Button>();
        // CloseBtn goes on the same object as the Button, reached through the Button's gameObject.
        Label("关闭", popup, "×").AddComponent<Button>().gameObject.AddComponent<CloseBtn>();
        var dialogs = Obj("弹窗", home);
        var login = Obj("登录", dialogs, false);
        Ui<Toggle>("同意隐私协议", login);
        Ui<InputField>("手机号", login);
        Ui<InputField>("验证码", login);
        Label("登录按钮", login, "登录").AddComponent<Button>();
        // Here the Button is the parent, and its label is the child Text.
        Label("Text", Ui<Button>("发送按钮", login), "发送验证码");
        Label("下一步", Obj("个人设置", dialogs, false), "下一步").AddComponent<Button>();
        var app = Obj("App");
        app.AddComponent<SMSSDK>();
        // Host.Server is already set here, because Host.Start starts the server before the first
        // scene loads.
        app.AddComponent<MainScence>().userInfoUrl = Host.Server + "/develop/userinfo/list";
    }

    static void Scan()
    {
        var ui = Obj("平面Ui");
        var pick = Obj("选字Ui", ui, false);
        pick.AddComponent<XuanZiScript>();
        Label("Text1", pick, "选字");
        Label("关闭", pick, "×").AddComponent<Button>();
        List(pick);
        Label("左箭头", pick, "<").AddComponent<Button>();
        Label("右箭头", pick, ">").AddComponent<Button>();
        Ui<Scrollbar>("滚动条", pick);
        Label("提示框", ui, "识别中…", false);
        var voice = Obj("语音Ui", ui, false);
        Label("播放", voice, "播放").AddComponent<Button>();
        Label("暂停", voice, "暂停").AddComponent<Button>();
        Label("选字", voice, "选字").AddComponent<Button>();
        var source = Ui<AudioSource>("声源", voice);
        // The script's source is the AudioSource on its own object.
        source.AddComponent<playbackOptions>().source = source.GetComponent<AudioSource>();
        Label("识别按钮", ui, "识别").AddComponent<Button>();
        Label("退出", ui, "退出").AddComponent<Button>();

        var camera = ArCamera();
        camera.AddComponent<ARCameraManager>();
        // A hidden child of the camera, so it and everything under it stay out of click and show
        // until it is shown.
        var panel = Obj("3dUi", camera, false);
        Label("关闭Ui", panel, "×", false).AddComponent<Button>();
        var buttons = Obj("按钮Ui", panel);
        Label("解释", buttons, "解释").AddComponent<Button>();
        Label("组词", buttons, "组词").AddComponent<Button>();
        var explain = Obj("解释Ui", panel);
        var box = Obj("解释面板", explain);
        Ui<Text>("content", Obj("解释内容", box));
        Ui<Text>("拼音", box);
        Obj("404", Ui<VideoPlayer>("笔画mp4", explain), false);
        var words = Obj("组词Ui", panel, false);
        Ui<Text>("词意", words);
        List(Obj("选词面板", words));
        Ui<VTextInterface>("模型Ui", panel);
        // On the 1280×720 screen this box runs from (140,160) to (1140,560), origin bottom-left,
        // which is what GetWorldCorners reports and ReadPixels reads.
        Ui<RectTransform>("截图", Obj("Canvas", camera)).GetComponent<RectTransform>().rect = new Rect(140, 160, 1000, 400);

        var place = Obj("ARSessionOrigin").AddComponent<ARTapToPlaceObject>();
        place._PingMuUi = ui;
        place.PostUrlWord2 = Host.Server + "/develop/word2/list";
        // Ends with name= so that the caller appends the file name.
        place.PostUrlMp4 = Host.Server + "/mp4/download?name=";
        place.PostUrlCiYu = Host.Server + "/develop/ciyu/like";
    }

    static void Photo()
    {
        // The return value is not kept; the camera is a root that Camera.main finds by type.
        ArCamera();
        var origin = Ui<ARSessionOrigin>("ARSessionOrigin");
        origin.AddComponent<ARRaycastManager>();
        var canvas = Obj("Canvas");
        var take = canvas.AddComponent<Takepicture>();
        take.TakeButton = Label("TakeButton", canvas, "拍照").AddComponent<Button>();
        // Keeps the trailing slash of the /api/tr-run/ route.
        take.TrRunUrl = Host.Server + "/api/tr-run/";
        var center = Obj("ArCenter").AddComponent<ArCenter>();
        center.Cube = Obj("Cube");
        center.InstanceObj = Obj("InstanceObj");
        // Two units along z from the origin.
        center.InstanceObj.transform.position = new Vector3(0, 0, 2);
        center._indicator = Obj("指示器");
        center.followObj = Obj("followObj");
    }
}
