/*
 * Moves the player with a NavMeshAgent toward the clicked point and runs the level handoff. While
 * moveToCenter is called each frame, the player slides to the center object. On arrival it calls
 * LevelsManager.ChangeLevel, spawns a replacement body, moves its first child under that body as
 * the new Player, resets the spawner and destroys itself. Touching an enemy bullet shows the death
 * screen.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerMovement : MonoBehaviour
{
    private Rigidbody rb;
    public Transform aimer;
    public NavMeshAgent agent;
    private bool grounded = true;
    public Camera cam;
    public float moveSpeed = 4500f;
    public float centerSpeed = 4500f;

    public float frameRate;
    public Texture2D crossHair;

    public bool canMove = true;

    private LevelsManager levelsManager;

    public GameObject center;

    public bool dontMoveYet;

    public GameObject playerMesh;

    public GameObject deadCanvas;
    void Start()
    {
        Cursor.SetCursor(crossHair, new Vector2(380, 380), CursorMode.Auto);
        levelsManager = GameObject.Find("LevelsManager").GetComponent<LevelsManager>();
    }

    void Update() {
        // Only x and z are compared, after rounding to four decimals; MoveTowards lands exactly on
        // the target once within one step, so this matches when the slide ends.
        if (!canMove && System.Math.Round(transform.position.x, 4) == System.Math.Round(center.transform.position.x, 4) && System.Math.Round(transform.position.z, 4) == System.Math.Round(center.transform.position.z, 4)) {
            print("In the center");
            levelsManager.ChangeLevel();
            GameObject player = Instantiate(playerMesh, transform.position, Quaternion.Euler(0, 45, 0));            
            player.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            player.transform.parent = transform.parent;
            // The first child becomes the next player. It is renamed Player so GameObject.Find can
            // locate it, and reparented before this object is destroyed so that it survives the
            // destroy.
            GameObject mesh = transform.GetChild(0).gameObject;
            mesh.name = "Player";
            mesh.transform.parent = player.transform;

            GameObject.Find("EnemySpawner").GetComponent<EnemySpawner>().player = mesh;
            GameObject.Find("EnemySpawner").GetComponent<EnemySpawner>().spawned = 0;
            Destroy(gameObject);
            
        }
        frameRate = 1/Time.deltaTime;
    }

    void Awake() {
        rb = GetComponent<Rigidbody>();
    }
    void LateUpdate()
    {
        if (canMove) {
            Movement();
        }
    }

    void Movement() {
        if (Input.GetMouseButtonDown(0) && !dontMoveYet) {
            RaycastHit hit;

            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit)) {
                agent.SetDestination(hit.point);
            }
        }
    }

    public void moveToCenter(){
        agent.enabled = false;
        // Each call moves only one frame's step, so the slide lasts only while EnemySpawner keeps
        // calling this every frame; disabling the agent stops it from overriding the position.
        float step = centerSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.transform.position.x, transform.position.y, center.transform.position.z), step);
        canMove = false;
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "EnemyBullet") {
            deadCanvas.SetActive(true);
        }
    }
}
