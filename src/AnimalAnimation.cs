using UnityEngine;
using UnityEngine.UI;

public class AnimalAnimation : MonoBehaviour {

    public Image parentImage;
    public Sprite[] sprites;
    public int MinFrame;
    public int MaxFrame;
    public float StarSpeed;
    public float AverageSpeed;
    public int LoopCount = 6;
    bool IsPlay;
    private float _tick;
    private int _currIndex;
    private int _currCount;
    private float _speed;
    bool _isFirst = true;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        Play();
    }

    void OnDisable()
    {
        Stop();
    }

    public void Play()
    {
        IsPlay = true;
    }

    public void Stop()
    {
        IsPlay = false;
    }

	// Update is called once per frame
	void Update () {
        if(IsPlay)
        {
            // The first playing frame only records a delta time and shows no sprite change.
            if(_tick == 0)
            {
                _tick = Time.deltaTime; 
                return;
            }
            if (_currIndex == 0)
            {
                // Index 0 uses StarSpeed as its delay and every later frame uses AverageSpeed.
                _speed = StarSpeed;
            }
            else
            {
                _speed = AverageSpeed;
            }            
            // The tick gathers the time the current sprite has shown; the next sprite comes once it
            // reaches the delay, and the tick starts again with this frame.
            if (_tick < _speed)
            {
                _tick += Time.deltaTime;
                return;
            }
            _tick = Time.deltaTime;
            _currIndex++;
            // Wraps to the first sprite, so sprites must not be empty or this indexing throws.
            if(_currIndex>= sprites.Length)
            {
                _currIndex = 0;                
            }
            parentImage.sprite = sprites[_currIndex];
        }
	}
}
