using UnityEngine;
using UnityEngine.UI;
public class CloseBtn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // Hides the parent, so this button must be a direct child of the panel it closes.
            transform.parent.gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
