/*
 * The inventory window: a page of compartments for the objects and one for the hats, of which one
 * shows at a time. Open shows the window on a page, Close hides it, SwitchType turns to the other
 * page, Shake(direction, strength) jolts the window sideways (strength in pixels toward direction,
 * dying out over shakeDuration), as when the selection wraps over to the other page.
 */
using UnityEngine;

public class UI_InventoryWindow : MonoBehaviour
{
    public Canvas selfCanvas;
    public RectTransform rect_window;
    public GameObject page_objects;
    public GameObject page_hats;

    public UI_InventoryCompartment[] Objects_Compartments;
    public UI_InventoryCompartment[] Hats_Compartments;

    public InventoryManager.InventoryType currentType;
    public bool isOpen;

    public float shakeDuration = 0.3f;
    private float shakeTime;
    private float shakeAmplitude;
    private Vector2 restPosition;
    private bool isShaking;

    void Start()
    {
        if (!isShaking)
        {
            enabled = false;
        }
    }

    public void Open(InventoryManager.InventoryType type)
    {
        isOpen = true;
        if (selfCanvas)
        {
            selfCanvas.enabled = true;
        }
        SwitchType(type);
    }

    public void Close()
    {
        isOpen = false;
        StopShake();
        if (selfCanvas)
        {
            selfCanvas.enabled = false;
        }
    }

    public void SwitchType(InventoryManager.InventoryType type)
    {
        currentType = type;
        if (page_objects)
        {
            page_objects.SetActive(type == InventoryManager.InventoryType.OBJECTS);
        }
        if (page_hats)
        {
            page_hats.SetActive(type == InventoryManager.InventoryType.HATS);
        }
    }

    public void Shake(int direction, int strength)
    {
        if (!rect_window)
        {
            return;
        }
        if (!isShaking)
        {
            restPosition = rect_window.anchoredPosition;
        }
        isShaking = true;
        shakeTime = 0;
        shakeAmplitude = direction * strength;
        rect_window.anchoredPosition = restPosition + Vector2.right * shakeAmplitude;
        enabled = true;
    }

    void Update()
    {
        if (!isShaking)
        {
            enabled = false;
            return;
        }

        shakeTime += Time.unscaledDeltaTime;
        float t = shakeTime / shakeDuration;
        if (t >= 1)
        {
            StopShake();
            return;
        }

        // A swing back and forth around the rest position, twice, fading out.
        float offset = shakeAmplitude * (1 - t) * Mathf.Cos(t * Mathf.PI * 4);
        rect_window.anchoredPosition = restPosition + Vector2.right * offset;
    }

    void StopShake()
    {
        if (isShaking && rect_window)
        {
            rect_window.anchoredPosition = restPosition;
        }
        isShaking = false;
        enabled = false;
    }
}
