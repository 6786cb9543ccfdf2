using UnityEngine;

public class ConditionalVariableAttribute : PropertyAttribute
{
    public string field;
    public bool value;

    public ConditionalVariableAttribute(string field, bool value)
    {
        this.field = field;
        this.value = value;
    }
}
