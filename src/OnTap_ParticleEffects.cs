/*
 * Drives a set of particle effects by touch, each with its own trigger: toggle and hold switch
 * continuous emission, while burstOnTap and burstOnSwipe emit a one-off burst. Awake records each
 * system's authored emission rate, zeroes it and starts the system. Playing or stopping later
 * means writing that rate or zero back, and Emitting detects the state by comparing against the
 * recorded rate. Sounds start and stop alongside emission.
 */
using UnityEngine;

public class OnTap_ParticleEffects : TouchBehaviour
{
	[SerializeField]
	public Effect[] particles;

	[System.Serializable]
	public struct Effect
	{
		public ActivationType activationType;
		public ParticleSystem	particlePrefab;
		public AudioSource audioClip;
		public bool collide;
		public float initialRateOverTime;
		public float burstAmount;
	}

	[SerializeField]
	public CamSourceType _camSourceType;

	protected override void Awake()
	{
		SetCamSourceType (_camSourceType);

		for (int index = 0; index < particles.Length; index++) {
			// Written through the array index because Effect is a struct; the later methods only
			// read their copies.
			particles [index].initialRateOverTime = particles [index].particlePrefab.emission.rateOverTime.constant;
			
			switch (particles [index].activationType) 
			{
			case ActivationType.toggle:
				ActivateTapCheck ();
				break;
			case ActivationType.hold:
				ActivateTapCheck ();
				break;
			case ActivationType.burstOnSwipe:
				ActivateSwipeCheck ();
				break;
			case ActivationType.burstOnTap:
				ActivateTapCheck ();
				break;
			default:
				break;
			}

			ParticleSystem.EmissionModule pm = particles [index].particlePrefab.emission;
			// The emission module writes through to the particle system, so from here on a zero
			// rate means not emitting.
			pm.rateOverTime = 0;

			if (pm.burstCount == 1) {
				ParticleSystem.Burst[] bArray = new ParticleSystem.Burst[pm.burstCount];
				pm.GetBursts (bArray);
				particles [index].burstAmount = bArray [0].minCount;
			}

			if (particles [index].particlePrefab.isStopped)
				particles [index].particlePrefab.Play ();

			SetCollideValue (particles [index]);
		}
	}

	protected override void ActionOnTap()
	{
		foreach (Effect particle in particles) {
			if (particle.activationType == ActivationType.toggle && !Emitting (particle)) {
				CustomPlay (particle);
				AudioPlay (particle);
			} else if (particle.activationType == ActivationType.toggle && Emitting (particle)) {
				CustomStop (particle);
				AudioStop (particle);
			} else if (particle.activationType == ActivationType.hold && !Emitting (particle)) {
				CustomPlay (particle);
				AudioPlay (particle);
			} else if (particle.activationType == ActivationType.burstOnTap && !Emitting (particle)) {
				CustomBurst (particle);
				AudioPlay (particle);
			}
		}
	}

	protected override void ActionOnTouchSwipe()
	{
		foreach (Effect particle in particles) {
			if (particle.activationType == ActivationType.burstOnSwipe) {
				CustomBurst (particle);
				AudioPlay (particle);
			}
		}
	}

	protected override void ActionOnTouchEnd()
	{
		// Only the tracked finger's end reaches here, so a hold stops when the finger that started
		// it lifts.
		foreach (Effect particle in particles)
			if (particle.activationType == ActivationType.hold && Emitting (particle)) {

				CustomStop (particle);
				AudioStop (particle);
			}
	}

	private bool Emitting(Effect e)
	{
		SetCollideValue (e);
		// With an authored rate of zero this is already true after Awake, so toggle effects only
		// take the stop branch.
		return e.particlePrefab.emission.rateOverTime.constant == e.initialRateOverTime;
	}

	private void CustomPlay(Effect e)
	{
		SetCollideValue (e);

		if (e.particlePrefab != null) {
			ParticleSystem.EmissionModule pm = e.particlePrefab.emission;
			pm.rateOverTime = e.initialRateOverTime;
		}
	}
	private void CustomStop(Effect e)
	{
		if (e.particlePrefab != null) {
			ParticleSystem.EmissionModule pm = e.particlePrefab.emission;
			pm.rateOverTime = 0;
		}
	}
	private void CustomBurst(Effect e)
	{
		if (e.particlePrefab != null) {
			// The cast binds before the multiply: a rate of 10.7 emits 10 * 3 = 30 particles.
			e.particlePrefab.Emit ((int)e.initialRateOverTime * 3);
		}

		// A Wobble on the same object animates too. It is called directly, so OnTap_Anim's
		// animating flag is not checked.
		if (GetComponent<Wobble>()) {
			GetComponent<Wobble> ().BaseAnimCalcs ();
		}
	}
	private void AudioPlay(Effect e)
	{
		if (e.audioClip != null && !e.audioClip.isPlaying) {
			
			e.audioClip.Play ();
		}
	}
	private void AudioStop(Effect e)
	{
		if (e.audioClip != null) {
			
			e.audioClip.Stop ();
		}
	}

	private void SetCollideValue(Effect e)
	{
		var em = e.particlePrefab.collision;
		em.enabled = e.collide;
	}
}
