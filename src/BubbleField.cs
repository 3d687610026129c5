/*
 * Spawns rising, fading bubble sprites at random spots once the object first enters the main
 * camera's view. From then on a new batch starts every 7 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BubbleField : MonoBehaviour
{
    public List<Transform> bubbleSpots;
    public GameObject bubblePrefab;
    public int bubbleMaxCount = 2;
    bool isActivated = false;
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        // Viewport coordinates run from 0 to 1 across the screen, so together these four checks
        // mean the object's position is on screen.
        if (Camera.main.WorldToViewportPoint(transform.position).x >= 0)
        {
            if (Camera.main.WorldToViewportPoint(transform.position).x <= 1)
            {
                if (Camera.main.WorldToViewportPoint(transform.position).y >= 0)
                {
                    if (Camera.main.WorldToViewportPoint(transform.position).y <= 1)
                    {
                        // isActivated is never reset and nothing here cancels the invoke, so
                        // batches keep coming after the object leaves view.
                        if (isActivated == false)
                        {
                            isActivated = true;
                            InvokeRepeating("SpawnBubbles", 0.5f, 7f);
                        }
                    }
                }
            }
        }
    }

    void SpawnBubbles()
    {
        // The inclusive bound makes bubbleMaxCount + 1 bubbles per batch, which is 3 with the
        // default of 2.
        for (int i = 0; i <= bubbleMaxCount; i++)
        {
            var bubble = Instantiate(bubblePrefab);
            bubble.transform.parent = bubbleSpots[UnityEngine.Random.Range(0, bubbleSpots.Count)];
            bubble.transform.localPosition = Vector3.zero;
            var duration = UnityEngine.Random.Range(10f, 12f);
            // Rises 10-12 units over duration seconds, delayed 0.2 s per index, and is destroyed
            // when the move finishes.
            bubble.transform.DOLocalMoveY(UnityEngine.Random.Range(10f, 12f), duration).SetRelative().OnComplete(() =>
            {
                BubbleComplete(bubble);
            }).SetDelay(i * 0.2f);
            // The fade has no delay, so the bubble at index 2 starts fading 0.4 s before it starts
            // to rise.
            bubble.GetComponent<SpriteRenderer>().DOFade(0, duration);
        }

    }

    void BubbleComplete(GameObject b)
    {
        Destroy(b);
    }
}
