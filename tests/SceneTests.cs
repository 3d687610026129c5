/*
 * Tests the game-scene components by building game objects in code: player level and oil,
 * checkpoints, the level panner, distance markers, portals, localization, notifications and
 * ambient effects. Services are added as components, and a frame is run so their start-up code
 * runs. Gameplay is then driven by dispatching events through the context dispatcher or by calling
 * the Player's static delegates directly. Private serialized fields are filled in by reflection
 * through Set, and UseConfig replaces the loaded config partway through a test. Some lists and
 * flags are static and outlive the engine reset, so tests clear or restore them.
 */
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.UI;
using GooglePlayGames;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class PlayerLevelTests : EngineTest
{
    readonly GameplayService gameplay;
    readonly UnlockablesService unlockables;
    readonly PlayerLevelService levels;

    public PlayerLevelTests()
    {
        // The services are added, then one frame is run so their start-up code has run before any
        // event is dispatched.
        gameplay = Add<GameplayService>("Gameplay");
        unlockables = Add<UnlockablesService>("Unlockables");
        levels = Add<PlayerLevelService>("PlayerLevel");
        Frames(1);
    }

    static void Drink(float delta, float total)
    {
        // Dispatches one drink event with the amount drunk in this step and the running total.
        Context.Instance.GetEventDispatcher().DispatchEvent(new PlayerDrinkOilEvt { OilConsumedDelta = delta, TotalOilConsumed = total });
    }

    static void Raise<T>(T evt) where T : Cydalor.Core.Event.Event
    {
        Context.Instance.GetEventDispatcher().DispatchEvent(evt);
    }

    [Fact]
    public void OilFillsTheLevelAndTheLevelRisesAtGameEnd()
    {
        var consumed = Listen<OilConsumedEvent>();
        var leveledUp = Listen<LeveledUpEvent>();
        var levelUps = Listen<PlayerLevelUpEvt>();

        // With the shipped level-1 requirement of 100, the first 60 counts in full, the second
        // adds only the missing 40, and the third adds nothing. That gives two OilConsumedEvents
        // and a single LeveledUpEvent, raised when the requirement is met.
        Drink(60f, 60f);
        Drink(60f, 120f);
        Drink(60f, 180f);

        Assert.Equal(new[] { 60f, 40f }, consumed.Select(e => e.Delta));
        Assert.Equal(100f, consumed[1].Total);
        Assert.Equal(100f, levels.GetCurrentOilAmount());
        Assert.Equal(1, leveledUp.Single().NewLevel);

        // The level itself only rises on GameEndedEvent. It then reports level 1, empties the oil
        // and moves on to the next requirement of 250.
        Raise(new GameEndedEvent());
        Assert.Equal(1, levels.GetCurrentLevel());
        Assert.Equal(1, levelUps.Single().newLevel);
        Assert.Equal(0f, levels.GetCurrentOilAmount());
        Assert.Equal(250f, levels.GetNextLevelRequirements().OilRequired);
    }

    [Fact]
    public void TutorialOilIsNotCounted()
    {
        // Oil drunk during the tutorial is ignored.
        gameplay.IsTutorial = true;
        Drink(60f, 60f);
        Assert.Equal(0f, levels.GetCurrentOilAmount());
    }

    [Fact]
    public void GameStartLevelsUpWhenTheOilIsAlreadyThere()
    {
        var leveledUp = Listen<LeveledUpEvent>();
        // Oil that is already full when the game starts raises LeveledUpEvent. Any further oil
        // stays capped at 100.
        levels.SetOil(100f);
        Raise(new GameStartedEvent());
        Assert.Single(leveledUp);

        Drink(10f, 10f);
        Assert.Equal(100f, levels.GetCurrentOilAmount());
    }

    [Fact]
    public void OilAchievementsAreReportedOnce()
    {
        // After totals of 60 and then 90, Oil1 and Oil2 are fully unlocked, Oil9 shows progress of
        // 2/18, and Oil3 is not reported.
        Drink(60f, 60f);
        Drink(30f, 90f);
        Frames(2);

        Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["Oil1"]);
        Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["Oil2"]);
        Assert.Equal(100.0 * 2 / 18, PlayGamesPlatform.Instance.Achievements["Oil9"], 3);
        Assert.False(PlayGamesPlatform.Instance.Achievements.ContainsKey("Oil3"));
        // The reported flag and the lifetime oil total are written to PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("Oil2Reported", 0));
        Assert.Equal(90f, PlayerPrefs.GetFloat("TotalOilConsumedAllTime", 0f));
    }

    [Fact]
    public void MovedDistanceBringsTheHeavenPortalCloser()
    {
        var player = Add<Player>("Player");
        // Outside heaven, moving 30 brings the portal distance down from 100 to 70.
        Player.onPlayerMovedDelegate(player, 30f);
        Assert.Equal(70f, levels.DistanceToHeavenPortal);

        gameplay.IsHeaven = true;
        // While in heaven, the movement is counted as moved distance instead.
        Player.onPlayerMovedDelegate(player, 30f);
        Assert.Equal(30f, levels.CurrentMovedDistance);

        // A lost heaven run keeps level 0 and a distance of 100. Each win raises the heaven level
        // and the required distance. After the fourth win the shipped heaven levels run out and
        // the level goes back to 0.
        levels.SetHeavenWon(false);
        Assert.Equal(100f, levels.DistanceToHeavenPortal);
        levels.SetHeavenWon(true);
        Assert.Equal(1, levels.HeavenLevel);
        Assert.Equal(200f, levels.DistanceToHeavenPortal);
        levels.SetHeavenWon(true);
        levels.SetHeavenWon(true);
        Assert.Equal(400f, levels.DistanceToHeavenPortal);
        levels.SetHeavenWon(true);
        Assert.Equal(0, levels.HeavenLevel);
    }

    [Fact]
    public void RewardsAndRequirements()
    {
        unlockables.players.Add(new UnlockablePlayer { id = "Frank", winnable = true });
        unlockables.players.Add(new UnlockablePlayer { id = "Ufo" });
        // The reward for the current level is oil within the 100 to 1000 range, and it names the
        // winnable player.
        var reward = levels.GetRewardForCurrentLevel();
        Assert.Equal(PlayerReward.RewardType.Oil, reward.type);
        Assert.InRange(reward.amount, 100, 1000);
        Assert.Equal("Frank", reward.player.id);

        unlockables.UnlockPlayer("Ufo");
        Assert.Equal("Ufo", levels.GetUnlockablePlayerOfType(PlayerReward.RewardType.Oil).id);
        Assert.Equal("Frank", levels.GetUnlockablePlayerOfType(PlayerReward.RewardType.CasualPlayer).id);

        // Level indexes are clamped into the list: -3 gives the first requirement and 99 gives the
        // last.
        Assert.Equal(100f, levels.GetLevelRequirements(-3).OilRequired);
        Assert.Equal(1000f, levels.GetLevelRequirements(99).OilRequired);
        // The current level is read from the PlayerLevel setting, so setting it to 9 makes the
        // next requirement the last one.
        PlayerConfig.Set("PlayerLevel", 9);
        Assert.Equal(1000f, levels.GetNextLevelRequirements().OilRequired);
    }
}

