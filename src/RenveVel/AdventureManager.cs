/*
 * Builds and caches the adventure-mode levels. Init reads the level settings from CSV and takes
 * each level's highest-scoring saved record, or a blank one. It wraps each setting and record in
 * an AdventureLevel keyed by level ID, and it runs only once. AllAdventureLevel returns the levels
 * in CSV order, and UpdateLevelRecord saves a new result and swaps it into both caches.
 * AllAdventureLevel, TotalPassNumber and UpdateLevelRecord need Init to have run, while
 * CurrentLevel is set by callers and drives NeedShowFailDialog.
 */
using System;
using System.Collections.Generic;
using BSKUtil;
using DG.Tweening;
using UnityEngine;
using LitJson;
using RenveVel;

namespace RenveVel
{
    public class AdventureManager : Singleton<AdventureManager>
    {
        bool initalized = false;

        //冒险模式配置数据
        List<TAdventureSetting> adventureSettings = null;
        //缓存所有冒险模式关卡的游戏记录
        Dictionary<int, AdventureGameRecord> adventureGameRecords = null;

        Dictionary<int, AdventureLevel> adventureLevels = null;


        //当前冒险模式关卡数据
        AdventureLevel currentLevel = null;

        public AdventureManager()
        {

        }
        public void Init()
        {
            if (initalized)
                return;

            adventureSettings = CSVModelManager.Instance.GetAdventureSettings();
            int numberOfLevel = adventureSettings.Count;

            // Keyed by level ID; a repeated ID in the settings overwrites the earlier entry
            // instead of throwing.
            adventureGameRecords = new Dictionary<int, AdventureGameRecord>(numberOfLevel);
            for (int i = 0; i < numberOfLevel; i++)
            {
                var adventureSetting = adventureSettings[i];
                List<AdventureGameRecord> gameRecords = GameRecordManager.Instance.LoadAdventureGameRecord(adventureSetting.ID);
                if (gameRecords != null && gameRecords.Count > 0)
                {
                    //找到分数最高的
                    gameRecords.Sort((a, b) =>
                    {
                        double left = a.AdventurePoint;
                        double right = b.AdventurePoint;
                        if (Mathf.Abs((float)(left - right)) < 0.001)
                        {
                            return 0;
                        }
                        else if (right > left)
                        {
                            return 1;
                        }
                        return -1;
                    });

                    adventureGameRecords[adventureSetting.ID] = gameRecords[0];
                }
                else
                {
                    // A level with no saved record gets a blank one carrying only its ID and type.
                    adventureGameRecords[adventureSetting.ID] = new AdventureGameRecord()
                    {
                        LevelIndex = adventureSetting.ID,
                        Type = adventureSetting.Type
                    };
                }
            }

            adventureLevels = new Dictionary<int, AdventureLevel>(numberOfLevel);

            for (int i = 0; i < numberOfLevel; i++)
            {
                var adventureSetting = adventureSettings[i];
                AdventureLevel level = new AdventureLevel(adventureSetting);
                // Both caches hold the same record object, so each level sees the record chosen
                // above.
                level.GameRecord = adventureGameRecords[adventureSetting.ID];
                adventureLevels[adventureSetting.ID] = level;
            }
            initalized = true;
        }

        public AdventureLevel[] AllAdventureLevel()
        {
            // Throws NullReferenceException if Init has not run, because adventureSettings is
            // still null.
            int numberOfLevel = adventureSettings.Count;

            AdventureLevel[] levels = new AdventureLevel[numberOfLevel];

            for (int i = 0; i < numberOfLevel; i++)
            {
                // The order follows the CSV settings, not the dictionary's order.
                levels[i] = adventureLevels[adventureSettings[i].ID];
            }

            return levels;
        }

        public void UpdateLevelRecord(AdventureGameRecord gameRecord)
        {
            // A null record is ignored; otherwise its LevelIndex must be an ID loaded by Init, or
            // the adventureLevels lookup throws KeyNotFoundException.
            if (gameRecord != null)
            {
                GameRecordManager.Instance.SaveAdventureGameRecord(gameRecord);
                // The level built in Init holds the new record too, so NeedShowFailDialog reads it.
                adventureGameRecords[gameRecord.LevelIndex] = gameRecord;
                adventureLevels[gameRecord.LevelIndex].GameRecord = gameRecord;
            }

        }

        public AdventureLevel CurrentLevel
        {
            get
            {
                return currentLevel;
            }
            set
            {
                currentLevel = value;
            }
        }

        public int TotalPassNumber
        {
            get
            {
                // Counts the levels whose pass flag is held by CommonDataManager; that flag
                // decides, not the cached record.
                int passNum = 0;
                AdventureLevel[] levels = AllAdventureLevel();
                for (int i = 0; i < levels.Length; i++)
                {
                    if (levels[i] != null && CommonDataManager.Instance.GetPassPlayAdventureLevel(levels[i].AdventureSetting.ID))
                    {
                        passNum++;
                    }
                }
                return passNum;
            }
        }

        public bool NeedShowFailDialog
        {
            get
            {
                // With no current level there is no result to report; otherwise a stored record
                // that is not a win asks for the dialog.
                if (currentLevel == null)
                {
                    return false;
                }
                else
                {
                    //两种情况会出现失败：
                    //1 血条模式下血条掉完
                    //2 在规定时间内达不到基准
                    return (currentLevel.GameRecord != null && !currentLevel.GameRecord.isWin);
                }
            }
        }

        public void ShowAdventureDialog(AdventureLevel level)
        {
            // Opens the popup and hands it the level to display.
            var obj = WindowUtil.ShowPopUpWindow("AdventureDialog");
            AdventureDialog script = obj.GetComponent<AdventureDialog>();
            script.ShowDialog(level);

            AdventureGameRecord adventureGameRecord = GameRecordManager.Instance.TopAdventureGameRecord(level.AdventureSetting.ID);
        }
    }
}
namespace RenveVel
{
    public class AdventureLevel
    {

        /// <summary>
        /// The setting is fixed at construction, while GameRecord is replaced each time the manager
        /// stores a new result.
        /// </summary>
        public AdventureLevel(TAdventureSetting setting)
        {
            AdventureSetting = setting;
        }

        public TAdventureSetting AdventureSetting
        {
            private set;
            get;
        }

        public AdventureGameRecord GameRecord
        {
            set;
            get;
        }

        public string LevelName
        {
            get
            {
                // Name is a format string that takes the level ID as {0}; for example, a Name of
                // "Level {0}" with ID 3 gives "Level 3".
                return string.Format(AdventureSetting.Name, AdventureSetting.ID);
            }
        }

        public string LevelDesc
        {
            get
            {
                //graditorMode & timeMode special display
                if (AdventureSetting.Type == (int)AdventureMode.GraditorMode
                    || AdventureSetting.Type == (int)AdventureMode.TimeMode
                    || AdventureSetting.Type == (int)AdventureMode.DoubleMode)
                {
                    // These three modes fill {0} with the target and {1} with the time limit, both
                    // rounded to whole numbers by the "0" format; for example, 12.6 becomes "13".
                    return string.Format(AdventureSetting.Desc, AdventureSetting.TargetValue.ToString("0"), AdventureSetting.TimeLimit.ToString("0"));
                }
                else
                {
                    // Every other mode gets only the target, as {0}.
                    return string.Format(AdventureSetting.Desc, AdventureSetting.TargetValue.ToString("0"));
                }
            }
        }
    }
}
