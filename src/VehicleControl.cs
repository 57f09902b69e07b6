using UnityEngine;

/// <summary>
/// Drives the car along its forward at accel times its top speed. Before each step a ray is cast
/// the way it travels: a hit is a crash, the car stays and the round ends. playerScore counts the
/// whole units driven forward; backing up scores nothing.
/// </summary>
public class VehicleControl : MonoBehaviour
{
	public float accel;
	public int playerScore;
	public UIController gameController;

	[SerializeField] private float topSpeed = 10f;
	[SerializeField] private float length = 4f;

	private float drivenForward;

	private void FixedUpdate()
	{
		float step = accel * topSpeed * Time.deltaTime;
		if (step == 0)
		{
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position, transform.forward * (step > 0 ? 1 : -1)), out hit, Mathf.Abs(step) + length / 2))
		{
			gameController.GameOver();
			return;
		}
		transform.position += transform.forward * step;
		if (step > 0)
		{
			drivenForward += step;
			playerScore = (int)drivenForward;
		}
	}
}
