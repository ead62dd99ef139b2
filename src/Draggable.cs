/*
 * Lets a waiting tile be dragged onto a board cell. Dragging lifts it to its grandparent and shows
 * a placeholder in whichever empty drop zone lies under the tile. On release, the tile either
 * enters the chosen slot or returns to where it started. Once it lands in a cell directly under
 * the board, it stops being draggable and registers in the board grid. It then asks the factory
 * for the next tile and starts its own merge check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		
	public bool IsDragging;
	public bool CanDrag = true;
	public Transform ParentToReturnTo; // hangi objenin child ını alıyorsa o objeyi tutuyor
	public Transform PlaceHolderParent; // drag edilen objeyi drop edilecek objenin pozisyonuna getirmek için

	private GameObject _tempBox;
	private GameObject _baseGameObject;

	private GameManager _gameManager {
		get {
			if (!GameManager.Instance)
				return null;
			return GameManager.Instance;
		}
	}
	
	private void Start() {
		// The parent at Start is where a missed drop sends the tile back, and its emptiness is
		// checked before the tile locks in place.
		_baseGameObject = transform.parent.gameObject;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (!CanDrag)
			return;
		
		IsDragging = true;

		// The placeholder takes the tile's sibling index and, when it lacks a layout element, a
		// fixed copy of the tile's preferred size.
		_tempBox = Instantiate(_gameManager.TempBoxPrefab);
		_tempBox.transform.SetParent(transform.parent, false);

		if (!_tempBox.GetComponent<LayoutElement>()) {
			var l = _tempBox.AddComponent<LayoutElement>();
			l.preferredWidth = GetComponent<LayoutElement>().preferredWidth;
			l.preferredHeight = GetComponent<LayoutElement>().preferredHeight;
			l.flexibleWidth = 0f;
			l.flexibleHeight = 0f;
		}

		_tempBox.transform.SetSiblingIndex(transform.GetSiblingIndex());
		
		ParentToReturnTo = transform.parent;
		PlaceHolderParent = ParentToReturnTo;
		// Leaving the slot lets the tile move freely. Turning raycasts off lets drop zones under
		// it receive the pointer.
		transform.SetParent(transform.parent.parent, false);

		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData eventData) {
		if (!CanDrag)
			return;

		IsDragging = true;

		// The tile and the hit test both use a point one image-height above the pointer, so the
		// chosen zone is the one under the tile.
		var targetPosition = eventData.position + new Vector2(0,GetComponent<Image>().preferredHeight);
		transform.position = targetPosition;

		var raycastPointerEventData = new PointerEventData(EventSystem.current) {
			position = targetPosition
		};
		var results = new System.Collections.Generic.List<RaycastResult>();
		EventSystem.current.RaycastAll(raycastPointerEventData, results);
		var result = results.FirstOrDefault(t => t.gameObject.GetComponent<DropZone>() != null);

		if (result.gameObject != null) {
			ParentToReturnTo = result.gameObject.transform;
			PlaceHolderParent = result.gameObject.transform;
			
			// The placeholder moves only into a zone that has no children.
			if (_tempBox != null && _tempBox.transform.parent != PlaceHolderParent && PlaceHolderParent.gameObject.transform.childCount == 0) {
				_tempBox.transform.SetParent(PlaceHolderParent.transform, false);

				//only show temp box in dropzones
				_tempBox.GetComponent<Image>().enabled =
					_tempBox.transform.parent.parent && _tempBox.transform.parent.parent.GetComponent<Board>();
			}
		}
		else {
			// With no drop zone under the tile, both targets fall back to the starting slot.
			ParentToReturnTo = _baseGameObject.transform;
			PlaceHolderParent = _baseGameObject.transform;
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (!CanDrag)
			return;

		IsDragging = false;

		//if dropped out
		if (PlaceHolderParent.transform.GetComponentsInChildren<Box>().Length == 0) {
			transform.SetParent(PlaceHolderParent, false);
			GetComponent<CanvasGroup>().blocksRaycasts = true;
			Destroy(_tempBox);
			
			if (_baseGameObject.transform.childCount == 0 && PlaceHolderParent.GetComponent<DropZone>() && PlaceHolderParent.parent.GetComponent<Board>()) {
				CanDrag = false;
				BoxPlaced();
			}
			
		}
		else {
			transform.SetParent(_baseGameObject.transform, false);
			GetComponent<CanvasGroup>().blocksRaycasts = true;
			Destroy(_tempBox);
		}
	}

	private void BoxPlaced()
	{
		AudioHelper.PlayUISound(AudioHelper.SoundEffects.BoxPlaced);

		// The row and column come from the drop zone the tile was just parented to.
		var targetRow = GetComponentInParent<DropZone>().Row;
		var targetCol = GetComponentInParent<DropZone>().Column;
		_gameManager.Board.SetBox(GetComponent<Box>(), targetRow, targetCol);
		_gameManager.BoxFactory.CreateBox();
		GetComponent<Box>().Run();
	}
}
