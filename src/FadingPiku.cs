/*
 * Starts global shader fades between white and black. It enables the _FADING keyword, sets both
 * colours and the start time, and clears the keyword in a coroutine after duration seconds.
 */
using System.Collections;
using UnityEngine;

public class FadingPiku : MonoBehaviour
{

    public void ToBlack(float duration = 1f)
    {
        StartCoroutine(ToBlack_Coroutine(duration));
    }

    IEnumerator ToBlack_Coroutine(float duration = 1f)
    {
        Shader.EnableKeyword("_FADING");
        Shader.SetGlobalColor("_FadingFrom", Color.white);
        Shader.SetGlobalColor("_FadingTo", Color.black);
        // The fade length itself is never sent to shaders; duration only controls when the keyword
        // is turned off.
        Shader.SetGlobalFloat("_FadingStart", Time.time);

        yield return new WaitForSeconds(duration);
        Shader.DisableKeyword("_FADING");
    }

    public void ToWhite(float duration = 1f)
    {
        StartCoroutine(ToWhite_Coroutine(duration));
    }

    IEnumerator ToWhite_Coroutine(float duration = 1f)
    {
        Shader.EnableKeyword("_FADING");
        Shader.SetGlobalColor("_FadingFrom", Color.black);
        Shader.SetGlobalColor("_FadingTo", Color.white);
        Shader.SetGlobalFloat("_FadingStart", Time.time);

        Shader.EnableKeyword("_FADING");

        yield return new WaitForSeconds(duration);
        Shader.DisableKeyword("_FADING");
    }

}
