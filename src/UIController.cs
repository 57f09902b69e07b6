/*
 * Runs the gameplay scene's round flow and on-screen controls. OnStart shows the start menu and
 * starts CreateCar, which spawns the car chosen in the menu and links it to the follow camera and
 * to this controller through VehicleControl.gameController. OnPlayClick reveals the driving
 * buttons, and their press and release handlers set flags that FixedUpdate turns into
 * carCtrl.accel. The gameOver flag stops input handling and the score display, and lets GameOver
 * run only once per round. Replay calls OnStart again; the sound toggle and high score persist
 * through PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class UIController : MonoBehaviour {
	
	public VehicleControl carCtrl;
	public VehicleCamera cameraCtrl;
	private float GameTime = 90f;

    [SerializeField] private GameObject CarObject;
	[SerializeField] private GameObject vehicle1Prefab;
	[SerializeField] private GameObject vehicle2Prefab;
	[SerializeField] private GameObject vehicle3Prefab;
	[SerializeField] private GameObject vehicle4Prefab;
	[SerializeField] private GameObject startPos;
		
	[SerializeField] private GameObject panelMoveForward;
	[SerializeField] private GameObject panelMoveBackward;

	[SerializeField] private GameObject panelStartMenu;
	[SerializeField] private GameObject panelGameOver;	
    [SerializeField] private GameObject panelPauseGame;

    [SerializeField]
    private GameObject pauseLabel;

    [SerializeField]
    private GameObject soundButton;

    [SerializeField]
    private Texture soundOn;
    [SerializeField]
    private Texture soundOff;

    [SerializeField]
    private GameObject ScoreLabel;
    [SerializeField]
    private GameObject HighScoreLabel;
	
	private float timeCount;
    public bool gameOver;    
    /// <summary>
    /// Set by the press and release handlers and read by FixedUpdate. Because each press handler
    /// refuses while the other direction is held, these handlers never make both true at once.
    /// </summary>
    private bool isUpClicked = false;
	private bool isDownClicked = false;
	private bool gameStarted = false;
	public bool isGamePause = false;

    private bool isSoundOn = false;

    private int playerHighScore;	
	private float shiftDelay;	

    private float scaleX;
    private float scaleY;

    /// <summary>
    /// Text style for the score drawn in OnGUI; Start sets it to 28-point bold red.
    /// </summary>
    private GUIStyle style = new GUIStyle();

    // Use this for initialization
    void Start()
	{
		isGamePause = false;
        style.fontSize = 28;
        style.fontStyle = FontStyle.Bold;
		style.normal.textColor = Color.red;
		timeCount = GameTime;
		gameOver = false;
        // Scaling runs before OnStart, since OnStart toggles the same panels.
        SetControlsScale();
		
		OnStart();

        // The volume is stored as a string. A missing or unparsable value falls back to 1.
        // isSoundOn is true only for exactly 1, and OnSoundButtonClick only ever writes 1 or 0.
        if (soundButton != null)
        {
            float volume;
            if (!float.TryParse(PlayerPrefs.GetString("SuperCarRally"), out volume))
            {
                volume = 1;
            }
            AudioListener.volume = volume;
            isSoundOn = (volume == 1);
            soundButton.GetComponent<UITexture>().mainTexture = isSoundOn ? soundOn : soundOff;
        }
	}

    // Update is called once per frame
    void Update()
	{
	}

	/// <summary>
	/// Called from Start and from Replay. It resets the round flags, shows only the start menu and
	/// spawns a fresh car. isGamePause is not reset here, so the pause label follows whatever pause
	/// state remains.
	/// </summary>
	public void OnStart()
	{
        MasterCenter_IOS.Instance.HideBanner();
		timeCount = GameTime;
        gameOver = false;
        gameStarted = false;
		panelStartMenu.SetActive(true);
        panelGameOver.SetActive(false);
		panelMoveForward.SetActive(false);
		panelMoveBackward.SetActive(false);
        panelPauseGame.SetActive(false);
        pauseLabel.SetActive(isGamePause);
		StartCoroutine (CreateCar());		
	}

    public void OnSoundButtonClick()
    {
        // Flips between full and zero volume, updates the button icon, and saves the value under
        // the same key Start reads.
        isSoundOn = !isSoundOn;
        AudioListener.volume = (isSoundOn ? 1 : 0);
        soundButton.GetComponent<UITexture>().mainTexture = isSoundOn ? soundOn : soundOff;
        PlayerPrefs.SetString("SuperCarRally", AudioListener.volume.ToString());
    }

    public void ShowMoreGames()
    {
        MasterCenter_IOS.Instance.ShowMoreGames();
    }

	/// <summary>
	/// Removes any object named Player and the previous CarObject, then spawns the prefab for
	/// MenuController.objectIndex at startPos. Index 1 to 3 maps directly, and any other value
	/// falls to vehicle 4. The prefab needs a VehicleControl and children named View-1 to View-3
	/// for the camera wiring.
	/// </summary>
	IEnumerator CreateCar()
	{
        GameObject player = GameObject.Find("Player");
        if (player != null)
            Destroy(player);
        if (CarObject != null)
			Destroy (CarObject);
				
		// Destroy takes effect only at the end of the frame. The half-second wait lets the old car
		// go before the new one appears at the same start position.
		yield return new WaitForSeconds (.5f);
		
		GameObject CarPrefab = vehicle1Prefab;		
		switch (MenuController.objectIndex)
		{
			case 1 :
				CarPrefab = vehicle1Prefab;
				break;
			case 2 :
				CarPrefab = vehicle2Prefab;
				break;
			case 3 :
				CarPrefab = vehicle3Prefab;
				break;
			default :
				CarPrefab = vehicle4Prefab;
				break;
		}	
							
		CarObject = Instantiate(CarPrefab, startPos.transform.position, Quaternion.Euler(startPos.transform.eulerAngles)) as GameObject;
		carCtrl = CarObject.transform.GetComponent<VehicleControl>();
		carCtrl.gameController = this;
		cameraCtrl.target = CarObject.transform;
		cameraCtrl.cameraSwitchView[0] = CarObject.transform.FindChild("View-1");
		cameraCtrl.cameraSwitchView[1] = CarObject.transform.FindChild("View-2");
		cameraCtrl.cameraSwitchView[2] = CarObject.transform.FindChild("View-3");		
		cameraCtrl.OnStart();
	}
	
	/// <summary>
	/// Traced for each input: up alone gives 1, down alone gives -1, and neither gives 0. If both
	/// flags were set, the second block wins with -1. While gameOver is set or no car exists, accel
	/// is not touched.
	/// </summary>
	void FixedUpdate()
	{
		if (!gameOver && carCtrl) 
		{
			if (isUpClicked) 
			{
				carCtrl.accel = 1f;
			} 
			else if (!isDownClicked) 
			{
				carCtrl.accel = 0f;
			}
	
			if (isDownClicked) 
			{
				carCtrl.accel = -1f;
			} 
			else if (!isUpClicked) 
			{
				carCtrl.accel = 0f;
			}
		}		
	}

    /// <summary>
    /// Uses the geometric mean of the two ratios on both axes, so panels keep their proportions.
    /// For 1280x720 the ratios 2.667 and 2.25 become about 2.449. The result multiplies each
    /// panel's current scale.
    /// </summary>
    private void SetControlsScale()
    {
        scaleX = Screen.width / 480f;
        scaleY = Screen.height / 320f;
        scaleX = Mathf.Sqrt(scaleX * scaleY);
        scaleY = scaleX;
        panelMoveForward.transform.localScale = new Vector3(panelMoveForward.transform.localScale.x * scaleX, panelMoveForward.transform.localScale.y * scaleY, panelMoveForward.transform.localScale.z);
        panelMoveBackward.transform.localScale = new Vector3(panelMoveBackward.transform.localScale.x * scaleX, panelMoveBackward.transform.localScale.y * scaleY, panelMoveBackward.transform.localScale.z);
        panelStartMenu.transform.localScale = new Vector3(panelStartMenu.transform.localScale.x * scaleX, panelStartMenu.transform.localScale.y * scaleY, panelStartMenu.transform.localScale.z);
        panelGameOver.transform.localScale = new Vector3(panelGameOver.transform.localScale.x * scaleX, panelGameOver.transform.localScale.y * scaleY, panelGameOver.transform.localScale.z);
        panelPauseGame.transform.localScale = new Vector3(panelPauseGame.transform.localScale.x * scaleX, panelPauseGame.transform.localScale.y * scaleY, panelPauseGame.transform.localScale.z);

        panelGameOver.SetActive(false);
        panelPauseGame.SetActive(false);
    }

	void OnGUI() 
	{
		if (carCtrl && !gameOver) {
			// Places the score 10 scaled units left of the screen's center. On 960x640 (scale 2)
			// the rect is x 460, y 10, 80 by 60.
			Rect rect = new Rect(Screen.width / 2 - 10 * scaleX, 5 * scaleY, 40 * scaleX, 30 * scaleY);
			GUI.Label (rect, carCtrl.playerScore.ToString(), style);
		}
	}	
	
	/// <summary>
	/// The gameOver guard makes this run once per round. It saves the high score, clears the
	/// camera's target and views, and disables the car's VehicleGUI. It then swaps the driving
	/// controls for the game-over panel.
	/// </summary>
	public void GameOver()
	{
		if(!gameOver)
		{
			MasterCenter_IOS.Instance.ShowBanner();
            MasterCenter_IOS.Instance.ShowAdmobAds();

			SetHighScore();
			isUpClicked = false;
			isDownClicked = false;
			cameraCtrl.cameraSwitchView[0] = null;
			cameraCtrl.cameraSwitchView[1] = null;
			cameraCtrl.cameraSwitchView[2] = null;
			cameraCtrl.target = null;
			gameOver = true;
			carCtrl.transform.GetComponent<VehicleGUI>().enabled = false;			
			panelMoveBackward.SetActive(false);
			panelMoveForward.SetActive(false);
            panelPauseGame.SetActive(false);
			panelGameOver.SetActive(true);
		}
	}

    private void SetHighScore()
    {
        // PlayerPrefs.GetInt returns 0 when no high score is stored yet. With a stored 120, a
        // score of 150 is saved and published, while a score of 100 shows 100 and 120 on the
        // labels.
        GetHighScore();

        if (playerHighScore < carCtrl.playerScore)
        {
            playerHighScore = carCtrl.playerScore;
            PlayerPrefs.SetInt("SuperCarRallyHighScore", playerHighScore);
            MasterCenter_IOS.Instance.Leaderboard_Publish(playerHighScore);
        }

        ScoreLabel.GetComponent<UILabel>().text = "Your Score: " + carCtrl.playerScore;
        HighScoreLabel.GetComponent<UILabel>().text = "Your High Score: " + playerHighScore;
    }

    private void GetHighScore()
    {
        playerHighScore = PlayerPrefs.GetInt("SuperCarRallyHighScore");
    }

    public void OnPauseClick()
    {
        isGamePause = !isGamePause;
        pauseLabel.SetActive(isGamePause);
        // Deactivating the car's GameObject stops its scripts and physics until the next toggle
        // reactivates it. The driving buttons are hidden for as long as the game stays paused.
        carCtrl.transform.gameObject.SetActive(!isGamePause);
        panelMoveBackward.SetActive(!isGamePause);
        panelMoveForward.SetActive(!isGamePause);
    }

	public void OnPlayClick()
	{
		gameStarted = true;		
		panelStartMenu.SetActive(false);
		panelMoveForward.SetActive(true);
		panelMoveBackward.SetActive(true);
        panelPauseGame.SetActive(true);
	}

	public void Replay()
	{
		OnStart();
	}
	
	public void OnRateClick () 
	{
        MasterCenter_IOS.Instance.RateApp();
	}

	public void OnUpPress()
	{
		if(!isDownClicked)
			isUpClicked = true;
	}
		
	public void OnUpRelease()
	{
		isUpClicked = false;
	}
		
	public void OnDownPress()
	{	
		if(!isUpClicked)
			isDownClicked = true;
	}
		
	public void OnDownRelease()
	{
		isDownClicked = false;
	}
	
	public void OnChangeViewPress()
	{
		// Passes the button's held state straight to the camera; this controller keeps no state of
		// its own for it.
		cameraCtrl.isChangeView = true;
	}
	
	public void OnChangeViewRelease()
	{
		cameraCtrl.isChangeView = false;
	}
	
	public void Mainmenuclick()	
	{        
        Application.LoadLevel("Menu");
	}	

    public void GemeCenterClick()
    {
        MasterCenter_IOS.Instance.Leaderboard_ShowLeaderboard();
    }
}
