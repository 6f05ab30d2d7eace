using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only a sprite array assigned in the inspector. Start and Update are empty.
/// </summary>
public class FriendItem : MonoBehaviour {
    public Sprite[] grSprites;

    // Use this for initialization
    void Start () {

    }
    
    // Update is called once per frame
    void Update () {

    }
}
