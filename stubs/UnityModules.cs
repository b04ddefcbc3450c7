// Stand-in for Unity's UI, networking and AR Foundation modules (not Unity itself): only the members
// the project's scripts call.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
        public bool interactable = true;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new(1, 1, 1, 1);
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new();
        string _text = "";

        public string text
        {
            get => _text;
            set
            {
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        // There is no on-screen keyboard here to close.
        public void DeactivateInputField() { }
    }

    public class Scrollbar : Component
    {
        float _value;
        public float value { get => _value; set => _value = Math.Clamp(value, 0, 1); }
    }
}

namespace UnityEngine.Networking
{
    // Real HTTP; the operation is done when the answer has come.
    public class UnityWebRequest
    {
        static readonly HttpClient http = new();
        readonly Func<Task<HttpResponseMessage>> send;
        public bool isHttpError, isNetworkError;
        public string error;
        public readonly DownloadHandler downloadHandler = new();

        UnityWebRequest(Func<Task<HttpResponseMessage>> send) => this.send = send;

        public static UnityWebRequest Get(string uri) => new(() => http.GetAsync(uri));
        public static UnityWebRequest Post(string uri, WWWForm form) => new(() => http.PostAsync(uri, new FormUrlEncodedContent(form.fields)));

        public UnityWebRequestAsyncOperation SendWebRequest() => new() { task = Run() };

        async Task Run()
        {
            try
            {
                var answer = await send();
                downloadHandler.text = await answer.Content.ReadAsStringAsync();
                // Any status outside 200–299 sets isHttpError in this stub, while Unity's
                // isHttpError is true only for response codes of 400 and above.
                isHttpError = !answer.IsSuccessStatusCode;
                if (isHttpError) error = $"HTTP/1.1 {(int)answer.StatusCode} {answer.ReasonPhrase}";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum TrackableType { All = -1 }
}

namespace UnityEngine.XR.ARFoundation
{
    public class ARSessionOrigin : Component { }

    /// <summary>
    /// This is an empty class in the stub, whereas Unity's ARCameraManager also exposes camera
    /// frames and camera settings.
    /// </summary>
    public class ARCameraManager : Component { }

    public struct ARRaycastHit
    {
        public Pose pose;
    }

    public class ARRaycastManager : Component
    {
        // No planes are tracked here, so nothing is hit.
        public bool Raycast(Vector3 screenPoint, List<ARRaycastHit> hitResults, ARSubsystems.TrackableType trackableTypes)
        {
            hitResults.Clear();
            return false;
        }
    }
}
