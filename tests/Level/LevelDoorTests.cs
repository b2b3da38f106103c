/*
 * Tests the hidden-room trigger. It fades its mesh material's alpha to 0 while Piku's body
 * collider is inside, and back to 1 once all entries have left. Trigger messages are sent with
 * SendMessage. Two frames after setup the component is expected to be disabled, so it only runs
 * while a fade is in progress.
 */
using UnityEngine;
using Xunit;

public class LevelDoorTests : EngineTest
{
    [Fact]
    public void HiddenRoomFadesOutWhilePikuIsInsideAndBackOnceEveryEntryHasLeft()
    {
        var piku = PikuIdentity();
        var room = Make<HiddenRoomTrigger>();
        room.meshRenderer = room.gameObject.AddComponent<MeshRenderer>();
        // The fade writes its alpha into this material's colour, as the later checks against
        // sharedMaterial.color.a show.
        room.meshRenderer.sharedMaterial = new Material((Shader)null);
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.False(room.enabled);

        // A collider that is not Piku's body does not start the fade.
        room.SendMessage("OnTriggerEnter2D", new GameObject("Rock").AddComponent<BoxCollider2D>(), SendMessageOptions.DontRequireReceiver);
        Assert.False(room.isTransparent);
        // Entering twice counts two entries. After 0.05 s the alpha is partway, and after 0.25 s
        // it reaches 0 with the renderer and the component off.
        room.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        room.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(room.isTransparent);
        EngineLoop.Run(0.05f);
        Assert.InRange(room.currentAlpha, 0.1f, 0.6f);
        Assert.Equal(room.currentAlpha, room.meshRenderer.sharedMaterial.color.a);
        EngineLoop.Run(0.2f);
        Assert.Equal(0f, room.currentAlpha);
        Assert.False(room.meshRenderer.enabled);
        Assert.False(room.enabled);

        // One exit still leaves one entry inside, so the room stays transparent. The second exit
        // re-enables the renderer and fades back to alpha 1.
        room.SendMessage("OnTriggerExit2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.2f);
        Assert.True(room.isTransparent);
        room.SendMessage("OnTriggerExit2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(room.meshRenderer.enabled);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, room.currentAlpha);
        Assert.Equal(1f, room.meshRenderer.sharedMaterial.color.a);
        Assert.False(room.enabled);
    }

    [Fact]
    public void HiddenRoomOnlyOnceStaysOpenAfterTheFirstVisit()
    {
        var piku = PikuIdentity();
        var room = Make<HiddenRoomTrigger>();
        room.meshRenderer = room.gameObject.AddComponent<MeshRenderer>();
        // With onlyOnce set, leaving does not fade the room back: alpha stays 0 after 0.3 s.
        room.onlyOnce = true;
        EngineLoop.Frame();
        room.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        room.SendMessage("OnTriggerExit2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);
        Assert.True(room.isTransparent);
        Assert.Equal(0f, room.currentAlpha);
    }
}
