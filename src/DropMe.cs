/*
 * Handles a drop onto receivingGo by swapping two formation slots, both in the data and on screen.
 * Each slot number is the text after the first underscore in the object's name, used as a 1-based
 * index into myFormation. The dragged object must carry DragMe, and the numbers must parse and
 * fall within range, or int.Parse or the array index throws.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropMe : MonoBehaviour,
 IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    public GameObject receivingGo;

    public void OnEnable()
    {
    }

    public void OnDrop(PointerEventData data)
    {
        if (receivingGo == null)
        {
            return;
        }
        var pointerGo = GetDropSprite(data);

        if (pointerGo != null)
        {
            string str = string.Empty;
            Vector3 vec;

            // Split before the rename below, so queenStr keeps the receiving slot's original
            // number.
            var queenStr = receivingGo.name.Split('_');

            var drag = pointerGo.GetComponent<DragMe>();
            drag.isMove = true;

            // Example: receivingGo "a_2" and dragged "b_5" swap entries 1 and 4 of myFormation.
            changePos(receivingGo.name, pointerGo.name);

            str = receivingGo.name;
            vec = receivingGo.transform.localPosition;
            receivingGo.name = pointerGo.name;
            // Takes the dragged object's start position, because its current position is wherever
            // the pointer released it.
            receivingGo.transform.localPosition = drag.lastVec;
            pointerGo.name = str;
            pointerGo.transform.localPosition = vec;
            // A receiving slot above 5 sends the moved object to sibling index 0, so it draws
            // behind its siblings.
            if (int.Parse(queenStr[1]) > 5)
            {
                pointerGo.transform.SetSiblingIndex(0);
            }
        }
    }

    private void changePos(string _str1, string _str2)
    {
        var num1 = _str1.Split('_');
        var num2 = _str2.Split('_');
        //交换值
        var num11 = int.Parse(num1[1]);
        var num22 = int.Parse(num2[1]);
        var num3 = Singleton<GsGameData>.Instance.myFormation[num11 - 1];
        Singleton<GsGameData>.Instance.myFormation[num11 - 1] = Singleton<GsGameData>.Instance.myFormation[num22 - 1];
        Singleton<GsGameData>.Instance.myFormation[num22 - 1] = num3;
        // Looks two levels up for Formation and, if one is found, sets its isDrag to true.
        var foramtion = transform.parent.parent.GetComponent<Formation>();
        if (foramtion != null && !foramtion.isDrag)
        {
            foramtion.isDrag = true;
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
    }

    public void OnPointerExit(PointerEventData data)
    {
    }

    // 拖入容器中
    GameObject GetDropSprite(PointerEventData data)
    {
        GameObject pointerGo = data.pointerDrag;
        if (pointerGo == null)
        {
            return null;
        }
        return pointerGo;
    }
}
