/*
 * Component that adds one public Tween description field to CoreBehaviour.
 */
using UnityEngine;
using Cydalor.Core;
using Cydalor.Core.Utility;

public class TweenBehaviour : CoreBehaviour {
	public Tween tween;
}
