/// <summary>
/// Anything that takes hits; DestructableEntity subtracts the damage from its health.
/// </summary>
public interface IDamageable
{
    void Damage(DamageInfo info);
}
