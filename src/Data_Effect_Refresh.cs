/// <summary>Changes the attack and HP of memes.</summary>
public class Data_Effect_Refresh : Data_Effect
{
    public e_TargetSelector Refresh_Target;
    public int Refresh_Target_Specific;
    public e_Quantifier Refresh_Quantity_Type;
    public int Refresh_Quantity_Attack;
    public int Refresh_Quantity_Hp;
}
