using UnityEngine;

public class Player : MonoBehaviour
{
    public delegate void Spawned( Player player );
    public delegate void PlayerMoved( Player player, float distance );

    public static Spawned     onSpawnedDelegate     = (Player p) => {};
    public static PlayerMoved onPlayerMovedDelegate = (Player p, float distance) => {};

    public Transform AnimObject;

    public Transform straw;

    /// <summary>
    /// The straw leaves the player and stays where it is in the world.
    /// </summary>
    public void DetachStraw()
    {
        if ( straw != null )
        {
            straw.SetParent( null, true );
        }
    }
}
