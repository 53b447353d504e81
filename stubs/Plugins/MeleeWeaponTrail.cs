// Stand-in for the MeleeWeaponTrail plug-in: keeps its settings, draws nothing.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour {
	public bool Emit = true;
	public float emitTime;
	public Transform root;
}
