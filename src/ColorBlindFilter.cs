/*
 * Colour-blindness image filter that PikuCamera adds to its camera. The image effect itself is drawn by
 * the renderer, which isn't reproduced; the component marks the camera as filtered.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ColorBlindFilter : MonoBehaviour
{
}
