/*
 * Removes the bullet after 3 seconds or at its first collision, spawning one spark prefab at each
 * contact point of that collision.
 */
using UnityEngine;

public class DestroyBullet : MonoBehaviour {

	public GameObject spark;
	
	void Start () {
		Destroy(gameObject, 3f);
	}
	
	void Update () {
	
	}
	
	void OnCollisionEnter(Collision col)
	{
		Destroy(gameObject);
		
		if (col.transform != transform && col.contacts.Length != 0)
		{ 
			
			for (int i = 0; i < col.contacts.Length; i++)
			{
				Instantiate(spark, col.contacts[i].point, Quaternion.identity);
			}
		}
	}
}
