/*
 * A component whose only method, OnEnterWater, has an empty body.
 */
using UnityEngine;

public class MiningCart : MonoBehaviour {
	
	void OnEnterWater(){
	}
}
