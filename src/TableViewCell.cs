/*
 * Cell component of a TableView. It finds its table as its grandparent (cell under grid under
 * table) and passes every button click and drag to the table along with its CellIndex. Registering
 * touch also enables its UIDragScrollView, so dragging the cell scrolls the list; unregistering
 * disables it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public class TableViewCell : UIBase{
    public int CellIndex;
    protected TableView tableView;
    // Use this for initialization
    void Start()
    {
        if (tableView == null)
        {
            // The cell, grid and table must be nested in that order for this lookup to find the
            // TableView.
            Transform tableViewTransform = this.transform.parent.parent;
            tableView = tableViewTransform.GetComponent<TableView>();
        }
        base.Start();
    }

	override public void registerTouchHandler()
	{
        base.registerTouchHandler();
		UIDragScrollView scrollView = this.GetComponent<UIDragScrollView>();
		scrollView.enabled = true;
	}

    override public void unregisterTouchHandler()
    {
        base.unregisterTouchHandler();
        UIDragScrollView scrollView = this.GetComponent<UIDragScrollView>();
        scrollView.enabled = false;
    }

    public void registerButtonDrag()
    {
        List<UIButton> buttons = this.getButtons(this.transform);
        foreach (UIButton button in buttons)
        {
            // Only buttons that getButtons finds inside this cell receive drag handlers.
            this.registerDragHanler(button);
        }
    }

    public override void onButtonClick(GameObject button)
    {
        // The button's GameObject name tells the table's handlers which button in the cell fired.
        this.tableView.OnCellTouch(this.CellIndex, button.name);
    }

    public override void onButtonDragStart(GameObject button)
    {
        this.tableView.OnCellDragStart(this.CellIndex, button.name);
    }

    public override void onButtonDrag(GameObject button, Vector2 delta)
    {
		this.tableView.OnCellDragMove(this.CellIndex, button.name, delta);
    }

    public override void onButtonDragEnd(GameObject button)
    {
        this.tableView.OnCellDragEnd(this.CellIndex, button.name);
    }

}
