// Stand-ins for the third-party Unity scripts that can't be had (a circular list, a WAV reader, a 3-D text
// renderer, the SMS sign-in service) and for the phone's side of the app's Android plug-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CircularScrollView
{
    // A list view: makes its cells from a template cell under its Content.
    public class UICircularScrollView : MonoBehaviour
    {
        public GameObject Cell;
        public int colorInt;
        Action<GameObject, int> _callback;
        readonly List<GameObject> _cells = new();

        public void Init(Action<GameObject, int> callback) => _callback = callback;

        // Replaces the cells with n new ones, calling back with each and its index counted from 1.
        public void ShowList(int num)
        {
            _cells.ForEach(DestroyImmediate);
            _cells.Clear();
            for (var i = 1; i <= num; i++)
            {
                var cell = Instantiate(Cell, transform.Find("Content"));
                cell.name = i.ToString();
                cell.SetActive(true);
                _cells.Add(cell);
                _callback(cell, i);
            }
        }

        public void ClearChoose() => _cells.ForEach(c => c.transform.Find("选中").gameObject.SetActive(false));
    }
}

// Reads a RIFF/WAVE file (PCM, 8 or 16 bit) into an AudioClip.
public static class WavUtility
{
    public static AudioClip ToAudioClip(byte[] fileBytes, int offsetSamples = 0, string name = "wav")
    {
        int channels = 0, frequency = 0, bits = 0;
        for (var at = 12; at + 8 <= fileBytes.Length;)
        {
            var id = System.Text.Encoding.ASCII.GetString(fileBytes, at, 4);
            var size = BitConverter.ToInt32(fileBytes, at + 4);
            if (id == "fmt ")
            {
                channels = BitConverter.ToInt16(fileBytes, at + 10);
                frequency = BitConverter.ToInt32(fileBytes, at + 12);
                bits = BitConverter.ToInt16(fileBytes, at + 22);
            }
            else if (id == "data")
            {
                var bytesPerSample = bits / 8;
                var data = new float[size / bytesPerSample];
                for (var i = 0; i < data.Length; i++)
                    data[i] = bits == 8 ? (fileBytes[at + 8 + i] - 128) / 128f : BitConverter.ToInt16(fileBytes, at + 8 + i * 2) / 32768f;
                var clip = AudioClip.Create(name, data.Length / channels, channels, frequency, false);
                clip.SetData(data, offsetSamples);
                return clip;
            }
            at += 8 + size + size % 2;
        }
        throw new ArgumentException("no WAVE data");
    }
}

// The 3-D text component; the renderer itself is not rebuilt, it keeps the text it is given.
public class VTextInterface : MonoBehaviour
{
    public string RenderText;
}

namespace cn.SMSSDK.Unity
{
    public enum ActionType { GetCode, GetVersion, GetSupportedCountries, CommitCode, ShowRegisterView, SubmitPolicyGrantResult, GetMobileAuthToken, VerifyMobile }

    public enum CodeType { TextCode }

    public interface SMSSDKHandler
    {
        void onComplete(int action, object resp);
        void onError(int action, object resp);
    }

    // The SMS sign-in service: the code is printed in place of the text message.
    public class SMSSDK : MonoBehaviour
    {
        SMSSDKHandler _handler;
        readonly Dictionary<string, string> _codes = new();

        public void setHandler(SMSSDKHandler handler) => _handler = handler;

        public void getCode(CodeType type, string phoneNumber, string zone, string tempCode)
        {
            _codes[phoneNumber] = Random.Shared.Next(1000, 10000).ToString();
            Debug.Log($"[sms] {zone} {phoneNumber}: {_codes[phoneNumber]}");
        }

        public void commitCode(string phoneNumber, string zone, string code)
        {
            if (_codes.TryGetValue(phoneNumber, out var sent) && sent == code)
                _handler.onComplete((int)ActionType.CommitCode, phoneNumber);
            else
                _handler.onError((int)ActionType.CommitCode, "{\"status\":468,\"detail\":\"验证码错误\"}");
        }

        public void submitPolicyGrantResult(bool grant) => _handler.onComplete((int)ActionType.SubmitPolicyGrantResult, null);
    }
}

namespace com.example.myandroidsdk
{
    // The phone's side of the app's Android plug-in.
    public class MainActivity
    {
        public int code, id;
        public sbyte[] bytes;

        public void showToast(string text) => Debug.Log("[toast] " + text);

        // Speaks the text to a WAV file with espeak-ng, then hands it over in the fields the app polls.
        public void getAudioData(string text, int id) => Task.Run(() =>
        {
            Debug.Log("[speech] " + text);
            var file = Path.GetTempFileName();
            var speak = Process.Start(new ProcessStartInfo("espeak-ng") { ArgumentList = { "-v", "cmn", "-w", file, text }, RedirectStandardError = true });
            speak.WaitForExit();
            bytes = (sbyte[])(object)File.ReadAllBytes(file);
            File.Delete(file);
            this.id = id;
            code = 200;
        });
    }
}
