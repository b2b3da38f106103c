/*
 * The "press to go on" key shown under a dialogue bubble once its line is fully typed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueKey : MonoBehaviour
{
    public Image keyImage;
    public bool isOpen;

    public void Launch()
    {
        isOpen = true;
        if (keyImage)
        {
            keyImage.enabled = true;
        }
    }

    public void Close()
    {
        isOpen = false;
        if (keyImage)
        {
            keyImage.enabled = false;
        }
    }
}
