using System;

[Serializable]
public class UnlockablePlayer
{
    public string id;

    /// <summary>
    /// Whether the player can be won as a reward (else only bought).
    /// </summary>
    public bool winnable;
}
