using UnityEngine;
using Xunit;

public class EngineTests : World
{
    [Fact]
    public void CoinEnteredByPlayerAddsAPiece()
    {
        var pickup = new GameObject("Pickup");
        var coin = new GameObject("Coin");
        coin.transform.SetParent(pickup.transform);
        coin.AddComponent<SphereCollider>().isTrigger = true;
        coin.AddComponent<Coin>();
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, 0, -3);
        player.AddComponent<CharacterController>();
        int before = Preferences.Instance.nbPieces;

        Engine.Run(0.1f);
        Assert.Equal(before, Preferences.Instance.nbPieces);

        player.GetComponent<CharacterController>().Move(new Vector3(0, 0, 3));
        Engine.Run(0.1f);

        Assert.Equal(before + 1, Preferences.Instance.nbPieces);
        Assert.True(pickup == null);
        Assert.Empty(Engine.Exceptions);
    }
}
