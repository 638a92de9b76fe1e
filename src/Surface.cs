/*
 * Holds a SurfaceType and a DontKillOnFall flag, both set in the inspector and exposed as
 * read-write properties for other code to query.
 */
using System;
using UnityEngine;

public class Surface : MonoBehaviour {

	#region Fields

	[SerializeField]
	private bool dontKillOnFall = false;
	[SerializeField]
	private SurfaceType type;

	#endregion

	#region Properties

	public bool DontKillOnFall {
		get {
			return dontKillOnFall;
		}
		set {
			dontKillOnFall = value;
		}
	}

	public SurfaceType Type {
		get {
			return type;
		}
		set {
			type = value;
		}
	}

	#endregion

}
