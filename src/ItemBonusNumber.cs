/*
 * Animates a horizontal sprite strip of maxIndex frames by stepping the texture offset one frame
 * every |speed| seconds, moving backward when speed is negative. It uses the second material if
 * there is one. After maxIndex steps the object destroys itself unless loop restarts the count;
 * with maxIndex 8, each frame is 0.125 wide and the offset wraps within 0 to 1.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Item bonus number.
/// </summary>
public class ItemBonusNumber : MonoBehaviour
{
    #region Fields

    private Vector2 scale = Vector3.zero;
	private int currentIndex;
	
	public bool loop;
	public int maxIndex = 8;
	public float speed = 0.01f;

    #endregion

    // Use this for initialization
    public IEnumerator Start()
	{
		float offset = 1.0f/maxIndex;
		scale = new Vector2(offset,1);
		
		while (currentIndex < maxIndex)
		{
			yield return new WaitForSeconds(Mathf.Abs(speed));
			
			if (renderer.materials.Length > 1)
			{
				renderer.materials[1].mainTextureOffset = new Vector2(Mathf.Repeat(renderer.materials[1].mainTextureOffset.x + offset*Mathf.Sign(speed), 1f), 0);
				renderer.materials[1].mainTextureScale = scale;
			}
			else
			{
				renderer.material.mainTextureOffset = new Vector2(Mathf.Repeat(renderer.material.mainTextureOffset.x + offset*Mathf.Sign(speed), 1f), 0);
				renderer.material.mainTextureScale = scale;
			}

			currentIndex++;

			if (currentIndex == maxIndex && loop)
			{
				currentIndex = 0;
			}
		}
		Destroy(gameObject);
	}
}
