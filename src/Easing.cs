/*
 * Computes eased values between a start and an end value at a given time. Ease picks one of the
 * per-curve methods by EaseType, and each method turns end into the change (end minus start),
 * scales currentTime by duration, and returns start plus the change weighted by its curve. Most
 * curves give start at time 0 and end at time equal to duration; the exponential ones reach these
 * only approximately. Back, Elastic and Spring overshoot in between, and Shake and Punch come back
 * to start at the end. Duration must be nonzero, since every curve divides by it, and the only
 * shared state is the two fixed AnimationCurves used by Shake and Punch.
 */
using UnityEngine;

public class Easing
{
	public static float Ease(float startValue, float endValue, float duration, float currentTime, EaseType easeType)
	{
		switch (easeType)
		{
			case EaseType.Linear:
				return EaseLinear(startValue, endValue, duration, currentTime);
			case EaseType.QuadraticIn:
				return EaseQuadraticIn(startValue, endValue, duration, currentTime);
			case EaseType.QuadraticOut:
				return EaseQuadraticOut(startValue, endValue, duration, currentTime);
			case EaseType.QuadraticInOut:
				return EaseQuadraticInOut(startValue, endValue, duration, currentTime);
			case EaseType.CubicIn:
				return EaseCubicIn(startValue, endValue, duration, currentTime);
			case EaseType.CubicOut:
				return EaseCubicOut(startValue, endValue, duration, currentTime);
			case EaseType.CubicInOut:
				return EaseCubicInOut(startValue, endValue, duration, currentTime);
			case EaseType.QuarticIn:
				return EaseQuarticIn(startValue, endValue, duration, currentTime);
			case EaseType.QuarticOut:
				return EaseQuarticOut(startValue, endValue, duration, currentTime);
			case EaseType.QuarticInOut:
				return EaseQuarticInOut(startValue, endValue, duration, currentTime);
			case EaseType.QuinticIn:
				return EaseQuinticIn(startValue, endValue, duration, currentTime);
			case EaseType.QuinticOut:
				return EaseQuinticOut(startValue, endValue, duration, currentTime);
			case EaseType.QuinticInOut:
				return EaseQuinticInOut(startValue, endValue, duration, currentTime);
			case EaseType.SinusoidalIn:
				return EaseSinusoidalIn(startValue, endValue, duration, currentTime);
			case EaseType.SinusoidalOut:
				return EaseSinusoidalOut(startValue, endValue, duration, currentTime);
			case EaseType.SinusoidalInOut:
				return EaseSinusoidalInOut(startValue, endValue, duration, currentTime);
			case EaseType.ExponentialIn:
				return EaseExponentialIn(startValue, endValue, duration, currentTime);
			case EaseType.ExponentialOut:
				return EaseExponentialOut(startValue, endValue, duration, currentTime);
			case EaseType.ExponentialInOut:
				return EaseExponentialInOut(startValue, endValue, duration, currentTime);
			case EaseType.CircularIn:
				return EaseCircularIn(startValue, endValue, duration, currentTime);
			case EaseType.CircularOut:
				return EaseCircularOut(startValue, endValue, duration, currentTime);
			case EaseType.CircularInOut:
				return EaseCircularInOut(startValue, endValue, duration, currentTime);
			case EaseType.BounceIn:
				return EaseBounceIn(startValue, endValue, duration, currentTime);
			case EaseType.BounceOut:
				return EaseBounceOut(startValue, endValue, duration, currentTime);
			case EaseType.BounceInOut:
				return EaseBounceInOut(startValue, endValue, duration, currentTime);
			case EaseType.BackIn:
				return EaseBackIn(startValue, endValue, duration, currentTime);
			case EaseType.BackOut:
				return EaseBackOut(startValue, endValue, duration, currentTime);
			case EaseType.BackInOut:
				return EaseBackInOut(startValue, endValue, duration, currentTime);
			case EaseType.ElasticIn:
				return EaseElasticIn(startValue, endValue, duration, currentTime);
			case EaseType.ElasticOut:
				return EaseElasticOut(startValue, endValue, duration, currentTime);
			case EaseType.ElasticInOut:
				return EaseElasticInOut(startValue, endValue, duration, currentTime);
			case EaseType.Shake:
				return EaseShake(startValue, endValue, duration, currentTime);
			case EaseType.Spring:
				return EaseSpring(startValue, endValue, duration, currentTime);
			case EaseType.Punch:
				return EasePunch(startValue, endValue, duration, currentTime);
			// EaseType values not listed above fall back to the linear curve.
			default:
				return EaseLinear(startValue, endValue, duration, currentTime);
		}
	}

