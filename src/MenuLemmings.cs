/*
 * Spawns lemmingPrefab at this object's position after random delays of minSpawn to maxSpawn
 * seconds, while lemmingsActive is below lemmingsMax.
 */
using UnityEngine;

public class MenuLemmings : MonoBehaviour
{
  public Lemming lemmingPrefab;
  public float minSpawn = 1;
  public float maxSpawn = 5;
  public float nextSpawn;
  public int lemmingsMax;
  public int lemmingsActive;

  void Start()
  {
    nextSpawn = Random.Range(minSpawn, maxSpawn);
  }

  void Update()
  {
    nextSpawn -= Time.deltaTime;
    // At the cap the timer keeps counting down, so a freed slot spawns at once.
    if (nextSpawn <= 0 && lemmingsActive < lemmingsMax)
    {
      Instantiate(lemmingPrefab, transform.position, Quaternion.identity);
      lemmingsActive++;
      nextSpawn = Random.Range(minSpawn, maxSpawn);
    }
  }
}
