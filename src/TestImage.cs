/*
 * Start loads the map prefab from Resources, parents it under this object and sizes its Image to
 * 1080 by 1920.
 */
using UnityEngine;
using UnityEngine.UI;
public class TestImage : MonoBehaviour {

    private Transform parentPanel;
    public TestImage() { 
    }

    void Start()
    {
        OnMapInit();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    void Awake() {

        parentPanel = this.transform;
       
    }
    void OnMapInit()
    {
        //加载地图
        GameObject map = Instantiate(Resources.Load("Prefabs/ChuangDang/map_1")) as GameObject;
        // parentPanel is set in Awake, which Unity runs before Start. Passing false keeps the
        // prefab's local layout.
        map.transform.SetParent(parentPanel, false);
        Image mapImage = map.GetComponent<Image>();
        //地图大小正好为窗中
        mapImage.rectTransform.sizeDelta = new Vector2(1080,1920);
    }
}
