/*
 * Base component that reaches the shared Context singleton and offers virtual Awake, Start and
 * OnDestroy for subclasses to override.
 */
using UnityEngine;

namespace Cydalor.Core
{
    public class CoreBehaviour : MonoBehaviour
    {
        public Context GetContext()
        {
            return Context.Instance;
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
