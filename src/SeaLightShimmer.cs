using DG.Tweening;
using UnityEngine;

public class SeaLightShimmer : MonoBehaviour
{
    public float rate = 2f; 
    public float fadeAlpha = 0.8f;
    // Use this for initialization
    void Start()
    {
        tk2dSprite ts = GetComponent<tk2dSprite>();
        Debug.Log(ts.color.a);
        // Fades alpha to fadeAlpha over rate seconds and back, looping endlessly (-1 loops, yoyo).
        DOTween.To(() => ts.color, x => ts.color = x, new Color(ts.color.r, ts.color.g, ts.color.b, fadeAlpha), rate).SetLoops(-1, LoopType.Yoyo);
    }

}
