/*
 * Renders a second camera into a screen-sized render texture shown on a quad, then fades that quad
 * out over a quarter second after each Flash call. Flash copies the target camera's position and
 * orthographic size, stores an offset, restarts the timer, and turns on this component, both
 * cameras and the quad. LateUpdate then fades alpha from 1 to 0, keeps both cameras' size matched
 * to the target, and places the camera at the target plus the offset. Once the timer passes the
 * duration, LateUpdate calls Kill. Start must run before Flash, because it creates the material
 * and texture that Flash writes to.
 */
using UnityEngine;

public class HQ_AirVent_CameraManager : MonoBehaviour
{
    /// <summary>
    /// Fade length in seconds, shared by every instance; LateUpdate divides elapsed time by it to
    /// get fade progress.
    /// </summary>
    private static float duration_fade = .25f;
    public Transform transform_Quad;
    public MeshRenderer renderer_Quad;
    public Camera cam, cam_playerOverdraw;
    public Transform transform_cam;
    private RenderTexture renderTexture;

    private float CurrentTime;
    private Material mat_camera;


    private Vector3 CurrentOffset = Vector3.zero;
    public float offset_z = 1f;
    private Color color_camera = Color.white;
    public Transform targetCamera_transform;
    public Camera targetCamera_component;

    // Property ----------------------------------------------
    private bool _canPikuBeDetected = true;
    public bool canPikuBeDetected
    {
        get
        {
            return _canPikuBeDetected;
        }
        set
        {
            _canPikuBeDetected = value;
        }
    }

    private void Start()
    {
        // The texture is sized to the screen at startup, with a 24-bit depth buffer, and is not
        // resized later.
        renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        renderTexture.filterMode = FilterMode.Point;
        renderTexture.antiAliasing = 2;
        cam.targetTexture = renderTexture;
        // Reading .material gives this renderer its own material instance, so alpha changes here
        // don't affect other renderers; OnDestroy destroys that instance.
        mat_camera = renderer_Quad.material;
        renderer_Quad.sharedMaterial = mat_camera;
        mat_camera.mainTexture = renderTexture;
        // Stays off until Flash enables it, so LateUpdate does no work between flashes.
        enabled = false;
    }

    private void OnDestroy()
    {
        if (cam != null)
            cam.targetTexture = null;
        if (renderTexture != null)
        {
            renderTexture.Release();
            Destroy(renderTexture);
        }
        if (mat_camera != null)
            Destroy(mat_camera);
    }

    private void LateUpdate()
    {
        // Progress from 0 to 1; e.g. after 0.1 s, 0.1 / 0.25 = 0.4, giving alpha 0.6. Time only
        // advances while progress is below 1, so the frame that reaches 1 draws alpha 0 and then
        // turns everything off.
        var timeAlpha = CurrentTime / duration_fade;
        if (timeAlpha >= 1)
        {
            timeAlpha = 1f;
            Kill();
        }
        else
        {
            CurrentTime += Time.deltaTime;
        }

        UpdateMaterial(1 - timeAlpha);
        CheckQuadSize();
        cam.orthographicSize = cam_playerOverdraw.orthographicSize = targetCamera_component.orthographicSize;
        transform_cam.position = targetCamera_transform.position + CurrentOffset;
    }

    public void Flash(Vector2 offset)
    {
        color_camera.a = 1f;
        mat_camera.color = color_camera;

        CheckQuadSize();
        // The Vector2 fills only x and y; z is then taken from offset_z, so the camera sits at
        // that depth relative to the target.
        CurrentOffset = offset;
        CurrentOffset.z = offset_z;

        CurrentTime = 0;

        // The first frame uses no offset; LateUpdate adds CurrentOffset from the next frame on.
        transform_cam.position = targetCamera_transform.position;
        cam.orthographicSize = cam_playerOverdraw.orthographicSize = targetCamera_component.orthographicSize;
        enabled = renderer_Quad.enabled =
        cam.enabled = cam_playerOverdraw.enabled = true;
    }

    public void Kill()
    {
        enabled = renderer_Quad.enabled =
        cam.enabled = cam_playerOverdraw.enabled = false;
    }

    private void UpdateMaterial(float alphaValue)
    {
        color_camera.a = alphaValue;
        mat_camera.color = color_camera;
    }

    private void CheckQuadSize()
    {
        // Rescales the quad only when its x or y scale differs from the player camera rectangle,
        // so it follows changes to that rectangle's size.
        if (transform_Quad.localScale.x != LevelSpecific.S.PikuCam.camRect.width || transform_Quad.localScale.y != LevelSpecific.S.PikuCam.camRect.height)
            transform_Quad.localScale = new Vector3(LevelSpecific.S.PikuCam.camRect.width, LevelSpecific.S.PikuCam.camRect.height, 1f);
    }
}
