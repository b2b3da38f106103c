/*
 * Tests the story slideshow from start to finish. The test builds a SlideshowManager on a canvas
 * with a two-entry picture pool, a text bubble and a fake text, then launches a two-slide show. It
 * then checks four stages in order: how the first picture slides in, how its line is typed, that
 * the slide waits until the dialogue button is pressed, and that the last press sends the final
 * picture away and closes the bubble. Every check uses fixed frame times, so the asserted
 * positions and letter counts follow from elapsed seconds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The slideshow slides each picture in, types its lines out and waits for btn 5.
public class StorySlideshowTests : EngineTest
{
    [Fact]
    public void TwoSlidesSlideInTypeTheirLineAndAdvanceOnTheDialogueButton()
    {
        // Row gives each row a single set of lines, so the language is pinned to English before
        // the slideshow reads them.
        Pikuniku.Persistence.Settings.S.Language = languageEnum.EN;
        var level = Level();
        // Each slide's segment names a row of this level scene sheet, and the typed texts asserted
        // later come from these two rows.
        level.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
        level.SceneDialogues.list["one"] = StoryRig.Row(default(DialExpression), new[] { "Once upon a time" });
        level.SceneDialogues.list["two"] = StoryRig.Row(default(DialExpression), new[] { "The end" });

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var manager = canvas.AddComponent<SlideshowManager>();
        manager.beforePosition = new Vector2(0f, -600f);
        manager.afterPosition = new Vector2(0f, 800f);
        // One pool entry per slide; the test expects slide i to use entry i (its sprite is checked
        // on entry 0 first, then entry 1).
        manager.picturePool = new SlideshowManager.PictureObject[2];
        for (int i = 0; i < 2; i++)
        {
            var picture = new GameObject("Picture" + i, typeof(RectTransform));
            manager.picturePool[i] = new SlideshowManager.PictureObject { rectTran = (RectTransform)picture.transform, image = picture.AddComponent<Image>() };
        }
        manager.text_rect = (RectTransform)new GameObject("Bubble", typeof(RectTransform)).transform;
        manager.text_text = manager.text_rect.gameObject.AddComponent<TextMeshProUGUI>();
        manager.fakeText_rect = (RectTransform)new GameObject("Fake", typeof(RectTransform)).transform;
        manager.fakeText_text = manager.fakeText_rect.gameObject.AddComponent<TextMeshProUGUI>();
        // Only adding the component has happened by now, yet the test expects it to already be
        // SlideshowManager.S, which Launch is called through.
        Assert.Same(manager, SlideshowManager.S);

        var first = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var second = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        SlideshowManager.S.Launch(new SlideshowManager.Slideshow
        {
            slides = new[]
            {
                new SlideshowManager.Slideshow_Slide { segment = new dialogueSegment("one"), image = first },
                new SlideshowManager.Slideshow_Slide { segment = new dialogueSegment("two"), image = second },
            }
        });
        RectTransform picture0 = manager.picturePool[0].rectTran, picture1 = manager.picturePool[1].rectTran;
        Assert.Same(first, manager.picturePool[0].image.sprite);
        // Right after Launch the unused picture waits at beforePosition, and a text scale of 0 on
        // x means the bubble is still shut.
        Assert.Equal(manager.beforePosition, picture1.anchoredPosition);
        Assert.Equal(0f, manager.text_rect.localScale.x);

        EngineLoop.Run(0.25f);
        // After 0.25 s the first picture must be strictly between its start (-600) and 100, at
        // least one unit from each, so it is still moving.
        Assert.InRange(picture0.anchoredPosition.y, -600f + 1f, 100f - 1f);
        EngineLoop.Run(0.3f);
        // By 0.55 s in all, it has landed exactly on shownPosition.
        Assert.Equal(manager.shownPosition, picture0.anchoredPosition);

        // The line is typed out one letter a frame inside the opened bubble, then the slide waits.
        EngineLoop.Frame();
        EngineLoop.Frame();
        EngineLoop.Frame();
        // Three frames later the whole line is already in the text; only maxVisibleCharacters
        // grows.
        Assert.Equal("Once upon a time", manager.text_text.text);
        Assert.InRange(manager.text_text.maxVisibleCharacters, 0, 5);
        EngineLoop.Run(1f);
        // 16 is the length of "Once upon a time", so the line is fully shown; scale 1 and a width
        // over 1 mean the bubble has opened around it.
        Assert.Equal(16, manager.text_text.maxVisibleCharacters);
        Assert.Equal(1f, manager.text_rect.localScale.x);
        Assert.True(manager.text_rect.sizeDelta.x > 1f);
        EngineLoop.Run(1f);
        // A further second leaves the first line up and the second sprite unloaded: the slide
        // waits for input, not for time.
        Assert.Equal("Once upon a time", manager.text_text.text);
        Assert.Null(manager.picturePool[1].image.sprite);

        // btn 5: the second picture comes in while the first leaves upwards.
        StoryRig.Tap();
        // The tap loads the second sprite into pool entry 1 at once, before any frame of movement.
        Assert.Same(second, manager.picturePool[1].image.sprite);
        EngineLoop.Run(0.6f);
        Assert.Equal(manager.shownPosition, picture1.anchoredPosition);
        // The first picture ends at afterPosition.y to one decimal place.
        Assert.Equal(manager.afterPosition.y, picture0.anchoredPosition.y, 1);
        EngineLoop.Run(1f);
        Assert.Equal("The end", manager.text_text.text);

        // The last press closes the bubble and sends the last picture away.
        StoryRig.Tap();
        EngineLoop.Run(0.6f);
        // After the final press, 0.6 s takes the last picture to afterPosition and closes the
        // bubble back to scale 0.
        Assert.Equal(manager.afterPosition, picture1.anchoredPosition);
        Assert.Equal(0f, manager.text_rect.localScale.x);
    }
}
