/*
 * Each test builds scenery objects inactive, fills their serialized fields, activates them, and
 * then drives them by setting the accelerometer and running the engine clock. The parallax and
 * warning tests check transforms after the smoothed tilt settles. The grid test places walls under
 * a turned and scaled grid and records their world corners before activation. It then compares
 * those corners with the merged mesh's vertices.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayAreaSceneryTests
{
	[Fact]
	public void ParallaxPlanesTurnWithTheAccelerometerAndMirrorWhenTheAngleWraps()
	{
		GameObject[] planes = null;
		Play2Kit.Load(() =>
		{
			planes = new[] { World.Make("Far", null, typeof(MeshRenderer)), World.Make("Near", null, typeof(MeshRenderer)) };
			// The object stays inactive until the planes are assigned, so the component first runs
			// with its planes already set.
			GameObject p = new GameObject("Parallax");
			p.SetActive(false);
			// The type is looked up by name in the Game assembly and added as a plain Component,
			// so its fields are set by name through World.Set.
			Component parallax = p.AddComponent(Type.GetType("ParallaxScrollRotation, Game"));
			World.Set(parallax, "planes", planes);
			p.SetActive(true);
		});
		// Device turned left, a little up: half of atan2(0.05, -1), less 90 degrees.
		Input.SetAcceleration(new Vector3(-1f, 0.05f, 0f));
		Engine.RunSeconds(1f);
		// Worked: atan2(0.05, -1) is about 177.14 degrees; half is 88.57; less 90 is -1.43, which
		// Unity reports as 358.57 and rounds to 358.6.
		Assert.All(planes, p => Assert.Equal(358.6f, p.transform.localEulerAngles.z, 0));
		Assert.All(planes, p => Assert.Equal(1f, p.transform.localScale.x));

		// Then a little down: the smoothed reading crosses the wrap of atan2 once.
		Input.SetAcceleration(new Vector3(-1f, -0.05f, 0f));
		// Three seconds gives the smoothing time to move from the first reading past the wrap.
		Engine.RunSeconds(3f);
		// A scale of -1 on both x and y is the same as a half turn in the plane, so the planes
		// keep a consistent look while z jumps by 180 degrees.
		Assert.All(planes, p => Assert.Equal(-1f, p.transform.localScale.x));
		Assert.All(planes, p => Assert.Equal(-1f, p.transform.localScale.y));
		Assert.All(planes, p => Assert.Equal(181.4f, p.transform.localEulerAngles.z, 0));
	}

	[Theory]
	[InlineData(-1f, 0f, 180f)]
	[InlineData(1f, 0.2f, 0f)]
	[InlineData(1f, -0.2f, 0f)]
	public void WarningTurnsUpsideDownWithTheDevice(float x, float y, float expectedZ)
	{
		World.Fresh();
		// The tilt is set before activation, so the warning sees it from its first frame.
		Input.SetAcceleration(new Vector3(x, y, 0f));
		GameObject w = new GameObject("Warning");
		w.SetActive(false);
		WarningTexture warning = w.AddComponent<WarningTexture>();
		// Empty arrays of four textures are enough for the warning to step through its sequences
		// without real images.
		warning.imagesequenceIpad = new Texture2D[4];
		warning.imagesequenceIphone = new Texture2D[4];
		w.SetActive(true);
		Engine.RunSeconds(3f);
		// The expected value is checked to one decimal place. With x = -1 the warning turns upside
		// down; with x = 1 it stays at 0 whether y leans up or down by 0.2.
		Assert.Equal(expectedZ, w.transform.eulerAngles.z, 1);
	}

	/// <summary>
	/// The helper builds a one-unit quad tile. The vertex order is bottom-left, bottom-right,
	/// top-right, top-left, and the two triangles wind 0-2-1 and 0-3-2. With solid set it gets a
	/// BoxCollider, and only tiles tagged Wall by default take part in merging.
	/// </summary>
	static GameObject Tile(string name, Transform parent, Vector3 localPos, Vector3 scale, bool solid, string tag = "Wall")
	{
		GameObject t = World.Make(name, tag, typeof(MeshFilter), typeof(MeshRenderer));
		if (solid) t.AddComponent<BoxCollider>();
		t.transform.parent = parent;
		t.transform.localPosition = localPos;
		t.transform.localScale = scale;
		Mesh quad = new Mesh();
		quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
		quad.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		t.GetComponent<MeshFilter>().sharedMesh = quad;
		return t;
	}

	[Theory]
	[InlineData(0f, 1f)]
	// A turned and scaled grid: the merged walls stay where the walls were.
	[InlineData(90f, 2f)]
	public void GridManagerMergesTheWallsIntoCombinedTilesAndRemovesItself(float turn, float scale)
	{
		World.Fresh();
		GameObject grid = new GameObject("Grid");
		grid.SetActive(false);
		grid.transform.position = new Vector3(2f, 1f, 0f);
		grid.transform.rotation = Quaternion.Euler(0f, 0f, turn);
		grid.transform.localScale = Vector3.one * scale;
		GameObject container = World.Make("Container");
		container.transform.parent = grid.transform;
		container.transform.localPosition = Vector3.zero;
		GameObject plain = Tile("Plain", container.transform, new Vector3(0f, 0f, 0f), Vector3.one, false);
		// The negative x scale mirrors this tile. That is why its triangles must come back
		// reversed in the merged mesh.
		GameObject solid = Tile("Solid", grid.transform, new Vector3(3f, 0f, 0f), new Vector3(-1f, 1f, 1f), true);
		// This tile is Untagged, so it must be left out of the merge.
		GameObject deco = Tile("Deco", grid.transform, new Vector3(0f, 4f, 0f), Vector3.one, false, "Untagged");
		// The corners are taken before the grid activates, so they reflect where the walls stood
		// before any merging.
		Vector3 plainCorner = plain.transform.TransformPoint(new Vector3(-0.5f, -0.5f, 0f));
		Vector3 solidCorner = solid.transform.TransformPoint(new Vector3(-0.5f, -0.5f, 0f));
		grid.AddComponent<GridManager>();
		grid.SetActive(true);
		// A single frame is enough for the merge to run and for the GridManager to remove itself.
		Engine.RunFrames(1);

		Assert.Null(grid.GetComponent<GridManager>());
		Assert.Equal(1, PlayerPrefs.GetInt("CombinedTiles", 0));
		Transform combined = grid.transform.Find("CombinedTiles");
		Assert.Equal("CombinedTiles", combined.tag);
		Mesh mesh = combined.GetComponent<MeshFilter>().mesh;
		Vector3[] world = mesh.vertices.Select(v => combined.TransformPoint(v)).ToArray();
		// Eight vertices means only the two Wall tiles were merged, four vertices each. The plain
		// tile comes first at index 0 and the solid one at index 4.
		Assert.Equal(8, world.Length);
		Assert.True(Vector3.Distance(plainCorner, world[0]) < 1e-4f);
		Assert.True(Vector3.Distance(solidCorner, world[4]) < 1e-4f);
		// The mirrored tile's triangles are reversed so it is not inside out.
		Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 6, 7, 4, 5, 6, 4 }, mesh.triangles);

		// A wall with a collider keeps its object but not its look; one without goes with its parent.
		Assert.True(container == null);
		Assert.True(solid.GetComponent<BoxCollider>() != null);
		Assert.True(solid.GetComponent<MeshRenderer>() == null);
		Assert.True(deco.GetComponent<MeshRenderer>() != null);
	}
}
