/*
 * Slides its object right to x = 1100 at a random pace, then snaps it back to x = -1000 and
 * repeats; y and z stay put. The shared tween settings chain each completion to the next move.
 */
using DG.Tweening;
using UnityEngine;

public class CloudAni : MonoBehaviour {

    Transform parentPanel;

    private TweenParams tParms;
	// Use this for initialization
	void Start () {
        

        tParms = new TweenParams()            
            .SetDelay(0.1f)
            .SetEase(Ease.Linear)
            .OnComplete(OnCloudComplete);

        OnMoveCloud();
        
	}

    void Awake()
    {
        parentPanel = transform;
    }

	// Update is called once per frame
	void Update () {
		
	}

    public void OnMoveCloud()
    {
        // The integer range excludes its top, so each pass takes 9 to 14 seconds.
        int nTime = Random.Range(9,15);
        parentPanel.DOLocalMove(new Vector3(1100f, parentPanel.localPosition.y, parentPanel.localPosition.z), nTime).SetAs(tParms);
    }

    public void OnCloudComplete()
    {
        parentPanel.localPosition = new Vector3(-1000f, parentPanel.localPosition.y, parentPanel.localPosition.z);
        // Later passes wait one second instead of the first pass's 0.1.
        tParms.SetDelay(1.0f);
        OnMoveCloud();
    }
}
