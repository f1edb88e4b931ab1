/*
 * Drives the in-game HUD for event modes from a plain class. It finds its widgets by key in the
 * dictionary passed to the constructor. The time bar is a fill fraction measured against maxtime:
 * ResetTime sets it full, ReduceTime subtracts seconds as a fraction, and RefillTime animates it
 * back to full on a coroutine hosted by GameController. Background flashes, the delta-score popup
 * and the rank notice are DOTween animations. The flash and popup tweens are built once on first
 * use, kept with auto-kill off and restarted on each call. Score refreshes set the mode label and
 * combo line, and the combo line reads playerGoalSetting.
 */
using BSKCore;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#region adddependence
using BSKConfigModel;
using RenveVel;
using BSKUtil;
using BSKGADT;
#endregion

/// <summary>
/// It is only a UIHelper for avoiding the popping up of a script
/// </summary>
public class EventUIHelper
{
    /// <summary>
    /// Duration of every background fade back to the normal colour.
    /// </summary>
    private const float ANIM_FLASH_TIME = 1.6f;
    private const float UNLOCK_ANIM_TIME = 1.5f;

    private Image _StaticBackground;

    private GameObject _SelfScoreTxt;
    private Text _DeltaTxt;
    private Text _SelfComboTxt;
    private Text _CountDownTxt;
    private GameObject _CountDown;
    private GameObject _TimeSlider;
    private GameObject _RankNotifyRoot;
    private Image _RankNotifyImage;
    private Text _RankNotifyText;

    private Dictionary<string, GameObject> allObjects;
    /// <summary>
    /// Seconds the full bar stands for. It starts at 1 so ReduceTime divides by a nonzero value
    /// even before ResetTime or RefillTime has run.
    /// </summary>
    private float maxtime = 1f;
    
    private Image _ImgFill;

    private GameObject _PreImageHolder;
    private Text _Description;
    /// <summary>
    /// True while a time-slider shake is running, which blocks a new one from starting.
    /// </summary>
    private bool isScale;
    private Sprite progressRed;
    private Sprite progressNormal;

    private const string DELTA_SCORE_TXT = "+ {0}";

    /// <summary>
    /// Flash colour used when a score break is shown.
    /// </summary>
    private Color _ScoreBreakColor = ColorUtils.GetColorFromString("#AA67FF");
    private Color _ScoreNormalColor = ColorUtils.GetColorFromString("#00C1EA");

    private Tweener normalcolorTween;
    private Tweener specialcolorTween;
    private Tweener breakcolorTween;

    private Sequence scoreTweenSequence;
    private Sequence unlockTweenSequence;

    /// <summary>
    /// RefreshCombo reads CleanCount from this, so it must be assigned before any score or combo
    /// refresh except the star refresh.
    /// </summary>
    [HideInInspector]
    public GoalSetting playerGoalSetting;

    /// <summary>
    /// Every key read in InitView must be present, or the dictionary indexer throws while the
    /// helper is being constructed.
    /// </summary>
    public EventUIHelper(Dictionary<string,GameObject> allObjects)
    {
        this.allObjects = allObjects;
        InitView();
    }

    private void InitView()
    {
        _StaticBackground = allObjects["StaticBg"].GetComponent<Image>();
        _SelfScoreTxt = allObjects["SelfScore"];
        _DeltaTxt = allObjects["TextDeltaScore"].GetComponent<Text>();
        _SelfComboTxt = allObjects["SelfCombo"].GetComponent<Text>();
        _CountDownTxt = allObjects["TextTime"].GetComponent<Text>();
        _CountDown = allObjects["TimeCountDownBg"];
        _TimeSlider = allObjects["TimeSlider"];
        _ImgFill = allObjects["ImgFill"].GetComponent<Image>();
        _PreImageHolder = allObjects["ImageHolder"];
        _RankNotifyRoot = allObjects["RankNotify"];
        _RankNotifyImage = allObjects["RankIcon"].GetComponent<Image>();
        _RankNotifyText = allObjects["RankText"].GetComponent<Text>();
        _Description = allObjects["Description"].GetComponent<Text>();
    }

    public void ResetTime(float time)
    {
        maxtime = time;
        _ImgFill.fillAmount = 1;
    }

    public void RefillTime(float time,EventHandler<EventArgs> onTimeFilled)
    {
        maxtime = time;
        // The coroutine runs on GameController because this class has no MonoBehaviour to host it.
        MonoSingleton<GameController>.Instance.StartCoroutine(FillTimeSilder(onTimeFilled));
    }