public class CheckpointTests : EngineTest
{
    public CheckpointTests()
    {
        // The checkpoint list is static and outlives the engine reset, so each test starts from an
        // empty list.
        LevelPanner.AllCheckpoints.Clear();
    }

    /// <summary>
    /// Creates a checkpoint at the given x and registers it with the panner's list.
    /// </summary>
    static Checkpoint At(float x)
    {
        var checkpoint = Add<Checkpoint>("Checkpoint");
        checkpoint.transform.position = new Vector3(x, 0f, 0f);
        LevelPanner.AllCheckpoints.Add(checkpoint);
        return checkpoint;
    }

    [Fact]
    public void PlayerPassesCheckpoints()
    {
        MainCamera();
        var service = Add<CheckpointService>("Checkpoints");
        var player = Add<Player>("Player");
        var behind = At(-5f);
        var ahead = At(3f);
        At(8f);
        var passed = new List<Checkpoint>();
        CheckpointService.CheckpointPassed onPassed = passed.Add;
        CheckpointService.onCheckpointPassedDelegate += onPassed;

        // On spawn, the checkpoint behind the player at x 0 is marked as passed. The next
        // positions are 3 and then 8, and asking past the last one returns Vector3.zero.
        Player.onSpawnedDelegate(player);
        Assert.True(behind.passed);
        Assert.False(ahead.passed);
        Assert.Equal(3f, service.GetNextCheckpointPosition().x);
        Assert.Equal(8f, service.GetNextCheckpointPosition(1).x);
        Assert.Equal(Vector3.zero, service.GetNextCheckpointPosition(2));

        // The player at x 2.5 is still short of the checkpoint at 3, yet moving there fires the
        // passed delegate for it.
        player.transform.position = new Vector3(2.5f, 0f, 0f);
        Player.onPlayerMovedDelegate(player, 1f);
        CheckpointService.onCheckpointPassedDelegate -= onPassed;

        Assert.Equal(new[] { ahead }, passed);
        Assert.Equal(new Vector3(3f, 0f, 0f), service.GetLastCheckpointPosition());
        // The distance is the signed x difference from the last checkpoint: 5 - 3 = 2 and 1 - 3 =
        // -2.
        Assert.Equal(2f, service.GetDistanceFromLastCheckpoint(new Vector3(5f, 0f, 0f)));
        Assert.Equal(-2f, service.GetDistanceFromLastCheckpoint(new Vector3(1f, 0f, 0f)));

        Player.onPlayerMovedDelegate(player, 1f);
        Assert.Equal(2f, service.GetLastCheckpointPosition().x);

        // The debug line is recorded at once, while the label only appears after the next frame
        // has run.
        service.DebugDrawCheckpoints();
        Assert.Contains("line", Engine.Drawn);
        Frames(1);
        Assert.Contains("label: Checkpoint", Engine.Drawn);
        service.Reset();
    }

