/// <summary>
/// A player or a meme that effects can damage and heal. Both return the amount actually taken or
/// healed; a negative amount does the opposite.
/// </summary>
public interface IDamageable
{
    int TakeDamage(int _damageAmount, CardTempScript _cardSource = null);
    int ReceiveHeal(int _healAmount, CardTempScript _cardSource = null);
}
