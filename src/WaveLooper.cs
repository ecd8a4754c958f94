/*
 * Makes a stage repeat endlessly. Start measures the lap length, records the enemy waves, and
 * replaces each active Human, EnemyBox and EnemyCannon child with an inactive template clone,
 * leaving the originals to be cleaned up. Every two seconds CheckWaves moves waves that have
 * fallen behind the camera one lap forward and destroys tracked enemies that have fallen behind.
 * Each endless lap raises the difficulty and spawns a fresh copy of every template one lap further
 * on.
 */
using UnityEngine;
using System.Collections.Generic; 


public class WaveLooper : MonoBehaviour
{
	public MapLooper _Map;
	public Transform _CameraPivot;
	private float level_length;
	public GameObject[] humans;
	public GameObject[] boxy;
	public GameObject[] towers;

	public float _DurabilityMultiplierNormalInc= 1.0f;
	public float _BulletsSpeedMultipierInc= 0.5f;
	public float _ScrollInc= 0.1f;
	public float _DamageMultiplierInc= 1.0f;
	public float _AggressivityMultiplierInc= 1.0f;
	public float _ScoreMultiplierInc= 1.0f;
	public float _StarsMultiplierInc= 1.0f;

	private  List<Transform> waves = new List<Transform>();
	private  List<GameObject> garbage = new List<GameObject>();

	void Start ()
	{

		level_length = _Map.GetEndlessStageLength();

		// Only active children are gathered.
		Wave[] sceneWaves = GetComponentsInChildren<Wave> (false);
		for (int i = 0; i != sceneWaves.Length; i++) {
			waves.Add(sceneWaves[i].transform);
		 
		}

		List<GameObject> enemies = new List<GameObject>();


		Human[] sceneHumans = GetComponentsInChildren<Human> (false);
		for (int i = 0; i != sceneHumans.Length; i++) {
			// The clone keeps the original's position and is deactivated so it serves only as a
			// template; the scene original goes into garbage.
			GameObject source = (GameObject)Instantiate(sceneHumans[i].gameObject);
			source.name = sceneHumans[i].gameObject.name + "_source";
			source.SetActive(false);
			enemies.Add(source);
			garbage.Add(sceneHumans[i].gameObject);
		}
		humans = enemies.ToArray();
		enemies.Clear();
		EnemyBox[] sceneBoxes = GetComponentsInChildren<EnemyBox> (false);
		for (int i = 0; i != sceneBoxes.Length; i++) {

			GameObject source = (GameObject)Instantiate(sceneBoxes[i].gameObject);
			source.name = sceneBoxes[i].gameObject.name + "_source";
			source.SetActive(false);
			enemies.Add(source);
			garbage.Add(sceneBoxes[i].gameObject);
		}
		boxy = enemies.ToArray();
		enemies.Clear();

		EnemyCannon[] sceneCannons = GetComponentsInChildren<EnemyCannon> (false);
		for (int i = 0; i != sceneCannons.Length; i++) {
			
			GameObject source = (GameObject)Instantiate(sceneCannons[i].gameObject);
			source.name = sceneCannons[i].gameObject.name + "_source";
			source.SetActive(false);
			enemies.Add(source);
			garbage.Add(sceneCannons[i].gameObject);
		}

		towers = enemies.ToArray();

		// Subscribed here and removed in OnDisable.
		Stage.EventEndlessLap += OnLap;
		// The first check runs after 1 second, then every 2 seconds.
		InvokeRepeating ("CheckWaves", 1f, 2f); 
	}

	void OnDisable() {
		Stage.EventEndlessLap -= OnLap;
	}

	void CheckWaves() {




		for (int i = 0; i != waves.Count; i++) {
			float rideLength = waves[i].position.z - _CameraPivot.position.z;
			
			// This means more than 20 units behind the camera pivot along z.
			if (rideLength < -20f) {
				waves[i].Translate(0f, 0f, level_length);
				Wave w = waves[i].GetComponent<Wave>();
				if (w!=null)
					w.Reset();
			}
		}

		// Destroyed entries are removed first so the next loop never reads a transform from a
		// destroyed object.
		for (int i= garbage.Count - 1; i >= 0; --i) {
			if (garbage[i] ==  null) {
					garbage.RemoveAt(i);
			}
			
		}
		for (int i= garbage.Count - 1; i >= 0; --i) {
			float rideLength = garbage[i].transform.position.z - _CameraPivot.position.z;
			
			if (rideLength < -20f) {
				Destroy(garbage[i]);
				garbage.RemoveAt(i);
			}
			
		}
	

	}
	void OnLap() {

		// Each lap adds the increments, so with _DurabilityMultiplierNormalInc 1 the multiplier
		// grows by 1 per lap with no upper limit.
		Stage.singleton._DurabilityMultiplierNormal += _DurabilityMultiplierNormalInc;
		Stage.singleton._BulletsSpeedMultipier += _BulletsSpeedMultipierInc;
		GameCamera.singleton.AddScrollSpeed (_ScrollInc);

		TSingleton<GlobalGameData>.singleton.difficultyNormal.damageMultiplier += _DamageMultiplierInc;
		TSingleton<GlobalGameData>.singleton.difficultyNormal.aggressivityMultiplier += _AggressivityMultiplierInc;
		TSingleton<GlobalGameData>.singleton.difficultyNormal.scoreMultiplier += _ScoreMultiplierInc;
		TSingleton<GlobalGameData>.singleton.difficultyNormal.starsMultiplier += _StarsMultiplierInc;

		for (int i = 0; i != humans.Length; i++) {

			Vector3 pos = humans[i].transform.position;
			// Templates move one lap per call: with level_length 500, a template at z 120 moves to
			// 620 and a copy spawns there, then it moves to 1120 on the next lap.
			pos.z+= level_length;
			humans[i].transform.position = pos;

			GameObject spawned =(GameObject)Instantiate(humans[i],pos,Quaternion.identity);
			spawned.SetActive(true);
			// Spawned copies are tracked so CheckWaves can destroy them once they have been
			// passed.
			garbage.Add(spawned); 
		}
		for (int i = 0; i != boxy.Length; i++) {

			Vector3 pos = boxy[i].transform.position;
			pos.z+= level_length;
			boxy[i].transform.position = pos;

			GameObject spawned =	(GameObject)Instantiate(boxy[i],pos,Quaternion.identity);
			spawned.SetActive(true);
			garbage.Add(spawned);
		}
		for (int i = 0; i != towers.Length; i++) {
			
			Vector3 pos = towers[i].transform.position;
			pos.z+= level_length;
			towers[i].transform.position = pos;

			GameObject spawned =	(GameObject)Instantiate(towers[i],pos,Quaternion.identity);
			spawned.SetActive(true);
			garbage.Add(spawned);
		}
	}
}
