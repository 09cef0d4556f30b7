/*
 * Spins its object every frame about one local axis at Speed degrees per second. It uses scaled
 * frame time, or unscaled real time so it keeps turning while timeScale is zero.
 */
using UnityEngine;
public class RotateTransform : MonoBehaviour 
{
	public float Speed = 50;
	
	public bool useRealTime;
	float currentTime;
	float _deltaTime;
	
	public enum RotationAxis
	{
		X,
		Y,
		Z
	}
	
	public enum RotationDirection
	{
		Left,
		Right
	}
	
	public RotationAxis axis;
	
	Vector3 rotationVector;
	
	public RotationDirection direction;

	// Use this for initialization
	void Start () 
	{
		currentTime = Time.realtimeSinceStartup;
		if (axis == RotationAxis.X)
		{
			rotationVector = new Vector3(1,0,0);
		}
		else if (axis == RotationAxis.Y)
		{
			rotationVector = new Vector3(0,1,0);
		}
		else if (axis == RotationAxis.Z)
		{
			rotationVector = new Vector3(0,0,1);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(useRealTime) {
			// Real time is measured from the previous frame, starting from the time stored in
			// Start.
			_deltaTime = Time.realtimeSinceStartup - currentTime;
			currentTime = Time.realtimeSinceStartup;
		} else {
			_deltaTime = Time.deltaTime;
		}
		// Left gives a positive angle and Right a negative one.
		gameObject.transform.Rotate(rotationVector * _deltaTime * Speed * (direction == RotationDirection.Left ? 1 : -1));
	}
}
