/*
 * Keeps a grid of placed boxes and spawns one drop-zone cell per grid slot under this object, each
 * tagged with its row and column. SetBox writes a slot and ignores positions outside the grid.
 * GetBox reads the slot at an offset from a box's own cell.
 */
using UnityEngine;

public class Board : MonoBehaviour {
	public GameObject BoxHolder;
	
	public Box[,] Boxes { get; set; }

	public int RowCount => Boxes?.GetLength(0) ?? 0;
	public int ColumnCount => Boxes?.GetLength(1) ?? 0;
	
	public void Create(int row, int column) {
		// A second Create keeps the first grid, so the set of cells built by FillBoxHolder never
		// changes.
		if (Boxes != null)
			return;

		Boxes = new Box[row, column];
		FillBoxHolder();
	}

	private void FillBoxHolder() {
		for (var i = 0; i < RowCount; i++) {
			for (var j = 0; j < ColumnCount; j++) {
				var tempBoxHolder = Instantiate(BoxHolder);
				tempBoxHolder.name = $"BoxHolder_{i}_{j}";

				tempBoxHolder.GetComponent<DropZone>().Row = i;
				tempBoxHolder.GetComponent<DropZone>().Column = j;
				tempBoxHolder.transform.SetParent(transform, false);
			}
		}
	}	
	
	public void SetBox(Box box, int targetRow = 0, int targetCol = 0) {
		if (0 > targetRow || targetRow >= RowCount || 0 > targetCol || targetCol >= ColumnCount)
			return;
		
		Boxes[targetRow, targetCol] = box;
	}

	public Box GetBox(Box box, int targetRow = 0, int targetCol = 0) {
		if (Boxes != null && Boxes.GetLength(0) > 0 && Boxes.GetLength(1) > 0) {
			// For a box in cell (2,3), offset (-1,0) reads slot (1,3); an off-grid result gives
			// null.
			var tempRow = box.GetComponentInParent<DropZone>().Row + targetRow;
			var tempCol = box.GetComponentInParent<DropZone>().Column + targetCol;

			if (0 <= tempRow && tempRow < RowCount && 0 <= tempCol && tempCol < ColumnCount)
				return Boxes[tempRow, tempCol];
			return null;
		}

		return null;
	}
}
