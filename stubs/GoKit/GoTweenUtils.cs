// Stand-in for GoKit (the Go tween library): the easing functions, (time, start, change, duration)
// to value, for each of the project's GoEaseType values.
using System;

public static class GoTweenUtils
{
	public static Func<float, float, float, float, float> easeFunctionForType(GoEaseType easeType)
	{
		Func<float, float> curve = Curve(easeType);
		// A duration of zero or less jumps straight to the end value b + c here, while GoKit's
		// Penner equations divide the elapsed time by the duration as it is.
		return (t, b, c, d) => b + c * curve(d <= 0f ? 1f : t / d);
	}

	// The curve over progress 0..1 for a type; In, Out and InOut share one "in" shape per family.
	static Func<float, float> Curve(GoEaseType easeType)
	{
		switch (easeType)
		{
			case GoEaseType.SineIn: return SineIn;
			case GoEaseType.SineOut: return Out(SineIn);
			case GoEaseType.SineInOut: return InOut(SineIn);
			case GoEaseType.QuadIn: return p => p * p;
			case GoEaseType.QuadOut: return Out(p => p * p);
			case GoEaseType.QuadInOut: return InOut(p => p * p);
			case GoEaseType.CubicIn: return p => p * p * p;
			case GoEaseType.CubicOut: return Out(p => p * p * p);
			case GoEaseType.CubicInOut: return InOut(p => p * p * p);
			case GoEaseType.QuartIn: return p => p * p * p * p;
			case GoEaseType.QuartOut: return Out(p => p * p * p * p);
			case GoEaseType.QuartInOut: return InOut(p => p * p * p * p);
			case GoEaseType.QuintIn: return p => p * p * p * p * p;
			case GoEaseType.QuintOut: return Out(p => p * p * p * p * p);
			case GoEaseType.QuintInOut: return InOut(p => p * p * p * p * p);
			case GoEaseType.ExpoIn: return ExpoIn;
			case GoEaseType.ExpoOut: return Out(ExpoIn);
			case GoEaseType.ExpoInOut: return InOut(ExpoIn);
			case GoEaseType.CircIn: return CircIn;
			case GoEaseType.CircOut: return Out(CircIn);
			case GoEaseType.CircInOut: return InOut(CircIn);
			case GoEaseType.ElasticIn: return ElasticIn;
			case GoEaseType.ElasticOut: return Out(ElasticIn);
			case GoEaseType.ElasticInOut: return InOut(ElasticIn);
			case GoEaseType.BackIn: return BackIn;
			case GoEaseType.BackOut: return Out(BackIn);
			case GoEaseType.BackInOut: return InOut(BackIn);
			case GoEaseType.BounceIn: return Out(BounceOut);
			case GoEaseType.BounceOut: return BounceOut;
			case GoEaseType.BounceInOut: return InOut(Out(BounceOut));
			default: return p => p;
		}
	}

	static Func<float, float> Out(Func<float, float> easeIn)
	{
		return p => 1f - easeIn(1f - p);
	}

	static Func<float, float> InOut(Func<float, float> easeIn)
	{
		return p => p < 0.5f ? easeIn(2f * p) / 2f : 1f - easeIn(2f - 2f * p) / 2f;
	}

	static float SineIn(float p)
	{
		return 1f - (float)Math.Cos(p * (float)Math.PI / 2f);
	}

	static float ExpoIn(float p)
	{
		return p <= 0f ? 0f : (float)Math.Pow(2f, 10f * (p - 1f));
	}

	static float CircIn(float p)
	{
		return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - p * p));
	}

	static float ElasticIn(float p)
	{
		if (p <= 0f || p >= 1f)
		{
			return p;
		}
		const float period = 0.3f;
		return -(float)Math.Pow(2f, 10f * (p - 1f)) * (float)Math.Sin((p - 1f - period / 4f) * 2f * (float)Math.PI / period);
	}

	static float BackIn(float p)
	{
		const float overshoot = 1.70158f;
		return p * p * ((overshoot + 1f) * p - overshoot);
	}

	static float BounceOut(float p)
	{
		if (p < 1f / 2.75f)
		{
			return 7.5625f * p * p;
		}
		if (p < 2f / 2.75f)
		{
			p -= 1.5f / 2.75f;
			return 7.5625f * p * p + 0.75f;
		}
		if (p < 2.5f / 2.75f)
		{
			p -= 2.25f / 2.75f;
			return 7.5625f * p * p + 0.9375f;
		}
		p -= 2.625f / 2.75f;
		return 7.5625f * p * p + 0.984375f;
	}
}
