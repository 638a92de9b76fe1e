using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs in the editor for gizmos and waypoint toggles. In play mode, Awake merges the walls once
/// and then removes this component.
/// </summary>
[ExecuteInEditMode]
public class GridManager : MonoBehaviour {
	[SerializeField]
	private GridManagerMethod method;
	[SerializeField]
	private bool clampTilesAtBorder;
	[SerializeField]
	private Vector2 tileSize= new Vector2(1,1);
	[SerializeField]
	private Vector2 mapSize = new Vector2(10,10);
	[SerializeField]
	private int numberOfTilesHorizontal = 10;
	[SerializeField]
	private int numberOfTilesVertical = 10;
	[SerializeField]
	private bool lockHeight=true;
	
	[SerializeField]
	private bool showGrid=true;
	[SerializeField]
	private bool showWaypoints=true;
	
	private bool combineTiles=true;
	
	//gets and sets
	public bool ShowWaypoints {
		get {
			return showWaypoints;
		}
		set {
			showWaypoints = value;
		}
	}
	
	public bool ShowGrid {
		get {
			return showGrid;
		}
		set {
			showGrid = value;
		}
	}
	
	public bool LockHeight {
		get {
			return lockHeight;
		}
		set {
			lockHeight = value;
		}
	}
	
	public bool ClampTilesAtBorder {
		get {
			return clampTilesAtBorder;
		}
		set {
			clampTilesAtBorder = value;
		}
	}
	
	public GridManagerMethod Method {
		get {
			return method;
		}
		set {
			method = value;
		}
	}

	public Vector2 TileSize {
		get {
			return tileSize;
		}
		set {
			tileSize = value;
		}
	}
	public Vector2 MapSize {
		get {
			return mapSize;
		}
		set {
			mapSize = value;
		}
	}
	public int NumberOfTilesHorizontal {
		get {
			return numberOfTilesHorizontal;
		}
		set {
			numberOfTilesHorizontal = value;
		}
	}
	public int NumberOfTilesVertical {
		get {
			return numberOfTilesVertical;
		}
		set {
			numberOfTilesVertical = value;
		}
	}
	
	//////METHODS
	
	public void Awake() {
		// The pref is written and then read straight back, so combineTiles keeps its own field
		// value; the pref only records it.
		PlayerPrefs.SetInt("CombinedTiles",(combineTiles?1:0));
		
		combineTiles = PlayerPrefs.GetInt("CombinedTiles",0) == 1;
		
		if (Application.isPlaying) {
			if (combineTiles) {
				Material material = null;
				List<MeshFilter> components = new List<MeshFilter>();
				foreach (MeshFilter meshFilter in GetComponentsInChildren<MeshFilter>()) {
	                // Only Wall-tagged children are merged. The last wall's material ends up on
	                // the whole combined mesh.
	                if (meshFilter.CompareTag("Wall")) { // only enable combine walls only
	                	material = meshFilter.renderer.material;
	                	components.Add(meshFilter);                
	                }
				}
				
				// With no walls, the array is empty, the combined mesh has no geometry, and
				// material stays null.
				CombineInstance[] combine = new CombineInstance[components.Count];
				for (int i=0; i<components.Count; i++) {
					Transform wallTransform = components[i].transform;
					
					combine[i].mesh = components[i].mesh;
					
					// Check if any of the scales are negative, and if so,
					// reverse the triangles so they aren't inside out.
	                if (wallTransform.localScale.y < 0 || wallTransform.localScale.x < 0) {
	                    List<int> triangles = new List<int>();
	                    triangles.AddRange(combine[i].mesh.triangles);
	                    triangles.Reverse(); // just reverse the triangle order
	                    combine[i].mesh.triangles = triangles.ToArray();
	                }
	                
					// Bakes each wall's world pose into its vertices, so the merged mesh is in
					// world space.
					combine[i].transform = wallTransform.localToWorldMatrix;
	                
	               // Walls with a collider keep their GameObject for collision and lose only their
	               // visuals. The others remove their parent and everything under it, so each such
	               // wall needs a parent. Destroy waits until the end of the frame, so the meshes
	               // are still readable when CombineMeshes runs below.
	               if (components[i].collider != null) {
	                	Destroy(components[i].renderer);
	                	Destroy(components[i].mesh);
	                } else
	                	Destroy(components[i].transform.parent.gameObject);
				}
					
				GameObject newObject = new GameObject("CombinedTiles");
				newObject.transform.parent = transform;
				
				MeshFilter filter = (MeshFilter)newObject.AddComponent(typeof(MeshFilter));
				MeshRenderer renderer = (MeshRenderer)newObject.AddComponent(typeof(MeshRenderer));
				
				renderer.material.color = new Color32(220,220,220,255);
				
				filter.mesh = new Mesh();
				filter.mesh.CombineMeshes(combine,true);
				filter.mesh.RecalculateNormals();
				
				// Placed at the world origin (parenting kept its world rotation and scale), so the
				// world-space vertices land in place however the grid is turned or scaled.
				newObject.transform.position = Vector3.zero;
				newObject.renderer.material = material;
				// The new tag keeps the merged object out of Wall-tag lookups.
				newObject.tag = "CombinedTiles"; // change the tag so it doesn't get selected
				
				// collect discarded mesh renderers first
				components.Clear();
				components=null;
			}
				
			// Frees the meshes and renderers discarded above. This runs even when nothing was
			// combined.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
				
			// Removes only this component. The combined object and the remaining walls stay.
			Destroy(this);
		}
	}
	
	
	//called every frame
	public void Update() {
		// Edit mode only: pushes the waypoint toggle to every PathNode each frame.
		if (!Application.isPlaying) {
			PathNode[] pathNodes = (PathNode[]) GameObject.FindObjectsOfType(typeof(PathNode));
			
			foreach (PathNode pathNode in pathNodes) {
				pathNode.drawGizmos = showWaypoints;
			}
		}
	}

