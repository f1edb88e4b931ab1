/*
 * Editor-creatable asset that stores one integer AI challenge level.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Config/AI Mode")]
public class AIMode : ScriptableObject
{
    public int AIChallengeLevel;
}
