/*
 * On start, spawns the player at the primary portal's position with the spawn animation enabled.
 */
using UnityEngine;

public class HubManager : MonoBehaviour
{
    public VoidPortalScript primaryPortal;
    
    private void Start()
    {
        Player player = Player.Instance;
        player.Movement.spawnWithAnim = true;
        player.Movement.Spawn(primaryPortal.transform.position);
    }
}
