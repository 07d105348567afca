/*
 * Keeps a UI line from being more opaque than either endpoint image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitLineAlpha : MonoBehaviour
{
    private GameEngineUILineConnection connection;
    private Image leftImage, rightImage;

    void Awake()
    {
        connection = GetComponent<GameEngineUILineConnection>();
        leftImage = connection.from.GetComponent<Image>();
        rightImage = connection.to.GetComponent<Image>();
    }

    void LateUpdate()
    {
        Color c = connection.color;
        
        Color cLeft = leftImage.color;
        Color cRight = rightImage.color;

        // Alpha is only lowered, e.g. a line at 1 between endpoints at 0.4 and 0.7 becomes 0.4.
        if (c.a > cLeft.a) c.a = cLeft.a;
        if (c.a > cRight.a) c.a = cRight.a;

        connection.color = c;
    }
}
