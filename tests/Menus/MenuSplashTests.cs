/*
 * Builds a two-scene build list whose first scene holds a splash with two logos and an autosave
 * notice, loads it, and checks the splash at three points: while the first logo is mid-fade, after
 * both logos have had their delay and duration, and after the notice's one-second display, when
 * the title scene at build index 1 is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuSplashTests : SaveTest
{
    [Fact]
    public void SplashFadesBothLogosThenActivatesTheTitleSceneOnceEveryTimerHasRun()
    {
        SplashScreenManager splash = null;
        SpriteRenderer first = null;
        AutoText notice = null;
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("Splash", () =>
        {
            splash = Make<SplashScreenManager>();
            first = new GameObject("logo1").AddComponent<SpriteRenderer>();
            // The second logo's 2 s delay equals the first logo's 2 s duration, so by 4.1 s in
            // total both logo timers (2 + 2) have passed.
            splash.logo1 = new SplashScreenManager.Logo { image = first, fadeRate = 1f, fadeDelay = 0f, duration = 2f };
            splash.logo2 = new SplashScreenManager.Logo { image = new GameObject("logo2").AddComponent<SpriteRenderer>(), fadeRate = 1f, fadeDelay = 2f, duration = 2f };
            splash.AutoSaveObject = new GameObject("autosave");
            notice = MenuKit.Label(MenuKit.Sheet("dontTurnOff_pc", "Don't turn off (PC)", "dontTurnOff_console", "Don't turn off (console)"), splash.AutoSaveObject.transform);
            splash.autoText_autosave = notice;
            splash.AutoSaveDisplayDuration = 1f;
        });
        SceneManager.AddToBuild("Title");
        SceneManager.LoadScene(0);

        EngineLoop.Run(0.5f);
        // With a fade rate of 1 per second, the assert expects 0.5 s of fading to put the first
        // logo's alpha near 0.5, hence the 0.4 to 0.6 window.
        Assert.InRange(first.color.a, 0.4f, 0.6f);
        Assert.False(splash.AutoSaveObject.activeSelf);
        Assert.False(SceneManager.GetSceneByName("Title").IsValid());

        EngineLoop.Run(3.6f);
        Assert.True(splash.AutoSaveObject.activeSelf);
        Assert.Equal("Don't turn off (PC)", notice.text.text);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);

        EngineLoop.Run(1.2f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }
}
