/// <summary>Moves cards between hand, board, deck and the game data.</summary>
public class Data_Effect_Put : Data_Effect
{
    public e_TargetSelector Put_Target;
    public int Put_Target_Specific;
    public int Put_Quantity;
    public e_WhereFrom Put_From;
    public e_Ownership Owner_From;
    public e_WhereTo Put_To;
    public e_Ownership Owner_To;
}
