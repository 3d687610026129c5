using Cydalor.Core;

/// <summary>
/// Cydalor.Core.SingletonBehaviour under a second name, in the global namespace where PurchaseManager finds it.
/// </summary>
public class SingletonMonoBehaviour<T> : SingletonBehaviour<T> where T : SingletonMonoBehaviour<T>
{
}
