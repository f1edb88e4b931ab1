/*
 * ScriptableObject asset wrapping one int, which the editor Reset callback sets to zero.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Variable/Int")]
public class IntVariable : ScriptableObject
{
    public int Value;

    private void Reset()
    {
        Value = 0;
    }
}
