/*
 * Runs an endless side-scrolling course. Awake makes one hidden copy of every prefab under the
 * Resources folder "Obstacles/" to fill a pool, and Start lays out two fixed buildings followed by
 * random pooled obstacles in a row. Each frame Move scrolls the ground texture and slides the
 * active obstacles left. Any obstacle that passes resetX is hidden and returned to the pool, and
 * Loop replaces it by placing the already chosen nextGo to the right of currentGo. currentGo holds
 * the rightmost placed obstacle and nextGo the pooled one that goes next, so every method that
 * places an object updates both.
 */
using System.Collections.Generic;
using UnityEngine;

public class Looper : MonoBehaviour {

	[Range(0.1f, 1f)]
	public float groundSpeed;
	public GameObject coinGo;
	public GameObject gunGo;
	public GameObject buildingY;
	public GameObject buildingZ;
	public Material ground;

	private List<GameObject> obstacles;
	private List<GameObject> inactiveObstacles;
	private List<GameObject> activeObstacles;

	private GameObject currentGo;
	private GameObject nextGo;

	public float spawnZ = 5f;
	public float spawnY = -18f;
	public float spawnX = 20f;
	public float resetX = -10f;
	public float spawnOffsetX = 10f;
	public float firstSpawnDelay = 0.5f;
	public float speed = 100;
	public int initialObstacleCount = 3;
	private float spawnDelay = 0.5f;

	void Awake () {
		GameObject[] resources = Resources.LoadAll<GameObject> ("Obstacles/");

		obstacles = new List<GameObject> ();
		inactiveObstacles = new List<GameObject> ();
		activeObstacles = new List<GameObject> ();
		foreach (GameObject g in resources) {
			GameObject temp = Instantiate (g);
			obstacles.Add (temp);
			inactiveObstacles.Add (temp);
			temp.SetActive (false);
		}
		spawnDelay = spawnOffsetX / speed;

	}

	void Start () {
		InitialSetup ();
	}

	void Update () {
		Move ();
	}

	/// <summary>
	/// Places the two starting buildings, then chains pooled obstacles so each one starts spawnOffsetX
	/// after the previous one's right edge.
	/// </summary>
	void InitialSetup() {
		// Returns before placing anything when the Resources folder gave no prefabs, because the
		// random pool pick below needs at least one entry.
		if (inactiveObstacles.Count == 0)
			return;
		nextGo = buildingY;
		float diffX = nextGo.GetComponent<BoxCollider>().size.x;
		// Centering at half the width minus 1 puts the building's left edge at x = -1: a width of
		// 10 gives center 4, spanning -1 to 9.
		nextGo.transform.position = new Vector3 (diffX/2f - 1, spawnY, spawnZ);
		nextGo.SetActive (true);
		activeObstacles.Add (nextGo);
		currentGo = nextGo;

		nextGo = buildingZ;
		float sizeX = nextGo.GetComponent<BoxCollider> ().size.x;
		// Adding half of each width to the first center makes the gap between edges equal
		// spawnOffsetX. With widths 10 and 8 and offset 10, the center is 5+4+4+10 = 23 and the
		// left edge is 19, ten past the first building's right edge of 9.
		nextGo.transform.position = new Vector3 (diffX/2f+sizeX/2f+currentGo.transform.position.x+spawnOffsetX, spawnY, spawnZ);
		nextGo.SetActive (true);
		activeObstacles.Add (nextGo);
		Transform gun = nextGo.transform.Find ("GunSpawn");
		if (gun != null) {
			// The gun is parented to the building so it scrolls with it.
			GameObject tempGo = (GameObject) Instantiate (gunGo, gun.position, Quaternion.Euler (Vector3.up * 90f));
			tempGo.transform.SetParent (nextGo.transform);
		}
		currentGo = nextGo;

		int index = Random.Range (0, inactiveObstacles.Count);
		nextGo = inactiveObstacles [index];
		// Starting at 1, this places initialObstacleCount - 1 pooled obstacles after the two
		// buildings; with 3 that is two.
		for (int i = 1; i < initialObstacleCount; i++) {

			float sizeX1 = currentGo.GetComponent<BoxCollider>().size.x;
			float sizeX2 = nextGo.GetComponent<BoxCollider>().size.x;
			nextGo.transform.position = new Vector3 (sizeX1/2f+sizeX2/2f + currentGo.transform.position.x + spawnOffsetX, spawnY, spawnZ);
			activeObstacles.Add (nextGo);
			inactiveObstacles.Remove (nextGo);
			nextGo.SetActive (true);
			Transform gun2 = nextGo.transform.Find ("GunSpawn");
			if (gun2 != null) {
				GameObject tempGo = (GameObject) Instantiate (gunGo, gun2.position, Quaternion.Euler (Vector3.up * 90f));
				tempGo.transform.SetParent (nextGo.transform);
			}
			currentGo = nextGo;
			index = Random.Range (0, inactiveObstacles.Count);
			// The pick stays in the pool unplaced; Loop positions it when the next obstacle is
			// recycled.
			nextGo = inactiveObstacles [index];
		}


	}

