using UnityEngine;

/// <summary>
/// Editor-only helper. In play mode, Awake removes it.
/// </summary>
[ExecuteInEditMode]
public class GridObject : MonoBehaviour {
	[SerializeField]
	private GridManager attachedGrid;
	[SerializeField]
	private bool isContainer=false;
	[SerializeField]
	private GridObjectOrientation orientation;
	
	//Get and sets
	public bool IsContainer {
		get {
			return isContainer;
		}
		set {
			isContainer = value;
		}
	}
	
	public GridObjectOrientation Orientation {
		get {
			return orientation;
		}
		set {
			orientation = value;
		}
	}
	
	//Methods
	
	public void Awake() {
				
		if (Application.isPlaying) {
			Destroy(this);
			return;
		}
	}
	
	public void LateUpdate() {

	}
	
	//adjusts this gridobject to the grid
	public void AdjustToGrid() {
		//adjust the scale
		transform.localScale = new Vector3(attachedGrid.TileSize.x,1,attachedGrid.TileSize.y);	
		
		//oreint according to grid orientation
		transform.localRotation = Quaternion.Euler(-90,0,0);
		// _0 keeps the base rotation, and the other cases replace it. attachedGrid must be set,
		// since it is read above without a check.
		switch (orientation) {
			case GridObjectOrientation._0:
				{
					break;
				}
			case GridObjectOrientation._90:
				{
					transform.localRotation = Quaternion.Euler(0,90,-90);
					
					break;
				}
			case GridObjectOrientation._180:
				{
					transform.localRotation = Quaternion.Euler(90,-90,90);
					
					break;
				}
			case GridObjectOrientation._270:
				{
					transform.localRotation = Quaternion.Euler(0,-90,90);
					
					break;
				}	
		}
		
		// Snaps only when the direct parent is a GridManager. A parent must exist.
		if (transform.parent.GetComponent<GridManager>() != null) {
			//Snap it to the grid
			SnapToGrid();
		}
	}
	
	//snaps this to the grid
	private void SnapToGrid() {
		
		float width  = 0;
		float height = 0;
		
		width = attachedGrid.TileSize.x;
		height = attachedGrid.TileSize.y;
		
		
		// With tile width 2, x 3.4 becomes 4. Mathf.Round sends .5 to even, so x 1 becomes 0.
		float xPos = Mathf.Round(transform.localPosition.x/width) * width;
		float yPos =  Mathf.Round(transform.localPosition.y/height) * height;
		
		//if clampTilesAtBorder is true, the tile will not go outside of grid
		if (attachedGrid.ClampTilesAtBorder) {
			// Keeps tile centres inside the grid. With 10 tiles of width 1, x stays within 0 to 9.
			xPos = Mathf.Clamp(xPos, 0,width*(attachedGrid.NumberOfTilesHorizontal-1));
			yPos = Mathf.Clamp(yPos, 0, height*(attachedGrid.NumberOfTilesVertical-1));
		}
		
		//if the height is not locked, this will determine its height
		float zPos = 0;
		// A locked height forces z to 0 in parent space.
		if (!attachedGrid.LockHeight)
			zPos = transform.localPosition.z;
		
		transform.localPosition = new Vector3(xPos, yPos, zPos);
	}
}