    private IEnumerator FillTimeSilder(EventHandler<EventArgs> onTimeFilled)
    {
        float beginTime = Time.unscaledTime;
        // Each frame moves the fill by the lerp step at rate 3 per unscaled second, but by at
        // least 0.007. From 0.5 at 60 fps the step is about 0.025. Near full, the 0.007 floor
        // takes over, so the loop ends within about 143 frames even from 0. Using unscaled time
        // keeps it running while timeScale is 0.
        while(_ImgFill.fillAmount<1f 
            && 1-_ImgFill.fillAmount>0.01) {
            var deltaFill = Mathf.Lerp(_ImgFill.fillAmount, 1f, Time.unscaledDeltaTime * 3) - _ImgFill.fillAmount;
            _ImgFill.fillAmount += Mathf.Max(0.007f,deltaFill);
            Logger.I("Delta Time: " + _ImgFill.fillAmount);
            yield return null;
        }
        // The loop stops within 0.01 of full or past it, so the fill is snapped to exactly 1
        // before the callback.
        _ImgFill.fillAmount = 1f;
        float endTime = Time.unscaledTime;
        Logger.I("Total Time: " + (endTime-beginTime));
        if(onTimeFilled != null) {
            // The callback fires only once the bar is full, with this helper as the sender.
            onTimeFilled(this, EventArgs.Empty);
        }

    }

    public void ReduceTime(float reduceTime)
    {
        // Converts seconds into a share of the bar. For example, 5 seconds from a maxtime of 60
        // lowers the fill by about 0.083.
        float percent = reduceTime/ maxtime;
        _ImgFill.fillAmount -= percent;
    }

    public void SetImgFillToNormal()
    {
        // The sprite is loaded from Resources on first use and cached. Setting overrideSprite
        // swaps what is drawn without changing the Image's own sprite.
        if(progressNormal == null)
        {
            progressNormal = (Resources.Load("Configs/Sprites/NormalProgress") as SpriteModel).Value;
        }
        _ImgFill.overrideSprite = progressNormal;
    }

    public void SetImgFillToRed()
    {
        if(progressRed == null)
        {
            progressRed = (Resources.Load("Configs/Sprites/AlertProgress") as SpriteModel).Value;
        }
        _ImgFill.overrideSprite = progressRed;
    }

    public void DOTimeSliderShake()
    {
        // The grow to 1.2 and the shrink back to 1 take 0.3 s each. isScale clears only after the
        // shrink, so calls made during those 0.6 s are ignored.
        if(!isScale) {
            _TimeSlider.transform.DOScale(1.2f, 0.3f).OnComplete(ScaleBiggerEnd);
            isScale = true;
        }
    }

    private void ScaleBiggerEnd()
    {
        _TimeSlider.transform.DOScale(1, 0.3f).OnComplete(ScaleNormalEnd);
    }

    private void ScaleNormalEnd()
    {
        isScale = false;
    }

    public void ShowTimeText(int timeInSecond)
    {
        if (!_CountDown.activeInHierarchy)
        {
            _CountDown.SetActive(true);
        }
        // Minutes and seconds, each padded to two digits. For example, 125 becomes 02:05.
        _CountDownTxt.text = string.Format("{0:00}:{1:00}", timeInSecond / 60, timeInSecond % 60);
    }

    public void ShowPluse()
    {
    }

    public void DOSpeacialBGColorTransition()
    {
        if(specialcolorTween == null)
        {
            // The tween is built on the first call, paused with auto-kill off so it can be
            // replayed, and it fades toward the normal background colour read at creation.
            specialcolorTween = _StaticBackground.DOColor(MonoSingleton<GameController>.Instance.EnvironmentConfig.BgNormalColor, ANIM_FLASH_TIME).SetEase(Ease.InOutSine);
            specialcolorTween.SetAutoKill(false);
            specialcolorTween.Pause();
        }

        // The background jumps to the ball's tone colour, then the shared tween is replayed from
        // the start.
        _StaticBackground.color = Singleton<BallParticlenManager>.Instance.ToneColor;
        specialcolorTween.Restart(true, -1);
    }

    public void DONormalBGColorTransition()
    {
        if(normalcolorTween==null)
        {
            normalcolorTween = _StaticBackground.DOColor(MonoSingleton<GameController>.Instance.EnvironmentConfig.BgNormalColor, ANIM_FLASH_TIME).SetEase(Ease.InOutSine);
            normalcolorTween.SetAutoKill(false);
            normalcolorTween.Pause();
        }
        _StaticBackground.color = Color.white;
        normalcolorTween.Restart(true, -1);
    }

    public void DoScoreBreakBgColorTransition()
    {
        if(breakcolorTween==null)
        {
            breakcolorTween = _StaticBackground.DOColor(MonoSingleton<GameController>.Instance.EnvironmentConfig.BgNormalColor, ANIM_FLASH_TIME).SetEase(Ease.InOutSine);
            breakcolorTween.SetAutoKill(false);
            breakcolorTween.Pause();
        }
        // Flashes the purple break colour, then fades back like the other two transitions.
        _StaticBackground.color = _ScoreBreakColor;
        breakcolorTween.Restart(true,-1);
    }

