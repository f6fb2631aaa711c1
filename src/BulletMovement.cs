/*
 * Steps a bullet toward a destination fixed when it spawns, and destroys it five seconds later
 * whether or not it has arrived.
 */
using UnityEngine;

public class BulletMovement : MonoBehaviour
{
    public Transform infTarget;
    public float speed;

    public int type;
    void Start() {
        Invoke("autoDestroy", 5f);
        // Type 1 takes the player's last shot target, type 2 the player's current position, and
        // any other type leaves infTarget where it was placed.
        if (type == 1) {
            infTarget.position = GameObject.Find("Player").GetComponent<PlayerShoot>().target.position;
        } else if (type == 2) {
            infTarget.position = GameObject.Find("Player").transform.position;
        }
    }
    
    void Update()
    {
        float step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, infTarget.position, step);
    }

    void autoDestroy() {
        Destroy(gameObject);
    }
}
