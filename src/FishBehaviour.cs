/*
 * Swims a fish back and forth with a Spine animation once it first appears on screen. It flips the
 * sprite at each turn and releases bubble particles at random intervals.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class FishBehaviour : MonoBehaviour
{
    public float movementRange;
    public Vector2 timeDelayRange;
    public AnimationCurve animCurve;
    public SkeletonAnimation skeleton;
    public float movementDelay;
    public bool moveLeftAtStart;
    public float speedModifier;
    public GameObject bubblesFx;
    public GameObject bubbleSpot;
    bool isActivated = false;

    void Start()
    {
        // The integer overload of Random.Range excludes its upper bound, so r is 1, 2 or 3,
        // picking a looping Fish1 to Fish3 animation.
        var r = Random.Range(1, 4);
        if (r > 3)
        {
            r = 3;
        }
        skeleton.state.SetAnimation(0, "Fish" + r.ToString(), true);

        if (moveLeftAtStart == true)
        {
            // Mirrors the fish and reverses its travel; with movementRange 5, the first swim goes
            // 5 units left and the next goes back.
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            movementRange *= -1;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Camera.main.WorldToViewportPoint(transform.position).x >= 0)
        {
            if (Camera.main.WorldToViewportPoint(transform.position).x <= 1)
            {
                if (Camera.main.WorldToViewportPoint(transform.position).y >= 0)
                {
                    if (Camera.main.WorldToViewportPoint(transform.position).y <= 1)
                    {
                        if(isActivated == false)
                        {
                            isActivated = true;
                            Move();
                            Invoke("PlayBubbles", Random.Range(2f, 6f));
                        }
                    }
                }
            }
        }
    }

    void Move()
    {
        // SetSpeedBased treats 0.4 + speedModifier as units per second, not a duration, so a
        // longer range takes longer.
        transform.DOLocalMoveX(movementRange, 0.4f + speedModifier).SetRelative().SetSpeedBased().SetEase(animCurve).OnComplete(MoveComplete);
    }

    void MoveComplete()
    {
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
        movementRange *= -1;
        Invoke("Move", movementDelay);
    }

    void PlayBubbles()
    {
        var fx = Instantiate(bubblesFx);
        fx.transform.position = bubbleSpot.transform.position;
        // Parenting to the fish's parent means the particles neither follow nor flip with the
        // fish.
        fx.transform.parent = transform.parent;
        fx.GetComponent<ParticleSystem>().Play();
        // Reschedules itself, so bubbles appear every 2 to 6 seconds.
        Invoke("PlayBubbles", Random.Range(2f, 6f));
    }
}
