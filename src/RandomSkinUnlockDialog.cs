/*
 * Offers a random locked ball skin that the player unlocks by watching an ad. Start picks the skin
 * and builds its preview. Confirming shows a rewarded ad, or an interstitial if that cannot show,
 * and the ad callback unlocks the skin on success and closes the dialog. The preview's particle
 * effect is re-tuned to land on a plane taken from _BoxColider and to draw above the dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RenveVel;

public class RandomSkinUnlockDialog : BaseDialog {

    [Header("RandomSkinUnlockDialog")]
    [SerializeField]
    private Transform _BallRootTransform;

    [SerializeField]
    private GameObject _BoxColider;

    [SerializeField]
    private Image BallIcon;

    [SerializeField]
    private GameObject _Lightning;
    [SerializeField]
    private GameObject _MeteorFly;
    [SerializeField]
    private GameObject _BatMan;

    private BallSkinModel unlockSkin;

    private GameObject mBallParticleSystem;
    protected override void Start() {
        base.Start();
        InitData();

        VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_FreeBall);
        //事件统计
        Singleton<EventLogger>.Instance.LogEvent("unlock_skin_free", "action", "show");
    }

    private void InitData() {
        if (AppConfig.Debug) {
            unlockSkin = Singleton<FreeBallManager>.Instance.TestRandomSkin;
        } else {
            unlockSkin = Singleton<FreeBallManager>.Instance.RandomLockedSkin;
        }
        Logger.I("randomSkin: " + unlockSkin, "Logger");
        // With no skin to offer, the dialog closes at once instead of showing an empty preview.
        if (unlockSkin != null) {
            string skinName = unlockSkin.Name;
            Logger.I("skinName: " + skinName, "Logger");
            BallIcon.sprite = unlockSkin.BallSprite;

            GameObject par = Singleton<BallParticlenManager>.Instance.GetBallParticleSystem(skinName);
            if (par) {
                // The effect is parented to the ball root and its local position zeroed, so it
                // sits on the ball whatever position the prefab had.
                mBallParticleSystem = Instantiate(par, _BallRootTransform.position, Quaternion.identity);
                mBallParticleSystem.transform.SetParent(_BallRootTransform);
                mBallParticleSystem.transform.localPosition = Vector3.zero;
                InitParticalSystem();
            }
            // These three skin names each switch on an extra scene effect, and OnClickExit
            // switches all three off again.
            if (skinName == "poke_ball") {
                _Lightning.SetActive(true);
            }
            if (skinName == "meteor") {
                _MeteorFly.SetActive(true);
            }
            if (skinName == "batman") {
                _BatMan.SetActive(true);
            }
        } else {
            CloseDialog();
        }
    }

    protected override void OnClickConfirm() {
        base.OnClickConfirm();
        //事件统计
        Singleton<EventLogger>.Instance.LogEvent("unlock_skin_free", "action", "click");
        // The rewarded ad is preferred; if neither ad type can show, the click does nothing beyond
        // the base handling.
        if (Singleton<RewardAdsManager>.Instance.IsCanShow()) {
            Singleton<RewardAdsManager>.Instance.ShowAd("unlockskin", AdResultCallBack, null);
        } else if (Singleton<InterstitialAdsManager>.Instance.IsCanShow()) {
            Singleton<InterstitialAdsManager>.Instance.ShowAd("unlockskin", AdResultCallBack, null);
        }
    }

    protected override void OnClickExit() {
       _Lightning.SetActive(false);
       _MeteorFly.SetActive(false);
       _BatMan.SetActive(false);
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        base.OnClickExit();
    }

    private void AdResultCallBack(AdResult adResult, string name) {
        // Only a successful video or interstitial result unlocks the skin, but the dialog closes
        // on every result, failures included.
        if (adResult == AdResult.AD_VIDEO_SUCCESS || adResult == AdResult.AD_Interstitial_SUCCESS) {
            Singleton<BallSkinManager>.Instance.AddUnlockedSkinName(unlockSkin.Name, true);
            //事件统计
            Singleton<EventLogger>.Instance.LogEvent("unlock_skin_free", "action", "unlock");
        }
        CloseDialog();
    }

    private void InitParticalSystem() {
        int particalCount = mBallParticleSystem.transform.childCount;
        if (mBallParticleSystem.HasComponent<ParticleSystem>()) {
            mBallParticleSystem.GetComponent<ParticleSystem>().gravityModifier = 0.8f;
        }
        if (mBallParticleSystem.HasComponent<Renderer>()) {
            mBallParticleSystem.GetComponent<Renderer>().sortingOrder = 1;
        }
        mBallParticleSystem.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        if (mBallParticleSystem.HasComponent<ParticleSystem>()) {
            // ParticleSystem modules are structs that write through to the system, so changing
            // fields on these locals changes the effect.
            ParticleSystem.CollisionModule psChildCollition = mBallParticleSystem.GetComponent<ParticleSystem>().collision;
            psChildCollition.enabled = true;
            psChildCollition.type = ParticleSystemCollisionType.Planes;
            // Plane slot 0 follows _BoxColider's transform, and zero bounce makes particles stop
            // on it rather than rebound.
            psChildCollition.SetPlane(0, _BoxColider.transform);
            psChildCollition.bounce = 0f;
        }
        for (int i = 0; i < particalCount; i++) {

            GameObject psChild = mBallParticleSystem.transform.GetChild(i).gameObject;
            if (psChild.HasComponent<ParticleSystem>()) {
                ParticleSystem ps = psChild.GetComponent<ParticleSystem>();
                ps.gravityModifier = 0.8f;
                // Children that inherit the emitter's velocity get their speed limited to 0.5 over
                // their lifetime.
                if (ps.inheritVelocity.enabled) {
                    ParticleSystem.LimitVelocityOverLifetimeModule psLife = ps.limitVelocityOverLifetime;
                    psLife.enabled = true;
                    psLife.limit = 0.5f;
                }
                ParticleSystem.NoiseModule psChildNosie = ps.noise;
                // Noise-driven children float instead of falling: gravity is cleared, lifetime is
                // set to 3 seconds, and noise is strongest on Y (3), then X (2), then Z (1).
                if (psChildNosie.enabled) {
                    psChild.transform.localScale = new Vector3(1f, 1f, 1f);
                    ps.gravityModifier = 0f;
                    ps.startLifetime = 3f;
                    psChildNosie.separateAxes = true;
                    psChildNosie.strengthX = 2f;
                    psChildNosie.strengthY = 3f;
                    psChildNosie.strengthZ = 1f;
                }
                // Only children without noise collide with the plane, so floating particles can
                // pass through it.
                if (!psChildNosie.enabled) {
                    ParticleSystem.CollisionModule psChildCollition = ps.collision;
                    psChildCollition.enabled = true;
                    psChildCollition.type = ParticleSystemCollisionType.Planes;
                    psChildCollition.SetPlane(0, _BoxColider.transform);
                    psChildCollition.bounce = 0f;
                }
                // Non-noise children that have children of their own fall faster (gravity 1
                // instead of 0.8), and their first child is scaled to 0.8.
                if (psChild.transform.childCount != 0 && !psChildNosie.enabled) {
                    ps.gravityModifier = 1f;
                    psChild.transform.GetChild(0).localScale = new Vector3(0.8f, 0.8f, 0.8f);
                }
            }
            if (psChild.HasComponent<Renderer>()) {
                psChild.GetComponent<Renderer>().sortingOrder = 1;
            }
            // This runs last, so every child ends at scale 0.6, including the noise children set
            // to 1 above.
            psChild.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }
    }
}
