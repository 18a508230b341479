/*
 * Pools the walking people for the map screen. Start creates 15 copies of each of the 16 prefabs
 * at three scales (1.0, 1.4 and 1.74), giving 240 people per pool, all parked at
 * Declarations.TRASH. GetPerson hands out a random person from the pool for a level and removes it
 * from that pool. Recycling puts it back. Between the two calls the caller holds the instance and
 * it is in no pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PeopleManager : MonoBehaviourSingleton<PeopleManager>
{
	public GameObject Prefab_0_01;
	public GameObject Prefab_0_02;
	public GameObject Prefab_0_03;
	public GameObject Prefab_0_04;
	public GameObject Prefab_0_05;
	public GameObject Prefab_0_06;
	public GameObject Prefab_0_07;
	public GameObject Prefab_0_08;
	public GameObject Prefab_0_09;
	public GameObject Prefab_0_10;
	public GameObject Prefab_0_11;
	public GameObject Prefab_0_12;
	public GameObject Prefab_0_13;
	public GameObject Prefab_0_14;
	public GameObject Prefab_0_15;
	public GameObject Prefab_0_16;
	/// <summary>
	/// One list per scale: Person0Arr serves levels 0 and 1, Person2Arr serves level 2, and
	/// Person3Arr serves level 3.
	/// </summary>
	private List<PersonBeh> Person0Arr = new List<PersonBeh>();
	private List<PersonBeh> Person2Arr = new List<PersonBeh>();
	private List<PersonBeh> Person3Arr = new List<PersonBeh>();
	
	void Start()
	{
		// Each pool gets this many rounds of 16 prefabs, so 15 rounds create 720 objects in total
		// at startup.
		int numberOfObject = 15;

		for (int i=0; i<numberOfObject; i++) {
			Person0Arr.Add(createPrefabPerson(Prefab_0_01, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_02, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_03, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_04, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_05, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_06, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_07, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_08, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_09, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_10, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_11, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_12, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_13, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_14, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_15, 1.0f));
			Person0Arr.Add(createPrefabPerson(Prefab_0_16, 1.0f));
		}

		for (int i=0; i<numberOfObject; i++) {
			Person2Arr.Add(createPrefabPerson(Prefab_0_01, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_02, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_03, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_04, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_05, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_06, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_07, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_08, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_09, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_10, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_11, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_12, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_13, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_14, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_15, 1.4f));
			Person2Arr.Add(createPrefabPerson(Prefab_0_16, 1.4f));
		}

		for (int i=0; i<numberOfObject; i++) {
			Person3Arr.Add(createPrefabPerson(Prefab_0_01, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_02, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_03, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_04, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_05, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_06, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_07, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_08, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_09, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_10, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_11, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_12, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_13, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_14, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_15, 1.74f));
			Person3Arr.Add(createPrefabPerson(Prefab_0_16, 1.74f));
		}

	}

	/// <summary>
	/// Instantiates the prefab under this manager, parks it at Declarations.TRASH, and scales x and
	/// y only (z stays 1). It renames the copy to the prefab's name so it carries no "(Clone)"
	/// suffix. The prefab needs a PersonBeh on its root, or the next line throws.
	/// </summary>
	private PersonBeh createPrefabPerson(GameObject prefabPerson, float scale)
	{
		PersonBeh person = (Instantiate(prefabPerson) as GameObject).GetComponent<PersonBeh>();
		person.transform.parent = transform;
		person.transform.position = Declarations.TRASH;
		person.transform.localScale = new Vector3(scale, scale, 1);
		person.name = prefabPerson.name;
		return person;
	}

	/// <summary>
	/// Picks uniformly at random among the idle people of the level's scale and removes the pick
	/// from its pool. Returns null with a log message when that pool is empty, and returns null
	/// silently for any level other than 0 to 3.
	/// </summary>
	public PersonBeh GetPerson(int level)
	{
		PersonBeh person = null;

		if(level == 0 || level == 1) {
			if (Person0Arr.Count <= 0) {
				Debug.Log (" Out of PERSON error ");
				return null;
			}
			// The int overload of Random.Range excludes the upper bound, so rnd is always a valid
			// index.
			int rnd = Random.Range(0, Person0Arr.Count);
			person = Person0Arr[rnd];
			Person0Arr.RemoveAt(rnd);
		} else if (level == 2) {
			if (Person2Arr.Count <= 0) {
				Debug.Log (" Out of PERSON error ");
				return null;
			}
			int rnd = Random.Range(0, Person2Arr.Count);
			person = Person2Arr[rnd];
			Person2Arr.RemoveAt(rnd);
		} else if (level == 3) {
			if (Person3Arr.Count <= 0) {
				Debug.Log (" Out of PERSON error ");
				return null;
			}
			int rnd = Random.Range(0, Person3Arr.Count);
			person = Person3Arr[rnd];
			Person3Arr.RemoveAt(rnd);
		}

		return person;
	}

	/// <summary>
	/// Returns a person to the pool for level. Levels 0 and 1 both go to the 1.0-scale pool. A
	/// person with any other level is not re-added, though it is still reparented under this
	/// manager. The level must match the one used to take the person out, or the person lands in a
	/// pool of another scale.
	/// </summary>
	public void Recycling(int level, PersonBeh person)
	{
		if (level == 0) {
			Person0Arr.Add(person);
		} else if (level == 1) {
			Person0Arr.Add(person);
		} else if (level == 2) {
			Person2Arr.Add(person);
		} else if (level == 3) {
			Person3Arr.Add(person);
		}

		person.transform.parent = transform;
	}

}
