/*
 * Plays a matchmaking screen before a PvP match. It shows the player's skin, reveals a randomly
 * named opponent after a delay, animates both sides out, and then replaces itself with the PvP
 * window. Each step is chained to the next by Invoke with a fixed delay.
 */
using BSKCore;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class PvPLoadingView : MonoBehaviour {

    private const float AVATOR_SCALE = 1.3f;
    private const float MARK_SCALE = 1.5f;
    private const float ANIM_DURATION = 0.3f;

    [Header("玩家UI")]
    public GameObject PlayerPart;
    public Image PlayerAvator;
    public Text PlayerName;

    [Header("AI UI")]
    public GameObject AIPart;
    public Image OpponentAvator;
    public Text OpponentName;

    [Header("动画相关")]
    public Image SearchImg;
    public Text SearchTxt;
    public Text centerTxt;
    [Header("VS")]
    public GameObject vs;

    private Coroutine coroutine = null;

    // Use this for initialization
    void Awake () {
    }

    void Start() {
        PlayerAvator.sprite = Singleton<BallSkinManager>.Instance.CurrentBallSkin;
        PlayerName.text = "YOU";
        // The AI skin must be initialised here, before ShowSearchResult reads AIBallSkin.
        Singleton<BallSkinManager>.Instance.InitAISkin();
        // With int arguments Random.Range excludes the upper bound, so this delay is 2 seconds.
        Invoke("ShowSearchResult", Random.Range(2, 3));
    }

    void OnDestroy() {
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
    }

    public void ShowSearchResult() {
        SearchImg.gameObject.SetActive(false);
        SearchTxt.gameObject.SetActive(false);

        OpponentName.text = "User_" + RandomUtil.RandomStringInSize(6);
        OpponentAvator.sprite = Singleton<BallSkinManager>.Instance.AIBallSkin;
        OpponentName.gameObject.SetActive(true);
        OpponentAvator.gameObject.SetActive(true);
        Invoke("Disappear", 2f);
    }

    void Disappear() {
        AIPart.GetComponent<Animator>().SetTrigger("Disappear");
        PlayerPart.GetComponent<Animator>().SetTrigger("Disappear");
        vs.GetComponent<Animator>().SetTrigger("Disappear");
        Invoke("AvatorShowAnimation",1f);
    }
  
    void AvatorShowAnimation() {
        // Keeping the handle lets OnDestroy stop the coroutine if the view is destroyed first.
        coroutine = StartCoroutine(EnterPvPGame());
    }

    IEnumerator EnterPvPGame() {
        yield return null;
        Singleton<UserDataManager>.Instance.CurrentPattern = BSKGameModel.PvP;
        // Destroy takes effect at the end of the frame, so the next line still runs and opens
        // PvPView.
        Destroy(gameObject);
        BSKUtil.WindowUtil.ShowNormalWindow("PvPView", -1);
    }
}
