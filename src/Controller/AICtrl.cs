using BSKCore;
using RenveVel;
using UnityEngine;

namespace Controller
{
	/// <summary>
	/// The PvP opponent, on the AI's ball: while the match plays it shoots every SHOOT_INTERVAL
	/// seconds and scores with the probability of its level (CSVTable/AILevel ShootDetectProb).
	/// </summary>
	public class AICtrl : MonoBehaviour
	{
		public AIMode[] aiMode;

		private const float SHOOT_INTERVAL = 2f;
		private Ball aiBall;
		private double scoreProb;
		private float shootTimer;

		// Use this for initialization
		void Start ()
		{
			RemoteConfig config = Singleton<UserDataManager>.Instance.UserConfig;
			// The remote ai_config sets the level; a debug build keeps the one SettingView saved.
			if (!AppConfig.Debug && config != null && config.AISetting != null)
			{
				// Only the first AIMode is used; aiMode needs at least one entry.
				returnAI(0).AIChallengeLevel = config.AISetting.level;
			}
			int level = returnAI(0).AIChallengeLevel;
			// The AILevel table needs a row for this level.
			scoreProb = CSVModelManager.Instance.GetAILevel().Find(model => model.aiLevel == level).aiShootDetectProb;

			aiBall = GetComponent<Ball>();
			aiBall.Init();
			aiBall.SetupAIBallPerfmence();
			aiBall.EnterNormalStatus();
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
		}

		// Update is called once per frame
		void Update ()
		{
			if (!MonoSingleton<GameController>.Instance.IsPlaying)
			{
				return;
			}
			shootTimer += Time.deltaTime;
			// Reset to 0 rather than reduced, so the overshoot is dropped and shots come slightly
			// over 2 s apart.
			if (shootTimer >= SHOOT_INTERVAL)
			{
				shootTimer = 0;
				Singleton<SoundController>.Instance.PlayWoofBall(false);
				// Every shot plays the sound; e.g. a prob of 0.6 scores about 6 shots in 10.
				if (Random.Range(0f, 1f) < scoreProb)
				{
					MonoSingleton<GameController>.Instance.aiGoalSetting.OnGoal(aiBall);
				}
			}
		}

        /// <summary>
        /// 根据角色获得角色的ai数据（可以重载，参数可以为string，int等）
        /// </summary>
        /// <param name="aiNum">Ai number.</param>
	    public AIMode returnAI(int aiNum)
        {
            return aiMode[aiNum];
        }
	}
}
