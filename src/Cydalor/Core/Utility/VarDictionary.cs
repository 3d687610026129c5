using System.Collections.Generic;

namespace Cydalor.Core.Utility {
    /// <summary>
    /// Values of any type by key.
    /// </summary>
    public class VarDictionary {
        private Dictionary<string, object> vars = new Dictionary<string, object>();

        public bool ContainsKey(string key) {
            return vars.ContainsKey(key);
        }

        /// <summary>
        /// default(T) when the key is missing or holds another type.
        /// </summary>
        public T GetVar<T>(string key) {
            object value;
            if (vars.TryGetValue(key, out value) && value is T) {
                return (T)value;
            }

            return default(T);
        }

        public void SetVar<T>(string key, T value) {
            vars[key] = value;
        }
    }
}
