/*
 * Keeps the effect assets for the player's ball that follow the chosen skin. Init fills a table
 * from the CSV skin rows that maps each skin name to a tone color, then calls UpdateParticle.
 * UpdateParticle reloads the two smoke prefabs and picks the burning sprite. It then picks the
 * particle prefab and tone for the skin that BallSkinManager currently reports. BallSkinManager
 * calls UpdateParticle again when the current or one-game skin changes, so the exposed properties
 * follow those changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using RenveVel;
using BSKUtil;


/// <summary>
/// 管理球的粒子特效
/// </summary>
public class BallParticlenManager : Singleton<BallParticlenManager>
{
    private const string METEOR_BALL = "meteor";
    private const string LOVE_BALL = "love";
    private const string NINJA_BALL = "ninja";
    private const string SPINNER_BALL = "spinner";
    private GameObject _Particlen;

    private GameObject _SmokeLittle;

    private GameObject _SmokeBig;

    private Sprite lightingBallSprite;
    private Sprite blackBallSprite;

    private Color toneColor;

    /// <summary>
    /// Filled only by LoadParticleSystemList; its keys decide which skin names have a particle
    /// prefab and a tone.
    /// </summary>
    Dictionary<string, Color> particlenModelDic = new Dictionary<string, Color>();

    public void Init()
    {
        // Must run before UpdateParticle, because SelectParticleSystem looks skins up in the table
        // this fills.
        LoadParticleSystemList();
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

    public Sprite LightingBallSprite
    {
        get
        {
            return lightingBallSprite;
        }
    }

    public Sprite BlackBallSprite
    {
        get
        {
            return blackBallSprite;
        }
    }

    public Color ToneColor
    {
        get
        {
            return toneColor;
        }
    }

    private void InitParticleSystem()
    {
        _SmokeLittle = ResourceUtils.GetParticle("Smoke_little");
        _SmokeBig = ResourceUtils.GetParticle("Smoke_big");
        InitBallBurning();
    }

    private void InitBallBurning()
    {
        // CurrentBallSkinName returns the one-game skin when one is set, so a trial skin gets its
        // own burning sprite; any name other than the four constants gets the shared default
        // sprite.
        string skinName = Singleton<BallSkinManager>.Instance.CurrentBallSkinName;
        if (skinName == METEOR_BALL)
        {
            lightingBallSprite = ResourceUtils.GetSprite("UI/Basketball/Meteor_Burning");
        }
        else if (skinName == LOVE_BALL)
        {
            lightingBallSprite = ResourceUtils.GetSprite("UI/Basketball/Love_Burning");
        }
        else if (skinName == SPINNER_BALL)
        {
            lightingBallSprite = ResourceUtils.GetSprite("UI/Basketball/Spinner_Burning");
        }
        else if (skinName == NINJA_BALL)
        {
            lightingBallSprite = ResourceUtils.GetSprite("UI/Basketball/Ninja_Burning");
        }
        else
        {
            lightingBallSprite = ResourceUtils.GetSprite("UI/Basketball/Ball_Burning");
        }
    }

    private void LoadParticleSystemList()
    {
        List<TBallSkinResModel> models = CSVModelManager.Instance.GetTBallSkinResModels();
        foreach (var item in models)
        {
            // Dictionary.Add throws on a repeated skin name, so the CSV must list each name once
            // and Init must run only once.
            particlenModelDic.Add(item.BallSkinName, item.Tone);
        }
    }

    private void SelectParticleSystem()
    {

        string skinName = Singleton<BallSkinManager>.Instance.CurrentBallSkinName;
        // An unknown skin leaves _Particlen and toneColor holding whatever the last known skin
        // set.
        if (particlenModelDic.ContainsKey(skinName))
        {
            _Particlen = ResourceUtils.GetParticle(skinName);
            toneColor = particlenModelDic[skinName];
        }
    }

    public GameObject GetBallParticleSystem(string skinName)
    {
        // Returns null for names without a CSV row instead of attempting a load.
        if (particlenModelDic.ContainsKey(skinName))
        {
            return ResourceUtils.GetParticle(skinName);
        }
        return null;
    }

    public void UpdateParticle()
    {
        // Each call reloads the smoke prefabs and the burning sprite through ResourceUtils, then
        // re-selects the particle and tone for the current skin.
        InitParticleSystem();
        SelectParticleSystem();
    }
}
