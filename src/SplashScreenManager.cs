/*
 * Fades two logo sprites in and out on their own schedules, shows an autosave notice once the
 * second logo's window ends, and activates the next scene by build index once all three windows
 * have passed. That scene loads in the background from the start. Alpha moves by fadeRate per
 * second in the cached transparency colors, which are written back to the sprites each frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenManager : MonoBehaviour
{
    [System.Serializable]
    public struct Logo
    {
        public SpriteRenderer image;
        [Tooltip("Increase for faster fade")]
        public float fadeRate;
        [Tooltip("Time delay from start of scene before this logo begins fade in")]
        public float fadeDelay;
        [Tooltip("Length of time this logo will spend fading in, displaying, then fading out")]
        public float duration;
    }

    public Logo logo1;
    public Logo logo2;
    public GameObject AutoSaveObject;
    public AutoText autoText_autosave;
    public float AutoSaveDisplayDuration;
    private float AutoSaveStartTime;

    Color transparency1;
    Color transparency2;
    float startTime;

    AsyncOperation nextScene;

    const string autosave_console = "dontTurnOff_console";
    const string autosave_pc = "dontTurnOff_pc";

    void Start()
    {
        startTime = Time.time;

        transparency1 = logo1.image.color;
        transparency1.a = 0;
        logo1.image.color = transparency1;

        transparency2 = logo2.image.color;
        transparency2.a = 0;
        logo2.image.color = transparency2;

        // Loading begins now, but activation waits until Update sets allowSceneActivation.
        nextScene = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
        nextScene.allowSceneActivation = false;

        AutoSaveObject.SetActive(false);
        // Input context 0 picks the PC autosave text; any other value picks the console text.
        autoText_autosave.SetTextID((int)GameManager.CurrentInputContext == 0 ? autosave_pc : autosave_console);
    }

    void Update()
    {
        float timeSinceStart = Time.time - startTime;

        if (timeSinceStart >= logo1.fadeDelay)
        {
            // Fades in while Time.time minus fadeDelay is at most half the duration; with delay 1
            // and duration 4, alpha rises until Time.time 3, then falls.
            if (Time.time - logo1.fadeDelay <= logo1.duration / 2)
            {
                transparency1.a += Time.deltaTime * logo1.fadeRate;
                logo1.image.color = transparency1;
            }

            else
            {
                transparency1.a -= Time.deltaTime * logo1.fadeRate;
                logo1.image.color = transparency1;
            }
        }

        if (timeSinceStart >= logo2.fadeDelay)
        {
            if (Time.time - logo2.fadeDelay <= logo2.duration / 2)
            {
                transparency2.a += Time.deltaTime * logo2.fadeRate;
                logo2.image.color = transparency2;
            }
                
            else
            {
                transparency2.a -= Time.deltaTime * logo2.fadeRate;
                logo2.image.color = transparency2;
            }
        }

        // The activeSelf check records AutoSaveStartTime only on the first frame after the second
        // logo's window ends.
        if (timeSinceStart >= (logo2.fadeDelay + logo2.duration) && !AutoSaveObject.activeSelf)
        {
            AutoSaveStartTime = timeSinceStart;
            AutoSaveObject.SetActive(true);
        }

        // Until the notice appears, AutoSaveStartTime is 0, so the logo conditions stop the last
        // check from passing early.
        if ((timeSinceStart > (logo1.fadeDelay + logo1.duration)) && (timeSinceStart > (logo2.fadeDelay + logo2.duration)) && (timeSinceStart > AutoSaveStartTime + AutoSaveDisplayDuration))
        {
            nextScene.allowSceneActivation = true;
        }
    }
}
