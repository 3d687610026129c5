/*
 * Tracks the player's oil toward per-level thresholds, the distance walked toward a heaven portal,
 * and oil achievements, saving most of this in PlayerPrefs and PlayerConfig. Awake loads saved
 * counters and reads level and heaven thresholds from AppConfig. OnEnable subscribes to drink,
 * game-start and game-end events and the player-moved delegate, and OnDisable removes them. When
 * drinking reaches the next level's requirement, oil is capped at that requirement, a
 * LeveledUpEvent is sent and didLevelUp blocks further drinks until the game ends; then oil resets
 * to zero and the stored level increments. Heaven progress grows with movement outside tutorial
 * and heaven and is cleared by SetHeavenWon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cydalor.Core;
using Cydalor.Core.Event;

public class PlayerLevelService : Service<PlayerLevelService>
{
    /// <summary>
    /// One entry per Gameplay.Levels config item, indexed by the current level; an entry without
    /// OilRequired defaults to 1000.
    /// </summary>
    public List<PlayerLevelRequirements> levels = new List<PlayerLevelRequirements>();

    private EventHandle<PlayerDrinkOilEvt> playerDrinkEvtHandle;
    private EventHandle<GameStartedEvent> gameStartedEvtHandle;
    private EventHandle<GameEndedEvent> gameEndedEvtHandle;

    /// <summary>
    /// Set once the requirement is reached during a game or at game start; while true, drinks are
    /// ignored. It is cleared in OnGameEnded after the level increment.
    /// </summary>
    private bool didLevelUp = false;

    /// <summary>
    /// Oil drunk across all sessions, saved under TotalOilConsumedAllTime; it drives the one-time
    /// Oil1 to Oil7 achievements.
    /// </summary>
    private float totalOilConsumedAllTime = 0;

    private UnlockablesService unlockablesService;

    /// <summary>
    /// One flag per one-time achievement, each saved so that achievement is logged only once across
    /// sessions.
    /// </summary>
    private bool oil1Reported = false;
    private bool oil2Reported = false;
    private bool oil3Reported = false;
    private bool oil4Reported = false;
    private bool oil5Reported = false;
    private bool oil6Reported = false;
    private bool oil7Reported = false;

    /// <summary>
    /// After Oil7, stepCount counts completed 300-oil steps and stepOilConsumed holds progress
    /// toward the next step; both are saved.
    /// </summary>
    private int stepCount = 0;
    private float stepOilConsumed = 0;

    /// <summary>
    /// The setter writes PlayerPrefs on every assignment, so each oil change is saved immediately.
    /// </summary>
    private float CurrentOilLevel
    {
        get { return _currentOilLevel; }
        set
        {
            _currentOilLevel = value;
            PlayerPrefs.SetFloat("PlayerOilAmount", _currentOilLevel);
        }
    }
    private float _currentOilLevel = 0;

    /// <summary>
    /// Same save-on-assign pattern as CurrentOilLevel, under PlayerMovedDistance.
    /// </summary>
    public float CurrentMovedDistance
    {
        get { return _currentMovedDistance; }
        set
        {
            _currentMovedDistance = value;
            PlayerPrefs.SetFloat("PlayerMovedDistance", _currentMovedDistance);
        }
    }
    private float _currentMovedDistance;
    /// <summary>
    /// Distance needed for each heaven level, indexed by currentHeavenLevel.
    /// </summary>
    private readonly List<float> heavenLevels = new List<float>();
    private int currentHeavenLevel = 0;


    public int HeavenLevel
    {
        get
        {
            return currentHeavenLevel;
        }
    }
    protected override void Awake()
    {
        base.Awake();

        totalOilConsumedAllTime = PlayerPrefs.GetFloat("TotalOilConsumedAllTime", 0);
        stepCount = PlayerPrefs.GetInt("StepCountTieredAchievement", 0);
        stepOilConsumed = PlayerPrefs.GetFloat("StepOilConsumed", 0);

        oil1Reported = PlayerPrefs.GetInt("Oil1Reported", 0) == 1;
        oil2Reported = PlayerPrefs.GetInt("Oil2Reported", 0) == 1;
        oil3Reported = PlayerPrefs.GetInt("Oil3Reported", 0) == 1;
        oil4Reported = PlayerPrefs.GetInt("Oil4Reported", 0) == 1;
        oil5Reported = PlayerPrefs.GetInt("Oil5Reported", 0) == 1;
        oil6Reported = PlayerPrefs.GetInt("Oil6Reported", 0) == 1;
        oil7Reported = PlayerPrefs.GetInt("Oil7Reported", 0) == 1;

        // Config order defines the level index: the first entry is the requirement for level 0.
        Config[] configLevels = AppConfig.Get<Config[]>("Gameplay.Levels");
        foreach (var item in configLevels)
        {
            levels.Add(new PlayerLevelRequirements
            {
                OilRequired = item.Get<float>("OilRequired", 1000f)
            });
        }

        configLevels = AppConfig.Get<Config[]>("Gameplay.HeavenLevels");
        // Starting at -1 makes the default distance for the entry at index i equal to 100 * i,
        // e.g. a third entry with no Distance defaults to 200.
        int counter = -1;
        foreach (var level in configLevels)
        {
            counter++;
            heavenLevels.Add(level.Get<float>("Distance", 100f * counter));
        }
        // The heaven level is read from PlayerConfig, not PlayerPrefs, matching where SetHeavenWon
        // writes it.
        currentHeavenLevel = PlayerConfig.Get<int>("PlayerHeavenLevel", 0);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // Handles are kept so OnDisable can unsubscribe exactly these subscriptions.
        playerDrinkEvtHandle = GetContext().GetEventDispatcher().Subscribe<PlayerDrinkOilEvt>(OnPlayerConsumedOil);
        gameStartedEvtHandle = GetContext().GetEventDispatcher().Subscribe<GameStartedEvent>(OnGameStarted);
        gameEndedEvtHandle = GetContext().GetEventDispatcher().Subscribe<GameEndedEvent>(OnGameEnded);

        Player.onPlayerMovedDelegate += HandlePlayerMoved;
        // Assigning through the properties writes the loaded values straight back to PlayerPrefs.
        CurrentOilLevel = PlayerPrefs.GetFloat("PlayerOilAmount", 0);
        CurrentMovedDistance = PlayerPrefs.GetFloat("PlayerMovedDistance", 0);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GetContext().GetEventDispatcher().Unsubscribe(playerDrinkEvtHandle);
        GetContext().GetEventDispatcher().Unsubscribe(gameStartedEvtHandle);
        GetContext().GetEventDispatcher().Unsubscribe(gameEndedEvtHandle);
        Player.onPlayerMovedDelegate -= HandlePlayerMoved;
    }

    protected override void Start()
    {
        base.Start();

        // This field is null until Start runs, and GetUnlockablePlayerOfType uses it.
        unlockablesService = GetContext().GetService<UnlockablesService>();
    }

    private void OnGameStarted(GameStartedEvent evt)
    {
        // If the oil already meets the next requirement when a game begins, e.g. after AddOil, the
        // level-up is announced now and drinks are blocked for this game. NewLevel is current + 1
        // because the stored level only increments at game end.
        PlayerLevelRequirements nextRequirement = GetNextLevelRequirements();

        float oilLevel = GetCurrentOilAmount();
        if (oilLevel >= nextRequirement.OilRequired)
        {
            GetContext().GetEventDispatcher().DispatchEvent(new LeveledUpEvent { NewLevel = GetCurrentLevel() + 1 });
            didLevelUp = true;
        }
    }

    private void OnGameEnded(GameEndedEvent evt)
    {
        // The oil reset and level increment wait until the game ends; oil is cleared first, then
        // IncrementLevel saves the new level and dispatches PlayerLevelUpEvt.
        if (didLevelUp)
        {
            // Reset oil
            CurrentOilLevel = 0;

            didLevelUp = false;
            IncrementLevel();
        }
        PlayerPrefs.SetFloat("PlayerOilAmount", _currentOilLevel);
    }

    private void OnPlayerConsumedOil(PlayerDrinkOilEvt evt)
    {
        GameplayService gameplayService = GetContext().GetService<GameplayService>();
        // Drinks during the tutorial count toward neither achievements nor level oil.
        if (gameplayService.IsTutorial)
        {
            return;
        }

        if (didLevelUp)
        {
            return;
        }

        totalOilConsumedAllTime += evt.OilConsumedDelta;
        PlayerPrefs.SetFloat("TotalOilConsumedAllTime", totalOilConsumedAllTime);

        // Each tier is checked on its own, so one large delta can unlock several in a single call;
        // e.g. going from 40 to 160 logs Oil1, Oil2 and Oil3 in turn. After tier n, Oil8 progress
        // is n/8 and Oil9 progress is n/18.
        if (totalOilConsumedAllTime > 50 && !oil1Reported)
        {
            oil1Reported = true;
            PlayerPrefs.SetInt("Oil1Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil1");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 1f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 1f / 18);
        }
        if (totalOilConsumedAllTime > 75 && !oil2Reported)
        {
            oil2Reported = true;
            PlayerPrefs.SetInt("Oil2Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil2");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 2f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 2f / 18);
        }
        if (totalOilConsumedAllTime > 150 && !oil3Reported)
        {
            oil3Reported = true;
            PlayerPrefs.SetInt("Oil3Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil3");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 3f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 3f / 18);
        }
        if (totalOilConsumedAllTime > 225 && !oil4Reported)
        {
            oil4Reported = true;
            PlayerPrefs.SetInt("Oil4Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil4");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 4f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 4f / 18);
        }
        if (totalOilConsumedAllTime > 300 && !oil5Reported)
        {
            oil5Reported = true;
            PlayerPrefs.SetInt("Oil5Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil5");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 5f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 5f / 18);
        }
        if (totalOilConsumedAllTime > 400 && !oil6Reported)
        {
            oil6Reported = true;
            PlayerPrefs.SetInt("Oil6Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil6");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 6f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 6f / 18);
        }
        if (totalOilConsumedAllTime > 500 && !oil7Reported)
        {
            oil7Reported = true;
            PlayerPrefs.SetInt("Oil7Reported", 1);

            SocialGameServices.Main.LogAchievement("Oil7");
            SocialGameServices.Main.LogAchievementProgress("Oil8", 7f / 8);
            SocialGameServices.Main.LogAchievementProgress("Oil9", 7f / 18);
        }

        // From the drink that reports Oil7 onward, every delta adds to the step total. Each time
        // it passes 300, the step count rises, the remainder is dropped, Oil8 is reported full and
        // Oil9 gets (7 + stepCount)/18, e.g. the first step gives 8/18.
        if (oil7Reported)
        {
            stepOilConsumed += evt.OilConsumedDelta;
            PlayerPrefs.SetFloat("StepOilConsumed", stepOilConsumed);

            if (stepOilConsumed > 300)
            {
                ++stepCount;
                stepOilConsumed = 0;

                SocialGameServices.Main.LogAchievementProgress("Oil8", 1f);
                SocialGameServices.Main.LogAchievementProgress("Oil9", (7f + stepCount) / 18);

                PlayerPrefs.SetInt("StepCountTieredAchievement", stepCount);
                PlayerPrefs.SetFloat("StepOilConsumed", stepOilConsumed);
            }
        }

        PlayerLevelRequirements nextRequirement = GetNextLevelRequirements();
        float oilLevel = GetCurrentOilAmount();
        // A drink that would reach the requirement sets oil to exactly OilRequired, and the event
        // reports only the part that fit. E.g. oil 900, requirement 1000, delta 150: actualDelta
        // is 100 and Total is reduced by 50. The all-time total above still counts the full 150.
        if (oilLevel + evt.OilConsumedDelta >= nextRequirement.OilRequired)
        {
            SetOil(nextRequirement.OilRequired);
            float actualDelta = nextRequirement.OilRequired - oilLevel;
            GetContext().GetEventDispatcher().DispatchEvent(new OilConsumedEvent { Delta = actualDelta, Total = evt.TotalOilConsumed - (evt.OilConsumedDelta - actualDelta) });

            GetContext().GetEventDispatcher().DispatchEvent(new LeveledUpEvent { NewLevel = GetCurrentLevel() + 1 });
            didLevelUp = true;
        }
        else
        {
            SetOil(oilLevel + evt.OilConsumedDelta);
            GetContext().GetEventDispatcher().DispatchEvent(new OilConsumedEvent { Delta = evt.OilConsumedDelta, Total = evt.TotalOilConsumed });
        }
    }

    private void HandlePlayerMoved(Player player, float moveDistance)
    {
        GameplayService gameplayService = GetContext().GetService<GameplayService>();
        if (gameplayService.IsTutorial || gameplayService.IsHeaven)
        {
            return;
        }

        // Distance accumulates only outside tutorial and heaven, and the property saves each step.
        CurrentMovedDistance += moveDistance;
    }

    /// <summary>
    /// Distance resets whether or not heaven was won. A win advances the heaven level and wraps to
    /// 0 after the last configured one, e.g. with 3 levels, 2 becomes 0.
    /// </summary>
    public void SetHeavenWon(bool heavenWon)
    {
        CurrentMovedDistance = 0;

        if (!heavenWon)
        {
            return;
        }

        currentHeavenLevel++;

        if (currentHeavenLevel >= heavenLevels.Count)
        {
            currentHeavenLevel = 0;
        }

        PlayerConfig.Set("PlayerHeavenLevel", currentHeavenLevel);
    }

    public float DistanceToHeavenPortal
    {
        get
        {
            // Remaining distance to the current heaven threshold, floored at 0.
            float heavenDistanceToNext = heavenLevels[currentHeavenLevel];
            return Mathf.Max(0, heavenDistanceToNext - CurrentMovedDistance);
        }
    }

    public PlayerReward GetRewardForCurrentLevel()
    {
        // The reward type is always Oil here, so the amount comes from GetOilRewardAmount and the
        // player lookup takes the non-casual branch.
        PlayerReward.RewardType rewardType = GetRewardTypeForCurrentLevel();
        PlayerReward reward = new PlayerReward
        {
            type = rewardType
        };
        
        reward.amount = rewardType == PlayerReward.RewardType.Oil ? GetOilRewardAmount() : 1;
        reward.player = GetUnlockablePlayerOfType(rewardType);

        return reward;
    }

    private PlayerReward.RewardType GetRewardTypeForCurrentLevel()
    {
        return PlayerReward.RewardType.Oil;
    }

    private int GetOilRewardAmount()
    {
        int min = AppConfig.Get<int>("Gameplay.OilRewardRange.Min", 100);
        int max = AppConfig.Get<int>("Gameplay.OilRewardRange.Max", 1000);

        // With the defaults this returns an integer from 100 to 1000 inclusive.
        return UnityEngine.Random.Range(min, max + 1); // +1 because max is exclusive
    }

    public UnlockablePlayer GetUnlockablePlayerOfType(PlayerReward.RewardType type)
    {
        UnlockablePlayer chosenPlayer = null;

        // CasualPlayer prefers a new player and falls back to an old one; any other type prefers
        // an old player and falls back to a new one. The result is null if neither call yields a
        // player.
        if (type == PlayerReward.RewardType.CasualPlayer)
        {
            chosenPlayer = unlockablesService.GetRandomNewPlayer(true);
            if (chosenPlayer == null)
                chosenPlayer = unlockablesService.GetRandomOldPlayer();
        }
        else
        {
            chosenPlayer = unlockablesService.GetRandomOldPlayer();
            if (chosenPlayer == null)
                chosenPlayer = unlockablesService.GetRandomNewPlayer(true);
        }

        return chosenPlayer;
    }

    public PlayerLevelRequirements GetNextLevelRequirements()
    {
        // Past the last configured level the final requirement repeats, so levelling continues at
        // that threshold; LastOrDefault gives null for an empty list.
        if (GetCurrentLevel() >= levels.Count)
        {
            return levels.LastOrDefault();
        }
        else
        {
            return levels[GetCurrentLevel()];
        }
    }
    
    public PlayerLevelRequirements GetLevelRequirements(int level)
    {
        // Out-of-range levels clamp to the ends, e.g. -1 becomes 0, and 50 becomes 9 with ten
        // levels.
        level = Mathf.Clamp(level, 0, levels.Count - 1);

        return levels[level];
    }

    public void IncrementLevel()
    {
        int newLevel = GetCurrentLevel() + 1;
        PlayerConfig.Set<int>("PlayerLevel", newLevel);
        GetContext().GetEventDispatcher().DispatchEvent(new PlayerLevelUpEvt { newLevel = newLevel });
    }

    public void AddOil(float oil)
    {
        CurrentOilLevel += oil;
    }

    public int GetCurrentLevel()
    {
        // The level lives in PlayerConfig under PlayerLevel and starts at 0 when unset.
        return PlayerConfig.Get<int>("PlayerLevel", 0);
    }

    public float GetCurrentOilAmount()
    {
        return CurrentOilLevel;
    }

    public void SetOil(float oil)
    {
        CurrentOilLevel = oil;
    }
}
