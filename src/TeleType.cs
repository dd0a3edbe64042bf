/*
 * Animates trailing dots on a text label, adding one every half second.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TeleType : MonoBehaviour
{
    public TextMeshProUGUI text;

    IEnumerator Start()
    {
        var textDefault = text.text;
        int counter = 3;
        while (true)
        {
            text.text += ".";
            // Starting at 3, the first three passes show 1, 2 and 3 dots. On the fourth pass the
            // added dot is wiped at once, so the text returns to its plain form and the cycle
            // repeats.
            if (counter == 0)
            {
                text.text = textDefault;
                counter = 4;
            }

            counter--;
            yield return new WaitForSeconds(.5f);
        }
    }
}
