/*
 * Spawns a level's enemies one at a time at random points, chaining Invoke calls 1.5 seconds apart
 * until maxSpawned is reached. Spawn points are grandchildren of the child whose index is the
 * level minus one. Once all enemies have spawned and no Enemy-tagged object remains, it pulls the
 * player toward the center every frame.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public Vector2 xLimits;
    public Vector2 zLimits;
    public GameObject enemyPrefab;
    public float spawnHeight;
    private Vector3 spawnPos;

    public float spawned;

    public float maxSpawned = 5;

    public GameObject player;
    private LevelsManager levelsManager;
    private GameObject enemy;
    
    void Start()
    {
        Invoke("Spawn", 1f);
        player = GameObject.Find("Player");
        levelsManager = GameObject.Find("LevelsManager").GetComponent<LevelsManager>();
    }

    void Update() {
        // spawned only moves in whole steps, and PlayerMovement resets it to 0 after the level
        // switch, which ends these calls.
        if (spawned == maxSpawned && GameObject.FindGameObjectsWithTag("Enemy").Length == 0) {
            print("Yey");
            player.GetComponent<PlayerMovement>().moveToCenter();
        }
    }
    
    public void Spawn() {
        // On level 2 it uses child 1, then a random child of that, then a random child of that
        // one.
        int randomSpawn = Random.Range(0, transform.GetChild(levelsManager.level - 1).childCount);
        Transform spawnPos = transform.GetChild(levelsManager.level - 1).GetChild(randomSpawn);

        randomSpawn = Random.Range(0, spawnPos.childCount);
        spawnPos = spawnPos.GetChild(randomSpawn);
        // A point within 1 unit of the player on x is rejected, and a new one is drawn immediately
        // with no delay.
        if (Mathf.Abs(spawnPos.position.x - player.transform.position.x) < 1f) {
            Spawn();
            return;
        }
        enemy = Instantiate(enemyPrefab, spawnPos.transform.position, Quaternion.identity);
        
        spawned++;
        if (spawned < maxSpawned) {
            Invoke("Spawn", 1.5f);
        }
    }

    private void IsVisible() {
        if (enemy.GetComponentInChildren<MeshRenderer>().isVisible) {
            print("Is visible");
            spawned++;
            if (spawned < maxSpawned) {
                Invoke("Spawn", 1.5f);
            }
        } else {
            print("Is not visible");
            Destroy(enemy);
            Invoke("Spawn", 1.5f);
        }
    }
}
