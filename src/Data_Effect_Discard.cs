/// <summary>Discards cards from hands.</summary>
public class Data_Effect_Discard : Data_Effect
{
    public e_DiscardOptions Discard_Option;
    public int Discard_Quantity;
}
