/*
 * Asset wrapping one Sprite, creatable from the Variable/Sprite menu.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Variable/Sprite")]
public class SpriteModel : ScriptableObject
{
    public Sprite Value;
}
