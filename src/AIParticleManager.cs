using UnityEngine;
using RenveVel;

/// <summary>
/// The AI ball's effects: the same smoke prefabs as the player's ball and the particle of the AI
/// skin (BallSkinManager.CurrentAISkinName), both from BallParticlenManager, which must be
/// initialised first.
/// </summary>
public class AIParticleManager : Singleton<AIParticleManager>
{
    private GameObject _Particlen;

    public void Init()
    {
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
            return Singleton<BallParticlenManager>.Instance.SmokeLittle;
        }
    }

    public GameObject SmokeBig
    {
        get
        {
            return Singleton<BallParticlenManager>.Instance.SmokeBig;
        }
    }

    /// <summary>
    /// Picks the AI skin's particle; called on every AI skin change. For a skin missing from the
    /// skin table, the previous particle is kept.
    /// </summary>
    public void UpdateParticle()
    {
        GameObject particle = Singleton<BallParticlenManager>.Instance.GetBallParticleSystem(Singleton<BallSkinManager>.Instance.CurrentAISkinName);
        if (particle != null)
        {
            _Particlen = particle;
        }
    }
}
