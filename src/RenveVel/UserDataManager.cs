/*
 * Central user-state service. Init resets the game mode to Classic and initializes the ball skin,
 * team, ball particle and AI particle managers. Other methods update counters and purchase flags
 * on CommonDataManager.
 */
using BSKUtil;
using UnityEngine;

namespace RenveVel
{
    public class UserDataManager : Singleton<UserDataManager>
    {

        private BSKGameModel currentPattern;
        public BSKGameModel CurrentPattern
        {
            get
            {
                // An enum value of 0 is treated as unset and replaced by Classic, so this getter
                // never returns 0.
                if (currentPattern == 0)
                {
                    currentPattern = BSKGameModel.Classic;
                }
                return currentPattern;
            }
            set
            {
                this.currentPattern = value;
            }
        }

        public void Init()
        {
            currentPattern = BSKGameModel.Classic;
            Singleton<BallSkinManager>.Instance.Init();
            TeamManager.Instance.Init();
            Singleton<BallParticlenManager>.Instance.Init();
            Singleton<AIParticleManager>.Instance.Init();
        }

        private void ClearDataForTest()
        {
        }

        public void AddGoalsNum()
        {
            // Goal and session counters live on CommonDataManager, and this class only increments
            // them.
            Singleton<CommonDataManager>.Instance.GoalsNum++;
        }
        public RemoteConfig UserConfig
        {
            get;
            set;
        }

        /// <summary>
        /// 内购全皮肤
        /// </summary>
        public void IAPBuyAllSkin()
        {
            // Buying all skins also grants the no-ads flag, then calls UnlockAllSkin on
            // BallSkinManager.
            Singleton<CommonDataManager>.Instance.IsNoAdBought = true;
            Singleton<CommonDataManager>.Instance.IsAllSkinBought = true;
            Singleton<BallSkinManager>.Instance.UnlockAllSkin();
        }
        /// <summary>
        /// 内购无广告
        /// </summary>
        public void IAPBuyNoAds()
        {
            Singleton<CommonDataManager>.Instance.IsNoAdBought = true;
        }

        public void AddPlaySessions()
        {
            Singleton<CommonDataManager>.Instance.PlaySessions += 1;
        }

    }
}
