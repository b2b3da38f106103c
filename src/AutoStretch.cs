using UnityEngine;

public class AutoStretch : MonoBehaviour
{
    public Transform positionTransform;
    public Transform deformTransform;
    Vector2 lastPosition;
    public float multiplier = 0.1f;

    void Start()
    {
        lastPosition = positionTransform.position;
    }

    void LateUpdate()
    {
        Vector2 currentPosition = positionTransform.position;
        Vector2 newBallPosition = currentPosition - lastPosition;
        newBallPosition.x *= multiplier;
        newBallPosition.y *= multiplier;
        // calculate rotation
        float angle = Mathf.Atan2(newBallPosition.y, newBallPosition.x) * Mathf.Rad2Deg;
        deformTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        float xAmt = 1.0f + newBallPosition.magnitude; // the amount to scale by in the x axis
        float yAmt = UnityEngine.Mathf.Sqrt(1.0f / xAmt); // the amount to scale by in the y axis
        deformTransform.localScale = new Vector3(xAmt, yAmt, 1f);
        lastPosition = positionTransform.position;
    }
}
