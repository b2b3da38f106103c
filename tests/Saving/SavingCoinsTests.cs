/*
 * Exercises coin pick-up and its persistence. Coin builds a collectible on an inactive GameObject
 * so its parts are wired before it wakes. The test touches coins with Piku's body collider and
 * saves the slot. It then restarts the engine, rebuilds the same scene objects and checks that
 * credit, collected count and taken coins come back, before spending one coin.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Xunit;

public class SavingCoinsTests : SaveTest
{
    static Collectible Coin(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var coin = go.AddComponent<Collectible>();
        coin.meshTransform = new GameObject("Mesh").transform;
        coin.meshTransform.SetParent(go.transform);
        coin.meshRenderer = coin.meshTransform.gameObject.AddComponent<MeshRenderer>();
        coin.collido = go.AddComponent<CircleCollider2D>();
        coin.particles = go.AddComponent<ParticleSystem>();
        go.SetActive(true);
        return coin;
    }

    // Piku touching a coin credits it once the animation is over; after a restart the slot's coins
    // stay taken and the counter comes back with the saved credit.
    [Fact]
    public void CoinIsCreditedAndStaysCollected()
    {
        var slots = Slots();
        Achievements();
        var piku = PikuIdentity();
        var inventory = InventoryKit.Build(piku);
        var coin = Coin("Coin_1");
        var second = Coin("Coin_2");
        // After one frame the coin component reports disabled, yet it still answers the trigger
        // message sent below.
        EngineLoop.Frame();
        Assert.False(coin.enabled);

        // SendMessage calls OnTriggerEnter2D directly with Piku's body collider;
        // DontRequireReceiver keeps it from logging an error if no method takes the message.
        coin.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(coin.collido.enabled);
        EngineLoop.Run(0.1f);
        // A second touch 0.1 s into the animation does not collect the coin early; it only becomes
        // Collected after the further 0.5 s.
        coin.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(coin.Collected);
        EngineLoop.Run(0.5f);

        Assert.True(coin.Collected);
        Assert.False(coin.meshRenderer.enabled);
        Assert.Equal(1, inventory.Coins.CurrentCredit);
        Assert.Equal(1, inventory.Coins.CollectedCount);
        Assert.Equal(1, DataManager.Get("Credit", 0));
        Assert.Equal(1, DataManager.Get("CollectedCoins", 0));
        EngineLoop.Run(3f);
        Assert.Equal("1", inventory.Coins.creditText.text);
        second.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.6f);
        var save = new SavingParameters { Inventory = true, Objects = true, CurrentSlot = true };
        slots.Save(save);

        // A restart, then the slot's scene again: what was saved comes back, and the next coin adds to it.
        EngineLoop.Reset();
        slots = Slots();
        Achievements();
        piku = PikuIdentity();
        inventory = InventoryKit.Build(piku);
        // The recreated coin has the same name as the saved one and is expected to be found taken
        // and switched off, while the new name stays active.
        var again = Coin("Coin_1");
        var third = Coin("Coin_3");
        EngineLoop.Frame();
        Assert.True(again.Collected);
        Assert.False(again.gameObject.activeSelf);
        Assert.True(third.gameObject.activeSelf);
        // A credit of 2 is the two coins saved before the restart.
        Assert.Equal(2, inventory.Coins.CurrentCredit);
        Assert.Equal("2", inventory.Coins.creditText.text);

        third.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.6f);
        slots.Save(save);
        var onDisk = new SlotData(0);
        onDisk.Load();
        Assert.Equal(3, onDisk.Get("Credit", 0));
        Assert.Equal(3, onDisk.Get("CollectedCoins", 0));

        // Spending lowers the credit but not the count of coins ever collected.
        inventory.Coins.RemoveCredit(1);
        // The -1 default tells a missing key apart from a stored value.
        Assert.Equal(2, DataManager.Get("Credit", -1));
        Assert.Equal(3, DataManager.Get("CollectedCoins", 0));
    }
}
