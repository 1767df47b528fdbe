using UnityEngine;

/// <summary>
/// The fields every card effect shares: its kind, order, target side, trigger, multiplier and
/// condition. Each effect kind adds its own fields in a Data_Effect_* subclass.
/// </summary>
public class Data_Effect : ScriptableObject
{
    public e_EffectType Type;
    public int Order;

    public e_MemeType Filter_TargetType;
    public e_MemeRarity Filter_TargetRarity;
    public e_Ownership TargetOwnership;

    public e_Multiplier Multiplier_Type;
    public e_Ownership Multiplier_OwnershipTarget;
    public e_MultiplierSelector Multiplier_SelectorTarget;
    public int Multiplier_TargetId;

    public e_TriggerType Trigger_Type;
    public e_TriggerTarget Trigger_MemeType;
    public int Trigger_TargetId;
    public e_Ownership Trigger_TargetOwnership;
    public e_MemeType Trigger_Filter_TargetType;
    public e_MemeRarity Trigger_Filter_TargetRarity;

    public e_Condition Condition_Type;
    public e_ConditionOperator Condition_Operator;
    public e_Ownership Condition_Ownership;
    public int Condition_Arg;
}
