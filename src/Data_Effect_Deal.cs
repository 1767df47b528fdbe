/// <summary>Deals damage to players or memes.</summary>
public class Data_Effect_Deal : Data_Effect
{
    public e_TargetSelector Deal_Target;
    public int Deal_Target_Specific;
    public int Deal_Quantity;
    public e_Quantifier Deal_Quantity_Type;
}
