/*
 * Holds one serializable Animator parameter assignment: a parameter name, its kind, and one value
 * slot per kind. SetValue writes only the slot matching type to the given Animator.
 */
using UnityEngine;

[System.Serializable]
public class AnimValue
{
    public enum valueType
    {
        Float,
        Int,
        Bool,
        Trigger
    }
    public string valueName;
    public valueType type;
    public float fValue;
    public int iValue;
    public bool bValue;
    
    public void SetValue(Animator target)
    {
        switch(type)
        {
            case valueType.Bool:
                target.SetBool(valueName, bValue);
                break;

            case valueType.Float:
                target.SetFloat(valueName, fValue);
                break;


            case valueType.Int:
                target.SetInteger(valueName, iValue);
                break;

            // Trigger uses no value slot; it only fires the named trigger.
            case valueType.Trigger:
                target.SetTrigger(valueName);
                break;
        }
    }
}
