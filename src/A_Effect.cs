/*
 * Abstract base for card effects: subclasses are initialised with a card and effect data, report
 * and check triggers, then execute.
 */
using System.Collections.Generic.Extensions;
using UnityEngine;

public abstract class A_Effect : MonoBehaviour
{
    public delegate void CallBackEffect();

    public int order;

    public abstract void Init(CardTempScript _card, Data_Effect _dataEffect);
    public abstract void Execute();

    public abstract e_TriggerType GetTriggerType();
    public abstract bool CheckTrigger(e_TriggerType _type, CardTempScript _source);
}
