/*
 * Drives a scrollable list whose first child is a grid of cell objects. setCellNumber grows the
 * grid by cloning the first cell or shrinks it by destroying trailing cells, and Reload asks the
 * owner to fill each cell through UpdateCell. Each event method passes its arguments first to the
 * C# delegate and then to the Lua function, with the table itself as the Lua function's first
 * argument. Cells report their button clicks and drags back here by cell index. The grid, panel,
 * scroll direction and starting position are each read once and cached in fields.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class TableView : UIBase
{
	[NoToLua]
	public delegate void UpdateCellDelegate(int index);
	[NoToLua]
	public delegate void TouchDelegate(int cellIndex, string buttonName);

	[NoToLua]
	public delegate void DragMoveDelegate(int cellIndex, string buttonName, Vector2 delta);

	/// <summary>
	/// Each event has a C# delegate and a Lua function. Both run when set, the delegate first.
	/// </summary>
	[NoToLua]
	public UpdateCellDelegate UpdateCell;
	public LuaInterface.LuaFunction UpdateCellLua;

	[NoToLua]
	public TouchDelegate OnTouch;
	public LuaInterface.LuaFunction OnTouchLua;

	[NoToLua]
	public TouchDelegate OnDragStart;
	public LuaInterface.LuaFunction OnDragStartLua;

	[NoToLua]
	public DragMoveDelegate OnDragMove;
	public LuaInterface.LuaFunction OnDragMoveLua;

	[NoToLua]
	public TouchDelegate OnDragEnd;
	public LuaInterface.LuaFunction OnDragEndLua;

	// 容器
	protected Transform m_grid;
	// 移动方向
	protected UIScrollView.Movement m_dir = UIScrollView.Movement.Custom;
	// UIPanel
	protected UIPanel m_panel;
	// 原始位置
	protected Vector3 m_position = Vector3.one;
	// 单元数为0时移出容器保留的模板单元
	protected Transform m_template;

	static public TableView create(string prefabPath, Transform parent)
	{
		// Loads through Resources rather than AssetsManager, so the path is relative to a
		// Resources folder.
		UnityEngine.Object prefab = Resources.Load(prefabPath);
		GameObject clone = Instantiate(prefab) as GameObject;
		clone.transform.parent = parent;
		Matrix4x4 parentMatrix = parent.worldToLocalMatrix;
		// The m00 entry of the parent's world-to-local matrix is taken as the parent's scale
		// factor. The clone's world position is then divided by it.
		float parentScale = parentMatrix.m00;
		clone.transform.localScale = new Vector3(1, 1, 1);
		clone.transform.position /= parentScale;
		return clone.GetComponent<TableView>();
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	override public void registerTouchHandler()
	{
		// Touch registration is passed to each cell's TableViewCell, which also turns on drag
		// scrolling. The table's own UIBase button scan is not run here.
		int number = this.getCellNumber();
		for (int i = 0; i < number; ++i)
		{
			Transform cell = this.getCellAtIndex(i);
			TableViewCell cellTable = cell.GetComponent<TableViewCell>();
			cellTable.registerTouchHandler();
		}
	}

	override public void unregisterTouchHandler()
	{
		int number = this.getCellNumber();
		for (int i = 0; i < number; ++i)
		{
			Transform cell = this.getCellAtIndex(i);
			TableViewCell cellTable = cell.GetComponent<TableViewCell>();
			cellTable.unregisterTouchHandler();
		}
	}

    // 设置tableview单元数目
    public void setCellNumber(int count)
    {
        // The first child acts as the template for new cells. A count of 0 moves it out of the
        // grid, hidden, and the next growth puts it back as cell 0; with neither, the throw lands
        // in the catch below and nothing changes.
        try
        {
            Transform grid = this.getContainer();
            int childCount = grid.childCount;
            if (childCount <= 0 && m_template == null)
            {
                throw new System.Exception();
            }
            else if (childCount == count)
            {
                return;
            }
            else if (childCount > count)
            {
                // 移除数据
                for (int i = childCount - 1; i >= count && i > 0; --i)
                {
                    // DestroyImmediate removes the child at once, so GetChild(0) and childCount
                    // below see the trimmed grid. The i > 0 bound keeps the first cell even when
                    // count is 0.
                    GameObject.DestroyImmediate(grid.GetChild(i).gameObject);
                }
                if (count <= 0)
                {
                    m_template = grid.GetChild(0);
                    // Moving the template onto the table, not the grid, is what makes
                    // getCellNumber report 0 while the template still exists.
                    m_template.parent = this.transform;
                    m_template.gameObject.SetActive(false);
                }
                return;
            }
            if (childCount <= 0)
            {
                // Restoring the template makes it cell 0 again. childCount is set to 1 so that
                // cloning starts at index 1.
                m_template.parent = grid;
                m_template.gameObject.SetActive(true);
                m_template = null;
                childCount = 1;
            }
            Transform cell = grid.GetChild(0);
            cell.name = "item0";
            UIGrid gridUi = grid.GetComponent<UIGrid>();
            float cellWidth = gridUi.cellWidth;
            float cellHeight = gridUi.cellHeight;
            // New cells are clones of cell 0, stacked downward by row height: with cellHeight 100,
            // cell 3 goes to y = -300. Cell 0 is renamed item0, but its CellIndex is not assigned
            // here.
            for (int i = childCount; i < count; ++i)
            {
                string cellName = string.Format("item{0}", i);
                GameObject cellObject = GameObject.Instantiate(cell.gameObject) as GameObject;
                cellObject.transform.parent = grid;
                cellObject.name = cellName;
                cellObject.transform.localScale = cell.localScale;
                cellObject.transform.localPosition = new Vector3(0, -cellHeight * i, 0);
                TableViewCell tableViewCell = cellObject.GetComponent<TableViewCell>();
                // Each clone registers its touch handlers and gets its index, which its button
                // events report back to this table.
                tableViewCell.registerTouchHandler();
                tableViewCell.CellIndex = i;
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    // 获取总单元个数
    public int getCellNumber()
    {
        Transform grid = this.getContainer();
        return grid.childCount;
    }

	// 滚动到指定单元
	public void ScrollAtIndex(int index)
	{
        int childCount = getCellNumber();
        // The index is clamped to the existing cells, e.g. 7 with 5 cells becomes 4.
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= childCount)
        {
            index = childCount - 1;
        }
		UIScrollView.Movement dir = this.getMoveDir();
		Transform grid = this.getContainer();
		UIGrid gridUi = grid.GetComponent<UIGrid>();
		float cellWidth = gridUi.cellWidth;
		float cellHeight = gridUi.cellHeight;
		Vector2 pos = Vector2.zero;
		// The offset grows along the scroll axis only: vertical scrolling with cellHeight 80 and
		// index 3 gives pos (0, -240).
		switch (dir)
		{
			case UIScrollView.Movement.Horizontal:
				pos.x = cellWidth * index;
				break;
			case UIScrollView.Movement.Vertical:
				pos.y = -cellHeight * index;
				break;
		}
		UIPanel panel = this.getPanel();
		// The clip offset and the table's position move by opposite amounts, so the visible window
		// stays in place while the content shifts. In the example, localPosition becomes start +
		// (0, 240). Because the offset is taken from the cached starting position, repeated calls
		// do not add up.
		panel.clipOffset = pos;
		Vector3 vec = this.getPosition();
		this.transform.localPosition = vec - new Vector3(pos.x, pos.y, 0);
	}

    // 刷新所有视图
    public void Reload()
    {
        Transform grid = this.getContainer();
        int childCount = grid.childCount;
        // Refreshes indices 0 to childCount - 1; a detached template is not counted.
        for (int i = 0; i < childCount; ++i)
        {
            this.UpdateCellAtIndex(i);
        }
    }

	// 更新某一单元
	public void UpdateCellAtIndex(int index)
	{
		// index从0开始
        if (UpdateCell != null)
        {
            UpdateCell(index);
        }
        if (UpdateCellLua != null)
        {
            UpdateCellLua.Call(this, index);
        }
	}

    // 获取
    public Transform getCellAtIndex(int index)
    {
        Transform cell = null;
        Transform grid = this.getContainer();
        int childCount = grid.childCount;
        // Out-of-range indices return null rather than throwing.
        if (index >= childCount || index < 0)
        {
            return null;
        }
        cell = grid.GetChild(index);
        return cell;
    }

    // 单元按钮点击事件
    public void OnCellTouch(int cellIndex, string buttonName)
    {
        if (OnTouch != null)
        {
            OnTouch(cellIndex, buttonName);
        }
        if (OnTouchLua != null)
        {
            OnTouchLua.Call(this, cellIndex, buttonName);
        }
    }

    // 按钮拖动事件
    public void OnCellDragStart(int cellIndex, string buttonName)
    {
        if (OnDragStart != null)
        {
            OnDragStart(cellIndex, buttonName);
        }
        if (OnDragStartLua != null)
        {
            OnDragStartLua.Call(this, cellIndex, buttonName);
        }
    }

	public void OnCellDragMove(int cellIndex, string buttonName, Vector2 delta)
	{
		if (OnDragMove != null)
		{
			OnDragMove(cellIndex, buttonName, delta);
		}
		if (OnDragMoveLua != null)
		{
			// Lua receives the drag delta split into separate x and y numbers, after the cell
			// index and button name.
			OnDragMoveLua.Call(this, cellIndex, buttonName, delta.x, delta.y);
		}
	}

    public void OnCellDragEnd(int cellIndex, string buttonName)
    {
        if (OnDragEnd != null)
        {
            OnDragEnd(cellIndex, buttonName);
        }
        if (OnDragEndLua != null)
        {
            OnDragEndLua.Call(this, cellIndex, buttonName);
        }
    }

    /// <summary>
    /// Drag handlers are attached to the buttons of the cells that exist now. Cells added later by
    /// setCellNumber only get touch handlers unless this is called again.
    /// </summary>
    public void registerButtonDrag()
    {
        int number = this.getCellNumber();
        for (int i = 0; i < number; ++i)
        {
            Transform cell = this.getCellAtIndex(i);
            TableViewCell cellTable = cell.GetComponent<TableViewCell>();
            cellTable.registerButtonDrag();
        }
    }

    protected Transform getContainer()
    {
        if (m_grid == null)
        {
            // The grid is taken to be the table's first child and is cached on first use.
            // TableViewCell relies on the same layout to find the table as its grandparent.
            m_grid = this.transform.GetChild(0);
        }
        return m_grid;
    }

    protected UIPanel getPanel()
    {
        if (m_panel == null)
        {
            m_panel = this.GetComponent<UIPanel>();
        }
        return m_panel;
    }

    protected UIScrollView.Movement getMoveDir() 
    {
		// Custom marks the direction as not yet read, so the scroll view's movement is cached on
		// first use.
		if (m_dir == UIScrollView.Movement.Custom)
		{
			UIScrollView scrollView = this.GetComponent<UIScrollView>();
			m_dir = scrollView.movement;
		}
        return m_dir;
    }

    protected Vector3 getPosition() 
    {
		// Vector3.one marks the position as not yet captured, so the first call records the
		// starting local position that ScrollAtIndex offsets from.
		if (m_position == Vector3.one)
			m_position = this.transform.localPosition;
        return m_position;
    }

}
