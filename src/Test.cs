using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class Test : MonoBehaviour {

    public Text result;

	// Use this for initialization
	void Start () {
        float ans = 0.023f;
        // The "p" format multiplies by 100, so 0.023 shows as about "2.30 %" depending on culture.
        result.text = ans.ToString("p");  //转化为百分比
	
	}
	void Awake() {

    }
    public void complete(JsonData json) {
        Debuger.Log("123");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
