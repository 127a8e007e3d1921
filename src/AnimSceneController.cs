/*
 * Shows the level's mission briefing before gameplay. Awake forces "Mode" to 0 and logs a day
 * label for the stored level. Start restores normal time, and after 0.75 s plus a 0.3 s Invoke,
 * Starter opens the mission panel and picks the text for LevelNo 1 to 10. StartMissionMessage
 * stops this component's coroutines and starts a typewriter chain in which MissionCoroutine waits,
 * plays a tick clip, appends one character through missionOne and restarts itself until missionOne
 * sets isMissionTyping. OnButtonOK ends typing, starts the fade and loads the gameplay scene,
 * while Update moves the fade panel's alpha according to isFade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnimSceneController : MonoBehaviour {   
	
	/// <summary>
	/// Inspector-editable RGBA float sets for day and night; the fields run r, b, g, a in that
	/// order, not r, g, b, a.
	/// </summary>
	[System.Serializable]
	public class AmbientColors
	{
		public ColorDay colorDay;
		public ColorNight colorNight;

		[System.Serializable]
		public class ColorDay
		{
			public float r1, b1, g1, a1;
		}

		[System.Serializable]
		public class ColorNight
		{
			public float r2, b2, g2, a2;
		}
	}
	
	public GameObject mainCamera;
	public Transform camRef1, camRef2, camRef3;

	public GameObject missionPanel, fadePanel, loadingPanel;
	public Text missionText;
	public string mission1;
	public AudioClip clip;

	public AudioClip btnPress;

    /// <summary>
    /// Becomes true once every character of the message has been appended, which is what ends the
    /// MissionCoroutine chain.
    /// </summary>
    public bool isMissionTyping = false;
	public bool isFade = false;
   
    int lvlNo;
    int charIndex;

    void Awake () {
		
		// Mode is written as 0 just before it is read, so the Mode == 0 branch is the one that
		// runs.
		PlayerPrefs.SetInt ("Mode", 0);

        lvlNo = PlayerPrefs.GetInt("LevelNo");

        if (PlayerPrefs.GetInt("Mode") == 1)
        {
        }
        else if (PlayerPrefs.GetInt("Mode") == 0)
        {
            // Levels 3, 4, 7 and 8 log "Day1" and every other level logs "Day2"; this only writes
            // to the log.
            if (lvlNo == 3 || lvlNo == 4 || lvlNo == 7 || lvlNo == 8)
            {
                Debug.Log("Day1 :" + lvlNo);
            }
            else
            {
                Debug.Log("Day2 :" + lvlNo);
            }
        }
	}

    void Start()
    {
        lvlNo = PlayerPrefs.GetInt("LevelNo");
        
        // GamePlayController freezes play with timeScale 0, and WaitForSeconds runs on scaled
        // time, so without this reset CamSwitch could never finish waiting.
        Time.timeScale = 1f;
        StartCoroutine(CamSwitch());
        
    }

	IEnumerator CamSwitch()
	{
		// The briefing opens 0.75 s + 0.3 s = 1.05 s of scaled time after Start.
		yield return new WaitForSeconds (0.75f);
        Invoke("Starter", 0.3f);
	}

	public void Starter()
	{
		missionPanel.SetActive(true);
		missionText.gameObject.SetActive(true);
		
		// A LevelNo outside 1 to 10 matches no branch, so the panel opens with no message typed.
		lvlNo = PlayerPrefs.GetInt ("LevelNo");
		if(lvlNo==1)
		{
			mission1 = "Level 1 :\r\nDestroy Four Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			// At 0.1 s per character, a message of about 120 characters takes about 12 s to type
			// out.
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==2)
		{
			mission1 = "Level 2 :\r\nDestroy Five Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==3)
		{
			mission1 = "Level 3 :\r\nDestroy Six Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==4)
		{
            mission1 = "Level 4 :\r\nDestroy Seven Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==5)
		{
            mission1 = "Level 5 :\r\nDestroy Seven Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==6)
		{
            mission1 = "Level 6 :\r\nDestroy Eight Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==7)
		{
            mission1 = "Level 7 :\r\nDestroy Eight Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==8)
		{
			mission1 = "Level 8 :\r\nDestroy Nine Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==9)
		{
			mission1 = "Level 9 :\r\nDestroy Nine Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
		if(lvlNo==10)
		{
			mission1 = "Level 10 :\r\nDestroy Ten Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";
			StartMissionMessage(0.1f, mission1);
		}
	}

	public void StartMissionMessage(float showtime, string str)
	{
		// StopAllCoroutines ends every coroutine on this component, including an earlier typing
		// chain; clearing the flag lets the new chain pass its first check.
		StopAllCoroutines();
		isMissionTyping = false;
		StartCoroutine(MissionCoroutine(showtime, str));
	}

	/// <summary>
	/// Instead of looping, each pass starts a fresh copy of itself; the chain stops at the first
	/// pass after missionOne has set isMissionTyping.
	/// </summary>
	IEnumerator MissionCoroutine(float t, string str)
	{
		if(!isMissionTyping)
		{
			yield return new WaitForSeconds(t);    
			GetComponent<AudioSource>().PlayOneShot(clip);
			missionOne(str);  
			StartCoroutine(MissionCoroutine(t, str));
		}
	}

	/// <summary>
	/// charIndex is never reset, so a second message on the same component resumes from where the
	/// first stopped.
	/// </summary>
	public void missionOne(string st)
	{
		if(charIndex<st.Length){
			// Characters are appended to whatever missionText already holds, so the text must
			// start empty; OnButtonOK clears it.
			missionText.text = missionText.text + mission1[charIndex];
			charIndex++;
		}else
		{
			isMissionTyping = true;
		}
	}

	public void OnButtonOK()
	{
		GetComponent<AudioSource>().PlayOneShot (btnPress);
		Time.timeScale = 1f;
		// The typing chain is stopped before OnFade starts its own coroutine; doing it the other
		// way round would cancel the fade as well.
		StopAllCoroutines ();
		missionText.text = string.Empty;
		missionPanel.SetActive (false);
		missionText.gameObject.SetActive (false);
		OnFade ();
		loadingPanel.SetActive (true);
		Application.LoadLevel("Game_Play");
	}

	void Update()
	{
		if(isFade)
		{
			// Unity colour alpha runs 0 to 1; fading in adds 0.075 per frame until it reaches 1.
			if(fadePanel.transform.GetComponent<Image>().color.a < 1)
			{
                fadePanel.transform.GetComponent<Image>().color += new Color(0f, 0f, 0f, 0.075f);
			}
		}else
		{
            // Fading out removes 0.05 per frame, so a full alpha of 1 reaches 0 after 20 frames;
            // the step does not use deltaTime, so how fast this runs depends on frame rate.
            if (fadePanel.transform.GetComponent<Image>().color.a > 0)
			{
				fadePanel.transform.GetComponent<Image>().color -= new Color(0f, 0f, 0f, 0.05f);
			}
		}
	}

	public void OnFade()
	{
		StartCoroutine (StartFade());
	}

	/// <summary>
	/// The panel fades in for 0.55 s, fades out for 0.9 s, then is deactivated; at 60 fps that is
	/// about 33 frames up (14 are needed) and 54 frames down (20 are needed).
	/// </summary>
	IEnumerator StartFade()
	{
        fadePanel.gameObject.SetActive(true);
		isFade = true;
		yield return new WaitForSeconds (0.55f);
		isFade = false;
		yield return new WaitForSeconds (0.9f);
        fadePanel.gameObject.SetActive(false);
	}
}
