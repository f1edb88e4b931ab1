/*
 * Tracks win and loss counts per AI level in PlayerPrefs as a JSON array of AILevelRecord objects.
 * The class serves both as the singleton service and as the stored row type. Init must run before
 * UpdateAILevelRecord so that the array exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BSKUtil;

namespace RenveVel
{
    public class AILevelRecord : Singleton<AILevelRecord>
    {
        const string KEY_AI_RECORD = "ai_record";

        private const int AI_WIN = 1;
        private const int AI_FAIL = 0;
        public int aiLevel { get; set; }
        public int winCount { get; set; }
        public int failCount { get; set; }
        public double winRate { get; set; }

        public void Init()
        {

            // Seeds rows for levels 1 to 10 only on first run, so existing stats are kept.
            if (!PlayerPrefs.HasKey(KEY_AI_RECORD))
            {
                List<AILevelRecord> levels = new List<AILevelRecord>();
                for (int i = 0; i < 10; i++)
                {
                    var record = new AILevelRecord();
                    record.aiLevel = i + 1;
                    levels.Add(record);
                }
                String levelsString = LitJson.JsonMapper.ToJson(levels);
                PlayerPrefs.SetString(KEY_AI_RECORD, levelsString);
            }
        }

        public void UpdateAILevelRecord(int aiLevel, int result)
        {
            List<AILevelRecord> levels = new List<AILevelRecord>();

            String levelsString = PlayerPrefs.GetString(KEY_AI_RECORD);

            levels = LitJson.JsonMapper.ToObject<List<AILevelRecord>>(levelsString);

            // Levels are 1-based, so aiLevel must be between 1 and 10 to index the seeded rows.
            int index = aiLevel - 1;
            // Only a result of 1 counts as a win, and any other value counts as a loss.
            if (result == AI_WIN)
            {
                levels[index].winCount++;
            }
            else
            {
                levels[index].failCount++;
            }
            // The denominator is at least 1 after an increment. For example, 3 wins and 1 loss
            // give 0.75.
            levels[index].winRate = (double)levels[index].winCount / (levels[index].winCount + levels[index].failCount);

            levelsString = LitJson.JsonMapper.ToJson(levels);
            PlayerPrefs.SetString(KEY_AI_RECORD, levelsString);
        }
    }
}
