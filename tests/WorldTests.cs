using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WorldTests
{
    static TileBase TileAt(Tilemap map, Vector2 world)
        => map.GetTile(new Vector3Int(Mathf.RoundToInt(world.x * 2), Mathf.RoundToInt(world.y * 2), 0));

    [Fact]
    public void MainScene_PlacesPlayerOnLandBesideThePortal()
    {
        Scenes.Main();
        var gen = TileGenerator.Instance;
        Vector2 player = Player.Instance.transform.position;
        Assert.NotNull(TileAt(gen.baseTilemap, player));
        Assert.True(Vector2.Distance(player, gen.portal.transform.position) < 1.5f);
    }
}
