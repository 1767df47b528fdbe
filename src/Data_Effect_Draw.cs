/// <summary>Makes players draw cards.</summary>
public class Data_Effect_Draw : Data_Effect
{
    public int Draw_Quantity;
}
