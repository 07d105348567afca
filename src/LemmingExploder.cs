/*
 * Counts down a character's fuse, showing whole seconds and playing a tick each time the displayed
 * number changes.
 */
using TMPro;
using UnityEngine;

public class LemmingExploder : MonoBehaviour
{
    public Lemming lemming;    
    public TextMeshPro textMesh;
    public float timeLeft;
    int timeLeftSeconds;
    private int timeLeftSecondsCalc;
    private bool playedOhOh;
    private bool exploded;
    private bool firstChange;

    void Update()
    {
        if (exploded) return;

        timeLeft -= Time.deltaTime;

        // At 0.6 s left, the character halts and says oh-oh, once.
        if (timeLeft < 0.6f && !playedOhOh)
        {
            lemming.Idle();
            lemming.SayOhOh();
            playedOhOh = true;            
        }

        // The shown number is the truncated time plus one, so 2.3 shows 3; crossing 2.0 changes it
        // to 2 and ticks.
        if (timeLeftSeconds != (int)timeLeft + 1 || firstChange || timeLeft <= 0)
        {
            timeLeftSeconds = (int)timeLeft + 1;
            lemming.PlayCountdown();
            // At zero it explodes once and disables itself, so Update stops.
            if (timeLeft <= 0)
            {
                lemming.DoExplode();
                exploded = true;
                gameObject.SetActive(false);
            }
            else
            {
                textMesh.text = timeLeftSeconds.ToString();
            }
            firstChange = false;
        }       
    }


    public void TurnText()
    {
        textMesh.gameObject.transform.Rotate(new Vector3(0, 180, 0));
    }

    public void ExplodeImmediately()
    {        
        timeLeft = 0;
    }
}
