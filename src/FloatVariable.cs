using UnityEngine;

/// <summary>
/// Shared float value kept in an asset, so several objects can read and write it.
/// </summary>
[CreateAssetMenu(menuName = "Variable/Float")]
public class FloatVariable : ScriptableObject
{
    public float Value;
}