    [Fact]
    public void NothingIsPassedBeforeTheSpawn()
    {
        Add<CheckpointService>("Checkpoints");
        var player = Add<Player>("Player");
        var checkpoint = At(0.5f);
        // Movement before the spawn passes nothing. After the spawn, even the checkpoint at 0.5
        // counts as passed.
        Player.onPlayerMovedDelegate(player, 1f);
        Assert.False(checkpoint.passed);

        Player.onSpawnedDelegate(player);
        Assert.True(checkpoint.passed);
    }
}

public class LevelPanningTests : EngineTest
{
    readonly GameplayService gameplay;

    public LevelPanningTests()
    {
        LevelPanner.AllCheckpoints.Clear();
        MainCamera();
        gameplay = Add<GameplayService>("Gameplay");
    }

    static LevelBlock Template(string name, Theme theme = Theme.Default, bool withCheckpoint = false)
    {
        var block = Add<LevelBlock>(name);
        block.theme = theme;
        if (withCheckpoint)
        {
            // Adding the checkpoint as a child means each block spawned from this template brings
            // its own checkpoint.
            Add<Checkpoint>("Checkpoint").transform.SetParent(block.transform, false);
        }
        return block;
    }

    static LevelGroup Group(int requireBlocksVisited, params LevelBlock[] templates)
    {
        return new LevelGroup { requireBlocksVisited = requireBlocksVisited, blockTemplates = templates.ToList() };
    }

    static LevelPanner Panner(bool main, params LevelGroup[] groups)
    {
        // The object starts inactive so the fields are set before the component wakes up on
        // SetActive(true). The frame after that runs its start-up.
        var go = new GameObject("Panner");
        go.SetActive(false);
        var panner = go.AddComponent<LevelPanner>();
        panner.isMainPanner = main;
        panner.levelGroups = groups.ToList();
        go.SetActive(true);
        Frames(1);
        return panner;
    }

    /// <summary>
    /// Walks the blocks in order until GetBlock returns null and lists each one's template name.
    /// </summary>
    static List<string> Spawned(LevelPanner panner)
    {
        var names = new List<string>();
        for (int i = 0; panner.GetBlock(i) != null; i++)
        {
            names.Add(panner.GetBlock(i).template.name);
        }
        return names;
    }

    /// <summary>
    /// Remembers the template spawned at each block index, and checks that a revisited index has the same one.
    /// </summary>
    static void Record(LevelPanner panner, Dictionary<int, string> seen)
    {
        // Checks by block index, so a block spawned again at an index it had before must come from
        // the same template.
        for (int i = 0; panner.GetBlock(i) != null; i++)
        {
            LevelBlock block = panner.GetBlock(i);
            string name;
            if (seen.TryGetValue(block.index, out name))
            {
                Assert.Equal(name, block.template.name);
            }
            seen[block.index] = block.template.name;
        }
    }

    static void Pan(LevelPanner panner, float distance, int times)
    {
        for (int i = 0; i < times; i++)
        {
            panner.Pan(distance);
        }
    }

    [Fact]
    public void ResetFillsTheScreenAndPanningBackRevisitsTheBlocks()
    {
        var panner = Panner(true, Group(0, Template("A"), Template("B"), Template("C")));
        Assert.Same(panner, LevelPanner.MainPanner);
        panner.Reset();

        // Reset spawns two blocks and puts the first one's x at -8.89. The current block ID is the
        // name of that first template.
        Assert.Equal(2, Spawned(panner).Count);
        Assert.Equal(-8.89f, panner.GetBlockFirst().transform.position.x, 2);
        Assert.Equal(Spawned(panner)[0], panner.GetCurrentBlockID());

        var seen = new Dictionary<int, string>();
        for (int step = 0; step < 20; step++)
        {
            panner.Pan(5f);
            Record(panner, seen);
        }
        // Moving forward visits more than ten indexes, and no template follows itself. Panning
        // back then rebuilds the same templates down to index 0.
        Assert.True(seen.Count > 10);
        for (int i = 1; i < seen.Count; i++)
        {
            Assert.NotEqual(seen[i - 1], seen[i]);
        }

        for (int step = 0; step < 20; step++)
        {
            panner.Pan(-5f);
            Record(panner, seen);
        }
        Assert.Equal(0, panner.GetBlockFirst().index);
    }