	void Move() {
		Vector2 offset = ground.GetTextureOffset ("_MainTex");
		// Only the U offset scrolls, by groundSpeed per second, and V is forced to 0.
		ground.SetTextureOffset ("_MainTex", new Vector2 (offset.x - groundSpeed * Time.deltaTime, 0));

		// Recycled obstacles are collected first and removed after the loop, because removing from
		// activeObstacles while indexing it would skip the next element.
		List<GameObject> toBeRemoved = new List<GameObject>();
		for (int i = 0; i < activeObstacles.Count; i++) {
			// Every live obstacle moves, buildingY and buildingZ included.
			activeObstacles [i].transform.position += Vector3.left * Time.deltaTime * speed;
			if (activeObstacles [i].transform.position.x < resetX)
				toBeRemoved.Add (activeObstacles [i]);
		}
		foreach (GameObject g in toBeRemoved) {
			g.SetActive (false);
			activeObstacles.Remove (g);
			// The two starting buildings join the pool here too, so once they scroll off they can
			// be picked like any loaded obstacle.
			inactiveObstacles.Add (g);
			// One Loop per recycled obstacle keeps the number of active obstacles steady while the
			// pool has entries.
			Loop();
		}


	}

	void GenerateCoins() {
		// Integer Range excludes 10, giving 0 to 9; only 0 to 4 continue, so coins appear half the
		// time.
		int perc = Random.Range (0, 10);
		if (perc > 4)
			return;
		// Called from Loop before currentGo moves on, so nextGo here is the obstacle just placed.
		Transform coinSpawn = nextGo.transform.Find ("CoinSpawn");
		if (coinSpawn != null) {
			for (int i = 0; i < 5; i++) {
				GameObject coin = Instantiate (coinGo);
				// Five coins in a row, one unit apart along x, parented so they scroll with the
				// obstacle.
				coin.transform.position = new Vector3 (coinSpawn.position.x + i, coinSpawn.position.y, coinSpawn.position.z);
				coin.transform.SetParent (nextGo.transform);
			}
		}

	}

	void Loop() {
		// With an empty pool nothing is placed, and the count of active obstacles drops by one.
		if (inactiveObstacles.Count == 0)
			return;
		float sizeX1 = currentGo.GetComponent<BoxCollider>().size.x;
		float sizeX2 = nextGo.GetComponent<BoxCollider>().size.x;
		nextGo.transform.position = new Vector3 (sizeX1/2f+sizeX2/2f + currentGo.transform.position.x + spawnOffsetX, spawnY, spawnZ);
		nextGo.SetActive (true);
		activeObstacles.Add (nextGo);
		inactiveObstacles.Remove (nextGo);
		Transform gun2 = nextGo.transform.Find ("GunSpawn");
		if (gun2 != null) {
			GameObject tempGo = (GameObject) Instantiate (gunGo, gun2.position, Quaternion.Euler (Vector3.up * 90f));
			tempGo.transform.SetParent (nextGo.transform);
		}
		GenerateCoins ();
		currentGo = nextGo;
		int index = Random.Range (0, inactiveObstacles.Count);
		nextGo = inactiveObstacles [index];
	}
}
