using UnityEngine;

/// <summary>
/// Shows the car's speed in km/h, from how far it moved over the last frame.
/// </summary>
public class VehicleGUI : MonoBehaviour
{
	private Vector3 lastPosition;
	private float speed;

	private void Start()
	{
		lastPosition = transform.position;
	}

	private void Update()
	{
		speed = (transform.position - lastPosition).magnitude / Time.deltaTime * 3.6f;
		lastPosition = transform.position;
	}

	private void OnGUI()
	{
		GUI.Label(new Rect(10, 10, 200, 30), speed.ToString("0") + " km/h");
	}
}
