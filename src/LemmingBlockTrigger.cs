/*
 * Trigger on a blocker that turns back any object tagged Lemming that enters while moving toward
 * the trigger's centre, e.g. one left of the centre with positive x speed.
 */
using UnityEngine;

public class LemmingBlockTrigger : MonoBehaviour
{
    private Collider collider;

    private void Awake()
    {
        collider = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Lemming")
        {
            Lemming l = other.gameObject.GetComponent<Lemming>();
            if(l)
            {
                // A character already moving away from the centre keeps its direction.
                if(l.transform.position.x < collider.bounds.center.x && l.moveSpeed.x > 0)                
                    l.Turn();                                    
                else if(l.transform.position.x > collider.bounds.center.x && l.moveSpeed.x < 0)                
                    l.Turn();                                    
            }
        }
    }
}