    [Fact]
    public void DisabledTemplatesAndOtherThemesAreLeftOut()
    {
        // The config disables B. With the Sand theme, templates of the default theme and of Sand
        // are used, while Snow templates are left out.
        UseConfig("{\"Gameplay\":{\"DisabledBlockTemplates\":[\"B\"]}}");
        gameplay.Theme = Theme.Sand;
        var panner = Panner(true, Group(0, Template("A"), Template("B"), Template("S", Theme.Sand), Template("W", Theme.Snow)));
        panner.Reset();
        Pan(panner, 5f, 20);

        var spawned = Spawned(panner);
        Assert.Contains("A", spawned);
        Assert.Contains("S", spawned);
        Assert.DoesNotContain("B", spawned);
        Assert.DoesNotContain("W", spawned);
    }

    [Fact]
    public void TheOnlyUsableTemplateIsUsedAgain()
    {
        // Solo is the only usable template, so it is used again and again even though neighbours
        // would otherwise differ.
        UseConfig("{\"Gameplay\":{\"DisabledBlockTemplates\":[\"Broken\"]}}");
        var panner = Panner(true, Group(0, Template("Solo"), Template("Broken"), Template("W", Theme.Snow)));
        panner.Reset();
        for (int step = 0; step < 20; step++)
        {
            panner.Pan(5f);
            Assert.All(Spawned(panner), name => Assert.Equal("Solo", name));
        }
    }

    [Fact]
    public void GroupsAdvanceByBlocksVisited()
    {
        var panner = Panner(true, Group(0, Template("A")), new LevelGroup { groupKey = "Deep", requireBlocksVisited = 50, blockTemplates = { Template("Z") } });
        // The config puts the Deep group's start at 3 visited blocks instead of 50. Init is called
        // again so the panner reads the new value.
        UseConfig("{\"Gameplay\":{\"BlockGroupStartingDistances\":{\"Deep\":3}}}");
        panner.Init();
        panner.Reset();
        Pan(panner, 4f, 2);

        // Three A blocks come first, then Z from the second group. Reset goes back to the first
        // group.
        Assert.Equal(new[] { "A", "A", "A", "Z" }, Spawned(panner));
        Assert.Same(panner.levelGroups[1], panner.ActiveGroup);

        panner.Reset();
        Assert.Same(panner.levelGroups[0], panner.ActiveGroup);
    }

    [Fact]
    public void DebugRepeatAndTutorialBlocks()
    {
        var debug = Panner(false, Group(0, Template("A"), Template("B")));
        // Debug blocks are used in their list order, over and over, and the groups are ignored.
        debug.debugBlocks = new List<LevelBlock> { Template("D1"), Template("D2") };
        debug.Reset();
        Pan(debug, 4f, 2);
        Assert.Equal(new[] { "D1", "D2", "D1", "D2" }, Spawned(debug).Take(4));

        var repeat = Panner(false, Group(0, Template("A"), Template("B")));
        // With repeatFirstBlock set, every spawned block comes from a single template.
        repeat.repeatFirstBlock = true;
        repeat.Reset();
        Pan(repeat, 5f, 6);
        Assert.Single(Spawned(repeat).Distinct());

        var tutorial = Panner(false, Group(0, Template("A")));
        // In tutorial mode only the tutorial group's templates are spawned.
        tutorial.IsTutorialMode = true;
        tutorial.tutorialGroup = Group(0, Template("T"));
        tutorial.Reset();
        Assert.All(Spawned(tutorial), name => Assert.Equal("T", name));
    }

    [Fact]
    public void OptionalPannerRunsOnlyWhenTheGameUsesIt()
    {
        var panner = Panner(false, Group(0, Template("A")));
        panner.isOptional = true;
        // Reset(false) deactivates the optional panner and spawns no blocks. Reset(true) activates
        // it and spawns them.
        panner.Reset(false);
        Assert.False(panner.gameObject.activeInHierarchy);
        Assert.Null(panner.GetBlock(0));

        panner.Reset(true);
        Assert.True(panner.gameObject.activeInHierarchy);
        Assert.NotNull(panner.GetBlock(0));
    }

