/*
 * Moves a scrollbar one step per arrow-button click, where a step is 1 divided by the Count of
 * ARTapToPlaceObject._textDataObjs; with 4 entries each click shifts the value by 0.25.
 */
using UnityEngine;
using UnityEngine.UI;
public class XuanZiScript : MonoBehaviour
{
    private Scrollbar _scrollbar; //滚动条

    Button _leftButton, _rightButton; //左右箭头
    void Start()
    {
        _leftButton = transform.Find("左箭头").GetComponent<Button>();
        _rightButton = transform.Find("右箭头").GetComponent<Button>();
        _scrollbar = transform.Find("滚动条").GetComponent<Scrollbar>();
        _leftButton.onClick.AddListener(LeftPos);
        _rightButton.onClick.AddListener(RightPos);
        
    }

    public void Click()
    {
        Debug.Log(transform.Find("Text1").GetComponent<Text>().text);
    }

    /// 左移动滚动条
    public void LeftPos()
    {
        // At or below 0 the value is left as it is, so the left arrow stops at the start.
        if (_scrollbar.value <= 0)
        {
            _scrollbar.value -= 0;
        }
        else
        {
            _scrollbar.value -= 1f/Main.Script.AR.ARTapToPlaceObject._textDataObjs.Count;
        }
    }

    /// 右移动滚动条
    public void RightPos()
    {
        if (_scrollbar.value >=1)
        {
            _scrollbar.value += 1;
        }
        else
        {
            _scrollbar.value += 1f/Main.Script.AR.ARTapToPlaceObject._textDataObjs.Count;
        }

    }
}
