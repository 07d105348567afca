/*
 * Moves the object from its start position to destinationPosition over movementTime once
 * OnTriggered is called, looping its audio during the move.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    private Vector3 startPosition;
    public Vector3 destinationPosition;
    public float movementTime = 5f;
    public AudioClip clipDone;
    private bool isTriggered;
    private bool isFinished;
    private AudioSource audioSource;
    private float timePassed;

    private void Awake()
    {
        startPosition = transform.position;
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();       
    }

    void Update()
    {
        if (isTriggered && !isFinished)
        {
            timePassed += Time.deltaTime;
            // The helper's result for timePassed over 0..movementTime feeds Lerp, which clamps it
            // to 0..1.
            float f = GameEngineMath.ScaleValueWithSourceClamped(timePassed, 0f, movementTime, 0f, 1f);
            Vector3 v = Vector3.Lerp(startPosition, destinationPosition, f);
            transform.position = v;

            // On arrival it snaps exactly to the destination, stops the running sound and plays
            // clipDone once if one is set.
            if (timePassed >= movementTime)
            {
                transform.position = destinationPosition;
                isFinished = true;
                audioSource.Stop();

                if(clipDone != null)
                {
                    audioSource.loop = false;
                    audioSource.PlayOneShot(clipDone);
                }
            }
        }
    }

    public void OnTriggered()
    {
        isTriggered = true;
        audioSource.Play();
    }
}
