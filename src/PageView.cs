using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class PageView : MonoBehaviour,IEndDragHandler,IDragHandler
{
    public Sprite[] pageBtn;

    private Button btn_up;
    private Button btn_down;

    private Transform[] cells;
    private RectTransform rectTransform;

    private GsCreatePlayer createPlayer;
    private int curPage= 0;

    public void OnEndDrag(PointerEventData eventData)
    {
        // The content is 1080 wide per page, with pages at x = 0, -1080 and -2160. The drag snaps
        // to the nearer page. For example, x = -1300 has a remainder under 540, so ceil gives -1,
        // which then becomes page 1; a drag past page 0 (x above 0) stays on page 0.
        float left = Mathf.Abs(rectTransform.localPosition.x % 1080) < 540 ? Mathf.Clamp(Mathf.CeilToInt(rectTransform.localPosition.x / 1080), -2, 0) : Mathf.Max(-2, Mathf.Floor(rectTransform.localPosition.x / 1080));
        curPage = (int)Mathf.Abs(left);
        changePage(curPage);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Once the content has been dragged past either end, further drag input is ignored.
        if (rectTransform.localPosition.x > 0 || rectTransform.localPosition.x < -2160)
        {
            return;
        }
     
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x + eventData.delta.x, rectTransform.localPosition.y, rectTransform.localPosition.z);
        
    }


    //切换状态-0\1\2
    public void changePage(int page)
    {
        // Page n sits at x = -1080·n. The callback reads curPage when the tween ends, so a later
        // page change takes precedence.
        float targetX = (page) * -1080;

        rectTransform.DOLocalMove(new Vector3(targetX,0,0), 0.5f).SetEase(Ease.OutCubic).OnComplete(()=>{
            OnComplete(curPage);
            });
           
    }

    private void OnComplete(int page)
    {
        if (createPlayer)
        {
            createPlayer.onChangeLifePage(page);
        }
        if (page == 0)
        {
            btn_up.gameObject.SetActive(false);
        }
        else
        {
            btn_up.gameObject.SetActive(true);
            // The up button uses sprite page+1 and the down button uses sprite page, so pageBtn
            // needs 4 entries for pages 0 to 2 (down sprites 0-1, up sprites 2-3).
            btn_up.image.sprite = pageBtn[page+1];
        }
        if (page == 2)
        {
            btn_down.gameObject.SetActive(false);
        }
        else
        {
            btn_down.gameObject.SetActive(true);
            btn_down.image.sprite = pageBtn[page];
        }
    }

	// Use this for initialization
	void Start () 
    {
        cells= new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            cells[i] = transform.Find("cell_" + i);
        }
        rectTransform = transform.Find("Panel").GetComponent<RectTransform>();
        // This requires a scene object named "GameObject". If it has no GsCreatePlayer, page
        // changes are simply not reported.
        createPlayer = GameObject.Find("GameObject").GetComponent<GsCreatePlayer>();

        btn_up = transform.Find("btn_up").GetComponent<Button>();
        btn_down = transform.Find("btn_down").GetComponent<Button>();

        EventTriggerListener.Get(btn_up.gameObject).onClick = pageUp;
        EventTriggerListener.Get(btn_down.gameObject).onClick = pageDown;

	}
    private void pageUp(GameObject go)
    {
        if (curPage <= 0) return;
        curPage--;
        changePage(curPage);
    }

    private void pageDown(GameObject go)
    {
        if (curPage >= 2) return;
        curPage++;
        changePage(curPage);
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
