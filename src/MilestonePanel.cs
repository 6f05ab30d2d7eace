/*
 * Scrolls the two child images "Image0" and "Image1" leftward in a continuous loop, and on a click
 * anywhere on this object opens the "MilestoneView" form from its prefab under the scene's
 * "bottomCanvas".
 */
using UnityEngine;

public class MilestonePanel : MonoBehaviour {
    private Transform[] panels;

    void Start()
    {
        panels=new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            panels[i] = transform.Find("Image" + i);
        }

        EventTriggerListener.Get(this.gameObject).onClick = showMilestoneView;
    }


    void showMilestoneView(GameObject go)
    {
        Transform findChild = GameObject.Find("bottomCanvas").transform;
        GameObject Form = Singleton<UIManager>.Instance.CreateForm(findChild, "MilestoneView", "Prefabs/Milestone/MilestonePanel");
    }


    void Update()
    {
        foreach (Transform child in panels)
        {
            // Once an image passes x = -1080 it jumps to x = 1079, so the two images cycle;
            // between wraps each one moves left 15 units per second, scaled by deltaTime so the
            // speed does not depend on frame rate.
            if (child.localPosition.x < -1080)
            {
                child.localPosition = new Vector3(1079, child.localPosition.y, child.localPosition.z);
            }
            else
            {
                child.Translate(Vector3.left * 15f * Time.deltaTime);
            }
        }
    }

    void OnDestroy()
    {
        foreach (Transform child in panels)
        {
            Destroy(child.gameObject);
            panels = null;
        }
    }
}
