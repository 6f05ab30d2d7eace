/*
 * Tweens its own object linearly along an eight-point local path over 20 seconds and loops without
 * end. Awake stores the transform that Start then moves.
 */
using DG.Tweening;
using UnityEngine;


public class BirdFly : MonoBehaviour {

    Transform parentPanel;  
    public Vector3[] path;
	// Use this for initialization
	void Start () {
        // The points run right to left while rising, from (600,-900) to (-700,-450).
        path = new Vector3[8];
        path[0] = new Vector3(600f, -900f, 0f);
        path[1] = new Vector3(400f, -800f, 0f);
        path[2] = new Vector3(200f, -750f, 0f);
        path[3] = new Vector3(0f, -700f, 0f);
        path[4] = new Vector3(-200f, -600f, 0f);
        path[5] = new Vector3(-300f, -550f, 0f);
        path[6] = new Vector3(-500f, -500f, 0f);
        path[7] = new Vector3(-700f, -450f, 0f);

        // fly
        parentPanel.DOLocalPath(path, 20, PathType.Linear, PathMode.Full3D, 10)
        .SetLoops(-1);
    }

    void MyComplete()
    {

    }
	
    void Awake()
    {
        // Awake runs before Start, so this is set when Start builds the tween.
        parentPanel = transform;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
