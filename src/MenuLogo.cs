/*
 * Bobs the logo around a point 250 scaled pixels from the left and 200 from the top, swinging ±50
 * horizontally, ±40 vertically and ±20 degrees in rotation, each at its own rate.
 */
using UnityEngine;

public class MenuLogo : MonoBehaviour
{
  private Vector3 orgPos;
  private float scaleFactor;

  private void Start()
  {
    scaleFactor = transform.parent.GetComponent<Canvas>().scaleFactor;
    orgPos = new Vector3(250.0f * scaleFactor, Screen.height - 200.0f * scaleFactor, 0.0f);
  }

  private void Update()
  {
    transform.position = new Vector3(orgPos.x + Mathf.Sin(Time.timeSinceLevelLoad * 3.0f) * 50.0f * scaleFactor, orgPos.y + Mathf.Cos(Time.timeSinceLevelLoad * 4.0f) * 40.0f * scaleFactor, orgPos.z);
    transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Sin(Time.timeSinceLevelLoad * 2.5f) * 20.0f);
  }
}
