using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// offsetX and _isOn are not yet read; setOn does nothing.
/// </summary>
public class UISwitch : MonoBehaviour {

    public delegate bool onChange(GameObject go);

    public Transform slider;

    private int offsetX = 55;

    private bool _isOn;


    // Use this for initialization
    void Awake ()
    {
        // An inspector-assigned slider wins; otherwise the child "inner" is used.
        if (slider == null)
        {
            slider = transform.Find("inner");
        }
    }

    void Start() {

    }
    public void setOn(bool isOn)
    {
    }

	// Update is called once per frame
	void Update () {
	
	}
}
