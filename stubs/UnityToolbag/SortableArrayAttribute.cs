// Stand-in for UnityToolbag's SortableArrayAttribute (an inspector-only marker).
using UnityEngine;

namespace UnityToolbag
{
    public class SortableArrayAttribute : PropertyAttribute { }
}
