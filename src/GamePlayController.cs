/*
 * Runs a gameplay level. It reads LevelNo, enables only that level's child under levelObjects and
 * places PlayerCar at positions[LevelNo - 1]. While GamePlayUIController.isStart is set it adds up
 * elapsed seconds, and each frame it shows the kill count against the level's target (4, 5, 6, 7,
 * 7, 8, 8, 9, 9, 10 for levels 1 to 10). Enemies call CheckWin after dying. Win, Failed and
 * Crashed each stop the music, open a result panel by child index, hide the controls, show ads and
 * freeze time; Win also pays 200 cash, may unlock the next level, submits a score and unlocks
 * achievements.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour {

	public GameObject[] positions;
	public GameObject PlayerCar;

	int totalEnemies;
	public Text remainiingEnemies;

	int lvlNo, unLockedLvl;

	public GameObject allPanels;

	public GameObject levelObjects;

	public GamePlayUIController gpuiScript;

	public AudioClip failSound, winSound;
	public AudioSource mainCamAudio;
	public Text pointsText, timeText, failText;
	int ntime;
	float myTime;
	int coin = 0;
	public static int transformToRobo = 0;
	public static int carobotsTransported = 0;
	public static int noOfTimesTruckDestroyed = 0;
	public GooglePlugin gp;

	public static float distance = 0;
	public static float percentHealth;
	public static float percentStars;

	void Awake()
	{
		// Loads the end-of-level interstitial at scene start so it can be shown when the level
		// ends.
		MoPubAds.loadAd(MoPubAds._interstitialOnGpEndId);
	}
	void Start () {

		Starter ();

		playerPos ();
	}

	public void Starter()
	{
		lvlNo = PlayerPrefs.GetInt ("LevelNo");
		unLockedLvl = PlayerPrefs.GetInt ("LevelOpen");
        // A LevelNo of 0 means none has been stored yet, so 1 is stored and the scene reloads; the
        // return keeps the code below from asking for child -1.
        if (lvlNo == 0)
        {
            PlayerPrefs.SetInt("LevelNo", 1);
            Application.LoadLevel(Application.loadedLevel);
            return;
        }

		for(int i = 0; i < levelObjects.transform.childCount; i++)
		{
			levelObjects.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		// The children of levelObjects must be ordered by level; child 0 belongs to level 1.
		levelObjects.transform.GetChild(lvlNo - 1).gameObject.SetActive(true);
        
		Time.timeScale = 1f;
	}

	void Update () {

        if (GamePlayUIController.isStart)
        {
            // Time is scaled, so it stops while timeScale is 0; ntime truncates, so 12.9 s shows
            // as 12.
            myTime = myTime + Time.deltaTime;
            ntime = (int)myTime;
        }
        
            // These targets must match CheckWin's thresholds and the counts in
            // AnimSceneController's mission texts.
            if (lvlNo == 1)
            {
                totalEnemies = 4;
            }
            else if (lvlNo == 2)
            {
                totalEnemies = 5;
            }
            else if (lvlNo == 3)
            {
                totalEnemies = 6;
            }
            else if (lvlNo == 4 || lvlNo == 5)
            {
                totalEnemies = 7;
            }
            else if (lvlNo == 6 || lvlNo == 7)
            {
                totalEnemies = 8;
            }
            else if (lvlNo == 8 || lvlNo == 9)
            {
                totalEnemies = 9;
            }
            else if (lvlNo == 10)
            {
                totalEnemies = 10;
            }

            // Shows kills so far over the target, for example "Remaining Enemies : 3/ 7" on level
            // 4.
            remainiingEnemies.text = "Remaining Enemies : " + EnemyRobotScript.enemyDead + "/ " + totalEnemies.ToString();

            Debug.Log("Robo Dead >>>> " + PlayerPrefs.GetInt("RoboDead"));
            Debug.Log("Car Dead >>>>  " + PlayerPrefs.GetInt("CarDead"));
            Debug.Log("Shark Dead >>>> " + PlayerPrefs.GetInt("SharkDead"));
    }
    
    /// <summary>
    /// For example, on level 5 with enemyDead at 7 this calls Win and then resets the counter to 0,
    /// so a later call does not trigger a second win.
    /// </summary>
    public void CheckWin()
    {
        if (lvlNo == 1)
        {
            if (EnemyRobotScript.enemyDead >= 4)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }
        if (lvlNo == 2)
        {
            if (EnemyRobotScript.enemyDead >= 5)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }
        if (lvlNo == 3)
        {
            if (EnemyRobotScript.enemyDead >= 6)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }

    if (lvlNo == 4 || lvlNo == 5)
        {
            if (EnemyRobotScript.enemyDead >= 7)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }

    if (lvlNo == 6 || lvlNo == 7)
        {
            if (EnemyRobotScript.enemyDead >= 8)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }

    if (lvlNo == 8 || lvlNo == 9)
        {
            if (EnemyRobotScript.enemyDead >= 9)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }

    if (lvlNo == 10)
        {
            if (EnemyRobotScript.enemyDead >= 10)
            {
                Win();
                EnemyRobotScript.enemyDead = 0;
            }
        }
}

	/// <summary>
	/// Each branch does the same thing, so positions needs one entry per level in order; a level
	/// outside 1 to 10 leaves the car where it is.
	/// </summary>
	public void playerPos()
	{
		if(lvlNo==1)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==2)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==3)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==4)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==5)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==6)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==7)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==8)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==9)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
		
		if(lvlNo==10)
		{
			PlayerCar.transform.position = positions[lvlNo - 1].transform.position;
			PlayerCar.transform.rotation = positions[lvlNo - 1].transform.rotation;
		}
	}

	public void Win()
	{
		Debug.Log ("in win");
		mainCamAudio.Stop ();
		mainCamAudio.PlayOneShot (winSound);
		// Both cash totals get the 200 points promised in the mission text.
		PlayerPrefs.SetInt ("TotalCash", (PlayerPrefs.GetInt ("TotalCash") + 200));
		PlayerPrefs.SetInt ("LevelCash", (PlayerPrefs.GetInt ("LevelCash") + 200));
		// Win opens child 2; Failed uses 1, Crashed 5 and the pause button in GamePlayUIController
		// 0, so the order of allPanels' children must be kept.
		allPanels.transform.GetChild (2).gameObject.SetActive (true);

		pointsText.text = "Points Earned: 200";

		timeText.text = "Time Elapsed: " + ntime.ToString() + " sec";

		gpuiScript.HideControls ();
		// With timeScale at 0, myTime stops and scaled waits such as enemy Wait coroutines stop
		// advancing.
		Time.timeScale = 0f;
		// Only a win on the highest unlocked level opens the next one: with LevelOpen 4, winning
		// level 4 sets it to 5, while winning level 2 leaves it at 4.
		if (lvlNo == unLockedLvl)
		{
			PlayerPrefs.SetInt ("LevelOpen", (PlayerPrefs.GetInt ("LevelOpen") + 1));
		}
		// Any exception from the ad calls is caught, so the score submission and achievements
		// below still run.
		try{
			MoPubAds.showBanner();
			MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
		}catch{

		}
		// The score is the lifetime total of the three kill tallies, not this level's kills.
		gp.SubmitScore (PlayerPrefs.GetInt ("SharkDead") + PlayerPrefs.GetInt ("RoboDead") + PlayerPrefs.GetInt ("CarDead"));
		
		// Achievements 1 to 4 form an else-if chain, so each win unlocks at most the first one
		// that qualifies; achievement 5 is checked on its own.
		if (PlayerPrefs.GetInt ("LevelOpen") == 10) {
			gp.unlockAchievement1 ();
		} else if (PlayerPrefs.GetInt ("TotalCash") >= 10000) {
			gp.unlockAchievement2 ();
		} else if (PlayerPrefs.GetInt ("CarDead") >= 200) {
			gp.unlockAchievement3 ();
		} else if (PlayerPrefs.GetInt ("RoboDead") >= 200) {
			gp.unlockAchievement4 ();
		} 
		if (PlayerPrefs.GetInt ("SharkDead") >= 200) {
			gp.unlockAchievement5 ();
		} 

	}

	public void CallFail()
	{
		// Failure is shown 1 s after it is reported.
		StartCoroutine (WaitFail ());
	}

	IEnumerator WaitFail()
	{
		yield return new WaitForSeconds (1f);
		Failed ("Mission Failed");
		
	}

	public void Failed(string msg)
	{
		Debug.Log ("in Fail");
		mainCamAudio.Stop ();
		mainCamAudio.PlayOneShot (failSound);
		failText.text = msg;
		allPanels.transform.GetChild (1).gameObject.SetActive (true);
		gpuiScript.HideControls ();
		MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
		MoPubAds.showBanner();
		
		Time.timeScale = 0f;
	}

	public void Crashed()
	{
		Debug.Log ("in Crash");
		mainCamAudio.Stop ();
		mainCamAudio.PlayOneShot (failSound);
		allPanels.transform.GetChild (5).gameObject.SetActive (true);
		gpuiScript.HideControls ();
		MoPubAds.showBanner();
		MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
		
		Time.timeScale = 0f;
	}
}
