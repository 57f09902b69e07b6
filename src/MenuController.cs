/*
 * Runs a vehicle-selection menu. Each frame it reads one new touch on Android or iPhone, or a left
 * mouse click on any other platform, and casts a ray from the camera. When the hit collider is
 * named after one of the four vehicles, only that vehicle's Rotate component runs, and the other
 * three snap back to the rotations captured in Awake. The choice is stored in the static
 * objectIndex, which keeps its value through the scene load in StartGame, so the gameplay scene
 * can read it to pick the car to spawn.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	/// <summary>
	/// Static, so the value survives Application.LoadLevel. It holds 1 to 4 and is read by
	/// UIController.CreateCar.
	/// </summary>
	static public int objectIndex = 1;
	
	Ray touchRay;
	RaycastHit touchHit;
	Camera inputCamera;

	[SerializeField] private Transform vehicle1;
	[SerializeField] private Transform vehicle2;
	[SerializeField] private Transform vehicle3;
	[SerializeField] private Transform vehicle4;
	[SerializeField] private Transform PanelControl;
	
	/// <summary>
	/// Captured once in Awake. A vehicle that loses the selection is reset to its captured
	/// rotation, so it faces the way it did when the menu opened.
	/// </summary>
	Quaternion StartRotation1;
	Quaternion StartRotation2;	
	Quaternion StartRotation3;
	Quaternion StartRotation4;

    private float scaleX;
    private float scaleY;

    private void Awake()
	{
        // The two axes are scaled separately against a 480x320 layout. A 960x640 screen gives 2
        // and 2, while 1280x720 gives about 2.667 and 2.25, so the panel stretches to the screen's
        // aspect ratio.
        scaleX = Screen.width / 480f;
        scaleY = Screen.height / 320f;
        PanelControl.transform.localScale = new Vector3( PanelControl.transform.localScale.x * scaleX, PanelControl.transform.localScale.y * scaleY, PanelControl.transform.localScale.z ); 
				
		// The static keeps its value from any earlier visit to the menu, so it is reset here.
		// Vehicle 1 becomes the default choice, matching the Rotate states set just below.
		objectIndex = 1;
		StartRotation1 = vehicle1.rotation;
		StartRotation2 = vehicle2.rotation;
		StartRotation3 = vehicle3.rotation;
		StartRotation4 = vehicle4.rotation;
		vehicle1.GetComponent<Rotate>().enabled = true;
		vehicle2.GetComponent<Rotate>().enabled = false;
		vehicle3.GetComponent<Rotate>().enabled = false;						
		vehicle4.GetComponent<Rotate>().enabled = false;
		// The touch path casts through inputCamera, and here it falls back to the main camera. The
		// mouse path uses Camera.main directly.
		if (!inputCamera) 
		{
			inputCamera = Camera.main;
		}
	}

    private void Start()
    {
        MasterCenter_IOS.Instance.HideBanner();
    }

    private void Update ()
	{
		UpdateTouchInput();
	}
	
	/// <summary>
	/// Replaces the panel's label text and hides its button, then loads the gameplay scene by name.
	/// objectIndex carries the current selection into that scene.
	/// </summary>
	public void StartGame()
    {
        PanelControl.FindChild("Label").GetComponent<UILabel>().text = "Loading ....";
        PanelControl.FindChild("Button").gameObject.SetActive(false);
		Application.LoadLevel("Gameplay");
	}

	private void UpdateTouchInput()
	{
		// Only Android and iPhone players read touches. Every other platform, including the
		// editor, uses the left mouse button.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// A touch counts only when exactly one finger is down and it is in its Began phase.
			// Multi-finger gestures and held or moving fingers select nothing.
			if (Input.touchCount == 1)
			{
				Touch touch = Input.touches[0];
				if (touch.phase == TouchPhase.Began)
				{
					touchRay = inputCamera.ScreenPointToRay(touch.position);
					// Selection depends on the collider's GameObject name. A hit on any collider
					// without one of the four names leaves the current choice and rotations
					// unchanged.
					if (Physics.Raycast(touchRay, out touchHit))
					{
						switch (touchHit.collider.name)
						{
							case "Vehicle-1" :
								// Each case enables Rotate on the chosen vehicle and disables it
								// on the other three, restoring their start rotations. The chosen
								// vehicle keeps its current rotation, so reselecting it does not
								// reset it.
								vehicle1.GetComponent<Rotate>().enabled = true;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 1;
								break;
							case "Vehicle-2" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = true;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 2;
								break;
							case "Vehicle-3" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = true;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 3;
								break;
							case "Vehicle-4" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = true;
								objectIndex = 4;
								break;	
						}											
					}					
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The same switch as the touch branch, driven by the mouse position.
				touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(touchRay, out touchHit))
				{
					switch (touchHit.collider.name)
					{
						case "Vehicle-1" :
								vehicle1.GetComponent<Rotate>().enabled = true;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 1;
								break;
							case "Vehicle-2" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = true;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 2;
								break;
							case "Vehicle-3" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = true;
								vehicle4.GetComponent<Rotate>().enabled = false;
								vehicle4.rotation = StartRotation4;
								objectIndex = 3;
								break;
							case "Vehicle-4" :
								vehicle1.GetComponent<Rotate>().enabled = false;
								vehicle1.rotation = StartRotation1;
								vehicle2.GetComponent<Rotate>().enabled = false;
								vehicle2.rotation = StartRotation2;
								vehicle3.GetComponent<Rotate>().enabled = false;
								vehicle3.rotation = StartRotation3;
								vehicle4.GetComponent<Rotate>().enabled = true;
								objectIndex = 4;
								break;	
					}
				}
			}
		}
	}
}
