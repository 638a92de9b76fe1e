using UnityEngine;

/// <summary>
/// Mouse-driven alternative to device tilt: turns the camera and sets gravity from the pointer's
/// offset around its start position.
/// </summary>
public class CameraTiltController : MonoBehaviour 
{
	[SerializeField]
	private TiltType tiltType;
	
	public TiltType TiltType
	{
         get {return tiltType;}
         set {tiltType = value;}
     }
	
	private Vector3 initialPosition;
	
	[SerializeField]
	private float dragRotationSpeed = 10f;
	
	[SerializeField]
	private Camera mainCamera;
	
	protected Vector3 lastMousePosition = Vector3.zero;
	protected Vector3 mouseDT = Vector3.zero;
	
	protected bool mouseDown;
	
	
	protected Player player;
	
	protected bool firstPressed = false;
	
	public void Awake()
	{
	
		// Mobile platforms always force device tilt, whatever the serialized value.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			tiltType = global::TiltType.IOSAndroid;
		}
	
		if(TiltType == global::TiltType.IOSAndroid)
		{
			// Removes the whole control rig on device tilt; the return skips the rest of Awake
			// because Destroy takes effect only at frame end.
			Destroy(transform.parent.gameObject);
			return;
		}
	}
	
	public void Start()
	{
		initialPosition = transform.localPosition;
		
		// Offsets the pointer 2 units down so the first FixedUpdate produces gravity pointing
		// down, angle 0.
		transform.Translate(0f, -2f, 0f);
	}
	
	public  void FixedUpdate()
	{
		if(player == null)
		{
			player = GameObject.FindObjectOfType(typeof(Player)) as Player;
		}
		
		// Read in FixedUpdate, so the delta spans the physics step rather than the render frame.
		mouseDT = Input.mousePosition - lastMousePosition; //Accumulate the frame movement of the mouse in the non-rotated plane
		lastMousePosition = Input.mousePosition;
		
		switch (tiltType) 
		{
		case global::TiltType.DragLeftRight:
			renderer.enabled = false;
			transform.parent.renderer.enabled = false;
			
		    // Dragging is allowed while the player is controllable, or stunned while not
		    // controllable.
		    if (Input.GetMouseButton(0) && player != null && (player.CanBeControlled || !player.CanBeControlled && player.IsStunned)) // We dont actually accumulate delta position IF this pass doesn´t have a mouse button down, so we reset the AMOUNT of movement of the rotation off the camera
			{
				if(!firstPressed)
				{
					firstPressed = true;
					// Drops the jump from the last recorded mouse position on the first pressed
					// step so the camera does not snap.
					mouseDT = Vector3.zero;
				}
				
				mainCamera.transform.Rotate(Time.deltaTime * dragRotationSpeed * Vector3.forward * mouseDT.x); // Rotate the camera by the AMOUNT of mouse movement in the X Axis
				// Unit vector at the camera's z angle: 0° gives (0, -1), 90° gives (1, 0), so the
				// pointer sits below the centre when unrotated.
				Vector3 pointerDirection = new Vector3(Mathf.Sin(mainCamera.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), -Mathf.Cos(mainCamera.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), 0); // Create a direction vector based on the current rotation of the camera
				transform.localPosition = (initialPosition) + pointerDirection;//Move the pointer, so that the FQ moves according to the rotation
				
			}
			else
			{
				firstPressed = false;
			}
			
			break;
		case global::TiltType.Sphere:
			renderer.enabled = true;
			transform.parent.renderer.enabled = true;
			
			if(mouseDown)
			{
				Vector3 mousePos = transform.parent.InverseTransformPoint(mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y , transform.position.z - mainCamera.transform.position.z)));
				
				// Keeps the pointer within one unit of the start; beyond that it sits on the unit
				// circle in the mouse's direction.
				if((mousePos - initialPosition).magnitude > 1)
				{
					Vector3 normMove=(mousePos - initialPosition).normalized;
					transform.localPosition=initialPosition+normMove;
					transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, mousePos.z);
					// Snap to target
				} 
				else 
				{         
					mousePos.z = transform.localPosition.z; // Restore Z
					transform.localPosition = mousePos; // Snap to target
				}
			}
		break;
		}
		
		// PROCESS GRAVITY		
		    // Compute trouble pointer distance
		if(Input.GetMouseButton(0))
		{
			lastMousePosition = Input.mousePosition;
		}
		
    
	    Vector2 pointerOffset = new Vector2(transform.localPosition.x - initialPosition.x, transform.localPosition.y - initialPosition.y); // Apply a very similar transform to the one used in the update phase of the FQ to assure the same alignment of angles
	
	    // Compute angle
	    float angle = Mathf.Atan2(pointerOffset.x, -pointerOffset.y) * Mathf.Rad2Deg; // When we receive the input of the controller, translate that into an angle
	   
	    // Apply rotation
	    mainCamera.transform.localRotation = Quaternion.Lerp(mainCamera.transform.localRotation,  Quaternion.Euler(0, 0, angle), Time.deltaTime * 9.5f);
	    
		// Clamps to unit length so gravity stays at most 9.81; it scales down when the pointer is
		// closer than one unit.
		if(pointerOffset.sqrMagnitude > 1)
		pointerOffset.Normalize();
		Physics.gravity = Vector3.Lerp(Physics.gravity, (Vector3)(pointerOffset * 9.81f), 0.95f);
    }
	
	public void OnMouseUp()
	{
		mouseDown = false;
	}
	
	
	public void OnMouseDown()
	{
		mouseDown = true;
	}
	
	/**** Resets the position of the pointer back to the initial position and rotation ***/
	public void ResetCamera()
	{
		lastMousePosition = Vector3.zero;
        mainCamera.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
		
		Vector3 pointerDirection = new Vector3(Mathf.Sin(mainCamera.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), -Mathf.Cos(mainCamera.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), 0); // Create a direction vector based on the current rotation of the camera
		transform.localPosition = (initialPosition) + pointerDirection;//Move the pointer, so that the FQ moves according to the rotation
		
	    Vector2 pointerOffset = new Vector2(transform.localPosition.x - initialPosition.x, transform.localPosition.y - initialPosition.y); // Apply a very similar transform to the one used in the update phase of the FQ to assure the same alignment of angles
	
	    // Compute angle
	    float angle = Mathf.Atan2(pointerOffset.x, -pointerOffset.y) * Mathf.Rad2Deg; // When we receive the input of the controller, translate that into an angle
	   
	    // Apply rotation
	    mainCamera.transform.localRotation = Quaternion.Lerp(mainCamera.transform.localRotation,  Quaternion.Euler(0, 0, angle), Time.deltaTime * 9.5f);
		if(pointerOffset.sqrMagnitude > 1)
		pointerOffset.Normalize();
		Physics.gravity = Vector3.Lerp(Physics.gravity, (Vector3)(pointerOffset * 9.81f), 0.95f);
	}
}
