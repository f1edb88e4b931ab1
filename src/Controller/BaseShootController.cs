/*
 * Base for shooting modes. On Start it builds the view, finding scene objects by name, creating
 * two RingboardViews and preparing the ball, and then starts the game. Each tap while playing
 * fires ThrowBall with ForceVector. Each GAME_SCORE received while enabled goes through OnGoal,
 * which ignores goals closer together than NoGoalTime. For the player's ball, OnGoal updates the
 * goal settings, aims the force at the other hoop, pops the mirrored score UI, records the combo
 * and runs SwitchRingboard. Subclasses add their mode logic in WithGoal, which runs for every goal
 * that passes the time check.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Controller
{
    public abstract class BaseShootController : MonoBehaviour
    {
        [Header("球皮肤")]
        public List<Image> ballImages = new List<Image>();
        /// <summary>
        /// The hoop being shot at. It flips only at the end of SwitchRingboard, so OnGoal still
        /// sees the side just scored on.
        /// </summary>
        public RingBoardSide currentSide = RingBoardSide.Right;
        /// <summary>
        /// Example: a goal counted at 3.0 s makes a second notification at 3.3 s be ignored, since
        /// 0.3 is not above 0.5.
        /// </summary>
        public float NoGoalTime = 0.5f;

        [Header("玩家设置")]
        public Ball playerBallScript;
        public Rigidbody2D playerBallRigidBody;
        public GoalSetting playerGoalSetting;
        /// <summary>
        /// Impulse for each throw. StartGame sets it, and UpdateForce sets the sign of x for the
        /// next hoop.
        /// </summary>
        public Vector2 ForceVector;


        [Header("玩家进球ui")]
        public Text ScorePluseTxt;
        public Text BallPluseTxt;
        public GameObject PlusTxt;
        public bool ShouldShowGoalUI = true;
        protected GameObject floor;
        public RectTransform PlusUIRootTransForm;

        [Header("粒子特效")]
        public ParticleSystem dropSystem;

        //球门UI部分
        [Header("进球触发器")]
        public GameObject triggerEnterL;
        public GameObject triggerEnterR;
        protected GameObject ringboardLeft;
        protected GameObject ringboardRight;
        public GameObject ringL;
        public GameObject ringR;
        Vector3 ringROriginPos;

        /// <summary>
        /// Loaded from Resources in InitSetting and written by OnGoal; read as the time of the last
        /// counted goal.
        /// </summary>
        public FloatVariable lastGoalTime;
        public IntVariable PlayerBallFigureIndex;
        /// <summary>
        /// Name-to-object map built in Awake, before Start runs InitView; any name looked up there
        /// must exist.
        /// </summary>
        protected Dictionary<string, GameObject> allObjects;
        protected RingboardView leftRingboardView;
        protected RingboardView rightRingboardView;

        /// <summary>
        ///当成功进球后,不同子模式需要的处理逻辑
        /// </summary>
        protected abstract void WithGoal(Notification notific);

        /// <summary>
        /// Timing of SwitchRingboard: the new hoop enters after 0.2 s, and the side flips 0.2 s
        /// later.
        /// </summary>
        private const float Enter_Delay = 0.2f;
        private const float Stay_Duration = 0.2f;

        void Awake()
        {
            allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        }

        /// <summary>
        /// InitView must come first, because StartGame uses rightRingboardView and
        /// PlayerBallFigureIndex, which it sets.
        /// </summary>
        void Start()
        {
            InitView();
            StartGame();
        }

        /// <summary>
        /// 更新玩家游戏次数数据
        /// </summary>
        protected virtual void RefreshRecord()
        {
            Singleton<CommonDataManager>.Instance.EveryPlayCount++;
            Singleton<CommonDataManager>.Instance.TotalPlayCount++;
        }

        protected virtual void LogEvent()
        {
        }

        /// <summary>
        /// The game starts on the right hoop with x = 4.7, a positive value that aims the throw
        /// right.
        /// </summary>
        protected virtual void StartGame()
        {
            RefreshRecord();
            LogEvent();
            allObjects["ball_2D"].SetActive(true);
            allObjects["BallShadow"].SetActive(true);
            playerBallRigidBody.gameObject.SetActive(true);

            playerBallRigidBody.velocity = Vector2.zero;
            playerBallRigidBody.AddForce(new Vector2(0, 0), ForceMode2D.Force);
            ForceVector = new Vector2(4.7f, 18);

            currentSide = RingBoardSide.Right;

            PlayerBallFigureIndex.Value = Constant.FIGURE_MIDDLE_INDEX;

            rightRingboardView.Enter(false);

            foreach (Image image in ballImages)
            {
                image.gameObject.SetActive(true);
            }
            PlayerBallFigureIndex.Value = Constant.FIGURE_RIGHT_INDEX;
        }

        void Update()
        {
            // Ball.Update also sees this tap and clears its pass flags for the new throw.
            if (MonoSingleton<GameController>.Instance.IsPlaying)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    ThrowBall();
                }
            }
        }

        /// <summary>
        /// An override that skips the base call leaves OnGoal unsubscribed.
        /// </summary>
        protected virtual void OnEnable()
        {
            Singleton<NotificationController>.Instance.AddNotificationListener((uint)NotificationTypes.GAME_SCORE, OnGoal);
        }

        protected virtual void OnDisable()
        {
            Singleton<NotificationController>.Instance.RemoveEventListener((uint)NotificationTypes.GAME_SCORE, OnGoal);
        }

        /// <summary>
        /// The ball's steps must run in this order: Init assigns the images, SetupBallPerfmence
        /// makes the effects, and EnterNormalStatus needs both.
        /// </summary>
        protected virtual void InitBall()
        {
            playerBallRigidBody.angularDrag = 2;

            for (int i = 0; i < ballImages.Count; i++)
            {
                ballImages[i].sprite = Singleton<BallSkinManager>.Instance.CurrentBallSkin;
            }
            playerBallScript.Init();
            playerBallScript.SetupBallPerfmence();
            playerBallScript.EnterNormalStatus();
        }


        /// <summary>
        /// Kills the running pop-up tweens so they cannot move the new texts. It then mirrors the
        /// UI root across x = 0 to follow the alternating hoop (for example x 3 becomes -3) and
        /// sets its height to the hoop still marked as current.
        /// </summary>
        protected void MirrowUI()
        {
            DG.Tweening.DOTween.Kill("score", false);
            DG.Tweening.DOTween.Kill("ball", false);

            Vector3 pos = PlusUIRootTransForm.position;
            RingboardView ringboardView = currentSide == RingBoardSide.Left ? leftRingboardView : rightRingboardView;

            float ringboardPosY = ringboardView.RingboardPositionY();
            pos.x = -pos.x;
            pos.y = ringboardPosY;

            PlusUIRootTransForm.position = pos;


            if (ScorePluseTxt && BallPluseTxt && PlusTxt)
            {
                Vector3 ScorePos = ScorePluseTxt.gameObject.transform.localPosition;
                Vector3 BallPos = BallPluseTxt.gameObject.transform.localPosition;
                Vector3 dropPos = dropSystem.gameObject.transform.localPosition;
                Vector3 goalPos = PlusTxt.GetComponent<RectTransform>().position;

                ScorePos.x = -ScorePos.x;
                ScorePos.y = -5;
                BallPos.x = -BallPos.x;
                BallPos.y = -61;
                dropPos.x = -dropPos.x;
                dropPos.y = -96;
                goalPos.y = pos.y;

                ScorePluseTxt.gameObject.transform.localPosition = ScorePos;
                BallPluseTxt.gameObject.transform.localPosition = BallPos;
                dropSystem.gameObject.transform.localPosition = dropPos;
                PlusTxt.GetComponent<RectTransform>().position = goalPos;

                // The last fade ended at alpha 0, so alpha is restored to 1 before the texts are
                // shown again.
                ScorePluseTxt.color = ResetAlpha(ScorePluseTxt.color);
                BallPluseTxt.color = ResetAlpha(BallPluseTxt.color);
                ScorePluseTxt.gameObject.SetActive(false);
                BallPluseTxt.gameObject.SetActive(false);
                dropSystem.gameObject.SetActive(false);
             }

            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AICONTROLLER_RESET, AIConst.MSG_GOAL);
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AI_RESET, AIConst.MSG_GOAL);
        }

        private Color ResetAlpha(Color color)
        {
            return new Color(color.r, color.g, color.b, 1.0f);
        }

        /// <summary>
        /// Brings in the other hoop after Enter_Delay and shows the middle ball figure. After
        /// Stay_Duration it flips the side, removes the old hoop and shows the figure for the new
        /// side.
        /// </summary>
        protected IEnumerator SwitchRingboard(RingboardView outView, RingboardView inView)
        {
            yield return new WaitForSeconds(Enter_Delay);

            inView.Enter(true);
            int ballIndex = Constant.FIGURE_MIDDLE_INDEX;
            OnBallIndexChanged(ballIndex);

            yield return new WaitForSeconds(Stay_Duration);

            currentSide = currentSide == RingBoardSide.Left ? RingBoardSide.Right : RingBoardSide.Left;
            outView.Exit();
            ballIndex = currentSide == RingBoardSide.Left ? Constant.FIGURE_LEFT_INDEX : Constant.FIGURE_RIGHT_INDEX;
            OnBallIndexChanged(ballIndex);

            // Repoints the ball's hoop so its below-hoop check in Ball.Update measures against the
            // new side.
            if (currentSide == RingBoardSide.Left)
            {
                allObjects["ball_2D"].GetComponent<Ball>()._Ring = ringL;
            }
            else
            {
                allObjects["ball_2D"].GetComponent<Ball>()._Ring = ringR;
            }
        }

        protected virtual void OnBallIndexChanged(int index)
        {
            PlayerBallFigureIndex.Value = index;
        }

        /// <summary>
        /// Called with the side just scored on: a goal on the right makes x negative to aim at the
        /// left hoop coming in; for example, 4.7 becomes -4.7.
        /// </summary>
        protected virtual void UpdateForce(RingBoardSide side)
        {
            if (side == RingBoardSide.Left)
            {
                ForceVector.x = Mathf.Abs(ForceVector.x);
            }
            else
            {
                ForceVector.x = -Mathf.Abs(ForceVector.x);
            }
        }

        /// <summary>
        /// 初始化进球设置及动态变量
        /// </summary>
        public virtual void InitSetting()
        {
            // The Value writes below go to the assets that Resources.Load returns.
            playerGoalSetting = MonoSingleton<GameController>.Instance.playerGoalSetting;

            lastGoalTime = Resources.Load("Configs/LastGoalTime") as FloatVariable;
            PlayerBallFigureIndex = Resources.Load("Configs/BallFigureIndex") as IntVariable;
            PlayerBallFigureIndex.Value = Constant.FIGURE_MIDDLE_INDEX;
            lastGoalTime.Value = 0;
        }

        /// <summary>
        /// 初始化view
        /// </summary>
        public virtual void InitView()
        {
            // Every name looked up here must be a key in allObjects. InitSetting runs first so the
            // shared variables exist before InitBall.
            InitSetting();
            GameObject player_ball_collider = allObjects["ball_2D"];
            playerBallRigidBody = player_ball_collider.GetComponent<Rigidbody2D>();
            playerBallScript = player_ball_collider.GetComponent<Ball>();
            dropSystem = allObjects["SpecialPartical"].GetComponent<ParticleSystem>();            
            PlusUIRootTransForm = allObjects["PlusUI"].GetComponent<RectTransform>();

            triggerEnterL = allObjects["backboard_left"].gameObject.transform.Find("ring/TriggerEnter").gameObject;
            triggerEnterR = allObjects["backboard_right"].gameObject.transform.Find("ring/TriggerEnter").gameObject;
            ringL = allObjects["backboard_left"].gameObject.transform.Find("ring").gameObject;
            ringR = allObjects["backboard_right"].gameObject.transform.Find("ring").gameObject;

            ringboardLeft = allObjects["backboard_left"];
            ringboardRight = allObjects["backboard_right"];
            leftRingboardView = new RingboardView(allObjects["backboard_left"], RingBoardSide.Left, null);
            rightRingboardView = new RingboardView(allObjects["backboard_right"], RingBoardSide.Right, null);

            GameObject player_figure_left_container = allObjects["figure_left"];
            GameObject player_figure_right_container = allObjects["figure_right"];
            GameObject player_figure_container = allObjects["figure"];
            floor = allObjects["Floor"];

            Image player_ball_left_figure = player_figure_left_container.GetComponent<Image>();
            Image player_ball_right_figure = player_figure_right_container.GetComponent<Image>();
            Image player_ball_middle_figure = player_figure_container.GetComponent<Image>();

            ballImages.Add(player_ball_left_figure);
            ballImages.Add(player_ball_right_figure);
            ballImages.Add(player_ball_middle_figure);

            InitBall();
        }

        protected void OnGoal(Notification notific)
        {
            GameObject sender = notific.sender;
            // The time check covers every sender, so WithGoal and lastGoalTime run for any ball.
            // The player-only branch is chosen by comparing GameObject names.
            if (Time.time - lastGoalTime.Value > NoGoalTime )
            {
                if (sender.gameObject.name == playerBallRigidBody.gameObject.name)
                {
                    playerGoalSetting.OnGoal(sender.GetComponent<Ball>());

                    UpdateForce(currentSide);

                    ShowGoalUI();

                    UpdateRecord();

                    // outView is the hoop just scored on, and inView is the one that replaces it.
                    RingboardView outView = currentSide == RingBoardSide.Left ? leftRingboardView : rightRingboardView;
                    RingboardView inView = currentSide == RingBoardSide.Left ? rightRingboardView : leftRingboardView;
                    outView.OnGoal(playerBallScript, playerGoalSetting);
                    StartCoroutine(SwitchRingboard(outView, inView));

                    if (playerGoalSetting.isGoalBeyondNormal())
                    {
                        outView.ShowGoalAnimation();
                    }

                    if (playerGoalSetting.isOnFire)
                    {
                        dropSystem.gameObject.SetActive(true);
                        dropSystem.Play();
                        if (Singleton<CommonDataManager>.Instance.GameVibrate)
                        {
                            Handheld.Vibrate();
                        }
                    }

                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.GAME_LINE_SHOW);
                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AICONTROLLER_RESET, AIConst.MSG_GOAL);
                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationTypes.AI_RESET, AIConst.MSG_GOAL);
                }
                WithGoal(notific);
                lastGoalTime.Value = Time.time;
            }
        }

        public void ThrowBall()
        {
            // Clearing velocity first makes every throw identical whatever the ball was doing.
            // ForceMode2D.Impulse gives the whole throw at once, not spread over a physics step.
            playerBallRigidBody.velocity = Vector2.zero;
            playerBallRigidBody.AddForce(ForceVector, ForceMode2D.Impulse);
            // A small random spin of 0 to 0.5, with its sign chosen by side.
            playerBallRigidBody.AddTorque(currentSide == RingBoardSide.Left ? Random.Range(0, 0.5f) : -Random.Range(0, 0.5f), ForceMode2D.Impulse);
            Singleton<SoundController>.Instance.PlayWoofBall(true);
        }

        void UpdateRecord()
        {
            // Keeps the highest CleanCount seen as MaxCombo.
            if (playerGoalSetting.CleanCount > Singleton<CommonDataManager>.Instance.MaxCombo)
            {
                Singleton<CommonDataManager>.Instance.MaxCombo = playerGoalSetting.CleanCount;
            }
        }

        /// <summary>
        /// MirrowUI places and resets the texts first. Each text then rises 90 units over 0.6 s and
        /// fades over 0.6 s after a 1 s delay. The tweens carry the ids that MirrowUI kills.
        /// </summary>
        void ShowGoalUI()
        {
            if (!ShouldShowGoalUI)
                return;
            MirrowUI();
            Color color = ColorUtils.GetColorFromString("#00B5E5FF");

            if (BallPluseTxt && ScorePluseTxt)
            {

                BallPluseTxt.color = color;
                ScorePluseTxt.color = color;

                BallPluseTxt.text = playerGoalSetting.GoalPoupText();
                ScorePluseTxt.text = "+" + playerGoalSetting.SingleShotScore.ToString();

                ScorePluseTxt.gameObject.SetActive(true);
                BallPluseTxt.gameObject.SetActive(true);

                ScorePluseTxt.transform.DOLocalMoveY(90, .6f).SetRelative(true).SetId("score");
                ScorePluseTxt.DOFade(0, .6f).SetDelay(1).SetId("score");

                BallPluseTxt.transform.DOLocalMoveY(90, .6f).SetRelative(true).SetId("ball");
                BallPluseTxt.DOFade(0, .6f).SetDelay(1).SetId("ball");
            }
        }

        /// <summary>
        /// The views are created only in InitView, hence the null checks.
        /// </summary>
        private void OnDestroy()
        {
            if (leftRingboardView != null)
            {
                leftRingboardView.OnDestroy();
            }
            if (rightRingboardView != null)
            {
                rightRingboardView.OnDestroy();
            }
        }
    }
}
