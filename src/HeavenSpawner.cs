/*
 * Instantiates one randomly chosen block template under this object at a given world position and
 * keeps it so Despawn can destroy it. Instance is set in Start, so other objects cannot rely on it
 * during their Awake.
 */
using UnityEngine;
using UnityToolbag;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Cydalor.Core;

internal class HeavenSpawner : MonoBehaviour
{
    [SortableArray, SerializeField]
    private List<LevelBlock> blocks;

    public static HeavenSpawner Instance { get; private set; }

    private LevelBlock spawnedBlock;

    public LevelBlock SpawnedBlock
    {
        get { return spawnedBlock; }
    }

    private void Start()
    {
        Instance = this;
    }

    public LevelBlock Spawn( Vector3 position )
    {
        int blockIndex = UnityEngine.Random.Range( 0, blocks.Count );

        spawnedBlock = Instantiate( blocks[ blockIndex ] );
        // Parenting with worldPositionStays false and then setting the world position leaves the
        // block exactly at the requested point.
        spawnedBlock.transform.SetParent( transform, false );
        spawnedBlock.transform.position            = position;

        OilCave oilCave = spawnedBlock.GetComponentInChildren<OilCave>();

        if ( oilCave != null )
        {
            oilCave.gameObject.layer = LayerMask.NameToLayer( "OilCave" );
        }

        return spawnedBlock;
    }

    public void Despawn()
    {
        Destroy( spawnedBlock.gameObject );
    }
}
