/*
 * Slides a bump point along a path on the straw's line material. Start caches the shader property
 * ID and sets the starting point, and each frame Update samples the path at a looping 0..1
 * parameter.
 */
using UnityEngine;

public class Straw : MonoBehaviour
{
    public LineRenderer lr;
    public Transform point;

	public PathBase path;

    private Material mat;

    public float speed = 1;

    private const string pos_STRING = "_BumpP";
    private int pos_ID;

    private void Start()
    {
        pos_ID = Shader.PropertyToID(pos_STRING);
        // lr.material returns a per-renderer instance. Assigning it back as sharedMaterial makes
        // later SetVector calls edit that one copy.
        mat = lr.material;
        lr.sharedMaterial = mat;
        mat.SetVector(pos_ID, point.position);
    }

    void Update()
    {
        // Repeat wraps time × speed into [0, 1), so speed 0.5 completes one pass every 2 seconds.
        mat.SetVector(pos_ID,path.GetPoint(Mathf.Repeat(Time.time * speed,1)));
    }
}
