/*
 * Declares an empty TypeConverter class with no members or behaviour.
 */
using System.ComponentModel;
using UnityEngine;
using CoreBehaviour = Cydalor.Core.CoreBehaviour;

namespace Cydalor {
    public class TypeConverter {
    }
}
