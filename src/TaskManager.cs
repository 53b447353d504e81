/*
 * Keeps the most recently woken instance in Instance, used to run coroutines.
 */
using UnityEngine;

public class TaskManager:MonoBehaviour {
	public static TaskManager Instance { get; private set; }

	void Awake(){
		Instance = this;
	}
}
