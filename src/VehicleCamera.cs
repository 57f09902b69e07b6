using UnityEngine;

/// <summary>
/// Follows the target from one of its three view points. Each new press (isChangeView turning
/// true) moves on to the next view, the third back to the first.
/// </summary>
public class VehicleCamera : MonoBehaviour
{
	public Transform target;
	public Transform[] cameraSwitchView = new Transform[3];
	public bool isChangeView;

	private int view;
	private bool wasChangeView;

	public void OnStart()
	{
		view = 0;
		FollowView();
	}

	private void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		if (isChangeView && !wasChangeView)
		{
			view = (view + 1) % cameraSwitchView.Length;
		}
		wasChangeView = isChangeView;
		FollowView();
	}

	private void FollowView()
	{
		transform.position = cameraSwitchView[view].position;
		transform.rotation = cameraSwitchView[view].rotation;
	}
}
