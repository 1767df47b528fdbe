/// <summary>Turns memes into other memes.</summary>
public class Data_Effect_Transform : Data_Effect
{
    /// <summary>
    /// Left unset, both selectors here are MEME_SPECIFIC, the enum's zero value, and the owner
    /// below is OWNER.
    /// </summary>
    public e_TargetSelector Transform_Target;
    public int Transform_Target_Specific;
    public e_TargetSelector Transform_Into_Target;
    public int Transform_Into_Target_Specific;
    public e_WhereFrom Transform_Into_GetFrom;
    public e_Ownership Transform_Into_Target_Owner;
    /// <summary>
    /// Left unset, NORMAL; BROWN asks for the gold version.
    /// </summary>
    public e_MemeVersion Transform_Into_Version;
    public e_MemeType Transform_Into_Type;
    public e_MemeRarity Transform_Into_Rarity;
}
