/*
 * Reskins the menu scene for a LevelDecoType. SwitchBackgroundTo starts a coroutine that waits,
 * then sets bgk1's shader and texture, retextures every Grass-tagged object, switches doors and
 * buttons, and finally asks the LevelPacksGenerator to switch tile textures. Elite reuses the dark
 * background and mantle grass under a grey shader and switches doors and buttons to their elite
 * textures; every other type sets normal textures.
 */
using UnityEngine;
using System.Collections;

public class MainMenuBGK : MonoBehaviour {
	[SerializeField] GameObject bgk1;
	[SerializeField] Texture2D mineBGK;
	[SerializeField] Texture2D edenBGK;
	[SerializeField] Texture2D caveBGK;
	[SerializeField] Texture2D psychoBGK;
	[SerializeField] Texture2D darkBGK;
	[SerializeField] Texture2D centerBGK;
	[SerializeField] Texture2D mantleBGK;
	[SerializeField] Texture2D mineGrass;
	[SerializeField] Texture2D edenGrass;
	[SerializeField] Texture2D caveGrass;
	[SerializeField] Texture2D psychoGrass;
	[SerializeField] Texture2D darkGrass;
	[SerializeField] Texture2D centerGrass;
	[SerializeField] Texture2D mantleGrass;
	
	public void SwitchBackgroundTo (LevelDecoType type, float wait) {
		// Each call starts its own coroutine, so overlapping calls all apply, and the one
		// finishing last determines the final look.
		StartCoroutine(ChangeBGK(wait, type));
	}
	
	IEnumerator ChangeBGK (float wait, LevelDecoType type) {
		
		// The generator is looked up before the wait, so one created during the wait is not seen.
		LevelPacksGenerator packGen = (LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator));
		yield return new WaitForSeconds(wait);
		
		// The shader is reset first so that leaving Elite restores it; only the Elite case
		// overrides it.
		bgk1.renderer.material.shader = Shader.Find("Mobile/Diffuse");
		// A type with no case below leaves this null, which clears the background's main texture.
		Texture2D textureToSwitch = null;
		switch (type) {			
			case LevelDecoType.Mine:
				textureToSwitch = mineBGK;
			break;
			
			case LevelDecoType.Eden:
				textureToSwitch = edenBGK;
			break;
			
			case LevelDecoType.Cave:
				textureToSwitch = caveBGK;
			break;
			
			case LevelDecoType.Psycho:
				textureToSwitch = psychoBGK;
			break;
			
			case LevelDecoType.Dark:
				textureToSwitch = darkBGK;
			break;
			
			case LevelDecoType.Center:
				textureToSwitch = centerBGK;
			break;
			
			case LevelDecoType.Mantle:
				textureToSwitch = mantleBGK;
			break;
			
			case LevelDecoType.Elite:
				textureToSwitch = darkBGK;
				bgk1.renderer.material.shader = Shader.Find("RGB -> Grey Texture");
			break;
		}
		bgk1.renderer.material.mainTexture = textureToSwitch;
		
		SwitchGrass(type);
		packGen.SwitchTilesTextureTo(type);
	}

	void SwitchGrass (LevelDecoType type) {
		foreach (GameObject grass in GameObject.FindGameObjectsWithTag("Grass")) {
			// Each grass object gets the same shader reset before its type-specific texture is
			// applied.
			grass.GetComponentInChildren<SkinnedMeshRenderer>().material.shader =  Shader.Find("Mobile/Transparent/Vertex Color");
			switch (type) {
				case LevelDecoType.Mine:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mineGrass;
				break;
				
				case LevelDecoType.Eden:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = edenGrass;
				break;
				
				case LevelDecoType.Cave:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = caveGrass;
				break;
				
				case LevelDecoType.Psycho:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = psychoGrass;
				break;
				
				case LevelDecoType.Dark:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = darkGrass;
				break;
				
				case LevelDecoType.Center:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = centerGrass;
				break;
				
				case LevelDecoType.Mantle:
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mantleGrass;
				break;
				
				case LevelDecoType.Elite:
					// Elite grass is the mantle texture under the grey shader, with _GrayColor set
					// to black.
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mantleGrass;
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.shader = Shader.Find("RGB -> Grey Texture");
					grass.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("_GrayColor", Color.black);
				break;
			}
		}
		
		// Doors of both kinds and all buttons toggle elite or normal textures according to whether
		// the type is Elite.
		foreach (DoorEntrance door in (DoorEntrance[]) FindObjectsOfType(typeof(DoorEntrance))) {
			if (type == LevelDecoType.Elite) {
				door.SwitchTextureToElite();
			}
			else {
				door.SwitchTextureToNormal();
			}
		}
		foreach (DoorExit door in (DoorExit[]) FindObjectsOfType(typeof(DoorExit))) {
			if (type == LevelDecoType.Elite) {
				door.SwitchTextureToElite();
			}
			else {
				door.SwitchTextureToNormal();
			}
		}
		foreach (GameButton button in (GameButton[]) FindObjectsOfType(typeof(GameButton))) {
			if (type == LevelDecoType.Elite) {
				button.SwitchTextureToElite();
			}
			else {
				button.SwitchTextureToNormal();
			}
		}
	}
}
