/// <summary>Swaps boards or hands between the players.</summary>
public class Data_Effect_Swap : Data_Effect
{
    public e_SwapOptions SwapOption;
}
