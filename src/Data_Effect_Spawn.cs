/// <summary>Spawns a meme on a board slot.</summary>
public class Data_Effect_Spawn : Data_Effect
{
    public e_TargetSelector Spawn_Target;
    public int Spawn_Target_Specific;
    public e_SlotOption Spawn_Target_SlotPosition;
    public int Spawn_Quantity;
}
