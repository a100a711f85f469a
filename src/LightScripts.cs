using UnityEngine;

// Script that fades out a light after an explosion occurs
public class ExplosionLightFade : MonoBehaviour
{
	public Light	Light;
	public float	BaseIntensity			=	1.0f;
	public float	Lifetime				=	1.0f;
	public float	Delay;
	public float	FlickerMin;
	public float	FlickerMax;
	public float	FlickerSpeed			=	1.0f;
	public AnimationCurve	IntensityOverLife;
	private float			startTime;
	private float			noiseOffset;
	
	void Awake()
	{
		if (Light == null) Light = GetComponent<Light>();
		noiseOffset = Random.value * 1000.0f;
	}
	
	void OnEnable()
	{
		startTime = Time.time;
		if (Light != null) Light.enabled = true;
	}
	
	void Update()
	{
		if (Light == null) return;
	
		// Protect against zero or negative lifetime
		if (Lifetime <= 0) return;
	
		// t is the fraction of Lifetime elapsed after Delay; with Delay 0.2 and Lifetime 1, at 0.7
		// s after enable t is 0.5.
		float t = ((Time.time - startTime) - Delay) / Lifetime;
		if (t < 0.0f)
		{
			// Still think we are in the delay before the burst of light starts
			Light.intensity = 0.0f;
		}
		else if (t >= 1.0f)
		{
			// Finished
			Light.enabled = false;
			// Turning the component off stops Update; re-enabling it runs OnEnable again, which
			// resets startTime and turns the light back on so the fade replays.
			enabled = false;
		}
		else
		{
			// Evaluate fade curve
			float i = IntensityOverLife == null ? 1.0f : Mathf.Max(0.0f, IntensityOverLife.Evaluate(t));
			// Evaluate flicker
			float f = 1.0f;
			// With FlickerMax not above FlickerMin the flicker factor stays 1, so the light
			// follows the curve alone.
			if (FlickerMax > FlickerMin)
			{
				// Sample noise in range 0.0 to 1.0, offset so each light flickers differently
				// no matter what time we actually started
				float n = Mathf.PerlinNoise(Time.time * FlickerSpeed + noiseOffset, 0);
				// PerlinNoise gives roughly 0 to 1, so f stays near FlickerMin..FlickerMax; with
				// 0.8 and 1.2 and noise 0.5, f is 1.0.
				f = Mathf.Lerp(FlickerMin, FlickerMax, n);
			}
			Light.intensity = BaseIntensity * i * f;
		}
	}
}

public class FireLightFlicker : MonoBehaviour
{
	public Light	Light;
	public float	BaseIntensity			= 1.0f;
	public float	FlickerMin				= 1.0f;
	public float	FlickerMax				= 1.0f;
	public float	FlickerSpeed			= 1.0f;
	private float	noiseOffset;
	
	void Awake()
	{
		if (Light == null) Light = GetComponent<Light>();
		noiseOffset = Random.value * 1000.0f;
	}
	
	void Update()
	{
		if (Light == null) return;
	
		// Sample noise in range 0.0 to 1.0, offset so each light flickers differently
		// no matter what time we actually started
		float n = Mathf.PerlinNoise(Time.time * FlickerSpeed + noiseOffset, 0);
		// The defaults of 1 and 1 give a steady BaseIntensity until FlickerMin and FlickerMax are
		// set apart.
		Light.intensity = BaseIntensity * Mathf.Lerp(FlickerMin, FlickerMax, n);
	}
}
