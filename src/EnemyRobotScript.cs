/*
 * Drives one enemy. Each frame it aims at whichever player form, car or robot, is active; within
 * 30 units it pauses its path follower and fires once a second, and beyond that it walks on.
 * Health is a UI Image fill amount, and each PlayerBullet hit removes 0.1. At zero the enemy plays
 * its death animation, raises the shared enemyDead counter and a PlayerPrefs tally chosen by its
 * tag, then after 2 s calls GamePlayController.CheckWin and deactivates itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EnemyRobotScript : MonoBehaviour {

	GameObject gpc;
	public GameObject PlayerCar;
	public GameObject PlayerRobot;
	bool isCar = false, isRobot = false;
	MapMarker mp;
	public float speed;
    /// <summary>
    /// Static, so it is shared by every enemy and survives scene loads; GamePlayUIController and
    /// CheckWin reset it to 0.
    /// </summary>
    public static int enemyDead = 0;
	public Image roboHealthbar;
	hoMove hm;
	Animator anim;
	bool isDead;
	float dist;
	public GameObject Robobullet;
	public Transform RobobulletSpawn;
	public Transform target;
	float shootTime = 1f;

    void Start () {

        mp = GetComponent<MapMarker>();
        hm = GetComponent<hoMove>();
        anim = GetComponent<Animator>();

        // isCar and isRobot start false and are set only at the end of Update, so neither LookAt
        // runs during Start.
        if (isCar)
        {
            transform.LookAt(PlayerCar.transform);
        }

        if (isRobot)
        {
            transform.LookAt(PlayerRobot.transform);
        }
		gpc = GameObject.FindGameObjectWithTag ("GameController");
	}
	
	// Update is called once per frame
	void Update () {

        if (isCar)
        {
            dist = Vector3.Distance(PlayerCar.transform.position, transform.position);
            target = PlayerCar.transform;
        }

        if (isRobot)
        {
            dist = Vector3.Distance(PlayerRobot.transform.position, transform.position);
            target = PlayerRobot.transform;
        }

        // isDead makes this block run only once; each hit removes 0.1, so a full bar empties after
        // about ten PlayerBullet hits.
        if ((roboHealthbar.fillAmount <= 0) && !isDead)
        {
            isDead = true;
            hm.Stop();
            anim.Play("death3");
            transform.GetChild(0).gameObject.SetActive(true);
            speed = 0;
            mp.isActive = false;
            enemyDead++;

			if(tag == "Robot")
			{
				PlayerPrefs.SetInt("RoboDead",(PlayerPrefs.GetInt ("RoboDead") + 1));
			}
			else if(tag == "Shark")
			{
				PlayerPrefs.SetInt("SharkDead",(PlayerPrefs.GetInt ("SharkDead") + 1));
			}
			else if(tag == "EnemyCar")
			{
				PlayerPrefs.SetInt("CarDead",(PlayerPrefs.GetInt ("CarDead") + 1));
			}
			StartCoroutine (Wait ());
        }

        // Disabling the Animator holds the current pose while aiming; shootTime counts down in
        // scaled time, so a shot fires about once per second. A distance of exactly 30 takes this
        // branch.
        if (dist <= 30 && !isDead)
        {
            hm.Pause();
            transform.LookAt(target);
            anim.enabled = false;
            shootTime -= Time.deltaTime;
            if (shootTime <= 0)
            {
                ShootPlayer();
            }
        }
        else if (dist >= 30 && !isDead)
        {
            hm.Resume();
            anim.enabled = true;
            anim.Play("walk");
        }

        // The car check runs second, so if both forms are active the enemy targets the car.
        if (PlayerRobot.activeSelf)
        {
            isRobot = true;
            isCar = false;
        }
        if (PlayerCar.activeSelf)
        {
            isCar = true;
            isRobot = false;
        }
    }

    void ShootPlayer()
    {
        anim.Play("shoot");
        GameObject g = Instantiate(Robobullet, RobobulletSpawn.position, RobobulletSpawn.rotation) as GameObject;
        // The bullet's speed comes from this enemy's speed field.
        g.GetComponent<Rigidbody>().velocity = g.transform.forward * speed;

        shootTime = 1f;
        Debug.Log("IN SHOOT PALYER");
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "PlayerBullet")
        {
            roboHealthbar.fillAmount -= 0.1f;
        }

        if (col.transform != transform && col.contacts.Length != 0)
        {
            for (int i = 0; i < col.contacts.Length; i++)
            {

            }
        }
    }

    void OnTriggerEnter(Collider colli)
    {
    }

	/// <summary>
	/// The 2 s delay lets the death animation play before the win check runs and the object is
	/// deactivated.
	/// </summary>
	IEnumerator Wait()
	{
		yield return new WaitForSeconds (2f);
		gpc.GetComponent<GamePlayController>().CheckWin();
		gameObject.SetActive (false);
	}

}
