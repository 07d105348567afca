/*
 * Spawns prefabLemming at spawnPoint until lemmingsToSpawn reaches zero: first the start delay,
 * then one every delaySpawn seconds.
 */
using UnityEngine;

public class LemmingsManager : MonoBehaviour
{
    public int lemmingsToSpawn;
    public int lemmingsSpawned;
    public float delayFirstSpawn;
    public float delaySpawn;
    public Transform spawnPoint;
    public GameObject prefabLemming;
    private float nextSpawn;

    void Start()
    {
        // Starting at zero makes the first spawn come in the frame after the start delay has run
        // out.
        nextSpawn = 0;
    }

    private void Spawn()
    {
        Instantiate(prefabLemming, spawnPoint.position, Quaternion.identity);
        lemmingsSpawned++;
        lemmingsToSpawn--;
    }

    void Update()
    {
        if (lemmingsToSpawn <= 0) return;

        if(delayFirstSpawn > 0)
        {
            delayFirstSpawn -= Time.deltaTime;
            return;
        }

        nextSpawn -= Time.deltaTime;
        if (nextSpawn <= 0)
        {
            Spawn();
            nextSpawn = delaySpawn;
        }
    }
}
