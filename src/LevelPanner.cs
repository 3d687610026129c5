/*
 * Builds a horizontally scrolling level from block templates. LevelGroup turns its templates into
 * a shuffled queue, filtered by theme and by a config list of disabled names, that avoids the same
 * template twice in a row. LevelPanner keeps spawned blocks edge to edge in a linked list ordered
 * left to right, moves them on Pan, and adds or destroys blocks at either edge whenever coverage
 * of the camera view plus a buffer changes. Each block's index points into visitedBlocks, the
 * template history, so panning back respawns the same templates. Start calls Init to link groups;
 * activeGroup stays null until Reset sets it and fills the screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityToolbag;
using Cydalor.Core;

[System.Serializable]
public class LevelGroup : CoreObject
{
    public string                     groupKey; // <-- the "Key" in the "Gameplay.BlockGroupStartingDistances" dictionary.
    [SortableArray]
    public List<LevelBlock>           blockTemplates = new List<LevelBlock>();
    /// <summary>
    /// Number of fresh draws that must be exceeded before this group becomes active; Init can
    /// override it from config.
    /// </summary>
    public int                        requireBlocksVisited;
    [HideInInspector]
    public LevelGroup                 nextGroup;
    [HideInInspector]
    public LevelGroup                 previousGroup;
    [HideInInspector]
    public Queue<LevelBlock>          availableBlockTemplates = new Queue<LevelBlock>();
    [HideInInspector]
    public LevelBlock                 previousTemplate;
    private GameplayService           gameplayService;

    public void Init()
    {
        if(!string.IsNullOrEmpty(groupKey)) {
            // The config value keyed by groupKey replaces the serialized count, with the
            // serialized value as its fallback.
            requireBlocksVisited = AppConfig.Get<int>("Gameplay.BlockGroupStartingDistances." + groupKey, requireBlocksVisited);
        } 

        gameplayService = GetContext().GetService<GameplayService>();
        PopulateAvailableBlockTemplates();
    }

    public void Reset()
    {
        availableBlockTemplates.Clear();
        previousTemplate = null;
    }

    public LevelBlock GetRandomBlockTemplate()
    {
        if ( blockTemplates.Count == 0 )
        {
            return null;
        }
        
        if ( blockTemplates.Count == 1 )
        {
            // A single template is returned directly, bypassing the queue and the disabled and
            // theme filters.
            return blockTemplates[ 0 ];
        }
        
        // Refills only when empty, so each shuffle is used up before the next one begins.
        if ( availableBlockTemplates.Count <= 0 )
        {
            PopulateAvailableBlockTemplates();
        }
        
        if ( availableBlockTemplates.Count == 1 )
        {
            return previousTemplate = availableBlockTemplates.Dequeue();
        }
        
        LevelBlock block = availableBlockTemplates.Dequeue();
        previousTemplate = block;

        return block;
    }

    private void PopulateAvailableBlockTemplates()
    {
        // Names of templates to skip; null when config has none.
        string[] disabledTemplates = AppConfig.Get<string[]>( "Gameplay.DisabledBlockTemplates", null );

        List<LevelBlock> availableTemplates = new List<LevelBlock>();
        gameplayService = GetContext().GetService<GameplayService>();

        //add all templates to the available list for the current level
        foreach( LevelBlock blockTemplate in blockTemplates ) 
        {
            if ( IsTemplateDisabled( disabledTemplates, blockTemplate ) )
            {
                continue;
            }

            if ( blockTemplate == null
                 || gameplayService == null )
            {
                continue;
            }

            // Default-themed templates fit every theme; others must match the running theme.
            if ( blockTemplate.theme == Theme.Default
                 || gameplayService.Theme == blockTemplate.theme )
            {
                availableTemplates.Add( blockTemplate );
            }
        }

        // If filtering leaves nothing, the unfiltered template list is used instead.
        if ( availableTemplates.Count <= 0 )
        {
            foreach( LevelBlock blockTemplate in blockTemplates )
            {
                availableTemplates.Add( blockTemplate );
            }
        }

        LevelBlock prevTemplate = previousTemplate;

        // the previous template can't come first, unless it is the only one there is
        if ( availableTemplates.Count <= 1 || !availableTemplates.Remove( prevTemplate ) )
        {
            // With one candidate or none, nothing is held back, and a previous template that is
            // not in the pool is ignored.
            prevTemplate = null;
        }

        // The previous template is kept out of the first pick and put back after it, so it cannot
        // open the new round. With templates A, B and C and C last, the first pick comes from A
        // and B, say B, and then A and C follow in random order.
        while( availableTemplates.Count > 0 )
        {
            int nextIndex = Random.Range( 0, availableTemplates.Count );
            LevelBlock chosenTemplate = availableTemplates[ nextIndex ];
            availableBlockTemplates.Enqueue( chosenTemplate );
            availableTemplates.RemoveAt( nextIndex );

            if ( prevTemplate != null )
            {
                //don't spawn the same block twice in a row
                availableTemplates.Add( prevTemplate );
                prevTemplate = null;
            }
        }
    }

    private bool IsTemplateDisabled( string[] disabledTemplates, LevelBlock template )
    {
        // A null template counts as disabled, which also keeps it out of the filtered pool.
        if ( template == null )
        {
            return true;
        }
 
        if ( disabledTemplates == null || disabledTemplates.Length <= 0 )
        {
            return false;
        }

        foreach( string templateName in disabledTemplates )
        {
            // Exact, case-sensitive comparison against the template's object name.
            if ( template.name.Equals( templateName ) )
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Node linking a block template to its neighbours in a doubly linked chain.
/// </summary>
internal class VisitedTemplate
{
    public LevelBlock    blockTemplate;
    public VisitedTemplate next;
    public VisitedTemplate previous;

    public VisitedTemplate( LevelBlock template )
    {
        blockTemplate = template;
    }
}

public class LevelPanner : CoreBehaviour
{    
    public static List<LevelPanner> AllPanners    = new List<LevelPanner>();
    /// <summary>
    /// Checkpoints of every block spawned by any panner, added as blocks spawn and removed as they
    /// are destroyed; CheckpointService scans it in insertion order.
    /// </summary>
    public static List<Checkpoint>  AllCheckpoints = new List<Checkpoint>();
    /// <summary>
    /// Set by whichever main panner wakes last, and cleared only when that same panner is
    /// destroyed.
    /// </summary>
    public static LevelPanner       MainPanner    = null;

    public bool IsTutorialMode = false;

    public bool isMainPanner = false;
    public bool isOptional   = false;
    public bool isEffects     = false;
    /// <summary>
    /// When set, the first freshly drawn template is reused for every later fresh draw until Reset.
    /// </summary>
    public bool   repeatFirstBlock;

    private LevelGroup          activeGroup;
    
    /// <summary>
    /// Largest step _Pan moves at once; Pan splits larger distances into steps of this size.
    /// </summary>
    private const float         maxPanAmount = 10f;
    /// <summary>
    /// Count of fresh template draws since Reset; it drives group advancement.
    /// </summary>
    private int                 NumBlocksSpawned = 0;

    private LevelBlock          _firstSelectedTemplate;

    private int debugBlockIndex = 0;
    public List<LevelBlock>     debugBlocks = new List<LevelBlock>();
    public List<LevelGroup>     levelGroups = new List<LevelGroup>();
    
    
    public LevelGroup  tutorialGroup = new LevelGroup();

    /// <summary>
    /// Fraction of the pan distance this panner moves; the remaining fraction is what VerticalPan
    /// applies.
    /// </summary>
    public float speedMutliplier = 1f;
    public bool  shouldResetOnRestart = true;

    private LinkedList<LevelBlock> spawnedBlocks = new LinkedList<LevelBlock>();

    /// <summary>
    /// Template history: visitedBlocks[i] is the template of the block with index i.
    /// </summary>
    private List<LevelBlock>       visitedBlocks = new List<LevelBlock>(); 
    /// <summary>
    /// Margin past the right screen edge: blocks are added until the level reaches it, and a last
    /// block starting beyond it is removed.
    /// </summary>
    private const float     kEdgeBuffer   = 100f;

    public LevelGroup ActiveGroup
    {
        get
        {
            return activeGroup;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if ( isMainPanner )
        {
            MainPanner = this;

            // A multiplier other than 1 on the main panner is logged as an error but left in
            // place.
            if ( speedMutliplier != 1f )
            {
                Logger.Err( "The main panner must have a speed multiplier of 1.0" );
            }
        }

        AllPanners.Add( this );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AllPanners.Remove( this );

        // Only checkpoints are unregistered here; the block objects are children of this panner
        // and go with it.
        foreach ( LevelBlock block in spawnedBlocks )
        {
            foreach ( Checkpoint cp in block.checkpoints )
            {
                AllCheckpoints.Remove( cp );
            }
        }

        if ( MainPanner == this )
        {
            MainPanner = null;
        }
    }

    protected override void Start()
    {
        base.Start();

        Init();
    }

    public void Init()
    {
        foreach (LevelGroup group in levelGroups) {
            group.Init();
        }

        if ( levelGroups.Count >= 2 )
        {
            // Links neighbours both ways: with groups A, B and C, A.next is B, B.previous is A and
            // B.next is C.
            for ( int i = 1; i < levelGroups.Count; i++ )
            {
                LevelGroup prevGroup = levelGroups[ i - 1 ];
                LevelGroup currGroup = levelGroups[ i ];

                prevGroup.nextGroup = currGroup;
                currGroup.previousGroup = prevGroup;
            }
        }
    }

    public void AddChild( Transform t )
    {
        // Needs at least one spawned block; the child is attached to the leftmost one so it pans
        // with it.
        t.parent = spawnedBlocks.First.Value.transform;
    }

    public string GetCurrentBlockID()
    {
        return spawnedBlocks.First.Value.template.name;
    }
	
    public void Reset( bool gameUseOptional = false )
    {
        if ( isOptional )
        {
            // An optional panner is shown or hidden by the argument, and when hidden it returns
            // with its blocks untouched.
            gameObject.SetActive( gameUseOptional );

            if ( gameUseOptional == false )
            {
                return;
            }
        }

        //clear out all blocks
        LevelBlock[] tmp = new LevelBlock[ spawnedBlocks.Count ];
        // Copied first because RemoveLevelBlock removes from spawnedBlocks, which cannot change
        // while it is being enumerated.
        spawnedBlocks.CopyTo( tmp, 0 );

        foreach ( LevelBlock block in tmp )
        {
            RemoveLevelBlock( block );
        }

        spawnedBlocks.Clear();
        visitedBlocks.Clear();

        foreach ( LevelGroup group in levelGroups )
        {
            group.Reset();
        }

        // Requires at least one level group.
        activeGroup = levelGroups[ 0 ];
        debugBlockIndex = 0;
        SetNumBlocksVisited( 0 );
        _firstSelectedTemplate = null;

        // Fills rightward from the lower-left corner of the screen bounds until the level reaches
        // the right screen edge, and stops early if no template is available.
        while ( GetLevelBounds().max.x < GetScreenBounds().max.x )
        {
            //spawn blocks until we reach a buffer point off screen
            if ( SpawnNewLevelBlock( BlockSpawnLocation.End ) == false )
            {
                break;
            }
        }
    }

    public void VerticalPan( float distance )
    {
        if ( spawnedBlocks == null )
        {
            return;
        }

        foreach ( LevelBlock block in spawnedBlocks )
        {
            // Scaled by one minus the multiplier: the main panner at 1 stays still, and a layer at
            // 0.5 rises by 1 for a distance of 2.
            block.transform.position += Vector3.up * distance * ( 1f - speedMutliplier );
        }
    }

    public void Pan( float distance )
    {
        float d = Mathf.Abs( distance );

        // Steps of at most maxPanAmount keep the sign, so -25 becomes -10, -10, -5. Each step can
        // add or remove one block per edge, so small steps let spawning keep up with large moves.
        while ( d > 0f )
        {
            float delta = maxPanAmount;
            
            if ( delta > d )
            {
                delta = d;
            }
            
            d -= delta;

            if ( distance < 0 )
            {
                _Pan( -delta );
                continue;
            }

            _Pan( delta );
        }
    }

    private void _Pan( float distance )
    {
        if ( spawnedBlocks == null || spawnedBlocks.First == null )
        {
            return;
        }

        foreach ( LevelBlock block in spawnedBlocks )
        {
            // Positive distances move blocks left; negative ones move them right.
            block.transform.position += Vector3.left * distance * speedMutliplier;
        }

        Bounds screenBounds = GetScreenBounds();
        // panBounds is taken before the removals below, so the end-spawn test uses the level's
        // extent as it was right after moving.
        Bounds panBounds    = GetLevelBounds();

        // The leftmost block is destroyed once its right edge has passed the left screen edge.
        if ( spawnedBlocks.First.Value.GetWorldBounds().max.x < screenBounds.min.x )
        {
            RemoveFirstLevelBlock();
        }

        if ( spawnedBlocks.Last.Value.GetWorldBounds().min.x > screenBounds.max.x + kEdgeBuffer )
        {
            RemoveLastLevelBlock();
        }

        // A new block goes on the right while the level ends short of the right screen edge plus
        // kEdgeBuffer.
        if ( panBounds.max.x < screenBounds.max.x + kEdgeBuffer )
        {
            SpawnNewLevelBlock( BlockSpawnLocation.End );
        }

        // A gap opening on the left, as when panning backwards, is filled from the history or by a
        // fresh draw.
        if ( spawnedBlocks.First.Value.GetWorldBounds().min.x > screenBounds.min.x )
        {
            SpawnNewLevelBlock( BlockSpawnLocation.Beginning );
        }
    }

    public void SetNumBlocksVisited( int numBlocksVisited )
    {
        if ( isMainPanner == true )
        {
            if ( activeGroup != null )
            {
                Debug.Log( "Active Group: " + activeGroup.requireBlocksVisited );

                if(activeGroup.nextGroup != null)
                {
                    Debug.Log( "Next Group: " + activeGroup.nextGroup.requireBlocksVisited );
                }
            }

            Debug.Log( "Num Blocks Visited: " + numBlocksVisited );
        }

        NumBlocksSpawned = numBlocksVisited;

        // Advances at most one group per call, and only once the count exceeds the next group's
        // requirement: with a requirement of 5, the sixth fresh draw switches groups.
        if ( activeGroup.nextGroup != null && activeGroup.nextGroup.requireBlocksVisited < numBlocksVisited )
        {
            activeGroup = activeGroup.nextGroup;
        }
    }

    /**
     * Get the bounds of the visual screen area in world coordinates
     */
    public Bounds GetScreenBounds()
    {
        Vector3 bottomRight = Camera.main.ViewportToWorldPoint( new Vector3( 1f, 1f, 0f ) );
        Vector3 topLeft     = Camera.main.ViewportToWorldPoint( new Vector3( 0f, 0f, 0f ) );

        Vector3 screenBounds  = bottomRight - topLeft;
        Vector3 camPosition   = Camera.main.transform.position;

        // The size spans the world points of viewport corners (0,0) and (1,1); the centre is the
        // camera position offset by this panner's own position, at the panner's z.
        return new Bounds( new Vector3( camPosition.x + transform.position.x, camPosition.y + transform.position.y, transform.position.z ), screenBounds );
    }

    public Bounds GetLevelBounds()
    {
        if ( spawnedBlocks.Count <= 0 )
        {
            // An empty level gives zero-size bounds at the origin.
            return new Bounds();
        }

        Bounds b = spawnedBlocks.First.Value.GetWorldBounds();
        // First and last are the leftmost and rightmost blocks, so their union covers the whole
        // level.
        b.Encapsulate( spawnedBlocks.Last.Value.GetWorldBounds() );

        return b;
    }

    /**
     * Spawn a new level block in the given direction
     */
    private bool SpawnNewLevelBlock( BlockSpawnLocation location )
    {
        LevelBlock    template   = GetNextTemplateInDirection( location );

        if ( template == null )
        {
            Logger.Warn( string.Format("[LevelPanner] LevelPanner '{0}' has no block templates available for spawning in direction {1} or an empty block was found in the template list. Please check the block template list for any issues.", this.name, location) );
            return false;
        }

        DebugSpam( "[LevelPanner] Spawning template [" + template.name + "] Direction - " + location );

        // Only a fresh rightward spawn past the end of the history is recorded, keeping
        // visitedBlocks[i] aligned with index i: with the last index at 4 and five templates
        // recorded, the sixth is appended and becomes index 5.
        if ( AtEndOfSpawnedBlocks() 
            && location == BlockSpawnLocation.End )
        {
            //spawning the last block, so add the template to the visited queue
            //if we just spawned this block in one direction, and now we're spawning it
            //in another direction, we don't want to add the template to the visited list,
            //because it's already in the list from the spawn.
            DebugSpam( "[LevelPanner] At end of block chain. Adding template [" + template.name + "] to visited blocks." );
            visitedBlocks.Add( template );
        }

        LevelBlock newBlock = null;

        if ( location == BlockSpawnLocation.End )
        {
            //Spawning to the right
            //Put the block at the end
            newBlock = SpawnBlock( template, GetNextBlockPosition( location, template ) );

            if ( spawnedBlocks.Last != null )
            {
                // Rightward blocks take the next index; an empty list starts at 0.
                newBlock.index = spawnedBlocks.Last.Value.index + 1;
            }
            else
            {
                newBlock.index = 0;
            }

            spawnedBlocks.AddLast( newBlock );
        }
        else
        {
            //Spawning to the left
            //Put the block at the beginning

            newBlock = SpawnBlock( template, GetNextBlockPosition( location, template ) );

            // Leftward blocks take one less than the leftmost index, clamped at 0.
            if ( spawnedBlocks.First != null
                && spawnedBlocks.First.Value.index > 0 )
            {
                newBlock.index = spawnedBlocks.First.Value.index - 1;
            }
            else
            {
                newBlock.index = 0;
            }

            spawnedBlocks.AddFirst( newBlock );
        }

        // Registers the new block's checkpoints for CheckpointService.
        AllCheckpoints.AddRange( newBlock.checkpoints );

        return true;
    }

    private void RemoveFirstLevelBlock()
    {
        RemoveLevelBlock( spawnedBlocks.First.Value );
    }

    private void RemoveLastLevelBlock()
    {
        RemoveLevelBlock( spawnedBlocks.Last.Value );
    }

    private void RemoveLevelBlock( LevelBlock block )
    {
        // Checkpoints are unregistered before the object is destroyed and unlinked from the list.
        foreach ( Checkpoint cp in block.checkpoints )
        {
            AllCheckpoints.Remove( cp );
        }

        ReleaseBlock( block );
        spawnedBlocks.Remove( block );
    }

    private LevelBlock GetNextTemplateInDirection( BlockSpawnLocation location )
    {
        // first check to see if we have any debug blocks to spawn.
        if ( debugBlocks.Count > 0 )
        {
            DebugSpam( "[LevelPanner] Returning a debug block" );
            return GetNextDebugBlockTemplate();
        }

        // Replays the history in either direction; a fresh template is drawn only at the right end
        // of the history or left of index 0.
        if ( location == BlockSpawnLocation.End && !AtEndOfSpawnedBlocks() )
        {
            DebugSpam( "[LevelPanner] Not at end of block chain. Spawning next visited block" );
            return GetNextBlockTemplate();
        }
        
        if ( location == BlockSpawnLocation.Beginning && !AtBeginningOfSpawnedBlocks() )
        {
            DebugSpam( "[LevelPanner] Not at beginning of block chain. Spawning previous visited block" );
            return GetPreviousBlockTemplate();
        }

        // Counts the fresh draw, which can advance the active group before the template is chosen.
        SetNumBlocksVisited( NumBlocksSpawned + 1 );

        // guarantee the first template is the same as the last so we can
        // have the first block as an intro, and it's guaranteed to loop.
        if ( repeatFirstBlock == true )
        {
            if(_firstSelectedTemplate != null)
            {
                return _firstSelectedTemplate;
            }
        }

        // The tutorial group replaces the active group when tutorial mode is on and it has
        // templates.
        if ( IsTutorialMode == true && tutorialGroup.blockTemplates.Count > 0 )
        {
            _firstSelectedTemplate = tutorialGroup.GetRandomBlockTemplate();
        }
        else
        {
            _firstSelectedTemplate = activeGroup.GetRandomBlockTemplate();
        }

        return _firstSelectedTemplate;
    }

    private LevelBlock GetNextDebugBlockTemplate()
    {
        LevelBlock template = debugBlocks[ debugBlockIndex ];
        debugBlockIndex++;

        // Wraps around: with three debug blocks the order is 0, 1, 2, 0.
        if ( debugBlockIndex == debugBlocks.Count )
        {
            debugBlockIndex = 0;
        }

        return template;
    }

    private bool AtEndOfSpawnedBlocks()
    {
        if ( spawnedBlocks.Last == null )
        {
            return true;
        }

        // True when the rightmost block is at or beyond the newest recorded template.
        return spawnedBlocks.Last.Value.index >= ( visitedBlocks.Count - 1 );
    }

    private LevelBlock GetNextBlockTemplate()
    {
        if ( !AtEndOfSpawnedBlocks() && spawnedBlocks.Last != null )
        {
            int prevIndex = spawnedBlocks.Last.Value.index + 1;

            DebugSpam( "[LevelPanner] Spawning next block index: " + prevIndex );

            // Reads the history only within its bounds; otherwise returns null.
            if ( visitedBlocks.Count - 1 >= prevIndex )
            {
                return visitedBlocks[ prevIndex ];
            }
        }

        return null;
    }

    private bool AtBeginningOfSpawnedBlocks()
    {
        if ( spawnedBlocks.First == null )
        {
            return true;
        }

        // Index 0 is the start of the history, so there is nothing earlier to replay.
        return spawnedBlocks.First.Value.index <= 0;
    }

    private LevelBlock GetPreviousBlockTemplate()
    {
        if ( !AtBeginningOfSpawnedBlocks() && spawnedBlocks.First != null )
        {
            int prevIndex = spawnedBlocks.First.Value.index - 1;

            DebugSpam("[LevelPanner] Spawning previous block index: " + prevIndex + " (" + visitedBlocks[prevIndex].name + ")");

            if ( prevIndex >= 0 )
            {
                return visitedBlocks[ prevIndex ];
            }
        }

        return null;
    }

    /**
     * Returns the next block position in the given direction
     * Accounts for the border padding and the gap size
     */
    private Vector3 GetNextBlockPosition( BlockSpawnLocation location, LevelBlock block )
    {
        if ( spawnedBlocks.Count <= 0 )
        {
            // The first block starts at the minimum corner of the screen bounds.
            return GetBasePosition();
        }

        if ( location == BlockSpawnLocation.End )
        {
            //right most block
            LevelBlock lastBlock = spawnedBlocks.Last.Value;
            Bounds b = lastBlock.GetWorldBounds();
            Vector3 pos = lastBlock.transform.position;

            // Rightward: the last block's position plus its width, so the new block starts where
            // the last one ends.
            return pos + Vector3.right * b.size.x;
        }
        //left most block
        LevelBlock firstBlock = spawnedBlocks.First.Value;
        Bounds fb = block.GetBounds();
        Vector3 fpos = firstBlock.transform.position;

        // Leftward uses the new template's width: a first block at x 20 and a new width of 8 put
        // the new block at 12, ending at 20.
        return fpos + Vector3.left * fb.size.x;
    }

    /// <summary>
    /// Replaces every current block with a fresh instance of its recorded template at the same
    /// position and index. New checkpoints are registered before the old blocks' checkpoints are
    /// removed, and each block's index must lie within visitedBlocks.
    /// </summary>
    public void ResetCurrentBlocks()
    {
        LinkedList<LevelBlock> newspawnedBlocks = new LinkedList<LevelBlock>();

        foreach ( LevelBlock block in spawnedBlocks )
        {
            LevelBlock newBlock = SpawnBlock( visitedBlocks[ block.index ], block.transform.position );
            newBlock.index = block.index;
            newspawnedBlocks.AddLast(newBlock);

            AllCheckpoints.AddRange( newBlock.checkpoints );
        }

        LevelBlock[] tmp = spawnedBlocks.ToArray();

        foreach ( LevelBlock block in tmp )
        {
            RemoveLevelBlock( block );
        }

        // RemoveLevelBlock above removes from the old list, so the new list is swapped in only
        // afterwards.
        spawnedBlocks = newspawnedBlocks;
    }

    public LevelBlock SpawnBlock( LevelBlock template, Vector3 position )
    {
        // Spawned with identity rotation; assigning the parent afterwards keeps the world
        // position.
        GameObject go   = Instantiate( template.gameObject, position, Quaternion.identity );

        if ( go == null )
        {
            return null;
        }

        go.transform.parent = transform;

        // The template must carry a LevelBlock component; these fields serve history replay,
        // checkpoint tracking and debug labels.
        LevelBlock block   = go.GetComponent<LevelBlock>();
        block.template     = template;
        block.checkpoints  = go.GetComponentsInChildren<Checkpoint>();
        block.panner       = this;

        OilCave oilCave = block.GetComponentInChildren<OilCave>();

        if ( oilCave != null )
        {
            // Any OilCave under the block is moved to the layer named OilCave.
            oilCave.gameObject.layer = LayerMask.NameToLayer( "OilCave" );
        }

        return block;
    }

    public LevelBlock GetBlock( int spawnIndex )
    {
        if ( spawnedBlocks == null || spawnIndex < 0 || spawnIndex >= spawnedBlocks.Count )
        {
            return null;
        }

        // The index counts from the leftmost spawned block by walking the list; it is not the
        // block's history index.
        return spawnedBlocks.ElementAt( spawnIndex );
    }

    public LevelBlock GetBlockFirst()
    {
        if ( spawnedBlocks == null )
        {
            return null;
        }

        // Enumerable.First throws on an empty list rather than returning null.
        return spawnedBlocks.First();
    }

    public void ReleaseBlock( LevelBlock block )
    {
        // Destroy takes effect later in the frame, so the object stays reachable until then.
        Destroy( block.gameObject );
    }

    public Vector3 GetBasePosition()
    {
        return GetScreenBounds().min;
    }

    private void OnDrawGizmos()
    {
        Bounds b = GetScreenBounds();

        // Red outlines the screen bounds; in play mode, yellow outlines the spawned level.
        Gizmos.color = Color.red;

        Gizmos.DrawWireCube( b.center, b.size );

        if ( Application.isPlaying )
        {
            Gizmos.color = Color.yellow;
            b = GetLevelBounds();
            Gizmos.DrawWireCube( b.center, b.size );
        }
    }

    private void DebugSpam( string msg )
    {
    }

    private void DrawDebugBlockOrdering()
    {
        if ( !isMainPanner )
        {
            return;
        }

        float yOfset = 0f;
        int i = 0;

        // Lists the history from top to bottom, 14 pixels apart, in red; beside each entry, in
        // blue, is the template of the spawned block holding that index, if there is one.
        foreach ( LevelBlock template in visitedBlocks )
        {
            string templateSpawnedName = null;

            foreach ( LevelBlock block in spawnedBlocks )
            {
                if ( i == block.index )
                {
                    templateSpawnedName = block.template.name;
                }
            }

            DebugDraw.DrawText( template.name, new Vector2( 5f, Screen.height / 2f + 40f - yOfset ), Vector2.zero,
                Color.red, 9, TextAnchor.MiddleLeft );

            if ( templateSpawnedName != null )
            {
                DebugDraw.DrawText( templateSpawnedName, new Vector2( 75f, Screen.height / 2f + 40f - yOfset ), Vector2.zero,
                    Color.blue, 9, TextAnchor.MiddleLeft );
            }

            i++;
            yOfset += 14f;
        }
    }
}
