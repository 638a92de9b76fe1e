/*
 * Empty component with no members that adds no behaviour.
 */
using UnityEngine;

public class iAdsManager : MonoBehaviour
{
}