	/// <summary>
	/// The keyframes rise to about 1 early, then swing around 0 in shrinking overshoots and end at
	/// 0, so EasePunch jumps toward end and settles back at start.
	/// </summary>
	private static AnimationCurve punch = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.112586f, 0.9976035f), new Keyframe(0.3120486f, -0.1720615f), new Keyframe(0.4316337f, 0.07030682f), new Keyframe(0.5524869f, -0.03141804f), new Keyframe(0.6549395f, 0.003909959f), new Keyframe(0.770987f, -0.009817753f), new Keyframe(0.8838775f, 0.001939224f), new Keyframe(1f, 0f));
	/// <summary>
	/// The curve reads 0, 1, -1, 0 at the quarter points, so EaseShake reaches end, swings the same
	/// distance to the other side of start, then returns to start.
	/// </summary>
	private static AnimationCurve shake = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, -1f), new Keyframe(1f, 0f));

	public static float EaseLinear(float start, float end, float duration, float currentTime)
	{
		// From here on end holds the change rather than the target, and every method below reuses
		// the parameter the same way.
		end -= start;
		// Example: start 10, end 30, duration 2 and time 0.5 give a change of 20, and 20 * 0.5 / 2
		// + 10 = 15.
		return end * currentTime / duration + start;
	}

	public static float EaseQuadraticIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		// The change is weighted by t squared, so half the duration covers only a quarter of the
		// change.
		return end * currentTime * currentTime + start;
	}

	public static float EaseQuadraticOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		// This is the change times (2t - t²), which rises fast and flattens; at t 0.5 it gives
		// 0.75 of the change.
		return -end * currentTime * (currentTime - 2) + start;
	}

	public static float EaseQuadraticInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// Dividing by half the duration makes currentTime run from 0 to 2, and values below 1 form
		// the first half.
		currentTime /= duration / 2;
		if (currentTime < 1)
			return end / 2 * currentTime * currentTime + start;
		// The second half shifts time back to 0..1 and mirrors the first half. At overall t 0.75
		// the shifted time is 0.5, and -c/2 * (0.5 * -1.5 - 1) = 0.875c.
		currentTime--;
		return -end / 2 * (currentTime * (currentTime - 2) - 1) + start;
	}

	public static float EaseCubicIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		return end * currentTime * currentTime * currentTime + start;
	}

	public static float EaseCubicOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		// Shifting time to run from -1 to 0 makes (t-1)³ + 1 rise fast and then flatten; t 0.5
		// gives 0.875 of the change.
		currentTime--;
		return end * (currentTime * currentTime * currentTime + 1) + start;
	}

	public static float EaseCubicInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration / 2;
		if (currentTime < 1)
			return end / 2 * currentTime * currentTime * currentTime + start;
		// Time moves to -1..0 so the cubic climbs from half the change to all of it; at scaled
		// time 2 the result is c/2 * 2 = c.
		currentTime -= 2;
		return end / 2 * (currentTime * currentTime * currentTime + 2) + start;
	}

	public static float EaseQuarticIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		return end * currentTime * currentTime * currentTime * currentTime + start;
	}

	public static float EaseQuarticOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		currentTime--;
		// The fourth power is always non-negative, so it is negated and offset; t 0.5 gives
		// -(0.0625 - 1) = 0.9375 of the change.
		return -end * (currentTime * currentTime * currentTime * currentTime - 1) + start;
	}

	public static float EaseQuarticInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration / 2;
		if (currentTime < 1)
			return end / 2 * currentTime * currentTime * currentTime * currentTime + start;
		currentTime -= 2;
		// Even powers need the sign flip and the -2 so the second half rises from half the change
		// to the full change.
		return -end / 2 * (currentTime * currentTime * currentTime * currentTime - 2) + start;
	}

	public static float EaseQuinticIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		return end * currentTime * currentTime * currentTime * currentTime * currentTime + start;
	}

	public static float EaseQuinticOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		currentTime--;
		// This is the quintic version of CubicOut; t 0.5 gives (-0.5)^5 + 1 ≈ 0.97 of the change.
		return end * (currentTime * currentTime * currentTime * currentTime * currentTime + 1) + start;
	}

	public static float EaseQuinticInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration / 2;
		if (currentTime < 1)
			return end / 2 * currentTime * currentTime * currentTime * currentTime * currentTime + start;
		currentTime -= 2;
		return end / 2 * (currentTime * currentTime * currentTime * currentTime * currentTime + 2) + start;
	}

	public static float EaseSinusoidalIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// The result is the change times (1 - cos(tπ/2)); t 0.5 gives about 0.29 of the change.
		return -end * Mathf.Cos(currentTime / duration * (Mathf.PI/2)) + end + start;
	}

	public static float EaseSinusoidalOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// A quarter sine wave, so t 0.5 already gives about 0.71 of the change.
		return end * Mathf.Sin(currentTime / duration * (Mathf.PI/2)) + start;
	}

	public static float EaseSinusoidalInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// Half a cosine wave mapped to (1 - cos(πt)) / 2, which is symmetric about t 0.5 where it
		// gives exactly half the change.
		return -end / 2 * (Mathf.Cos(Mathf.PI * currentTime / duration) - 1) + start;
	}

	public static float EaseExponentialIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// The weight is 2^(10(t-1)); at t 0 this is 2^-10, about 0.001 of the change, so start is
		// not hit exactly.
		return end * Mathf.Pow(2, 10 * (currentTime / duration - 1)) + start;
	}

	public static float EaseExponentialOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// The weight is 1 - 2^(-10t); at t 1 this is about 0.999, so end is approached but not
		// reached exactly.
		return end * (-Mathf.Pow(2, -10 * currentTime / duration) + 1) + start;
	}

	public static float EaseExponentialInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		// Time is scaled to 0..2 as in the other in-out curves, and each half covers half the
		// change.
		currentTime /= duration / 2;
		if (currentTime < 1)
			return end / 2 * Mathf.Pow(2, 10 * (currentTime - 1)) + start;
		currentTime--;
		return end / 2 * (-Mathf.Pow(2, -10 * currentTime) + 2) + start;
	}

	public static float EaseCircularIn(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		// currentTime must stay within duration here, because beyond it the square root of a
		// negative gives NaN.
		return -end * (Mathf.Sqrt(1 - currentTime * currentTime) - 1) + start;
	}

	public static float EaseCircularOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration;
		currentTime--;
		// Time shifted to -1..0 traces a quarter circle that starts steep and ends flat.
		return end * Mathf.Sqrt(1 - currentTime * currentTime) + start;
	}

	public static float EaseCircularInOut(float start, float end, float duration, float currentTime)
	{
		end -= start;
		currentTime /= duration / 2;
		if (currentTime < 1)
			return -end / 2 * (Mathf.Sqrt(1 - currentTime * currentTime) - 1) + start;
		// The second half shifts time to -1..0 and lifts the result by half the change so the
		// halves meet at the midpoint.
		currentTime -= 2;
		return end / 2 * (Mathf.Sqrt(1 - currentTime * currentTime) + 1) + start;
	}

	public static float EaseBounceIn(float start, float end, float duration, float currentTime)
	{
		// The bounce helpers take normalized time from 0 to 1 rather than a duration and a current
		// time.
		float d = currentTime/duration;
		return _EaseBounceIn(start, end, d);
	}
	private static float _EaseBounceIn(float start, float end, float val)
	{
		end -= start;
		float d = 1f;
		// The out-bounce is mirrored in both time and value: at val 0.2 the result is the change
		// minus the out-bounce at 0.8.
		return end - _EaseBounceOut(0f, end, d - val) + start;
	}

	public static float EaseBounceOut(float start, float end, float duration, float currentTime)
	{
		float d = currentTime/duration;
		return _EaseBounceOut(start, end, d);
	}

	private static float _EaseBounceOut(float start, float end, float val)
	{
		val /= 1f;
		end -= start;
		
		// There are four parabolic arcs with the same curvature, split at 1/2.75, 2/2.75 and
		// 2.5/2.75. Each later arc is centred and lifted to 0.75, 0.9375 and 0.984375, so the
		// bounces shrink and the last arc ends at 1. Example: val 0.2 gives 7.5625 * 0.04 ≈ 0.30.
		if (val < (1 / 2.75f)) {
			return end * (7.5625f * val * val) + start;
		} else if (val < (2 / 2.75f)) {
			val -= (1.5f / 2.75f);
			return end * (7.5625f * (val) * val + .75f) + start;
		} else if (val < (2.5 / 2.75)) {
			val -= (2.25f / 2.75f);
			return end * (7.5625f * (val) * val + .9375f) + start;
		} else {
			val -= (2.625f / 2.75f);
			return end * (7.5625f * (val) * val + .984375f) + start;
		}
	}

	public static float EaseBounceInOut(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		end -= start;
		
		float d = 1f;
		// The first half plays the in-bounce at double speed over half the change. The second half
		// plays the out-bounce lifted by half the change.
		if (timePercentage < d/2) return _EaseBounceIn(0, end, timePercentage * 2) * 0.5f + start;
		else return _EaseBounceOut (0, end, timePercentage * 2 - d) * 0.5f + end*0.5f + start;
	}

	public static float EaseBackIn(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		end -= start;
		
		timePercentage /= 1;
		// s controls how far the curve dips below start: (s+1)t - s is negative until t = s/(s+1),
		// about 0.63.
		float s = 1.70158f;
		return end*(timePercentage)*timePercentage*((s+1)*timePercentage - s) + start;
	}

	public static float EaseBackOut(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		float s = 1.70158f;
		end -= start;
		
		// Time runs from -1 to 0, so the curve passes end before settling back onto it at t 1.
		timePercentage = (timePercentage/1) - 1;
		return end*((timePercentage)*timePercentage*((s+1)*timePercentage + s) + 1) + start;
	}

	public static float EaseBackInOut(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		float s = 1.70158f; 
		end -= start;
		
		timePercentage /= 0.5f;
		if ((timePercentage) < 1){
			// Each half multiplies s by 1.525 before use, which enlarges the overshoot while that
			// half covers half the change.
			s *= (1.525f);
			return end*0.5f*((timePercentage)*timePercentage*(((s)+1)*timePercentage - s)) + start;
		}
		timePercentage -= 2;
		s *= (1.525f);
		return end*0.5f*((timePercentage)*timePercentage*(((s)+1)*timePercentage +s) + 2) + start;
	}

	public static float EaseElasticIn(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		end -= start;
		
		float d = 1f;
		float p = d * .3f;
		float s = 0;
		float a = 0;
		
		// These guards return the endpoints exactly, since the decaying formula only approaches
		// start at t 0.
		if (timePercentage == 0) return start;
		
		timePercentage /= d;
		if (timePercentage == 1) return start + end;
		
		// a starts at zero, so this branch always runs: the amplitude becomes the change and s
		// becomes a quarter of the 0.3 period. That makes the sine equal -1 at t 1, so the result
		// lands on end.
		if (a == 0f || a < Mathf.Abs(end)) {
			a = end; 
			s = p / 4;
		} else {
			s = p / (2 * Mathf.PI) * Mathf.Asin (end / a);
		}
		
		timePercentage -= 1;
		// With time shifted to -1..0, 2^(10t) grows the oscillation from almost nothing to the
		// full change as time ends.
		return -(a * Mathf.Pow(2, 10 * timePercentage) * Mathf.Sin((timePercentage * d - s) * (2 * Mathf.PI) / p)) + start;
	}

	public static float EaseElasticOut(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		end -= start;
		
		float initialValue = 1f;
		float period = initialValue * .3f;
		float s = 0;
		float amplitude = 0;
		
		if (timePercentage == 0) return start;
		
		timePercentage /= initialValue;
		if (timePercentage == 1) return start + end;
		
		if (amplitude == 0f || amplitude < Mathf.Abs(end)) {
			amplitude = end;
			s = period / 4;
		} else {
			s = period / (2 * Mathf.PI) * Mathf.Asin (end / amplitude);
		}
		
		// The oscillation starts at full amplitude, decays by 2^(-10t) and settles onto end; time
		// is not shifted here.
		return amplitude * Mathf.Pow(2, -10 * timePercentage) * Mathf.Sin((timePercentage * initialValue - s) * (2 * Mathf.PI) / period) + end + start;
	}

	public static float EaseElasticInOut(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		end -= start;
		
		float initialValue = 1f;
		float period = initialValue * .3f;
		float s = 0;
		float amplitude = 0;
		
		if (timePercentage == 0) return start;
		
		// Time is doubled so that 2 marks the end, which is why the endpoint guard compares with
		// 2.
		timePercentage /= initialValue/2;
		if (timePercentage == 2) return start + end;
		
		if (amplitude == 0f || amplitude < Mathf.Abs(end)) {
			amplitude = end;
			s = period / 4;
		} else {
			s = period / (2 * Mathf.PI) * Mathf.Asin (end / amplitude);
		}
		
		// The first half is the ElasticIn form at half strength. The second half is the ElasticOut
		// form at half strength, lifted to end.
		if (timePercentage < 1) {
			timePercentage -= 1;
			return -.5f * (amplitude * Mathf.Pow(2, 10 * timePercentage) * Mathf.Sin((timePercentage * initialValue - s) * (2 * Mathf.PI) / period)) + start;
		} else {
			timePercentage -= 1;
			return amplitude * Mathf.Pow(2, -10 * timePercentage) * Mathf.Sin((timePercentage * initialValue - s) * (2 * Mathf.PI) / period) * .5f + end + start;
		}
	}

	public static float EaseSpring(float start, float end, float duration, float currentTime)
	{
		float timePercentage = currentTime/duration;
		timePercentage = Mathf.Clamp01(timePercentage);
		// t is clamped first, so times outside the duration give start or end. The sine's
		// frequency rises with t cubed and its size fades by (1-t)^2.2, while the outer factor
		// falls from 2.2 to 1. The result overshoots and then equals exactly 1 at t 1.
		timePercentage = (Mathf.Sin(timePercentage * Mathf.PI * (0.2f + 2.5f * timePercentage * timePercentage * timePercentage)) * Mathf.Pow(1f - timePercentage, 2.2f) + timePercentage) * (1f + (1.2f * (1f - timePercentage)));
		// Unlike most methods here, end is not turned into the change, so the subtraction happens
		// inline.
		return start + (end - start) * timePercentage;
	}

	public static float EaseShake(float start, float end, float duration, float currentTime)
	{
		return EaseAnimationCurve(start, end, duration, currentTime, shake);
	}

	public static float EasePunch(float start, float end, float duration, float currentTime)
	{
		return EaseAnimationCurve(start, end, duration, currentTime, punch);
	}

	public static float EaseAnimationCurve(float start, float end, float duration, float currentTime, AnimationCurve curve)
	{
		float timePercentage = currentTime/duration;
		// The curve is evaluated at normalized time, and its value weights the change, so a curve
		// value of 1 means end and 0 means start.
		return start + (end - start) * curve.Evaluate(timePercentage);
	}
}
