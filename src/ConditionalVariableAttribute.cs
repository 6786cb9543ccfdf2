/*
 * Inspector property attribute whose constructor takes a field name and a value but stores
 * neither.
 */
using UnityEngine;

public class ConditionalVariableAttribute : PropertyAttribute
{
    public ConditionalVariableAttribute(string field, bool value)
    {
    }
}
