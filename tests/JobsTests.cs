// The jobs of shared/DESIGN.md, through the example's scenes and commands.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Main.Script.AR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobsTests
{
    /// <summary>
    /// Everything written to the console during a test collects here. Run slices off only what was
    /// written since it began, so earlier output never leaks into a later assertion.
    /// </summary>
    readonly StringWriter printed = new();
    /// <summary>
    /// Console.SetOut replaces the writer for the whole process, so writes from any thread go
    /// through this synchronized wrapper. Reads of printed lock on that same object.
    /// </summary>
    readonly TextWriter output;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with fresh console capture,
    /// empty PlayerPrefs and its own Host.Start call.
    /// </summary>
    public JobsTests()
    {
        output = TextWriter.Synchronized(printed);
        Console.SetOut(output);
        // Clearing PlayerPrefs makes each test a first launch. Otherwise the agreement flag "f" or
        // the saved "phone" from one test would change what the next one sees.
        PlayerPrefs.DeleteAll();
        Host.Start();
    }

    // Runs the commands and gives what they printed.
    string Run(params string[] commands)
    {
        // from is the length of the captured text before the commands run. If 120 characters were
        // already printed, the result is printed[120..], which also includes anything other
        // threads wrote in the meantime.
        int from;
        lock (output) from = printed.GetStringBuilder().Length;
        foreach (var command in commands) Host.Command(command);
        lock (output) return printed.ToString()[from..];
    }

    // Runs frames, then the command, until what they printed holds the text (30 s at most).
    string Until(string text, string command = "wait 0")
    {
        // seen holds only what this call printed, so text that appeared before Until was called
        // does not count. Each round adds half a second plus the command, and 60 rounds give the
        // 30 s limit. If the text never comes, everything seen is returned anyway and the caller's
        // assertion fails.
        var seen = "";
        for (var i = 0; i < 60 && !seen.Contains(text); i++) seen += Run("wait 0.5", command);
        return seen;
    }

    void Scanned()
    {
        // A full scan of chars.png gives six list entries, so Content/6 marks the complete list.
        // The show command is repeated because the list only appears once the server has replied.
        Run("scene 扫描场景", "camera chars.png", "click 平面Ui/识别按钮");
        Until("Content/6", "show 平面Ui");
    }

    // The first character tapped, until its explanation is spoken; gives what that printed.
    string Explained()
    {
        Scanned();
        // The tap's own output is joined with Until's, because Until only sees what is printed
        // after it is called.
        return Run("click 平面Ui/选字Ui(Clone)/ScrollView/Content/1") + Until("[audio]");
    }

    [Fact]
    public void FirstLaunchAsksForTheAgreementOnce()
    {
        // Pressing the button before ticking the toggle gives the agreement toast.
        Assert.Contains("[toast] 请同意用户协议", Run("click 协议面板/Button", "wait 2.5"));
        // After agreeing, the App scene has not loaded within 1.5 s but has loaded by 3 s, so the
        // switch is delayed and lands between the two.
        Assert.DoesNotContain("[scene] App场景", Run("click 协议面板/Toggle", "click 协议面板/Button", "wait 1.5"));
        Assert.Contains("[scene] App场景", Run("wait 1.5"));
        // Agreement is stored as the PlayerPrefs int "f" = 1. Reloading the logo scene then shows
        // neither the panel nor Plane, yet it still moves on to the App scene within 3 s.
        Assert.Equal(1, PlayerPrefs.GetInt("f"));
        var later = Run("scene logo场景", "show");
        Assert.DoesNotContain("协议面板", later);
        Assert.DoesNotContain("Plane", later);
        Assert.Contains("[scene] App场景", Run("wait 3"));
    }

    [Fact]
    public void PolicyLinksOpenTheirOwnPage()
    {
        // Each link opens the same 协议 page with its own title and text, and 返回 leads back to the
        // logo scene.
        var page = Run("click 协议面板/隐私政策", "show 协议");
        Assert.Contains("协议/标题  \"字初始隐私政策\"", page);
        Assert.Contains("协议  \"隐私政策 / ", page);
        Assert.Contains("[scene] logo场景", Run("click 协议/返回"));
        page = Run("click 协议面板/用户协议", "show 协议");
        Assert.Contains("协议/标题  \"字初始用户服务协议\"", page);
        Assert.Contains("协议  \"用户服务协议 / ", page);
    }

    [Fact]
    public void HomeScanPopupLeadsToBothScenes()
    {
        Run("scene App场景");
        // 扫一扫 opens a popup offering both choices, 关闭 removes it, and each choice loads its own
        // scene. The App scene is reloaded before trying 识物.
        Assert.Contains("主页/扫一扫弹窗/识字/Button", Run("click 主页/扫一扫", "show 主页"));
        Assert.DoesNotContain("扫一扫弹窗", Run("click 主页/扫一扫弹窗/关闭", "show 主页"));
        Assert.Contains("[scene] 扫描场景", Run("click 主页/扫一扫", "click 主页/扫一扫弹窗/识字/Button"));
        Assert.Contains("[scene] 识物场景", Run("scene App场景", "click 主页/扫一扫", "click 主页/扫一扫弹窗/识物/Button"));
    }

    /// <summary>
    /// This is the path prefix of the login popup's controls. Its trailing slash lets control names
    /// be appended directly.
    /// </summary>
    const string Login = "主页/弹窗/登录/";

    [Fact]
    public void LoginChecksEachFieldAndCountsDown()
    {
        Run("scene App场景");
        // The checks come in a fixed order: an empty phone, then a phone of the wrong length
        // (seven digits here), then a missing code, then the unticked agreement. The unticked
        // agreement also blocks sending to a valid number.
        Assert.Contains("[toast] 请先输入手机号", Run($"click {Login}登录按钮"));
        Assert.Contains("[toast] 手机号长度不正确", Run($"type {Login}手机号 1380013", $"click {Login}发送按钮"));
        Assert.Contains("[toast] 请输入验证码", Run($"click {Login}登录按钮"));
        Assert.Contains("[toast] 请同意隐私协议", Run($"type {Login}验证码 1234", $"click {Login}登录按钮"));
        Assert.Contains("[toast] 请同意隐私协议", Run($"type {Login}手机号 13900139000", $"click {Login}发送按钮"));
        // Once the agreement is ticked, sending prints the SMS with a four-digit code and a toast.
        // After 2.2 s the button is disabled and its text counts down; the pattern accepts any
        // value from 50 to 59 seconds.
        var sent = Run($"click {Login}同意隐私协议", $"click {Login}发送按钮", "wait 2.2", $"show {Login}发送按钮");
        Assert.Matches(@"\[sms\] 86 13900139000: \d{4}", sent);
        Assert.Contains("[toast] 已发送验证码", sent);
        Assert.Contains("发送按钮  (disabled)", sent);
        Assert.Matches("发送按钮/Text  \"5\\d秒\"", sent);
    }

    [Theory]
    [InlineData("13900139000", true)]
    [InlineData("13800138000", false)]
    public void LoginCommitsTheSentCode(string phone, bool unknown)
    {
        var sent = Run("scene App场景", $"type {Login}手机号 {phone}", $"click {Login}同意隐私协议", $"click {Login}发送按钮");
        // Group 1 captures the four digits after the phone number in the printed SMS line.
        var code = Regex.Match(sent, @"\[sms\] 86 \d+: (\d{4})").Groups[1].Value;
        // A wrong code is refused before the sent one is entered, so login compares against the
        // code just sent.
        Assert.Contains("[toast] 验证码错误", Run($"type {Login}验证码 0000", $"click {Login}登录按钮"));
        var done = Run($"type {Login}验证码 {code}", $"click {Login}登录按钮", "wait 1", "show 主页/弹窗");
        Assert.Contains("[toast] 登录成功！", done);
        Assert.DoesNotContain("弹窗/登录", done);
        // Login closes its popup and saves the phone under "phone". A reloaded App scene then no
        // longer offers login.
        Assert.Equal(unknown, done.Contains("主页/弹窗/个人设置"));
        Assert.Equal(phone, PlayerPrefs.GetString("phone"));
        Assert.DoesNotContain("弹窗/登录", Run("scene App场景", "show 主页"));
    }

    [Fact]
    public void ScanListsEachChineseCharacterOnceInReadingOrder()
    {
        Scanned();
        var list = Run("show 平面Ui");
        // Each entry's Text1 holds one character, and joining them must give exactly 大家好中国人, with
        // each character once and in reading order. The recognize button stays hidden while the
        // list is shown.
        Assert.Equal("大家好中国人", string.Concat(Regex.Matches(list, "Text1  \"(.)\"").Select(m => m.Groups[1].Value)));
        Assert.DoesNotContain("识别按钮", list);
        // XuanZiScript.Click followed by AgainClear must leave ARTapToPlaceObject._textDataObjs
        // empty. That list is read through the type name, so it is static.
        Run("call 平面Ui/选字Ui(Clone) XuanZiScript.Click", "call ARSessionOrigin ARTapToPlaceObject.AgainClear");
        Assert.Empty(ARTapToPlaceObject._textDataObjs);
        // With no camera image, recognition finds nothing. The toast appears and the recognize
        // button comes back for another try.
        Run("click 平面Ui/选字Ui(Clone)/关闭", "camera", "click 平面Ui/识别按钮");
        Assert.Contains("[toast] 未识别到结果", Until("[toast]"));
        Assert.Contains("平面Ui/识别按钮", Run("show 平面Ui"));
        // A first line with no Chinese characters still lets the later lines' characters through.
        Run("camera latin.png", "click 平面Ui/识别按钮");
        // latin.png gives three entries, the third being 人, and no toast.
        list = Until("Content/3", "show 平面Ui");
        Assert.DoesNotContain("[toast]", list);
        Assert.Contains("Content/3/Text1  \"人\"", list);
        // 退出 leaves for the App scene.
        Assert.Contains("[scene] App场景", Run("click 平面Ui/退出"));
    }

    [Fact]
    public void OnlyTheLastOfTwoScansIsKept()
    {
        // A blank scan and one of the characters out at once (a tap before the button hides): the last
        // reply gives the list or the toast, never both.
        Run("scene 扫描场景", "camera", "click 平面Ui/识别按钮", "camera chars.png");
        // Invoking onClick directly presses the button even after it would hide, so two requests
        // are in flight: the blank one and the one for chars.png.
        Engine.Find("平面Ui/识别按钮").GetComponent<Button>().onClick.Invoke();
        var replies = "";
        // Each server reply prints a words_result_num line, so waiting for two means both have
        // come back, within 60 half-second rounds. Only after that is the final state shown.
        for (var i = 0; i < 60 && Regex.Matches(replies, "words_result_num").Count < 2; i++) replies += Run("wait 0.5");
        replies += Run("wait 0.2", "show 平面Ui");
        // Either reply may arrive last, so the only claim is that the toast and the list never
        // appear together.
        Assert.False(replies.Contains("[toast] 未识别到结果") && replies.Contains("Content/1"));

        // A call that fails (the network is down) counts as answered too: the scan controls come back and
        // the next scan's reply is kept.
        var server = Host.Server;
        // The server is swapped for a local address where the call fails. It is restored before
        // any assertion, so the retry below reaches the real server again.
        Host.Server = "http://127.0.0.1:9";
        var failed = Run("scene 扫描场景", "camera chars.png", "click 平面Ui/识别按钮") + Until("[toast]");
        Host.Server = server;
        Assert.Contains("[toast] 未识别到结果", failed);
        Assert.Contains("平面Ui/识别按钮", Run("show 平面Ui"));
        // The retry after the failed call must still produce the full six-entry list.
        Run("click 平面Ui/识别按钮");
        Assert.Contains("Content/6", Until("Content/6", "show 平面Ui"));
    }

    [Fact]
    public void ArrowsMoveTheListScrollbarWithinBounds()
    {
        Scanned();
        const string pick = "平面Ui/选字Ui(Clone)";
        // bar is the list's Scrollbar, and its setter clamps values to the range 0 to 1.
        var bar = Engine.Find(pick + "/滚动条").GetComponent<Scrollbar>();
        // Left at 0 stays at 0. Two right presses give 2/6, so each press moves one sixth; five
        // more would reach 7/6, which clamps to 1.
        Run($"click {pick}/左箭头");
        Assert.Equal(0, bar.value);
        Run($"click {pick}/右箭头", $"click {pick}/右箭头");
        Assert.Equal(2f / 6, bar.value, 4);
        Run(Enumerable.Repeat($"click {pick}/右箭头", 5).ToArray());
        Assert.Equal(1, bar.value);
        // Calling XuanZiScript.Click prints a line containing 选字.
        Assert.Contains("选字", Run($"call {pick} XuanZiScript.Click"));
    }

    [Fact]
    public void TappedCharacterIsExplainedAndSpoken()
    {
        // After Explained, the 3-D panel shows 大 as model text, its video link, its meaning and
        // its pinyin. The speech is printed, the wav is playing, and the pick list is gone.
        var spoken = Explained();
        var panel = Run("show");
        Assert.Contains("3dUi(Clone)/模型Ui  3-D text: 大", panel);
        Assert.Contains("/mp4/download?name=5927.mp4", panel);
        Assert.Contains("content  \"发音: dà / 1.在体积、面积、数量、力量、强度等方面超过一般或超过所比较的对象：大山。大房子。 / 2.规模广，程度深，性质重要：大局。\"", panel);
        Assert.Contains("解释面板/拼音  \"dà\"", panel);
        Assert.Contains("[speech] 发音: dà", spoken);
        Assert.Contains("平面Ui/语音Ui/声源  audio: wav, playing", panel);
        Assert.DoesNotContain("平面Ui/选字Ui(Clone)", panel);
        // The panel must face the way the camera does; comparing ToString results compares the
        // vectors' printed forms rather than exact floats.
        Assert.Equal(Engine.Find("ARCamera").transform.forward.ToString(), Engine.Find("3dUi(Clone)").transform.forward.ToString());
        // The 解释 button plays the audio again.
        Assert.Contains("[audio]", Run("click 3dUi(Clone)/按钮Ui/解释"));
        // Closing the panel brings back the pick list. After a second character is spoken, 语音Ui/选字
        // removes every clone and restores the recognize button and the screenshot control.
        var closed = Run("click 3dUi(Clone)/关闭Ui", "show");
        Assert.DoesNotContain("3dUi(Clone)", closed);
        Assert.Contains("平面Ui/选字Ui(Clone)/ScrollView/Content/2", closed);
        Run("click 平面Ui/选字Ui(Clone)/ScrollView/Content/2");
        Until("[audio]");
        var back = Run("click 平面Ui/语音Ui/选字", "show");
        Assert.DoesNotContain("(Clone)", back);
        Assert.Contains("平面Ui/识别按钮", back);
        Assert.Contains("ARCamera/Canvas/截图", back);
    }

    [Fact]
    public void WordsTabListsShortWordsAndSpeaksTheTappedOne()
    {
        Explained();
        var words = Run("click 3dUi(Clone)/按钮Ui/组词", "show 3dUi(Clone)/组词Ui");
        // Text1 holds each word, and the six words must come in this order. The first word's
        // meaning is shown before any tap, and 解释Ui is hidden once 组词 is chosen.
        Assert.Equal("大家 大人 大小 大学 大山 大海", string.Join(" ", Regex.Matches(words, "Text1  \"(.+)\"").Select(m => m.Groups[1].Value)));
        Assert.Contains("组词Ui/词意  \"一定范围内所有的人\"", words);
        Assert.DoesNotContain("解释Ui", Run("show 3dUi(Clone)"));
        // Tapping the third word shows its meaning and moves the 选中 marker away from the first
        // entry. It then speaks the word followed by its meaning.
        var tapped = Run("click 3dUi(Clone)/组词Ui/选词面板/ScrollView/Content/3", "show 3dUi(Clone)/组词Ui") + Until("[audio]");
        Assert.Contains("组词Ui/词意  \"大的和小的；指尺寸\"", tapped);
        Assert.Contains("Content/3/选中", tapped);
        Assert.DoesNotContain("Content/1/选中", tapped);
        Assert.Contains("[speech] 大小，大小的意思是，大的和小的；指尺寸", tapped);

        // A word whose panel is closed before it is spoken stays silent.
        var closed = Run("click 3dUi(Clone)/组词Ui/选词面板/ScrollView/Content/2", "click 3dUi(Clone)/关闭Ui", "wait 3", "show 平面Ui");
        // Three seconds pass after the close with no audio and no voice bar.
        Assert.DoesNotContain("[audio]", closed);
        Assert.DoesNotContain("语音Ui", closed);
    }

    [Fact]
    public void AudioControlsPauseAndPlay()
    {
        Explained();
        const string voice = "平面Ui/语音Ui";
        // 暂停 swaps in the 播放 button and stops playback, and 播放 resumes it. The playbackOptions
        // calls go straight to 声源: stop halts, play resumes, and back leaves no audio loaded.
        var paused = Run($"click {voice}/暂停", $"show {voice}");
        Assert.Contains($"{voice}/播放", paused);
        Assert.DoesNotContain("playing", paused);
        Assert.Contains("声源  audio: wav, playing", Run($"click {voice}/播放", $"show {voice}"));
        Assert.DoesNotContain("playing", Run($"call {voice}/声源 playbackOptions.stop", $"show {voice}/声源"));
        Assert.Contains("playing", Run($"call {voice}/声源 playbackOptions.play", $"show {voice}/声源"));
        Assert.Contains("声源  audio: none", Run($"call {voice}/声源 playbackOptions.back", $"show {voice}/声源"));
    }

    [Fact]
    public void PhotoTextIsRecognizedByTheServer()
    {
        // Until waits for output containing "lines" after the photo is sent. The take button is
        // back once the result has printed.
        var printed = Run("scene 识物场景", "camera chars.png", "click Canvas/TakeButton") + Until("lines");
        Assert.Contains("大家好", printed);
        Assert.Contains("Canvas/TakeButton", Run("show Canvas"));
    }

    [Fact]
    public void CubeFacesTheCameraAndDoubleTapCopiesIt()
    {
        Run("scene 识物场景");
        // No surface is found here: the indicator hides and the placed object shows.
        var shown = Run("show");
        Assert.DoesNotContain("指示器", shown);
        Assert.Contains("InstanceObj", shown);
        Assert.Equal(Engine.Find("ARCamera").transform.forward.ToString(), Engine.Find("Cube").transform.forward.ToString());
        // A single tap creates nothing; a second tap copies the cube, which is placed at (0, 0,
        // 2).
        Run("tap 1");
        Assert.Null(Engine.Find("Cube(Clone)"));
        Run("tap 2");
        Assert.Equal("(0.00, 0.00, 2.00)", Engine.Find("Cube(Clone)").transform.position.ToString());
    }

    [Fact]
    public void AndroidDialogClickReachesTheDelegate()
    {
        var which = 0;
        // Invoking with the method name onClick passes the button argument to onClickDelegate, so
        // the value -2 arrives unchanged.
        var listener = new DialogOnClickListener { onClickDelegate = (dialog, button) => which = button };
        listener.Invoke("onClick", null, -2);
        Assert.Equal(-2, which);
    }
}
