/*
 * Makes an enemy chase the player on the NavMesh while a camera renders its mesh, and fire bullets
 * at random intervals. It is destroyed when it goes off screen or when a player bullet touches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyMovement : MonoBehaviour
{
    private NavMeshAgent agent;
    private MeshRenderer meshRenderer;
    private GameObject player;
    public Vector2 timeWait;
    public GameObject bulletPrefab;
    void Start() {
        agent = GetComponent<NavMeshAgent>();
        player = GameObject.Find("Player");
        StartCoroutine("shoot");

        meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    void Update()
    {
        // isVisible is false when no camera draws the child mesh, so an enemy that leaves the view
        // is removed instead of chasing.
        if (meshRenderer.isVisible) {
            agent.SetDestination(player.transform.position);            
        } else {
            print("Not visible");
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Bullet")) {
            Destroy(other.gameObject);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Waits a random time between timeWait.x and timeWait.y, spawns a bullet, then starts a fresh
    /// copy of itself, so firing repeats until the enemy is destroyed.
    /// </summary>
    IEnumerator shoot() {
        float shootInterval = Random.Range(timeWait.x, timeWait.y);
        yield return new WaitForSeconds(shootInterval);
        Instantiate(bulletPrefab, transform.position, Quaternion.identity);
        StartCoroutine("shoot");
    }
}
