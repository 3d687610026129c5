/*
 * Plain, non-component base that reaches the shared Context singleton.
 */
namespace Cydalor.Core
{
    public class CoreObject
    {
        public Context GetContext()
        {
            return Context.Instance;
        }
    }
}
