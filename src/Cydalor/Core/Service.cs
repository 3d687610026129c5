namespace Cydalor.Core
{
    /// <summary>
    /// While enabled, this is the context's service of type T.
    /// </summary>
    public class Service<T> : CoreBehaviour where T : Service<T>
    {
        protected virtual void OnEnable()
        {
            GetContext().RegisterService(typeof(T), this);
        }

        protected virtual void OnDisable()
        {
            GetContext().UnregisterService(typeof(T), this);
        }
    }
}
