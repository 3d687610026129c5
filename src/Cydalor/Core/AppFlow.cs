namespace Cydalor.Core
{
    /// <summary>
    /// Base of a scene's flow.
    /// </summary>
    public class AppFlow : CoreBehaviour
    {
        protected virtual void Update()
        {
        }
    }
}
