/// <summary>Gives rage points to players.</summary>
public class Data_Effect_GiveRage : Data_Effect
{
    public e_Quantifier GiveRage_Quantity_Type;
    public int GiveRage_Quantity;
}
