/*
 * Plays its AudioSource whenever an object tagged Lemming collides with it.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour
{
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.CompareTag("Lemming"))
        {
            audioSource.Play();
        }
    }
}
