using UnityEngine;

internal class ParallaxScrollRotation : MonoBehaviour
{
	[SerializeField] private GameObject[] planes;
	[SerializeField] private GameObject foregroundPlane;
	
	private Camera myCamera;
	private float previousZAngle;
	
	Vector3 acc = Vector3.zero; 

	
	public void Start()
	{
		myCamera = (Camera)FindObjectOfType(typeof(Camera)); 
		
		if (foregroundPlane != null)
		{
			foregroundPlane.transform.RotateAroundLocal(Vector3.forward, Random.Range(0f,360f));
		}
		
	}

	public void LateUpdate()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			//Sadly x is y and y is x. Accelerometer asumptions: looking at a portrait device....
			//x - points to the right [L]
			//y - points upwards in portrait [W]
			//z - comming out of the screen at you

			acc = Vector3.Lerp(acc, Input.acceleration, Time.deltaTime);

			//In Portrait coordenates are sweeted so the maths are a bit tricky so I added 90 degrees to make it work :) 
			float zAngle = Mathf.Atan2(acc.y,acc.x) * Mathf.Rad2Deg * 0.5f - 90;

			
			foreach (GameObject go in planes)
			{
				// A jump over 170 degrees between frames means atan2 wrapped around; flipping x
				// and y scale mirrors the plane so it does not visibly spin.
				if (Mathf.Abs(zAngle - previousZAngle) > 170)
				{
					go.transform.localScale = new Vector3(go.transform.localScale.x * -1, go.transform.localScale.y * -1, 1);
				}
				
				go.transform.localRotation = Quaternion.Euler(new Vector3(0,0, zAngle));
				
					
			}
			previousZAngle = zAngle;
		}
		else
		{
			Vector3 cameraAngles = myCamera.transform.rotation.eulerAngles;
			
			// Halved like the tilt path, so the planes turn half as far as the camera.
			cameraAngles *= 0.5f;
		
			foreach (GameObject go in planes)
			{
				if (Mathf.Abs(cameraAngles.z - previousZAngle) > 170)
				{
					go.transform.localScale = new Vector3(go.transform.localScale.x * -1, go.transform.localScale.y * -1, 1);
				}
				
				go.transform.localRotation = Quaternion.Euler(new Vector3(0,0,cameraAngles.z));
			}
			previousZAngle = cameraAngles.z;
		}
	}
}