    public void AddScore(int deltaScore)
    {
        var transform = _DeltaTxt.rectTransform;
        var position = transform.position;

        var color = _DeltaTxt.color;
        _DeltaTxt.color = color;

        _DeltaTxt.text = string.Format(DELTA_SCORE_TXT, deltaScore);

        // Built once: a move to local y 60 over 0.8 s, then a fade to transparent over 0.5 s,
        // played in sequence.
        if (scoreTweenSequence == null) {
            scoreTweenSequence = DOTween.Sequence();
            Tween moveTween = _DeltaTxt.transform.DOLocalMoveY(60f, 0.8f);
            Tween fadeTween = _DeltaTxt.DOFade(0, 0.5f);
            scoreTweenSequence.Append(moveTween).Append(fadeTween).OnComplete(OnDeltaTxtComplete).SetAutoKill(false).Pause();
        }

        _DeltaTxt.gameObject.SetActive(true);
        // Restarting mid-play rewinds the sequence, so a rapid second score cuts the first popup
        // short.
        scoreTweenSequence.Restart(true, -1);
    }

    private void OnDeltaTxtComplete()
    {
        // Returns the text to its resting spot and restores full opacity, because the
        // three-argument Color sets alpha to 1. This makes the next popup start visible.
        _DeltaTxt.transform.localPosition= new Vector3(-5, 0, 0);
        var color = _DeltaTxt.GetComponent<Text>().color;
        _DeltaTxt.GetComponent<Text>().color = new Color(color.r, color.g, color.b);
        _DeltaTxt.gameObject.SetActive(false);
    }

    public void RefreshStarScore(int score)
    {
        // Star mode shows the image holder and hides the combo line, and it does not read
        // playerGoalSetting.
        _Description.text = "star";
        _PreImageHolder.SetActive(true);
        _SelfComboTxt.gameObject.SetActive(false);
        // The rich-text colour is the same hex as _ScoreNormalColor.
        _SelfScoreTxt.GetComponent<Text>().text = string.Format("<color=#00C1EA>{0}</color>", score);
        _SelfScoreTxt.GetComponent<DOTweenAnimation>().DORestart();
    }

    public void RefreshClassicScore(int score)
    {
        _Description.text = "classic";
        _PreImageHolder.SetActive(false);
        RefreshCombo();
        _SelfScoreTxt.GetComponent<Text>().text = string.Format("<color=#00C1EA>{0}</color>", score);
        _SelfScoreTxt.GetComponent<DOTweenAnimation>().DORestart();
    }

    public void RefreshCraryHoopsScore(int score)
    {
        _Description.text = "Crazy Hoops";
        _PreImageHolder.SetActive(false);
        RefreshCombo();
        _SelfScoreTxt.GetComponent<Text>().text = string.Format("<color=#00C1EA>{0}</color>", score);
        _SelfScoreTxt.GetComponent<DOTweenAnimation>().DORestart();
    }

    public void RefreshComboScore(int score)
    {
        // Description stays visible here because Init hides it for every mode except Combo.
        _Description.gameObject.SetActive(true);
        _PreImageHolder.SetActive(false);
        _SelfScoreTxt.GetComponent<Text>().text = string.Format("<color=#00C1EA>{0}</color>", score);
        _SelfScoreTxt.GetComponent<DOTweenAnimation>().DORestart();

        RefreshCombo();
    }

    public void RefreshCombo()
    {
        // The combo line appears only for a CleanCount above zero. For example, 3 shows COMBO  x3.
        bool couldShowCombo = (playerGoalSetting.CleanCount > 0);
        if (couldShowCombo) {
            _SelfComboTxt.gameObject.SetActive(true);
            _SelfComboTxt.text = string.Format("<color=#00C1EA>{0}</color><color=#00C1EA>{1}</color>", "COMBO  x", playerGoalSetting.CleanCount.ToString());
            _SelfComboTxt.GetComponent<DOTweenAnimation>().DORestart();
        } else {
            _SelfComboTxt.gameObject.SetActive(false);
        }
    }

    public void NotifyRankChange()
    {
        _RankNotifyRoot.SetActive(true);
        // Six yoyo loops of 0.5 s fade in and out three times, about 3 s in all. Both tweens hide
        // the root when they finish.
        _RankNotifyText.DOFade(1f, 0.5f).SetLoops(6, LoopType.Yoyo).OnComplete(() => _RankNotifyRoot.SetActive(false));
        _RankNotifyImage.DOFade(1f, 0.5f).SetLoops(6, LoopType.Yoyo).OnComplete(() => _RankNotifyRoot.SetActive(false));
    }

    public void Init(int type)
    {
        // type is the event's int mode. Combo shows the combo line and the MAX COMBO label, and
        // any other mode hides the Description text.
        if (type == (int)ModeType.StarEater)
        {
            _PreImageHolder.SetActive(true);
        }
        if (type == (int)ModeType.Combo)
        {
            _SelfComboTxt.gameObject.SetActive(true);
            _Description.text = "MAX COMBO";
        } else
        {
            _Description.gameObject.SetActive(false);
        }
    }
}
