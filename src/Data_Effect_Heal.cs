/// <summary>Heals players or memes.</summary>
public class Data_Effect_Heal : Data_Effect
{
    /// <summary>
    /// Left unset, this is MEME_SPECIFIC, the enum's zero value.
    /// </summary>
    public e_TargetSelector Heal_Target;
    public int Heal_Target_Specific;
    public int Heal_Quantity;
    public e_Quantifier Heal_Quantity_Type;
}
