using System.Collections.Generic;
using UnityEngine;
using RenveVel;

/// <summary>
/// The AI ball's effects: the same smoke prefabs as the player's ball and the particle of the AI
/// skin (BallParticlenManager's twin for BallSkinManager.CurrentAISkinName).
/// </summary>
public class AIParticleManager : Singleton<AIParticleManager>
{
    private GameObject _Particlen;

    private GameObject _SmokeLittle;

    private GameObject _SmokeBig;

    private HashSet<string> particleSkinNames = new HashSet<string>();

    /// <summary>
    /// The skin table must be loaded before UpdateParticle reads it.
    /// </summary>
    public void Init()
    {
        LoadParticleSkinNames();
        UpdateParticle();
    }

    public GameObject Particlen
    {
        get
        {
            return _Particlen;
        }
    }

    public GameObject SmokeLittle
    {
        get
        {
            return _SmokeLittle;
        }
    }

    public GameObject SmokeBig
    {
        get
        {
            return _SmokeBig;
        }
    }

    /// <summary>
    /// Reloads the smoke prefabs and the AI skin's particle; called on every AI skin change.
    /// </summary>
    public void UpdateParticle()
    {
        _SmokeLittle = ResourceUtils.GetParticle("Smoke_little");
        _SmokeBig = ResourceUtils.GetParticle("Smoke_big");

        string skinName = Singleton<BallSkinManager>.Instance.CurrentAISkinName;
        // For a skin missing from the skin table, the previous particle is kept.
        if (particleSkinNames.Contains(skinName))
        {
            _Particlen = ResourceUtils.GetParticle(skinName);
        }
    }

    private void LoadParticleSkinNames()
    {
        List<TBallSkinResModel> models = CSVModelManager.Instance.GetTBallSkinResModels();
        foreach (var item in models)
        {
            particleSkinNames.Add(item.BallSkinName);
        }
    }
}