    [Fact]
    public void BlocksCanBeMovedRespawnedAndGiveChildren()
    {
        var panner = Panner(false, Group(0, Template("A", Theme.Default, true)));
        panner.speedMutliplier = 0.5f;
        panner.Reset();
        // Each of the two spawned blocks registers its child checkpoint.
        Assert.Equal(2, LevelPanner.AllCheckpoints.Count);

        var first = panner.GetBlockFirst();
        float y = first.transform.position.y;
        // speedMutliplier scales vertical panning, so 4 × 0.5 moves the blocks up 2.
        panner.VerticalPan(4f);
        Assert.Equal(y + 2f, first.transform.position.y, 3);

        var child = new GameObject("Coin").transform;
        panner.AddChild(child);
        Assert.Same(first.transform, child.parent);

        // The old blocks are destroyed, and after one frame their references compare equal to
        // null. The new blocks keep the vertical offset, and the checkpoint count stays at 2
        // because the destroyed blocks' checkpoints are removed.
        panner.ResetCurrentBlocks();
        Frames(1);
        Assert.True(first == null);
        Assert.Equal(y + 2f, panner.GetBlockFirst().transform.position.y, 3);
        Assert.Equal(2, LevelPanner.AllCheckpoints.Count);

        Pan(panner, 10f, 6);
        Frames(1);
        Assert.Equal(Spawned(panner).Count, LevelPanner.AllCheckpoints.Count);
    }

    [Fact]
    public void DebugOverlayIsDrawnWhenEnabled()
    {
        var panner = Panner(true, Group(0, Template("A")));
        panner.Reset();
        Frames(1);
        Assert.DoesNotContain(Engine.Drawn, line => line.StartsWith("label: A"));

        // The static flag is set back to false so it does not carry over to later tests. The label
        // shows the template name and the block index.
        BuildConfig.DebugDrawEnabled = true;
        Frames(2);
        BuildConfig.DebugDrawEnabled = false;
        Assert.Contains("label: A - [0]", Engine.Drawn);
    }

    [Fact]
    public void HeavenBlockIsSpawnedWithItsOilCaveAndDespawned()
    {
        var template = Template("Heaven");
        Add<OilCave>("Cave").transform.SetParent(template.transform, false);
        var spawner = Add<HeavenSpawner>("HeavenSpawner");
        // The spawner's private block list is filled by reflection, as a scene would fill it.
        Set(spawner, "blocks", new List<LevelBlock> { template });
        Frames(1);

        // Spawn places the block at the given position under the spawner and puts the child
        // OilCave on the OilCave layer. Despawn destroys the block.
        var block = HeavenSpawner.Instance.Spawn(new Vector3(30f, 1f, 0f));
        Assert.Same(block, spawner.SpawnedBlock);
        Assert.Same(spawner.transform, block.transform.parent);
        Assert.Equal(new Vector3(30f, 1f, 0f), block.transform.position);
        Assert.Equal(LayerMask.NameToLayer("OilCave"), block.GetComponentInChildren<OilCave>().gameObject.layer);
        Assert.NotEqual(0, block.GetComponentInChildren<OilCave>().gameObject.layer);

        spawner.Despawn();
        Frames(1);
        Assert.True(block == null);
    }
}

public class DistanceMarkerTests : EngineTest
{
    /// <summary>
    /// Sets one player level needing 100 oil and two heaven levels at distances 100 and 200.
    /// MarkerChance 1 makes every marker spawn.
    /// </summary>
    const string Levels = "\"Levels\":[{\"OilRequired\":100}],\"HeavenLevels\":[{\"Distance\":100},{\"Distance\":200}]";
    readonly GameplayService gameplay;
    readonly UnlockablesService unlockables;
    readonly DistanceMarkerSpawner spawner;

    public DistanceMarkerTests()
    {
        UseConfig("{\"Gameplay\":{" + Levels + ",\"Heaven\":{\"MarkerChance\":1}}}");
        MainCamera();
        gameplay = Add<GameplayService>("Gameplay");
        gameplay.Theme = Theme.Snow;
        gameplay.player = Add<Player>("Player");
        unlockables = Add<UnlockablesService>("Unlockables");
        unlockables.players.Add(new UnlockablePlayer { id = "Yeti", winnable = true });
        Add<PlayerLevelService>("PlayerLevel");

        var template = Add<LevelBlock>("Block");
        var panner = new GameObject("Panner");
        panner.SetActive(false);
        var levelPanner = panner.AddComponent<LevelPanner>();
        levelPanner.isMainPanner = true;
        levelPanner.levelGroups = new List<LevelGroup> { new LevelGroup { blockTemplates = { template } } };
        panner.SetActive(true);
        Frames(1);
        levelPanner.Reset();
        // The main panner has a single template and is panned three times so blocks exist ahead of
        // the player.
        for (int i = 0; i < 3; i++)
        {
            levelPanner.Pan(1f);
        }

        spawner = Add<DistanceMarkerSpawner>("Markers");
        // Marker templates are given for the Sand and Snow themes only.
        Set(spawner, "markers", new List<PortalDistanceMarker> { Marker(Theme.Sand), Marker(Theme.Snow) });
    }

    static PortalDistanceMarker Marker(Theme theme)
    {
        var marker = Add<PortalDistanceMarker>("Marker" + theme);
        marker.Theme = theme;
        marker.label = marker.gameObject.AddComponent<tk2dTextMesh>();
        return marker;
    }

