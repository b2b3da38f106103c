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

    // Job 11: Piku touching a coin credits it once the animation is over; the coin stays taken after a reload.
    [Fact]
    public void CoinIsCreditedAndStaysCollected()
    {
        var slots = Slots();
        Achievements();
        var piku = PikuIdentity();
        var inventory = InventoryKit.Build(piku);
        var coin = Coin("Coin_1");
        EngineLoop.Frame();
        Assert.False(coin.enabled);

        coin.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(coin.collido.enabled);
        EngineLoop.Run(0.1f);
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

        // Spending lowers the credit but not the count of coins ever collected.
        inventory.Coins.RemoveCredit(1);
        Assert.Equal(0, DataManager.Get("Credit", -1));
        Assert.Equal(1, DataManager.Get("CollectedCoins", 0));

        slots.Save(new SavingParameters { Objects = true, CurrentSlot = true });
        slots.LoadSlot(0);
        var again = Coin("Coin_1");
        var fresh = Coin("Coin_2");
        EngineLoop.Frame();
        Assert.True(again.Collected);
        Assert.False(again.gameObject.activeSelf);
        Assert.True(fresh.gameObject.activeSelf);
    }
}
