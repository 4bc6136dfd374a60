/// <summary>
/// When an OnTap_ParticleEffects effect emits.
/// </summary>
public enum ActivationType
{
    toggle,
    hold,
    burstOnSwipe,
    burstOnTap
}
