using UnityEngine;

/// <summary>
/// Loads from Resources. Prefabs come back as templates: instantiate them before use.
/// </summary>
public static class ResourceUtils
{
    private const string PARTICLE_FOLDER = "Particles/";
    private const string VIEW_FOLDER = "Views/";

    public static Sprite GetSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static GameObject GetParticle(string name)
    {
        return Resources.Load<GameObject>(PARTICLE_FOLDER + name);
    }

    public static GameObject GetPrefabView(string name)
    {
        return Resources.Load<GameObject>(VIEW_FOLDER + name);
    }
}
