using UnityEngine;

/// <summary>
/// Spins its object about y while enabled. The menu enables it on the chosen vehicle only.
/// </summary>
public class Rotate : MonoBehaviour
{
	[SerializeField] private float speed = 45f;

	private void Update()
	{
		transform.Rotate(0, speed * Time.deltaTime, 0);
	}
}
