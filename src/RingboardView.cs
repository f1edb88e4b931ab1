/*
 * Drives one hoop board, for either the player or the AI side. The constructor looks up child
 * objects by name and caches the images, net cloth, material and colliders that the other methods
 * work on. Enter sets a height and slides the board in with an overshoot, optionally starting a
 * vertical bounce in crazy mode. Exit slides the board out, and when that tween completes it
 * restores the normal look and collisions, resets positions, hides the board and reports the exit
 * through the callback. OnGoal's pass-through collisions and fire look therefore last until the
 * next Exit finishes. The bounce coroutine runs on the GameController, so Enter, Exit and
 * OnDestroy stop it explicitly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Controller;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using BSKUtil;
using RenveVel;

public class RingboardView
{
    public enum RingBoardState
    {
        Enter,
        Exit
    }

    public delegate void StateCallback(RingBoardSide BroadSide, RingBoardState state);

    /// <summary>
    /// Slide offsets are in local units and times are in seconds. The board starts or leaves 200
    /// units beyond its rest x, and on entry it overshoots 100 units past rest.
    /// </summary>
    private const float Anim_Move_X = 200.0f;
    private const float Anim_OVER_Move_X = 100.0f;
    private const float Anim_IN_Time = 0.5f;
    private const float Anim_Out_Time = 0.1f;
    /// <summary>
    /// Child objects keyed by name. InitViews and BeginExplode index this dictionary directly, so a
    /// missing name throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, GameObject> allObjects;

    /// <summary>
    /// Rest positions are captured once in InitViews. Exit puts the board's x and the ring's local
    /// position back to these after every round.
    /// </summary>
    private Vector3 originPosition;
    private Vector3 ringOriginPos;

    public GameObject ringboard { get; private set; }
    public GameObject ring { get; private set; }
    private GameObject pivot;
    private GameObject net;

    public Cloth NetCloth;

    private Image[] ringImages;
    private Image ringboardImage, upperNetImage;
    private Material netMaterial;
    private Image pivotImage, goalOval;

    private FireworkAnimation fireworkAnimation;

    private Collider2D[] reactCollider2Ds;
    private Collider2D ballCollider2D;

    private bool isActive;
    /// <summary>
    /// firstPlay makes the first non-guide Enter use the fixed guide height instead of a random
    /// one.
    /// </summary>
    private bool firstPlay = true;
    private bool isFirstIn = true;

    public RingBoardSide Side
    {
        get { return side;}
    }
    private RingBoardSide side;

    private StateCallback enterCallback;

    /// <summary>
    /// A null root throws ArgumentNullException. The callback may be null, because it is checked
    /// before each use.
    /// </summary>
    public RingboardView(GameObject rootGameObject, RingBoardSide side, StateCallback callback)
    {
        if (rootGameObject == null)
        {
            throw new ArgumentNullException();
        }

        this.side = side;
        allObjects = GameUIUtils.CollectAllGameObjects(rootGameObject);
        ringboard = rootGameObject;

        this.enterCallback = callback;
        InitViews();
    }

    /// <summary>
    /// The coroutine belongs to the GameController rather than to this board, so it must be stopped
    /// here rather than with this view's objects.
    /// </summary>
    public void OnDestroy()
    {
        if (crazyModeMove != null)
        {
            GameController.Instance.StopCoroutine(crazyModeMove);
        }
    }

    private void InitViews()
    {
        pivot = allObjects["pivot"];
        ring = allObjects["ring"];
        net = allObjects["net"];
        NetCloth = net.GetComponent<Cloth>();
        // The upper and bottom ring images are recolored together by ChangeMaterial and
        // ResumeMaterial, and both are hidden by BeginExplode.
        ringImages = new Image[] { allObjects["UpperRing"].GetComponent<Image>(), allObjects["BottomRing"].GetComponent<Image>() };

        ringboardImage = allObjects["Board"].GetComponent<Image>();
        upperNetImage = allObjects["UpperNet"].GetComponent<Image>();
        // Renderer.material gives this renderer its own material instance, so recoloring the net
        // affects only this board.
        netMaterial = allObjects["net"].GetComponent<Renderer>().material;
        pivotImage = pivot.GetComponent<Image>();
        goalOval = allObjects["GoalOval"].GetComponent<Image>();

        fireworkAnimation = allObjects["GoalFirework"].GetComponent<FireworkAnimation>();

        // These are the colliders that OnGoal makes the scored ball ignore and that Exit restores.
        // The two triggers are fetched by their concrete capsule and polygon types.
        reactCollider2Ds = new Collider2D[] { 
            allObjects["Board"].GetComponent<Collider2D>(), 
            allObjects["collider0"].GetComponent<Collider2D>(), 
            allObjects["collider1"].GetComponent<Collider2D>(), 
            allObjects["triggerRing"].GetComponent<CapsuleCollider2D>(), 
            allObjects["triggerNet"].GetComponent<PolygonCollider2D>()};

        originPosition = ringboard.transform.localPosition;
        ringOriginPos = ring.transform.localPosition;
    }

    /// <summary>
    /// The ball first stops colliding with the board so it can pass through. Then the fire look is
    /// applied if the setting asks for it, and finally the board shakes for 0.4 s by up to 70 units
    /// on x and y.
    /// </summary>
    public void OnGoal(Ball ball, GoalSetting goalSetting)
    {
        IgnoreCollider(ball);

        ChangeMaterial(goalSetting);

        ringboard.transform.DOShakePosition(0.4f, new Vector3(70, 70, 0), 10, 90, false);
    }

    /// <summary>
    /// Only the most recent ball is remembered, and that is the ball ResumeCollider re-enables.
    /// </summary>
    private void IgnoreCollider(Ball ball)
    {
        foreach (var collider2D in reactCollider2Ds)
        {
            Physics2D.IgnoreCollision(collider2D, ball.GetComponent<Collider2D>());
        }

        ballCollider2D = ball.GetComponent<Collider2D>();
    }

    /// <summary>
    /// Returns early when no goal has been scored since construction.
    /// </summary>
    private void ResumeCollider()
    {
        if (ballCollider2D == null)
        {
            return;
        }

        foreach (var collider2D in reactCollider2Ds)
        {
            Physics2D.IgnoreCollision(collider2D, ballCollider2D, false);
        }
    }

    /// <summary>
    /// Rebuilds the cloth's sphere pairs, keeping only the first collider of each non-null pair and
    /// appending the new one. The array is always sized len + 1, so skipped entries leave default
    /// pairs at the end. For example, old pairs [a, null, b] become [a, b, new, default].
    /// </summary>
    public void AddClothCollider(SphereCollider sphereCollider)
    {
        var oldpairs = NetCloth.sphereColliders;
        var len = oldpairs.Length;
        var newpairs = new ClothSphereColliderPair[len + 1];
        var i = 0;
        for (var n = 0; n < len; n++)
        {
            if (oldpairs[n].first != null)
            {
                var first = oldpairs[n].first;
                newpairs[i] = new ClothSphereColliderPair(first);
                i++;
            }
        }
        newpairs[i] = new ClothSphereColliderPair(sphereCollider);
        NetCloth.sphereColliders = newpairs;
    }

    /// <summary>
    /// Shows the goal oval, restarts its tweens tagged "oval", then starts the firework. Nothing
    /// here hides the oval again.
    /// </summary>
    public void ShowGoalAnimation()
    {
        goalOval.gameObject.SetActive(true);
        goalOval.GetComponent<DOTweenAnimation>().DORestartAllById("oval");

        fireworkAnimation.StartAnimation();
    }

    /// <summary>
    /// Only an on-fire goal changes anything. The board sprite and the pole, net and ring colors
    /// switch to their special variants from the environment config, and the special goal sound is
    /// requested.
    /// </summary>
    private void ChangeMaterial(GoalSetting goalSetting)
    {

        if (goalSetting.isOnFire)
        {
            ringboardImage.sprite = GameController.Instance.EnvironmentConfig.boardSpeacialSprite;
            pivotImage.color = GameController.Instance.EnvironmentConfig.PoleSpeacialColor;
            var netColor = GameController.Instance.EnvironmentConfig.netSpeacialColor;
            upperNetImage.color = netColor;
            netMaterial.color = netColor;

            for (var i = 0; i < ringImages.Length; i++)
            {
                ringImages[i].color = GameController.Instance.EnvironmentConfig.ringSpeacialColor;
            }

            Singleton<SoundController>.Instance.playClearSpecialGoal();
        }
    }


    /// <summary>
    /// Unconditional counterpart of ChangeMaterial. Exit calls it so that every entry starts with
    /// the normal look.
    /// </summary>
    private void ResumeMaterial()
    {
        ringboardImage.sprite = GameController.Instance.EnvironmentConfig.boardNormalSprite;
        pivotImage.color = GameController.Instance.EnvironmentConfig.PoleNormalColor;
        var netColor = GameController.Instance.EnvironmentConfig.netNormalColor;
        upperNetImage.color = netColor;
        netMaterial.color = netColor;

        for (var i = 0; i < ringImages.Length; i++)
        {
            ringImages[i].color = GameController.Instance.EnvironmentConfig.ringNormalColor;
        }
    }

    /// <summary>
    /// The guide pattern always uses height 60, and the first non-guide entry also uses 60 and
    /// clears firstPlay. Later entries pick a random height. With animation, the board starts 200
    /// units outside its rest x, on the left for Player and the right for AI. It passes rest by 100
    /// units on the other side within a third of 0.5 s, then returns to rest in the remaining two
    /// thirds.
    /// </summary>
    public void Enter(bool withAnimation = true)
    {
        var originX = originPosition.x;
        var animStartX = side == RingBoardSide.Player ? -Anim_Move_X : Anim_Move_X;
        var animEndX = side == RingBoardSide.Player ? +Anim_OVER_Move_X : -Anim_OVER_Move_X;

        var ringPositionY = 0f;
        if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Guide)
        {
            ringPositionY = GetGuideRingBoardHeight();
        }
        else if (firstPlay)
        {
            ringPositionY = GetGuideRingBoardHeight();
            firstPlay = false;
        }
        else
        {
            ringPositionY = GetRandomRingBoardHeight();
        }

        // Any running bounce is stopped first, so only one coroutine ever moves the board.
        if (crazyModeMove != null)
        {
            GameController.Instance.StopCoroutine(crazyModeMove);
        }

        if (withAnimation)
        {
            ringboard.transform.localPosition = new Vector3(originX + animStartX, ringPositionY);
            Tween t1 = ringboard.transform.DOLocalMoveX(originX + animEndX, Anim_IN_Time / 3, false);
            Tween t2 = ringboard.transform.DOLocalMoveX(originX, Anim_IN_Time / 3 * 2, false);
            // Appending the tweens to a sequence makes them run one after the other, so t2 starts
            // where t1 ends.
            var sequence = DOTween.Sequence();
            sequence.Append(t1);
            sequence.Append(t2);

            // The coroutine captures the board's position when it starts. Starting it only after
            // the slide-in means it keeps the rest x.
            if (isCrazyMode)
            {
                sequence.OnComplete(() => {
                    crazyModeMove = GameController.Instance.StartCoroutine(RingCrazyMove());
                });
            }
        }
        else
        {
            ringboard.transform.localPosition = new Vector3(originX, ringPositionY);
            if (isCrazyMode)
            {
                crazyModeMove = GameController.Instance.StartCoroutine(RingCrazyMove());
            }
        }
        // The board is activated and the Enter callback fires immediately, before any slide-in
        // finishes.
        ringboard.SetActive(true);
        if (enterCallback != null)
        {
            enterCallback(side, RingBoardState.Enter);
        }
    }

    /// <summary>
    /// The cleanup and the Exit callback run only when the 0.1 s slide-out completes, so callers
    /// that need the board gone should wait for the callback.
    /// </summary>
    public void Exit()
    {
        if (crazyModeMove != null)
        {
            GameController.Instance.StopCoroutine(crazyModeMove);
        }

        var animEndX = side == RingBoardSide.Player ? -Anim_Move_X : Anim_Move_X;

        var t1 = ringboard.transform.DOLocalMoveX(originPosition.x + animEndX, Anim_Out_Time);
        t1.OnComplete(() =>
        {
            ResumeMaterial();
            ResumeCollider();

            // Only x is reset here. The y set by Enter or by the bounce stays until the next Enter
            // picks a new height.
            ringboard.transform.localPosition = new Vector3(originPosition.x, ringboard.transform.localPosition.y);
            ring.transform.localPosition = ringOriginPos;
            ringboard.SetActive(false);
            if (enterCallback != null)
            {
                enterCallback(side, RingBoardState.Exit);
            }
        });
    }

    private float GetGuideRingBoardHeight()
    {
        return 60.0f;
    }

    private float GetRandomRingBoardHeight()
    {
        // Range with int arguments returns an int in [-20, 360), so heights run from -20 to 359.
        return UnityEngine.Random.Range(-20, 360);
    }

    /// <summary>
    /// This is a world-space y, unlike the local positions used elsewhere in this class.
    /// </summary>
    public float RingboardPositionY()
    {
        return ringboard.transform.position.y;
    }

    private bool isCrazyMode = false;
    private Coroutine crazyModeMove;
    /// <summary>
    /// Bounces the board between local y -20 and 360 at 400 units per second. On crossing a limit,
    /// it clamps to that limit, restores the starting x and z, and reverses direction. For example,
    /// at y 355 with a 0.02 s frame the board moves to 363, is clamped to 360, and starts moving
    /// down. The loop ends once the board object is gone.
    /// </summary>
    private IEnumerator RingCrazyMove()
    {
        float localYMax = 360f;
        float localYMin = -20f;
        float velocity = 400;
        Vector3 startPosition = ringboard.transform.localPosition;

        while (ringboard != null)
        {
            yield return null;
            float deltaDistance = velocity * Time.deltaTime;
            ringboard.transform.localPosition += new Vector3(0, deltaDistance, 0);
            if (ringboard.transform.localPosition.y > localYMax)
            {
                ringboard.transform.localPosition = new Vector3(startPosition.x, localYMax, startPosition.z);
                velocity = -velocity;
            }
            else if (ringboard.transform.localPosition.y < localYMin)
            {
                ringboard.transform.localPosition = new Vector3(startPosition.x, localYMin, startPosition.z);
                velocity = -velocity;
            }
        }
    }

    /// <summary>
    /// Only sets the flag, so the bounce begins at the next Enter.
    /// </summary>
    public void EnableCrazyMode()
    {
        Debug.Log("ring.transform.localPosition.x" + ring.transform.localPosition.x);

        isCrazyMode = true;
        if (isFirstIn)
        {
            isFirstIn = false;
        }
    }

    /// <summary>
    /// Setting transform.parent keeps each effect's world position, and the scale is then reset to
    /// one. The board and ring images, pole, net, shadow and upper net are hidden before both
    /// particle systems play.
    /// </summary>
    public void BeginExplode(GameObject boardEffect, GameObject ringEffect)
    {
        boardEffect.transform.parent = ringboard.transform;
        boardEffect.transform.localScale = Vector3.one;

        ringEffect.transform.parent = ringboard.transform;
        ringEffect.transform.localScale = Vector3.one;

        ringboardImage.enabled = false;
        for (var i = 0; i < ringImages.Length; i++)
        {
            ringImages[i].enabled = false;
        }

        pivot.SetActive(false);
        net.SetActive(false);
        allObjects["shadow"].SetActive(false);
        allObjects["UpperNet"].SetActive(false);

        boardEffect.GetComponent<ParticleSystem>().Play();
        ringEffect.GetComponent<ParticleSystem>().Play();
    }
}
