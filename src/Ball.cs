/*
 * Runs one 2D basketball: it tracks the peak height of each throw and decides whether a throw
 * scores from the order of its trigger hits. A goal needs the ring entered while falling, then the
 * net entered while falling, with no rise through the ring in between. A goal is reported as a
 * GAME_SCORE notification with this ball as sender. The class also wraps the ball to the other
 * side when it leaves the screen and switches effect objects between normal, bonus and ultimate
 * states. It counts ring and board hits and, once the game is complete, slows time and opens the
 * save-me popup. Init must run before Update, because Update reads the rigidbody and hoop that
 * Init assigns.
 */
using System.Collections;
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using BSKUtil;
using Controller;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Ball : MonoBehaviour
{

    /// <summary>
    /// The trigger names are matched against the other collider's GameObject name in the trigger
    /// callbacks. RING, NET, FLOOR and BOARD are matched against its tag in OnCollisionEnter2D, and
    /// Init also uses RING to find the hoop.
    /// </summary>
    const string TRIGGER_RING = "triggerRing";
    const string TRIGGER_NET = "triggerNet";
    const string RING = "ring";
    const string NET = "net";
    const string FLOOR = "floor";
    const string BOARD = "board";
    public static string TAG_AI = "ai_ball";
    public static string TAG_PLAYER = "player_ball";

    public static string lastGoalBallName = "ball_2D";

    /// <summary>
    /// Compared with TAG_PLAYER to give the sound calls their player flag.
    /// </summary>
    [HideInInspector]
    public string TAG = TAG_PLAYER;

    #region 效果相关
    // 效果图片
    [HideInInspector]
    public Image BallEffectImage;
    // 球图片
    [HideInInspector]
    public Image BallFigureImage;

    [HideInInspector]
    public GameObject StartBallEffect;
    [HideInInspector]
    public GameObject BonusBallEffect;
    [HideInInspector]
    public GameObject UltimateBallEffect;
    #endregion

    #region 进球相关
    /// <summary>
    /// Minimum gap in seconds between counted hits in AddCollideRecord, so one contact that fires
    /// several collisions in quick succession counts once.
    /// </summary>
    const float Delta_Collider_Time = 0.1f;
    /// <summary>
    /// passedRing and passedNet must both be set while falling before a goal counts, and upNet (the
    /// ball rose through the ring) must not be; SetGoaled and each tap clear all three flags.
    /// </summary>
    private bool passedRing = false;    //无进球判断
    private bool passedNet = false;     //无进球判断
    private bool upNet = false;         //无进球判断
    /// <summary>
    /// Static, so every Ball shares it; once set it keeps later frames from opening the popup
    /// again.
    /// </summary>
    public static bool isSaveMeDialogShow = false;
    /// <summary>
    /// Initialized in Init; the Enter*Status methods write its goalState effect and reset its
    /// StateCleanCount.
    /// </summary>
    public GoalSetting goalSetting;     //进球状态
    /// <summary>
    /// Optional; null-checked, and zeroed on each goal and each side switch.
    /// </summary>
    public IntVariable aiHitBarrierCount;  //ai击中次数
    #endregion
    /// <summary>
    /// Raised by AddCollideRecord on ring and board hits and cleared by ResetGoalState.
    /// </summary>
    [HideInInspector]
    public int collideCount = 0;

    #region 高度判断
    /// <summary>
    /// Reset to the current height on each tap and raised while falling.
    /// </summary>
    [HideInInspector]
    public float maxHeight = 0;         //进球高度，根据不同高度显示不同临界点
    #endregion

    //碰撞计时
    private float lastColliderTime = 0;

    void Awake()
    {

    }

    private Rigidbody2D _BallRigidbody2D;
    private GameObject _ParticleSystem;
    private GameObject _ParticleSystem_tll;
    private Dictionary<string, GameObject> allObjects;
    /// <summary>
    /// Found by tag in Init and repointed by BaseShootController.SwitchRingboard to the active
    /// hoop; Update measures the ball's drop against it.
    /// </summary>
    public GameObject _Ring;
    // Update is called once per frame
    void Update()
    {
        // Screen.width + 40 pixels converted to world space gives a point just past the right
        // edge. The velocity check starts the wrap only while the ball is still moving outward.
        if (this.transform.position.x > Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + 40, 0, 0)).x)
        {
            if (_BallRigidbody2D.velocity.x > 0)
            {
                StartCoroutine(SwitchSide());
            }
        }

        // The left bound is the negated right bound.
        if (this.transform.position.x < -Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + 40, 0, 0)).x)
        {
            if (_BallRigidbody2D.velocity.x < 0)
            {
                StartCoroutine(SwitchSide());
            }
        }

        // Each tap starts a new throw, so the peak height is reset to the current height and the
        // pass flags of the last throw are cleared.
        if (MonoSingleton<GameController>.Instance.IsPlaying)
        {
            if (Input.GetMouseButtonDown(0))
            {
                maxHeight = transform.localPosition.y;
                passedNet = passedRing = upNet = false;
            }
        }


        // Height is not recorded while rising, but the first falling frame is at about the apex.
        // Example: a tap at y = 1 sets 1; the ball rises to 5; the first frame with negative
        // velocity records 5; lower frames leave it.
        if (_BallRigidbody2D.velocity.y < 0)
        {
            if (transform.localPosition.y > maxHeight)
            {
                maxHeight = transform.localPosition.y;
            }
        }

        // After the game ends, outside PvP and Guide, a ball more than 2 units below the hoop and
        // not rising faster than 1 eases timeScale toward 0.015. Example: timeScale 1 and
        // deltaTime 0.016 give Lerp(1, 0.015, 0.48) ≈ 0.527. fixedDeltaTime follows at 0.01 ×
        // timeScale.
        if (MonoSingleton<GameController>.Instance.IsCompelete())
        {
            if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.PvP || Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Guide)
            {
                return;
            }
            if (transform.position.y < _Ring.transform.position.y - 2)
            {
                if (_BallRigidbody2D.velocity.y <= 1)
                {
                    if (Time.timeScale != 0)
                    {
                        Time.timeScale = Mathf.Lerp(Time.timeScale, 0.015f, Time.deltaTime * 30);
                        Time.fixedDeltaTime = Time.timeScale * 0.01f;
                        if (!isSaveMeDialogShow)
                        {
                            BSKUtil.WindowUtil.ShowPopUpWindow("SaveMeDialog", -1);
                            isSaveMeDialogShow = true;
                        }
                    }
                }
            }
        }
    }


    void OnEnable()
    {
        // CheckIsComplete is subscribed only while the component is enabled; OnDisable removes the
        // same handler.
        Singleton<NotificationController>.Instance.AddNotificationListener((uint)NotificationTypes.BALL_CHECK_NOSPEED, CheckIsComplete);
    }

    void OnDisable()
    {
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NotificationTypes.BALL_CHECK_NOSPEED, CheckIsComplete);
    }

    private void OnDestroy()
    {
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NotificationTypes.BALL_CHECK_NOSPEED);
    }

    /// <summary>
    /// Must run before Update and before the Enter*Status methods, since it assigns the images, the
    /// rigidbody and the hoop they use.
    /// </summary>
    public void Init()
    {
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        BallEffectImage = transform.Find("effect").gameObject.GetComponent<Image>();
        BallFigureImage = transform.Find("figure").gameObject.GetComponent<Image>();
        _Ring = GameObject.FindGameObjectWithTag(RING);

        _BallRigidbody2D = GetComponent<Rigidbody2D>();
        goalSetting.Initialize();
        maxHeight = transform.localPosition.y;
    }

    #region 炫球初始化

    /// <summary>
    /// Destroys any earlier effect instances before making new ones, so repeated calls do not pile
    /// up children. Each new effect is parented, centred and hidden by InitEffect until an
    /// Enter*Status method shows one.
    /// </summary>
    public void SetupBallPerfmence()
    {
        BallFigureImage.sprite = Singleton<BallSkinManager>.Instance.CurrentBallSkin;
        if (StartBallEffect != null)
        {
            GameObject.Destroy(StartBallEffect);
        }
        StartBallEffect = Object.Instantiate(Singleton<BallParticlenManager>.Instance.SmokeLittle);
        InitEffect(StartBallEffect);
        if (BonusBallEffect != null)
        {
            GameObject.Destroy(BonusBallEffect);
        }
        BonusBallEffect = Object.Instantiate(Singleton<BallParticlenManager>.Instance.SmokeBig);
        InitEffect(BonusBallEffect);
        if (UltimateBallEffect != null)
        {
            GameObject.Destroy(UltimateBallEffect);
        }
        UltimateBallEffect = Object.Instantiate(Singleton<BallParticlenManager>.Instance.Particlen);
        InitEffect(UltimateBallEffect);
    }
    #endregion

    #region AI炫球初始化
    /// <summary>
    /// Same steps as SetupBallPerfmence, using the AI skin and the AIParticleManager prefabs.
    /// </summary>
    public void SetupAIBallPerfmence()
    {
        BallFigureImage.sprite = Singleton<BallSkinManager>.Instance.AIBallSkin;
        if (StartBallEffect != null)
        {
            GameObject.Destroy(StartBallEffect);
        }
        StartBallEffect = Object.Instantiate(Singleton<AIParticleManager>.Instance.SmokeLittle);
        InitEffect(StartBallEffect);
        if (BonusBallEffect != null)
        {
            GameObject.Destroy(BonusBallEffect);
        }
        BonusBallEffect = Object.Instantiate(Singleton<AIParticleManager>.Instance.SmokeBig);
        InitEffect(BonusBallEffect);
        if (UltimateBallEffect != null)
        {
            GameObject.Destroy(UltimateBallEffect);
        }
        UltimateBallEffect = Object.Instantiate(Singleton<AIParticleManager>.Instance.Particlen);
        InitEffect(UltimateBallEffect);
    }
    #endregion

    /// <summary>
    /// 清除进球状态，回到正常状态
    /// </summary>
    public void ResetGoalState()
    {
        // Leaves the pass flags and goalSetting untouched.
        collideCount = 0;
        maxHeight = 0;
    }

    /// <summary>
    /// 进入奖励状态
    /// </summary>
    public void EnterBonusStatus()
    {
        // The bonus, normal and ultimate methods each leave exactly one of the three effects
        // active, so SetupBallPerfmence or SetupAIBallPerfmence must have run first.
        goalSetting.goalState.ballEffect = BallEffectState.Bonus;
        goalSetting.goalState.StateCleanCount = 0;
        BallEffectImage.sprite = Singleton<BallParticlenManager>.Instance.LightingBallSprite;
        BallEffectImage.gameObject.SetActive(true);
        BonusBallEffect.SetActive(true);
        StartBallEffect.SetActive(false);
        UltimateBallEffect.SetActive(false);
    }

    /// <summary>
    /// 进入普通状态
    /// </summary>
    public void EnterNormalStatus()
    {
        goalSetting.goalState.ballEffect = BallEffectState.Normal;
        goalSetting.goalState.StateCleanCount = 0;

        BallEffectImage.gameObject.SetActive(false);
        BonusBallEffect.SetActive(false);
        StartBallEffect.SetActive(true);
        UltimateBallEffect.SetActive(false);
    }

    public void EnterUtilmateStatus()
    {
        goalSetting.goalState.ballEffect = BallEffectState.Utilmate;
        goalSetting.goalState.StateCleanCount = 0;
        BallEffectImage.sprite = Singleton<BallParticlenManager>.Instance.LightingBallSprite;
        BallEffectImage.gameObject.SetActive(true);
        BonusBallEffect.SetActive(false);
        StartBallEffect.SetActive(false);
        UltimateBallEffect.SetActive(true);

    }

    #region 进球
    /// <summary>
    /// 进球设置
    /// </summary>
    public void SetGoaled()
    {
        // Clears the pass flags so the same pass cannot score twice, and zeroes horizontal speed
        // so the ball drops straight down while keeping its fall. BaseShootController.OnGoal
        // identifies the ball by the sender's name.
        if (aiHitBarrierCount != null)
        {
            aiHitBarrierCount.Value = 0;
        }
        passedNet = passedRing = upNet = false;
        _BallRigidbody2D.velocity = new Vector2(0, _BallRigidbody2D.velocity.y);

        Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.GAME_SCORE, this.gameObject);
        ResetGoalState();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Removes the drag that entering the net trigger added.
        if (other.gameObject.name.Equals(TRIGGER_NET))
        {
            _BallRigidbody2D.drag = 0;
        }
    }

    /// <summary>
    /// 光环外球是否进球，光环下边球是否进球，
    /// </summary>
    void OnTriggerEnter2D(Collider2D collideGO)
    {
        switch (collideGO.gameObject.name)
        {
            case TRIGGER_RING:
                // Falling through the ring counts as passing it. Rising through it from below sets
                // upNet instead, and no goal counts until the next throw.
                if (_BallRigidbody2D.velocity.y <= 0)
                {
                    passedRing = true;
                }
                else
                {
                    upNet = true;
                }
                break;
            case TRIGGER_NET:
                // Plays the net sound on every entry, whichever way the ball moves.
                Singleton<SoundController>.Instance.PlayImpactNet(this.BallSpeed, TAG == TAG_PLAYER);
                if (_BallRigidbody2D.velocity.y <= 0)
                {
                    passedNet = true;
                }
                if (passedRing)
                {
                    // Drag grows with speed to damp the ball in the net; for example, speed 10
                    // gives drag 4. It is applied after any ring pass, even when no goal counts.
                    _BallRigidbody2D.drag = (_BallRigidbody2D.velocity.magnitude * 2 / 5);
                    if (passedRing && passedNet && !upNet)
                    {
                        SetGoaled();
                        // A goal scored after the game is complete returns it to the playing
                        // state.
                        if (MonoSingleton<GameController>.Instance.IsCompelete())
                        {
                            MonoSingleton<GameController>.Instance.ChangeStateToPlay();
                        }
                    }
                }
                break;
        }
    }

    #endregion



    void OnCollisionEnter2D(Collision2D other)
    {
        switch (other.gameObject.tag)
        {
            case RING:
                AddCollideRecord();
                Singleton<SoundController>.Instance.PlayImpactRing(this.BallSpeed, TAG == TAG_PLAYER);
                break;
            case FLOOR:
                // Soft floor bounces with vertical speed of 2 or less make no sound.
                if (Mathf.Abs(_BallRigidbody2D.velocity.y) > 2)
                {
                    Singleton<SoundController>.Instance.PlayImpactFloor(this.BallSpeed, TAG == TAG_PLAYER);
                }
                if (MonoSingleton<GameController>.Instance.IsCompelete())
                {
                    if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Guide || Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.PvP)
                    {
                        Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.HIDE_FINGER);
                    }

                }
                break;
            case BOARD:
                AddCollideRecord();
                Singleton<SoundController>.Instance.PlayImpactSheet(this.BallSpeed, TAG == TAG_PLAYER);
                break;
            case NET:
                Singleton<SoundController>.Instance.PlayImpactNet(this.BallSpeed, TAG == TAG_PLAYER);
                break;
        }


    }

    /// <summary>
    /// Tells the AI to reset, then freezes the body as Static and lifts it to y = 20. A frame later
    /// it mirrors x (for example 9.5 becomes -9.5), and a frame after that restores the old height
    /// and makes the body Dynamic again.
    /// </summary>
    private IEnumerator SwitchSide()
    {
        Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AICONTROLLER_RESET, AIConst.MSG_GOAL);
        Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AI_RESET, AIConst.MSG_GOAL);

        if (aiHitBarrierCount != null)
        {
            aiHitBarrierCount.Value = 0;
        }
        Vector3 currentPos = this.transform.position;
        Vector3 newPos = new Vector3(currentPos.x, currentPos.y, currentPos.z);
        _BallRigidbody2D.bodyType = RigidbodyType2D.Static;
        newPos.y = 20;
        this.transform.position = newPos;
        yield return new WaitForEndOfFrame();
        newPos.x = -currentPos.x;
        this.transform.position = newPos;
        yield return new WaitForEndOfFrame();
        newPos.y = currentPos.y;
        _BallRigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        this.transform.position = newPos;
    }


    /// <summary>
    /// Hidden on creation; only the status methods activate effects.
    /// </summary>
    private void InitEffect(GameObject effect)
    {
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.SetActive(false);
    }

    /// <summary>
    /// Example: hits at 1.00 s and 1.05 s count once, because the gap of 0.05 is not above 0.1; a
    /// hit at 1.20 s counts again.
    /// </summary>
    private void AddCollideRecord()
    {
        if (Time.timeSinceLevelLoad - lastColliderTime > Delta_Collider_Time)
        {
            collideCount = collideCount + 1;
            lastColliderTime = Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Caps the speed handed to the sound calls; a speed of 20 is passed as 15.
    /// </summary>
    private float BallSpeed
    {
        get
        {
            return Mathf.Clamp(_BallRigidbody2D.velocity.magnitude, 0f, 15f);
        }
    }

    /// <summary>
    /// Ignored in Classic and Adventure. In other modes, a completed game with the ball nearly
    /// still (speed below 0.05) hides the finger hint.
    /// </summary>
    void CheckIsComplete(Notification notification)
    {
        if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Classic || Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Adventure)
        {
            return;
        }
        if (MonoSingleton<GameController>.Instance.IsCompelete())
        {
            if (_BallRigidbody2D.velocity.magnitude < 0.05)
            {
                Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.HIDE_FINGER);
            }
        }
    }
}
