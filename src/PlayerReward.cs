/// <summary>
/// A reward: an oil amount or an unlockable player, chosen by type.
/// </summary>
public class PlayerReward
{
    public enum RewardType
    {
        Oil,
        CasualPlayer
    }

    public RewardType type;
    public int amount;
    public UnlockablePlayer player;
}
