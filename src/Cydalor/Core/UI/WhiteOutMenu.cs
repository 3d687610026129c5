/*
 * Turns the screen white by fading its sprite from clear to opaque over the given seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace Cydalor.Core.UI
{
    /// <summary>
    /// A white overlay sprite.
    /// </summary>
    public class WhiteOutMenu : MonoBehaviour
    {
        public void FadeIn(float duration)
        {
            gameObject.SetActive(true);

            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            Color color = spriteRenderer.color;
            // Alpha is reset to zero first, so each call fades from fully clear even after an
            // earlier fade left it opaque.
            color.a = 0f;
            spriteRenderer.color = color;

            spriteRenderer.DOFade(1f, duration);
        }
    }
}
