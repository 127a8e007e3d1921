/*
 * Handles the in-level UI. On Start it resets shared statics (enemy count, HurdleDetection.health,
 * car selection), hides and re-shows the controls, and raises the static isTime and isStart flags;
 * GamePlayController reads isStart for its timer. The pause, resume, restart, next-level and
 * main-menu buttons switch Time.timeScale, allPanels children, the mini-map and banner ads, and
 * load scenes by name. Which controls appear depends on the static isCarSelected: car controls
 * after two staggered waits, or robot controls. Update keeps the current level's image enabled and
 * copies TotalCash into cashText.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GamePlayUIController : MonoBehaviour {

	int lvlNo, unLockedLvl, carNo;
	public GameObject Car;
	public GameObject carControls;
	public GameObject roboControls;
	public GameObject gameControls;
	public GameObject allPanels;
	public GameObject miniMapObjs;
	int l = 0, controlNo;

	public GamePlayController gpc;

    public TimeController tc;

    public GameObject lvlsImages;

    public Text insText;
	public Text cashText;

    public bool isPaused = false;
	public bool isPressed = false;
    /// <summary>
    /// These statics survive scene loads; isStart gates GamePlayController's elapsed-time counter.
    /// </summary>
    public static bool isTime = false;
    public static bool isStart = false;
    public static bool isCarSelected = false;
    public AudioClip btnPress;

    void Awake()
	{
		
		MoPubAds.loadAd(MoPubAds._interstitialOnGpEndId);
		MoPubAds.hideBanner ();
		
        lvlNo = PlayerPrefs.GetInt("LevelNo");
    }

	void Start () {
        AllStaticZero();
		MoPubAds.hideBanner ();
        Starter();
        isCarSelected = true;
        EnemyRobotScript.enemyDead = 0;
        HurdleDetection.health = 100;
    }

	public void Starter()
	{
        lvlNo = PlayerPrefs.GetInt("LevelNo");
        unLockedLvl = PlayerPrefs.GetInt("LevelOpen");
        controlNo = PlayerPrefs.GetInt("Controls");

       
        // Hiding first turns every control set off, so ShowControls only has to enable the right
        // subset.
        HideControls();
            ShowControls();
        
        
        isTime = true;
        isStart = true; 
    }

	void Update () {
        lvlNo = PlayerPrefs.GetInt("LevelNo");
        unLockedLvl = PlayerPrefs.GetInt("LevelOpen");

        lvlsImages.transform.GetChild(lvlNo - 1).gameObject.SetActive(true);

        if (!isPaused && Input.GetKeyUp(KeyCode.Escape))
        {
        }

		cashText.text = PlayerPrefs.GetInt("TotalCash").ToString();
	}


	public void OnButtonMainMenu()
	{
		GetComponent<AudioSource>().PlayOneShot (btnPress);
		Time.timeScale = 1f;
		Application.LoadLevel ("Main_Menu");
	}

	public void OnBtnOk()
	{
	}

	public void OnBtnReset()
	{
		Car.transform.localRotation = Quaternion.Euler (transform.localRotation.x, transform.localRotation.y, 0f);
	}

	/// <summary>
	/// Switches the first child of the PlayerVan-tagged object on and off; isPressed records which
	/// state it is in.
	/// </summary>
	public void OnBtnLightPress()
	{
        

            if (!isPressed)
			{
                
                GameObject.FindWithTag("PlayerVan").transform.GetChild(0).gameObject.SetActive(true);
                isPressed = true;
			}
			else if (isPressed)
			{
			GameObject.FindWithTag("PlayerVan").transform.GetChild(0).gameObject.SetActive(false);
			isPressed = false;
			}
		
	}

    public void OnRewind()
	{
		
	}

	public void ShowInsText(string ins, float time)
	{
		insText.gameObject.SetActive (true);
		insText.text = ins;
        // Overlapping calls each run their own timer, and the first one to expire clears whatever
        // text is showing.
        StartCoroutine(InsWait(time));
    }

    IEnumerator InsWait(float time)
	{
       
        yield return new WaitForSeconds(time);
        insText.text = string.Empty;
        insText.gameObject.SetActive(false);
    }

    public void OnButtonNextLevel()
	{
        // Level 10 is the last level; from it, this button goes to Level_Selection.
        if (lvlNo != 10)
        {

            // The same unlock rule as Win: LevelOpen rises only when the current level is the
            // highest unlocked one.
            if (lvlNo == unLockedLvl)
            {
                PlayerPrefs.SetInt("LevelOpen", (PlayerPrefs.GetInt("LevelOpen") + 1));
            }
            PlayerPrefs.SetInt("LevelNo", (PlayerPrefs.GetInt("LevelNo") + 1));

            GetComponent<AudioSource>().PlayOneShot(btnPress);

            for (int i = 0; i < allPanels.transform.childCount; i++)
            {
                allPanels.transform.GetChild(i).gameObject.SetActive(false);
            }

            // Win left timeScale at 0, so it is restored before the briefing scene loads.
            Time.timeScale = 1f;
            AllStaticZero();
            Application.LoadLevel("Objective_Scene");
        }
        else
        {
            Time.timeScale = 1f;
            Application.LoadLevel("Level_Selection");
        }
    
	}


	public void OnButtonPause()
	{
		GetComponent<AudioSource>().PlayOneShot (btnPress);
		// Pausing sets timeScale to 0 and isTime to false, opens panel 0, hides the mini-map and
		// controls and shows the banner; OnButtonResumeLevel undoes each of these steps.
		Time.timeScale = 0f;
        isPaused = true;
        isTime = false;
		allPanels.transform.GetChild(0).gameObject.SetActive(true);
        miniMapObjs.SetActive(false);
        MoPubAds.showBanner();
		HideControls();
	}
	
	public void OnButtonResumeLevel()
	{

		GetComponent<AudioSource>().PlayOneShot (btnPress);
		Time.timeScale = 1f;
        isPaused = false;
        isTime = true;
        allPanels.transform.GetChild(0).gameObject.SetActive(false);
        miniMapObjs.SetActive(true);
        MoPubAds.hideBanner();
		ShowControls ();
	}

	public void OnButtonRestartLevel()
	{
        Application.LoadLevel("Objective_Scene");
        // Clears the kill counter and health so the restarted level begins from zero kills and
        // full health.
        AllStaticZero();
		MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
        GetComponent<AudioSource>().PlayOneShot (btnPress);
	}

    public void AllStaticZero()
    {
        isCarSelected = true;
        EnemyRobotScript.enemyDead = 0;
        HurdleDetection.health = 100;
        l = 0;
    }

    public void ShowControls()
    {
        // The car's audio is turned on with the controls and turned off again in HideControls.
        Car.GetComponent<AudioSource>().enabled = true;
        if (isCarSelected)
        {
            StartCoroutine(ShowControl());
            
        }
        else
        {
            ShowRoboControls();
            
        }
    }

    /// <summary>
    /// Both waits run on scaled time, so game controls appear at 0.3 s and car controls at 0.6 s,
    /// and neither advances while timeScale is 0.
    /// </summary>
    IEnumerator ShowControl()
    {
        MoPubAds.hideBanner();
        yield return new WaitForSeconds(0.3f);
        gameControls.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        carControls.gameObject.SetActive(true);
        roboControls.gameObject.SetActive(false);
    }

    public void HideControls()
    {
        carControls.gameObject.SetActive(false);
        gameControls.gameObject.SetActive(false);
        roboControls.gameObject.SetActive(false);
        Car.GetComponent<AudioSource>().enabled = false;
    }

    /// <summary>
    /// Robot controls share gameControls with the car set; only the car-specific panel is hidden.
    /// </summary>
    public void ShowRoboControls()
    {
        carControls.gameObject.SetActive(false);
        gameControls.gameObject.SetActive(true);
        roboControls.gameObject.SetActive(true);
    }
}
