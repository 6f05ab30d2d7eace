using UnityEngine;

/// <summary>
/// Holds the button sprites that SelectSkillPanel reads by index: 0 is remove, 1 is equip.
/// </summary>
public class SkillItem : MonoBehaviour
{
    public Sprite[] btnSprites;
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
