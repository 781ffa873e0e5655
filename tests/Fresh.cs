using System.Linq;

/// <summary>
/// The game keeps its inventory, stats and events in statics, which a new play session would
/// start empty; each test starts from that state, then loads its scene through example's builder.
/// </summary>
static class Fresh
{
    public static void Reset()
    {
        Inventory.ItemInventory.Clear();
        Inventory.Stats.ForEach(s => s.Level = 0);
        Inventory.XP = 0;
        Inventory.InventoryUpdate = null;
        Inventory.UpdateStats = null;
        VoidPortalMenu.OnClose = null;
    }

    public static void MainScene(System.Action<TileGenerator> setup = null)
    {
        Reset();
        Scenes.Main(setup);
    }

    public static void HubScene()
    {
        Reset();
        Scenes.Hub();
    }

    public static bool Run(string commands) => commands.Split('\n').All(Program.Execute);
}
