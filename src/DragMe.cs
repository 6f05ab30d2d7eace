/*
 * Lets a UI object be dragged by the pointer and snap back on release unless a drop target takes
 * it. OnBeginDrag stores the start local position in lastVec and turns off raycast blocking so
 * objects beneath can receive the drop. OnEndDrag restores raycasts and returns the object to
 * lastVec unless DropMe.OnDrop, which Unity's input module calls before OnEndDrag, has set isMove.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragMe : MonoBehaviour,
IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool dragOnSurfaces = true;
    private GameObject m_DraggingIcon;
    private RectTransform m_DraggingPlane;
    public Vector3 lastVec;
    public int lastIndex;
    public bool isMove;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_DraggingIcon = eventData.pointerDrag;
        lastVec = m_DraggingIcon.transform.localPosition;
        var canvasGroup = m_DraggingIcon.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        { 
            canvasGroup = m_DraggingIcon.AddComponent<CanvasGroup>();
        }
        canvasGroup.blocksRaycasts = false;
        // Puts the object at sibling index 20 so it draws above the siblings before it while
        // dragged.
        m_DraggingIcon.transform.SetSiblingIndex(20);
        if (dragOnSurfaces) m_DraggingPlane = transform as RectTransform;
        else m_DraggingPlane = transform.root as RectTransform;

        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData data)
    {
        if (m_DraggingIcon != null)
            SetDraggedPosition(data);
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        // With dragOnSurfaces on, the plane follows whatever RectTransform is under the pointer.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // If the screen point cannot be projected onto the plane, the object keeps its last
        // position.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        { 
            rt.position = globalMousePos;
        }
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_DraggingIcon != null)
        {
            var canvasGroup = m_DraggingIcon.GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;

            if (isMove)
            {
                // Reset here so the next drag starts with isMove false.
                isMove = false;
            }
            else
            { 
                m_DraggingIcon.transform.localPosition = lastVec;
            }
        }
    }
    //判断绑定的游戏对象
    GameObject GetPointerGameObj(PointerEventData data)
    {
        GameObject pointerGo = data.pointerEnter;
        if (pointerGo == null)
        {
            return null;
        }
        return pointerGo;
    }
}
