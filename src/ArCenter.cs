/*
 * Shows an indicator where a ray from the screen center hits any tracked AR surface, and shows
 * InstanceObj instead when nothing is hit. Each Update first clones Cube at InstanceObj's position
 * on a double tap, then turns Cube to the camera's orientation, then runs UpdatePlacePose before
 * UpdatePlaceIndicator, which reads the placeIsValid and placePose just written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

public class ArCenter : MonoBehaviour
{
    private ARRaycastManager _ARRaycastManager; //射线相关

    private ARSessionOrigin _aRSessionOrigin; //表示会话的空间 参考帧坐标 用于检测相机位置姿态是否跟踪到   

    public GameObject _indicator; //指示器

    public GameObject InstanceObj; //小人

    public GameObject followObj;
    public GameObject Cube;
    
    Pose placePose;//ar表示pose的方式
    /// <summary>
    /// True when the latest center raycast returned at least one hit; recomputed every frame.
    /// </summary>
    bool placeIsValid;

    Vector3 _screenCenter;//中心点
    /// <summary>
    /// 测试用
    /// </summary>
    GameObject _testObj;
    void Start()
    {
        _ARRaycastManager = UnityEngine.Object.FindObjectOfType<ARRaycastManager>();

        _aRSessionOrigin = UnityEngine.Object.FindObjectOfType<ARSessionOrigin>(); //获取AR会话
    }

    void Update()
    {
        ClickCube();

        Quaternion lookRotation = Quaternion.identity;
        // Using the camera's forward and up copies its full orientation, so Cube stays parallel to
        // the screen.
        lookRotation.SetLookRotation(Camera.main.transform.forward,Camera.main.transform.up);
        Cube.transform.rotation = lookRotation;

        UpdatePlacePose();
        UpdatePlaceIndicator();
    }

    void ClickCube()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).tapCount == 2)
            {
                // Checking Began fires once per double tap instead of on every frame the finger
                // stays down.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _testObj = Instantiate(Cube, InstanceObj.transform.position, Cube.transform.rotation);
                }
            }
        }
    }
    //射线检测区域
    void UpdatePlaceIndicator()
    {
        if (placeIsValid)
        {
            InstanceObj.SetActive(false);
            _indicator.SetActive(true);
            _indicator.transform.SetPositionAndRotation(placePose.position, placePose.rotation);
        }
        else
        {
            _indicator.SetActive(false);
            InstanceObj.SetActive(true);
        }
    }

    void UpdatePlacePose()
    {
        _screenCenter = Camera.current.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, -1)); //获取屏幕中心点
        var hits = new List<ARRaycastHit>();
        _ARRaycastManager.Raycast(_screenCenter, hits, UnityEngine.XR.ARSubsystems.TrackableType.All); //射线检测

        placeIsValid = hits.Count > 0;
        
        if (placeIsValid)
        {
            placePose = hits[0].pose;
            var cameraForward = Camera.current.transform.forward;

            // Dropping y gives a horizontal heading: forward (0, -0.8, 0.6) becomes (0, 0, 0.6),
            // normalized to (0, 0, 1).
            var cameraBearing = new Vector3(cameraForward.x, 0, cameraForward.z).normalized;

            // The hit's own orientation is replaced, so the indicator only turns around the
            // vertical axis to face the camera's heading.
            placePose.rotation = Quaternion.LookRotation(cameraBearing);
        }
    }
}