    [Fact]
    public void MarkerShowsTheDistanceToThePortalAhead()
    {
        // The Snow marker matches the theme. It is placed at x 16 and shows 100 - 16 = 84, the
        // level-0 heaven distance minus its position. Its parent lies further ahead.
        var marker = spawner.SpawnMarker();

        Assert.Same(spawner, DistanceMarkerSpawner.Instance);
        Assert.Equal(Theme.Snow, marker.Theme);
        Assert.Equal(16f, marker.transform.position.x, 3);
        Assert.Equal("84", marker.label.text);
        Assert.True(marker.transform.parent.position.x > 16f);

        // Once the portal is open, the label uses the portal's own x instead: 40 - 16 = 24.
        gameplay.IsHeavenPortalOpen = true;
        gameplay.HeavenPortal = Add<Portal>("Portal");
        gameplay.HeavenPortal.transform.position = new Vector3(40f, 0f, 0f);
        Assert.Equal("24", spawner.SpawnMarker().label.text);
    }

    [Fact]
    public void MarkerIsRefusedByItsRules()
    {
        // No marker is given for the Moon theme, a player already at x 90 gets none, and once the
        // only winnable player is unlocked no marker is given either.
        gameplay.Theme = Theme.Moon;
        Assert.Null(spawner.SpawnMarker());

        gameplay.Theme = Theme.Snow;
        gameplay.player.transform.position = new Vector3(90f, 0f, 0f);
        Assert.Null(spawner.SpawnMarker());

        gameplay.player.transform.position = Vector3.zero;
        unlockables.UnlockPlayer("Yeti");
        Assert.Null(spawner.SpawnMarker());
    }

    [Fact]
    public void MarkerIsRefusedByItsChance()
    {
        // With a chance of -1 no marker ever spawns.
        UseConfig("{\"Gameplay\":{" + Levels + ",\"Heaven\":{\"MarkerChance\":-1}}}");
        Assert.Null(spawner.SpawnMarker());
    }
}

public class PortalTests : EngineTest
{
    [Fact]
    public void PortalIsSpawnedEnteredAndHidden()
    {
        var portal = Add<Portal>("Portal");
        // The portal's private offsets are set by reflection.
        Set(portal, "spawnOffset", new Vector2(0f, 2f));
        Set(portal, "entranceOffset", 1f);
        var block = new GameObject("Block").transform;
        block.position = new Vector3(10f, 0f, 0f);

        // The portal is parented to the block. Its local x is 20 - 10 = 10, and its local y comes
        // from the spawn offset of 2, not from the requested 7.
        portal.Spawn(block, new Vector3(20f, 7f, 0f));
        Assert.Same(block, portal.transform.parent);
        Assert.Equal(new Vector3(10f, 2f, 0f), portal.transform.localPosition);

        int entered = 0;
        portal.OnPlayerEnter += () => entered++;
        portal.Initialize();
        var player = Add<Player>("Player");
        Player.onPlayerMovedDelegate(player, 1f);
        Assert.Equal(0, entered);
        // From x 19.5 the player counts as entered. Moving a second time inside the portal does
        // not fire OnPlayerEnter again.
        player.transform.position = new Vector3(19.5f, 0f, 0f);
        Player.onPlayerMovedDelegate(player, 1f);
        Player.onPlayerMovedDelegate(player, 1f);
        Assert.Equal(1, entered);
        Assert.True(portal.PlayerInPortal);

        // Hide unparents and deactivates the portal. Spawning it again clears PlayerInPortal, so a
        // later entry counts a second time.
        portal.Hide();
        Assert.Null(portal.transform.parent);
        Assert.False(portal.gameObject.activeInHierarchy);
        portal.Spawn(block, Vector3.zero);
        Assert.False(portal.PlayerInPortal);
        player.transform.position = new Vector3(30f, 0f, 0f);
        Player.onPlayerMovedDelegate(player, 1f);
        Assert.Equal(2, entered);
    }

    [Fact]
    public void PlayerIsSpiralledIntoThePortal()
    {
        var ui = Add<UIManager>("UI");
        var whiteOut = Add<WhiteOutMenu>("WhiteOut");
        var overlay = whiteOut.gameObject.AddComponent<SpriteRenderer>();
        whiteOut.transform.SetParent(ui.transform, false);
        whiteOut.gameObject.SetActive(false);

        var portal = Add<Portal>("Portal");
        var target = new GameObject("Spiral").transform;
        target.position = new Vector3(5f, 5f, 0f);
        Set(portal, "spiralTarget", target);

        var player = Add<Player>("Player");
        player.AnimObject = new GameObject("Body").transform;
        player.AnimObject.SetParent(player.transform, false);
        player.straw = new GameObject("Straw").transform;
        player.straw.SetParent(player.AnimObject, false);

        // On the first frame the straw is detached and the white-out menu under the UI manager is
        // shown.
        portal.AnimatePlayer(player, 1f);
        Frames(1);
        Assert.Null(player.straw.parent);
        Assert.True(whiteOut.gameObject.activeInHierarchy);

        // Near the end of the 1 s animation the body is at the spiral target and the overlay is
        // almost opaque.
        Seconds(0.9f);
        Assert.Equal(target.position, player.AnimObject.position);
        Assert.InRange(overlay.color.a, 0.8f, 1f);

        // The shrinking scale stops changing once the animation is over.
        Seconds(0.2f);
        Vector3 scale = player.AnimObject.localScale;
        Assert.InRange(scale.x, 0.01f, 0.9f);
        Seconds(1f);
        Assert.Equal(scale, player.AnimObject.localScale);
    }
}

