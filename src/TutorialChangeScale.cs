/*
 * Defines a component whose empty Start and Update leave the scene unchanged.
 */
using UnityEngine;

public class TutorialChangeScale : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
