/*
 * On Start, applies LayerName and Order to this object's Canvas when IsCanvas is set, otherwise to
 * its Renderer. The chosen component must exist.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour {

    public int Order;
    public bool IsCanvas = false;
    public string LayerName = "Default";

    [ExposeInEditor(RuntimeOnly = false)]
    void Start () {
        if (IsCanvas)
        {
            Canvas c = GetComponent<Canvas>();
            c.sortingLayerName = LayerName;
            c.sortingOrder = Order;
        } else
        {
            Renderer r = GetComponent<Renderer>();
            r.sortingLayerName = LayerName;
            r.sortingOrder = Order;
        }
	
	}
}
