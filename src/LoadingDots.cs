/*
 * Animates a text field through one, two and three dots every half second, then back to one.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingDots : MonoBehaviour
{
    private Text text;
    private int dots = 1;

    void Start()
    {
        text = GetComponent<Text>();
        text.text = ".";
        InvokeRepeating("UpdateDots", 0.5f, 0.5f);
    }

    void UpdateDots()
    {
        dots++;
        if (dots > 3)
        {
            text.text = ".";
            dots = 1;
        }
        else
        {
            string s = string.Empty;
            for (int i = 0; i < dots; i++) s += ".";
            text.text = s;
        }
    }    
}
