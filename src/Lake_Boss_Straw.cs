/*
 * Slides a bump point along the nodes path at a constant speed and feeds its position and size to
 * the renderer's material every frame. The path runs from the first node to the last, then snaps
 * back to the first. SetSize starts a timed lerp of sizeMultiplier, and UpdateSize applies it
 * every frame whether or not shouldMove is set, so size changes still play while the bump is
 * stopped.
 */
using UnityEngine;

public class Lake_Boss_Straw : MonoBehaviour 
{
    private const string size_STRING = "_BumpSize";
    private const string pos_STRING = "_BumpP";

    private int pos_ID;
    private int size_ID;

    public Transform[] nodes;
    public MeshRenderer meshRenderer;
    private Material mat;
    public Transform selfTransform;
    private int currentIndex;
    private float reachDistance = 0.05f;
    public float zOffset = 0.1f;
    public float speed = 5f;
    private Vector3 currentPosition = Vector3.zero;
    public bool shouldMove = true;

    public Rigidbody2D rb;
    public float bumpSize = 1f;
    public float sizeMultiplier = 1f;
    private float sizeOnStart = 1f;
    private float sizeOnEnd = 1f;
    private bool isUpdatingSize;
    private float sizeDuration;
    private float sizeCurrentTime;



    private void Start()
    {
        // Reading material gives this renderer its own copy, and assigning it back as
        // sharedMaterial keeps every later SetFloat and SetVector call on that one instance.
        mat = meshRenderer.material;
        meshRenderer.sharedMaterial = mat;

        pos_ID = Shader.PropertyToID(pos_STRING);
        size_ID = Shader.PropertyToID(size_STRING);

        currentPosition = nodes[0].position;

        mat.SetFloat(size_ID, bumpSize * sizeMultiplier);
    }


    private void Update()
    {
        if (shouldMove) {
            currentPosition = Vector2.MoveTowards(currentPosition, nodes[currentIndex + 1].position, Time.deltaTime * speed);

            // The test is on squared length, so 0.05 means within about 0.22 units. With three
            // nodes: reaching node 1 sets index 1, reaching node 2 sets index 2, and since 3 >= 3
            // it resets to node 0.
            if ((nodes[currentIndex + 1].position - currentPosition).sqrMagnitude < reachDistance) {
                currentIndex++;
                if (currentIndex + 1 >= nodes.Length) {
                    currentIndex = 0;
                    currentPosition = nodes[0].position;
                }
            }

            currentPosition.z = selfTransform.position.z + zOffset;
            mat.SetVector(pos_ID, currentPosition);
        }

        UpdateSize();
    }


    public void SetSize(float newSize, float duration)
    {
        sizeOnStart = sizeMultiplier;
        sizeOnEnd = newSize;
        sizeDuration = duration;
        sizeCurrentTime = 0f;
    }


    private void UpdateSize()
    {
        float t = sizeDuration > 0f ? sizeCurrentTime / sizeDuration : 1f;

        if (t >= 1f) {
            t = 1f;
            isUpdatingSize = false;
        }
        else {
            sizeCurrentTime += Time.deltaTime;
        }

        sizeMultiplier = Mathf.Lerp(sizeOnStart, sizeOnEnd, t);
        mat.SetFloat(size_ID, bumpSize * sizeMultiplier);
    }


    private void OnDrawGizmosSelected()
    {
        GizmosX.DrawCross(currentPosition, 0.4f, Color.yellow);
    }
}
