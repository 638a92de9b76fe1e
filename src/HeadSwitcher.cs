/*
 * Toggles the head: with a Player in the scene it asks Player to switch; otherwise it flips the
 * head type saved under CurrentHeadType.
 */
using UnityEngine;

public class HeadSwitcher : MonoBehaviour
{
    public void SwitchHead()
    {
        Player player = (Player)FindObjectOfType (typeof(Player));
        if (player != null)
        {
            player.SwitchHead();
        }else{
            //Just for the shop
            HeadType currentHead = (HeadType) System.Enum.Parse (typeof(HeadType), PlayerPrefs.GetString ("CurrentHeadType", HeadType.Nothing.ToString ()));
            // Only Nothing and Pumpkin alternate; any other saved type is written back unchanged.
            switch (currentHead) {
            case HeadType.Nothing:
                currentHead = HeadType.Pumpkin;
                break;
            case HeadType.Pumpkin:
                currentHead = HeadType.Nothing;
                break;
            default:
                break;
            }
            PlayerPrefs.SetString("CurrentHeadType", currentHead.ToString());
        }
    }
}
