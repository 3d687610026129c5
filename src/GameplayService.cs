using Cydalor.Core;
using UnityEngine;

/// <summary>
/// State of the current game.
/// </summary>
public class GameplayService : Service<GameplayService>
{
    public Theme Theme = Theme.Default;

    public Player player;

    public bool IsTutorial;

    public bool IsHeaven;

    public bool IsHeavenPortalOpen;

    public Portal HeavenPortal;
}
