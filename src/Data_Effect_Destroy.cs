/// <summary>Destroys memes on the board.</summary>
public class Data_Effect_Destroy : Data_Effect
{
    public e_TargetSelector Destroy_Target;
    public int Destroy_Target_Specific;
    public int Destroy_Quantity;
}