public class LanguageTests : EngineTest
{
    public LanguageTests()
    {
        // The current language is static, so each test starts from EN.
        LocalizationText.SetLanguage("EN");
    }

    [Fact]
    public void LanguageIsSetSavedAndShown()
    {
        var manager = Add<LanguageManager>("Language");
        var label = new GameObject("Label");
        var text = label.AddComponent<tk2dTextMesh>();
        var settings = label.AddComponent<LanguageSettings>();
        settings.textKey = "Play";
        settings.fontForRU = Add<tk2dFontData>("RuFont");
        settings.overwriteRUFontScale = true;
        settings.RUFontScale = new Vector3(2f, 2f, 2f);
        settings.overwriteJPFontPosition = true;
        settings.JPFontPosition = new Vector3(0f, 3f, 0f);
        Frames(1);
        Assert.Equal("Play", text.text);

        // Switching to RU saves the choice, updates the active label, and applies that label's RU
        // font and scale overrides.
        manager.Language_RU();
        Assert.Equal("RU", LocalizationText.GetLanguage());
        Assert.Equal("RU", PlayerPrefs.GetString("Selected Language"));
        Assert.Equal("Играть", text.text);
        Assert.Same(settings.fontForRU, text.font);
        Assert.Equal(new Vector3(2f, 2f, 2f), text.scale);

        // The selection buttons call the manager through SendMessage, using the method name as
        // written. JP applies its position override.
        Add<LanguageSelection>("Buttons").gameObject.SendMessage("SwichToLanguage_JP");
        Assert.Equal("プレイ", text.text);
        Assert.Equal(new Vector3(0f, 3f, 0f), label.transform.localPosition);

        // Labels on inactive objects are not updated when the language changes.
        label.SetActive(false);
        manager.Language_EN();
        Assert.Equal("プレイ", text.text);
    }

    [Fact]
    public void SavedLanguageIsRestoredOnWake()
    {
        // Adding the manager wakes it at once, and it applies the saved language and sets itself
        // as Main.
        PlayerPrefs.SetString("Selected Language", "JP");
        var manager = Add<LanguageManager>("Language");
        Assert.Same(manager, LanguageManager.Main);
        Assert.Equal("JP", LocalizationText.GetLanguage());
    }

    [Fact]
    public void MissingTextLeavesTheLabel()
    {
        var label = new GameObject("Label");
        var text = label.AddComponent<tk2dTextMesh>();
        text.text = "Keep";
        label.AddComponent<LanguageSettings>().textKey = "NoSuchKey";
        Frames(1);
        // For a missing key GetText returns null, and the label keeps its current text.
        Add<LanguageManager>("Language").Language_RU();
        Assert.Equal("Keep", text.text);
        Assert.Null(LocalizationText.GetText("NoSuchKey"));
    }
}

public class NotificationTests : EngineTest
{
    [Fact]
    public void PushRegistrationReportsItsOutcome()
    {
        var manager = Add<NotificationManager>("Notifications");
        bool registered = false;
        string failure = null;
        manager.onPushNotificationsRegistered += () => registered = true;
        manager.onPushNotificationsRegisterationFailed += message => failure = message;

        // Registering before Init reports a failure message. After Init, registering succeeds.
        manager.RegisterForPushNotifications();
        Assert.NotNull(failure);
        Assert.False(registered);

        manager.Init();
        manager.RegisterForPushNotifications();
        Assert.True(registered);

        manager.UnregisterForPushNotifications();
        // Scheduling logs the delay in seconds.
        manager.ScheduleLocalNotification(new LocalNotification(), 3600);
        Assert.True(Logged("SCHEDULE LOCAL NOTIFICATION: 3600"));

        // The manager survives the scene load and stays Main.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Frames(1);
        Assert.Same(manager, NotificationManager.Main);
        Assert.False(manager == null);
    }
}

public class AmbientEffectTests : EngineTest
{
    public AmbientEffectTests()
    {
        // On-screen checks in these tests need a main camera.
        MainCamera();
    }

