/*
 * Tracks where the mouse points on Ground or Enemy colliders and keeps an aimer there at a fixed
 * height. On a right-click it moves the target to the aimer and spawns a bullet at the player.
 */
using UnityEngine;

public class PlayerShoot : MonoBehaviour
{
    public Transform aimer;
    public Transform target;

    public GameObject bulletPrefab;
    bool grounded = false;
    public float height;
    void Start()
    {
    }

    void Update()
    {
        // grounded reflects the latest FixedUpdate raycast, and when the ray hits nothing it keeps
        // its previous value.
        if (Input.GetMouseButtonDown(1) && grounded) {
            target.position = aimer.position;
            Shoot();
        }
    }

    void FixedUpdate() {
        RaycastHit hit;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
            if (hit.collider.tag == "Ground" || hit.collider.tag == "Enemy") {
                grounded = true;
                aimer.position = hit.point;
                print(height);
                aimer.position = new Vector3(hit.point.x, height, hit.point.z);
                
                Debug.DrawLine(transform.position, hit.point);
                
            } else {
                grounded = false;
            }
        }
    }

    private void Shoot(){
        Instantiate(bulletPrefab, transform.position, Quaternion.identity);
    }
}
