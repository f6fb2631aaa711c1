/*
 * Advances to the next level. It hands control to the next player object and plays that level's
 * Animator trigger; after a delay it rebuilds the NavMesh and restarts enemy spawning. Reaching
 * level 3 shows the win screen instead.
 */
using UnityEngine;
using UnityEngine.AI;

public class LevelsManager : MonoBehaviour
{
    public int level = 1;

    public GameObject[] levels;

    public GameObject[] player;

    NavMeshSurface surface;

    public GameObject floor;
    public GameObject winCanvas;

    void Start() {
        surface = GameObject.Find("NavMesh").GetComponent<NavMeshSurface>();
    }

    void Update() {
        
    }
    
    public void ChangeLevel() {
        level++;
        player[level - 1].GetComponent<PlayerMovement>().enabled = true;
        player[level - 1].GetComponent<PlayerShoot>().enabled = true;
        player[level - 1].GetComponent<PlayerMovement>().dontMoveYet = true;
        player[level - 1].GetComponent<StayAtMiddle>().enabled = false;
        // Going from level 1 to level 2 fires the trigger "ChangeLevel2" on the Animator of the
        // first level object.
        string animation = "ChangeLevel" + level.ToString();
        levels[0].GetComponent<Animator>().SetTrigger(animation);
        if (level == 3) {
            winCanvas.SetActive(true);
        } else {
            floor.GetComponent<MeshRenderer>().receiveShadows = false;
            floor.layer = 0;
            // BuildMesh runs 1.25 seconds later, and until it does, dontMoveYet keeps the new
            // player from taking click orders.
            Invoke("BuildMesh", 1.25f);
        }
    }

    public void BuildMesh() {
        surface.BuildNavMesh();
        player[level - 1].GetComponent<NavMeshAgent>().enabled = true;
        GameObject.Find("EnemySpawner").GetComponent<EnemySpawner>().Spawn();
        player[level - 1].GetComponent<PlayerMovement>().dontMoveYet = false;
    }
}
