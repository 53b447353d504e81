/*
 * Component holding one transform reference named gunSight.
 */
using UnityEngine;

public class Treasure:MonoBehaviour {
	public Transform gunSight;
}
