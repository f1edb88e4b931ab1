/*
 * Plays the game's sound events through three audio sources: a shared one for goal, result and UI
 * sounds, and one each for the player's and the AI's ball sounds. SetupAudioResource must run
 * before any other method, because it stores the sources and fills each event field by matching
 * EventName. Impact sounds pass values derived from ball speed, while the rest pass fixed values.
 * Stop and Pause act on all three sources, and the Envrionment variants act only on the shared
 * one.
 */
using System;
using BSKCore;
using UnityEngine;
using Object = UnityEngine.Object;

public class SoundController : Singleton<SoundController> {

    private AudioSource thisAudio;
    private AudioSource playAudio;
    private AudioSource aiAudio;
    bool playedNR;

    AudioEvent BallInWind;
    AudioEvent BallImpactFloor;
    AudioEvent BallImpactNet;
    AudioEvent BallImpactRing;
    AudioEvent BallImpactSheet;
    AudioEvent BallImpactPole;
    AudioEvent BallWoof;
    AudioEvent Goal;
    AudioEvent ClearGoal;
    AudioEvent SpecialGoal;
    AudioEvent OpenBonus;
    AudioEvent NewRecord;
    AudioEvent GameOver;
    AudioEvent Star;
    AudioEvent PvpCountDown;
    AudioEvent ButtonPress;
    AudioEvent CountDownOver;
    AudioEvent CountDown;
    AudioEvent Lose;
    AudioEvent Win;
    AudioEvent Guide;
    AudioEvent BigwinCard;
    AudioEvent BigwinCoin;
    AudioEvent BigwinOpen;
    AudioEvent Refill;

    public SoundController()
    {
    }

