/*
 * Each frame, sets the alpha of the Background child's Image to 0 while the Toggle is on and to
 * 255 while it is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeToggle : MonoBehaviour
{
    private Toggle _toggle;
    private Image _background;
    private Texture2D _texture2D;
    private Image _checkmark;
    private Sprite _sprite;
    // Start is called before the first frame update
    void Start()
    {
        _toggle = GetComponent<Toggle>();
        _background = gameObject.transform.Find("Background").GetComponent<Image>();
        _sprite = _background.sprite;
        _checkmark = _background.transform.Find("Checkmark").GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilding the color from the current r, g and b keeps color changes made elsewhere;
        // only alpha follows isOn.
        _background.color = _toggle.isOn ? new Color(_background.color.r,_background.color.g,_background.color.b,0) : new Color(_background.color.r,_background.color.g,_background.color.b,255);
    }
}