	//called to draw lines as gizmos
	public void OnDrawGizmos() {
		
		if (!showGrid) return;
		
		//determines which is fixed, if its mapsize, it will set the tilesize depending on the MapSize
		//and if its tilesize, vice versa
		if (method == GridManagerMethod.MapSize)
			tileSize = new Vector2(MapSize.x/numberOfTilesHorizontal, MapSize.y/numberOfTilesVertical);
		else if (method == GridManagerMethod.TileSize) {
			// One size is derived from the other. In MapSize mode, a 10-wide map with 4 tiles
			// gives tiles 2.5 wide. In TileSize mode, 1.5-wide tiles times 10 give a 15-wide map.
			mapSize = new Vector2(TileSize.x*numberOfTilesHorizontal, TileSize.y*numberOfTilesVertical);
		}

		//Make sure the number of tiles is at least 2
        numberOfTilesHorizontal = Mathf.Max(2, numberOfTilesHorizontal);
        // These clamps overwrite the serialized counts whenever gizmos draw, so entered values
        // below 2 do not persist.
        numberOfTilesVertical = Mathf.Max(2, numberOfTilesVertical);
		
		//set the drawing color
		Color drawColor = Color.white;
		
		//this vector contains the position of the half of the tilesize so that its tile would be droppped on the middle of squre grid instead of its corners
		Vector3 offset = new Vector3(TileSize.x/2, TileSize.y/2);
		
		//for each height
		for (int i=0; i<numberOfTilesVertical+1; i++) {
			//declare the start and end 
			Vector3 start = new Vector3(0,i*TileSize.y ,0);
			// Draws count+1 lines so that count tiles are enclosed. The half-tile offset puts tile
			// centres on multiples of the tile size, matching GridObject's rounding. With tile 2,
			// lines fall at -1, 1, 3 and so on.
			Vector3 end = new Vector3(mapSize.x,i*TileSize.y, 0);
			
			
			start -= offset;
			end -= offset;
			
			// The offset is applied in grid space before rotating and translating. Reordering
			// these steps would rotate the grid's position as well. Scale is not applied.
			start= transform.rotation*start;
			end = transform.rotation*end;
			
			start += transform.position;
			end += transform.position;
			
			Debug.DrawLine(start, end, drawColor);
		}
		
		//for each width
		for (int i=0; i<numberOfTilesHorizontal+1; i++) {
			//declare the start and end 
			Vector3 start = new Vector3(i*TileSize.x,0 ,0);
			Vector3 end = new Vector3(i*TileSize.x,mapSize.y, 0);
			
			start -= offset;
			end -= offset;
			
			start= transform.rotation*start;
			end = transform.rotation*end;
			
			start += transform.position;
			end += transform.position;
			
			Debug.DrawLine(start, end, drawColor);
		}
	}
}
