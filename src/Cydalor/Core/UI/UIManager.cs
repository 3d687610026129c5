using UnityEngine;

namespace Cydalor.Core.UI
{
    /// <summary>
    /// Root of the scene's menus; each menu is a child object.
    /// </summary>
    public class UIManager : SingletonBehaviour<UIManager>
    {
        /// <summary>
        /// The menu of type T among the children, active or not; null when there is none.
        /// </summary>
        public T GetMenu<T>() where T : Component
        {
            T[] menus = GetComponentsInChildren<T>(true);
            if (menus.Length > 0)
            {
                return menus[0];
            }

            Logger.Warn("[UIManager] No menu of type " + typeof(T).Name);
            return null;
        }
    }
}
