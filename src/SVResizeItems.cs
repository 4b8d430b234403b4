/*
 * Sizes the items of an NGUI grid inside a scroll view to the panel's visible area. Resize, run
 * from Start and callable again later, splits the view width by columns or its height by rows,
 * derives the other side from aspect or the full view size, then writes cell sizes to the grid and
 * the same dimensions to every child widget.
 */
using UnityEngine;

public class SVResizeItems : MonoBehaviour
{
	[SerializeField]
	Constrain constrain;
	
	[Tooltip("Leave 0 to set to Scroll View size")]
	[SerializeField]
	float aspect;
	[SerializeField]
	
	float heightGap;
	
	[Tooltip("Leave 0 for unlimited")]
	[SerializeField]
	float maxWidth;
	
	[Tooltip("Leave 0 for unlimited")]
	[SerializeField]
	float maxHeight;
	
	[Header("Only for Constrain Width")]
	[Tooltip("Number of columns of the Grid")]
	[SerializeField]
	int columns = 1;
	
	[Header("Only for Constrain Height")]
	[Tooltip("Number of rows of the Grid")]
	[SerializeField]float rows = 1;

	int newWidth, newHeight;
	public int NewWidth { get { return newWidth; } }
	public int NewHeight { get { return newHeight; } }

	UIPanel svPanel;
	UIGrid svGrid;
	Vector2 svPanelSize;


	void Awake()
	{
		svPanel = GetComponent <UIPanel> ();
		svGrid = GetComponentInChildren <UIGrid> ();
	}

	void Start()
	{
		Resize ();
	}

	public void Resize ()
	{
		svPanelSize = svPanel.GetViewSize ();
		
		if (constrain == Constrain.Width) {
			// For example a 600 wide view with 3 columns gives 200, and aspect 1.5 then gives
			// height 133. The cell width keeps the value from before the maxWidth cap.
			newWidth = Mathf.RoundToInt (svPanelSize.x / columns);
			svGrid.cellWidth = newWidth;
			
			if (aspect > 0) {
				if (maxWidth > 0 && newWidth > maxWidth) {
					newWidth = Mathf.RoundToInt (maxWidth);
				} 
				
				newHeight = Mathf.RoundToInt (newWidth / aspect);
			} else {
				newHeight = Mathf.RoundToInt (svPanelSize.y);
			}
			// heightGap widens only the row spacing, not the widgets.
			svGrid.cellHeight = newHeight + heightGap;
		} else if (constrain == Constrain.Height)	{
			newHeight = Mathf.RoundToInt (svPanelSize.y / rows);
			svGrid.cellHeight = newHeight;
			
			if (aspect > 0) {
				if (maxHeight > 0 && newHeight > maxHeight) {
					newHeight = Mathf.RoundToInt (maxHeight);
				} 
				
				newWidth = Mathf.RoundToInt (newHeight * aspect);
			} else {
				newWidth = Mathf.RoundToInt (svPanelSize.x);
			}
			svGrid.cellWidth = newWidth;
		}

		//sets the NGUI widget bounds to the new values
		foreach (Transform child in svGrid.GetChildList()) {
    		child.GetComponent<UIWidget>().SetDimensions (newWidth, newHeight);
		}
	}
    
    private enum Constrain {
        Width,
        Height,
    }
}
