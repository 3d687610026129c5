/*
 * A level portal that raises OnPlayerEnter once when the player reaches it and animates the player
 * spiralling into it. Initialize subscribes to player movement and OnDestroy unsubscribes. Spawn
 * places and activates the portal under a parent and clears the entry flag; Hide detaches and
 * deactivates it. AnimatePlayer builds a DOTween sequence for the caller to play.
 */
using System;
using DG.Tweening;
using Cydalor.Core.UI;
using UnityEngine;

public class Portal : MonoBehaviour
{
    [SerializeField]
    private Vector2 spawnOffset;
    
    [SerializeField]
    private float entranceOffset;

    [SerializeField]
    private Transform spiralTarget;
    public float TimeNormalToHeaven
    {
        get
        {
            return _normalToHeavenTime;
        }
    }
    [SerializeField]
    private float _normalToHeavenTime;
    public float TimeHeavenToNormal
    {
        get
        {
            return _heavenToNormalTime;
        }
    }
    [SerializeField]
    private float _heavenToNormalTime;
    public Transform SpiralTarget
    {
        get { return spiralTarget; }
    }

    public bool PlayerInPortal { get; private set; }

    public event Action OnPlayerEnter;

    public void Initialize()
    {
        Player.onPlayerMovedDelegate += HandlePlayerMoved;
    }

    public void OnDestroy()
    {
        Player.onPlayerMovedDelegate -= HandlePlayerMoved;
    }

    public Sequence AnimatePlayer(Player player, float duration)
    {
        Transform playerTransform = player.AnimObject;

        // Auto-kill is off so the sequence survives completion; the callback at duration kills it.
        // When played, the straw is detached and the white-out fade starts with the same duration.
        // The tweens span about 1.5 s: a 0.8 s move, five 0.3 s spins, and a 1 s scale starting at
        // 0.3 s.
        Sequence fadeOutSeq = DOTween.Sequence().SetAutoKill(false).OnPlay(() =>
        {
            player.DetachStraw();

            UIManager.Main.GetMenu<WhiteOutMenu>().FadeIn(duration);
        });
        fadeOutSeq
            .Insert(0, playerTransform.DOMove(SpiralTarget.position, 0.8f))
            .Insert(0, playerTransform.DORotate(new Vector3(0, 0, 360f), 0.3f, RotateMode.FastBeyond360).SetLoops(5, LoopType.Incremental).SetEase(Ease.Linear))
            .Insert(0.3f, playerTransform.DOScale(Vector3.zero, 1));

        fadeOutSeq.InsertCallback(duration, () =>
        {
            fadeOutSeq.Kill();
        });

        return fadeOutSeq;
    }

    public void Spawn(Transform parent, Vector3 checkpointPos)
    {
        // The checkpoint is converted into parent space so x and z keep its position, while the
        // height is replaced with spawnOffset.y.
        checkpointPos = parent.InverseTransformPoint(checkpointPos);
        checkpointPos.y = spawnOffset.y;
        transform.SetParent(parent, false);
        transform.localPosition = checkpointPos;
        gameObject.SetActive(true);
        PlayerInPortal = false;
    }

    public void Hide()
    {
        transform.SetParent(null);
        gameObject.SetActive(false);
    }

    private void HandlePlayerMoved(Player player, float moveDistance)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (PlayerInPortal)
        {
            return;
        }
        
        // want the portal to be in front of the player in the direction of travel
        var toPortal = transform.position - player.transform.position;
        // Entry happens when the player has passed the portal on x, or is within |entranceOffset|
        // in front of it. E.g. with entranceOffset 2, a portal 3 ahead is ignored and one 1.5
        // ahead triggers entry.
        if (toPortal.x < 0)
        {
            if (PlayerInPortal == false)
            {
                PlayerInPortal = true;
                OnPlayerEnter?.Invoke();    
            }
            return;
        }
        else if (toPortal.x > Mathf.Abs(entranceOffset))
        {
            // but close enough to the portal
            return;
        }
        PlayerInPortal = true;
        OnPlayerEnter?.Invoke();
    }
}