    public void SetupAudioResource(AudioSource audioSource, AudioSource playAudio, AudioSource aiAudio)
    {
        thisAudio = audioSource;
        this.playAudio = playAudio;
        this.aiAudio = aiAudio;
        // An event whose name matches no case is ignored, and if a name appears twice the last one
        // loaded wins. A name that is never found leaves its field null, so calling Play on that
        // field throws NullReferenceException.
        AudioEvent[] allaudioevent = Resources.LoadAll<AudioEvent>("Sound");
        foreach (AudioEvent item in allaudioevent)
        {
            switch (item.EventName)
            {
                case "BallInWind":
                    BallInWind = item;
                    break;
                case "ImpactFloor":
                    BallImpactFloor = item;
                    break;
                case "ImpactNet":
                    BallImpactNet = item;
                    break;
                case "ImpactRing":
                    BallImpactRing = item;
                    break;
                case "ImpactSheet":
                    BallImpactSheet = item;
                    break;
                case "ImpactPole":
                    BallImpactPole = item;
                    break;
                case "Woof":
                    BallWoof = item;
                    break;
                case "Goal":
                    Goal = item;
                    break;
                case "ClearGoal":
                    ClearGoal = item;
                    break;
                case "SpecialGoal":
                    SpecialGoal = item;
                    break;
                case "OpenBonus":
                    OpenBonus = item;
                    break;
                case "NewRecord":
                    NewRecord = item;
                    break;
                case "GameOver":
                    GameOver = item;
                    break;
                case "CountDown":
                    CountDown = item;
                    break;
                case "CountDownEnd":
                    CountDownOver = item;
                    break;
                case "Star":
                    Star = item;
                    break;
                case "PvPCountDown":
                    PvpCountDown = item;
                    break;
                case "ButtomPress":
                    ButtonPress = item;
                    break;
                case "Lose":
                    Lose = item;
                    break;
                case "Win":
                    Win = item;
                    break;
                case "Guide":
                    Guide = item;
                    break;
                case "BigwinCard":
                    BigwinCard = item;
                    break;
                case "BigwinCoin":
                    BigwinCoin = item;
                    break;
                case "BigwinOpen":
                    BigwinOpen = item;
                    break;
                case "Refill":
                    Refill = item;
                    break;
                default:
                    break;
            }
        }
        // Unloads assets that nothing references. The matched events stay loaded because the
        // fields hold them.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Each source is reset only if it is currently playing, by stopping it, clearing the clip and
    /// turning looping off. A paused source therefore keeps its clip and loop setting.
    /// </summary>
    public void Stop()
    {
        if (thisAudio.isPlaying)
        {
            thisAudio.Stop();
            thisAudio.clip = null;
            thisAudio.loop = false;
        }
        if (playAudio.isPlaying)
        {
            playAudio.Stop();
            playAudio.clip = null;
            playAudio.loop = false;
        }
        if (aiAudio.isPlaying)
        {
            aiAudio.Stop();
            aiAudio.clip = null;
            aiAudio.loop = false;
        }
    }

    public void StopEnvrionmentAudio()
    {
        if (thisAudio.isPlaying)
        {
            thisAudio.Stop();
            thisAudio.clip = null;
            thisAudio.loop = false;
        }
    }

    public void PauseEnvrionmentAudio()
    {
        if (thisAudio.isPlaying)
        {
            thisAudio.Pause();
        }
    }

    /// <summary>
    /// Plays whatever clip is still assigned to the shared source. After a Stop the clip is null,
    /// so nothing plays.
    /// </summary>
    public void ResumeEnvrionmentAudio()
    {
        if (thisAudio.clip != null)
        {
            thisAudio.Play();
        }
    }

    public void Pause()
    {
        if (thisAudio.isPlaying)
        {
            thisAudio.Pause();
        }
        if (playAudio.isPlaying)
        {
            playAudio.Pause();
        }
        if (aiAudio.isPlaying)
        {
            aiAudio.Pause();
        }
    }

    /// <summary>
    /// Player sounds go to playAudio and AI sounds go to aiAudio, so the two sides' ball sounds can
    /// overlap each other and the shared source.
    /// </summary>
    public void playBallInWind(bool isPlayer = true)
    {
        BallInWind.Play(isPlayer?playAudio:aiAudio, 1f, 1f);
    }

    /// <summary>
    /// The two values passed are ballSpeed / 8 and 1.15 - ballSpeed / 50. For example, speed 4
    /// gives 0.5 and 1.07, and speed 8 gives 1.0 and 0.99, so the first value grows and the second
    /// shrinks as speed rises.
    /// </summary>
    public void PlayImpactRing(float ballSpeed, bool isPlayer = true)
    {
        BallImpactRing.Play(isPlayer ? playAudio : aiAudio, ballSpeed / 8f, 1.15f - ballSpeed / 50f);
    }

    /// <summary>
    /// Uses the same speed scaling as PlayImpactRing, routed by side.
    /// </summary>
    public void PlayImpactFloor(float ballSpeed, bool isPlayer = true)
    {
        BallImpactFloor.Play(isPlayer ? playAudio : aiAudio, ballSpeed / 8f, 1.15f - ballSpeed / 50f);
    }

    public void PlayImpactSheet(float ballSpeed, bool isPlayer = true)
    {
        BallImpactSheet.Play(isPlayer ? playAudio : aiAudio, ballSpeed / 8f, 1.15f - ballSpeed / 50f);
    }

    public void PlayImpactNet(float ballSpeed, bool isPlayer = true)
    {
        BallImpactNet.Play(isPlayer ? playAudio : aiAudio, ballSpeed / 8f, 1.15f - ballSpeed / 50f);
    }

    public void PlayImpactPole(float ballSpeed, bool isPlayer = true)
    {
        BallImpactPole.Play(isPlayer ? playAudio : aiAudio, ballSpeed / 8f, 1.15f - ballSpeed / 50f);
    }

    public void PlayWoofBall(bool isPlayer = true)
    {
        BallWoof.Play(isPlayer ? playAudio : aiAudio, 1f, 1f);
    }
    /// <summary>
    /// Goal sounds use the shared source, not the per-side sources.
    /// </summary>
    public void playGoal()
    {
        Goal.Play(thisAudio, 1f, 1f);
    }
    public void playClearGoal()
    {
        ClearGoal.Play(thisAudio, 1f, 1f);
    }

    public void playClearSpecialGoal()
    {
    }
    public void playNewRecord()
    {
        NewRecord.Play(thisAudio, 1f, 1f);
    }
    public void playGameOver()
    {
        GameOver.Play(thisAudio, 1f, 1f);
    }

    public void playRefill()
    {
        Refill.Play(thisAudio, 1f, 1f);
    }

    public void PlayStar()
    {
        Star.Play(thisAudio, 1f, 1f);
    }

    public void PlayGuide()
    {
    }

    public void PlayButtonPress()
    {
        ButtonPress.Play(thisAudio, .5f, 1f);
    }

    /// <summary>
    /// Plays only when the shared source is idle, so repeated calls don't restart a countdown that
    /// is still sounding. Any other sound on that source, such as a goal, also blocks it.
    /// </summary>
    public void PlayTimeOutCountDown()
    {
        if (!thisAudio.isPlaying)
        {
            PvpCountDown.Play(thisAudio, 1, 1);
        }
    }

    public void PlayLastCountDown()
    {

        if (!thisAudio.isPlaying)
        {
            CountDownOver.Play(thisAudio, 1, 1);
        }
    }

    /// <summary>
    /// Unlike the two countdown methods above, this plays even while the shared source is busy.
    /// </summary>
    public void PlayCountDown()
    {
        CountDown.Play(thisAudio, 1, 1);
    }

    /// <summary>
    /// Result and bonus sounds pass 0.5 as the first value, half of what most other shared-source
    /// sounds pass.
    /// </summary>
    public void PlayLose()
    {
        Lose.Play(thisAudio, 0.5f, 1);
    }

    public void PlayWin()
    {
        Win.Play(thisAudio, 0.5f, 1);
    }

    public void PlayBigwinCard()
    {
        BigwinCard.Play(thisAudio, 0.5f, 1);
    }

    public void PlayBigwinCoin()
    {
        BigwinCoin.Play(thisAudio, 0.5f, 1);
    }

    public void PlayBigwinOpen()
    {
        BigwinOpen.Play(thisAudio, 0.5f, 1);
    }
}
