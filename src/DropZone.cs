/*
 * Marks one board cell. Board assigns Row and Column when it builds the cells. While the cell
 * holds no Draggable, its pointer handlers make it the dragged tile's target on enter and drop,
 * and release it on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler {
	
	[HideInInspector]
	public int Row, Column;
	
	public void OnPointerEnter(PointerEventData eventData) {
		if (IsFilled(eventData))
			return;
		
		if (eventData.pointerDrag == null)
			return;

		var d = eventData.pointerDrag.GetComponent<Draggable>();

		// if hover over
		if (d != null)
			d.PlaceHolderParent = transform;
	}

	public void OnPointerExit(PointerEventData eventData) {
		if (IsFilled(eventData))
			return;
		
		if (eventData.pointerDrag == null)
			return;

		var d = eventData.pointerDrag.GetComponent<Draggable>();

		// if hover exit and holder parent is same, return to old parent
		if (d != null && d.PlaceHolderParent == transform)
			d.PlaceHolderParent = d.ParentToReturnTo;
	}

	public void OnDrop(PointerEventData eventData) {
		if (IsFilled(eventData))
			return;
		
		// Here a dragged object is assumed to exist; the enter and exit handlers check for one
		// first.
		var d = eventData.pointerDrag.GetComponent<Draggable>();
		if (d != null)
			d.ParentToReturnTo = transform;
	}

	public bool IsFilled(PointerEventData eventData) {
		// A cell counts as filled when it or any descendant carries a Draggable; the event data is
		// not used.
		return GetComponentInChildren<Draggable>() && GetComponentsInChildren<Draggable>().Length != 0;
	}
}