    static GameObject Prefab(string name)
    {
        // The template object sits far outside the view, and clones are counted by the "(Clone)"
        // suffix that Instantiate adds to their names.
        var prefab = new GameObject(name);
        prefab.transform.position = new Vector3(500f, 500f, 0f);
        return prefab;
    }

    static int Count(string name)
    {
        return Engine.AllGameObjects().Count(go => go.name == name);
    }

    [Fact]
    public void BubbleFieldSpawnsWavesOnceOnScreen()
    {
        var bubble = Prefab("Bubble");
        bubble.AddComponent<SpriteRenderer>();
        var field = Add<BubbleField>("Field");
        var spot = new GameObject("Spot").transform;
        field.bubbleSpots = new List<Transform> { spot };
        field.bubblePrefab = bubble;

        // A field on screen spawns a wave of three bubbles parented to the spot.
        Seconds(0.6f);
        Assert.Equal(3, Count("Bubble(Clone)"));
        var first = Engine.AllGameObjects().First(go => go.name == "Bubble(Clone)");
        Assert.Same(spot, first.transform.parent);

        // A second wave appears by the time the first bubbles have risen and faded below half
        // alpha.
        Seconds(7f);
        Assert.Equal(6, Count("Bubble(Clone)"));
        Assert.InRange(first.transform.localPosition.y, 3f, 12f);
        Assert.True(first.GetComponent<SpriteRenderer>().color.a < 0.5f);

        // The first wave has been removed by this time, which leaves three bubbles.
        Seconds(6f);
        Assert.Equal(3, Count("Bubble(Clone)"));
    }

    [Fact]
    public void BubbleFieldOffScreenStaysQuiet()
    {
        // A field at x 100 is off screen and spawns nothing.
        var field = Add<BubbleField>("Field");
        field.transform.position = new Vector3(100f, 0f, 0f);
        field.bubblePrefab = Prefab("Bubble");
        Seconds(1f);
        Assert.Equal(0, Count("Bubble(Clone)"));
    }

    [Fact]
    public void FishPatrolsAndBlowsBubbles()
    {
        var school = new GameObject("School").transform;
        var fish = new GameObject("Fish");
        fish.transform.SetParent(school, false);
        var behaviour = fish.AddComponent<FishBehaviour>();
        behaviour.skeleton = fish.AddComponent<SkeletonAnimation>();
        behaviour.movementRange = 2f;
        behaviour.speedModifier = 0.6f;
        behaviour.movementDelay = 0.5f;
        behaviour.animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        behaviour.bubbleSpot = new GameObject("Mouth");
        var bubbles = Prefab("Bubbles");
        bubbles.AddComponent<ParticleSystem>();
        behaviour.bubblesFx = bubbles;

        Frames(1);
        // The fish starts one of three animations, chosen at random.
        Assert.Matches("^Fish[123]$", behaviour.skeleton.state.GetCurrent(0).Animation.Name);

        // The fish swims out to its range of 2 and flips its x scale to -1, then swims back to 0
        // facing forward again.
        Seconds(2.1f);
        Assert.Equal(2f, fish.transform.localPosition.x, 2);
        Assert.Equal(-1f, fish.transform.localScale.x);

        Seconds(2.6f);
        Assert.Equal(0f, fish.transform.localPosition.x, 2);
        Assert.Equal(1f, fish.transform.localScale.x);

        // The bubble effect is parented to the fish's parent and is playing.
        Seconds(1.5f);
        var fx = Engine.AllGameObjects().First(go => go.name == "Bubbles(Clone)");
        Assert.Same(school, fx.transform.parent);
        Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void FishStartingLeftFacesLeft()
    {
        var fish = Add<FishBehaviour>("Fish");
        fish.skeleton = fish.gameObject.AddComponent<SkeletonAnimation>();
        // Starting to the left flips the x scale and makes movementRange negative.
        fish.moveLeftAtStart = true;
        fish.movementRange = 2f;
        Frames(1);
        Assert.Equal(-1f, fish.transform.localScale.x);
        Assert.Equal(-2f, fish.movementRange);
    }

    [Fact]
    public void SeaLightShimmersForEver()
    {
        var light = new GameObject("Light");
        var sprite = light.AddComponent<tk2dSprite>();
        var shimmer = light.AddComponent<SeaLightShimmer>();
        shimmer.rate = 1f;
        shimmer.fadeAlpha = 0.5f;

        // With rate 1 the alpha moves between fadeAlpha 0.5 and 1 each second and is back at 0.5
        // after 7 s, so it keeps cycling.
        Seconds(1f);
        Assert.Equal(0.5f, sprite.color.a, 1);
        Seconds(1f);
        Assert.Equal(1f, sprite.color.a, 1);
        Seconds(5f);
        Assert.Equal(0.5f, sprite.color.a, 1);
    }
}
