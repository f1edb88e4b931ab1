/*
 * Record types for finished games. A base class holds mode, score and time, and each mode has a
 * subclass whose constructor fixes GameMode and adds results derived from the stored values.
 */
using System;
using UnityEngine;

namespace RenveVel
{
    public class GameRecord
    {
        /// <summary>
        /// 游戏模式
        /// </summary>
        public BSKGameModel GameMode { get; set; }
        /// <summary>
        /// 游戏分数
        /// </summary>
        public int PlayScore { get; set; }
        /// <summary>
        /// 游戏时间
        /// </summary>
        public DateTime PlayTime { get; set; }
    }

    public class AdventureGameRecord : GameRecord
    {
        public AdventureGameRecord()
        {
            this.GameMode = BSKGameModel.Adventure;
        }
        public int LevelIndex { get; set; }
        public double AdventurePoint { get; set; }

        public double TargetePoint { get; set; }

        public int Type = 0; //0-原版 1- 和大家一样 2 - 精准控制

        /// <summary>
        /// Type 2 wins only on an exact hit of the target with positive points, while other types
        /// win at or above the target. For example, 6 points against a target of 5 wins for Type 0
        /// but not for Type 2.
        /// </summary>
        public bool isWin
        {
            get
            {
                if (this.Type == 2)
                {
                    return (this.AdventurePoint > 0) && (this.AdventurePoint - this.TargetePoint == 0);
                }
                else
                {
                    return (this.AdventurePoint > 0) && (this.AdventurePoint - this.TargetePoint >= 0);
                }
                
            }
        }

        /// <summary>
        /// Overshooting the target under Type 2 is a quick loss, as with 6 points against a target
        /// of 5. Other types never report one.
        /// </summary>
        public bool QuickLose
        {
            get 
            {
                if (this.Type == 2)
                {
                    return (this.AdventurePoint > 0) && (this.AdventurePoint - this.TargetePoint > 0);
                }
                return false;
            }
        }
    }

    public class ChanllengeGameRecord : GameRecord
    {
        public ChanllengeGameRecord()
        {
            this.GameMode = BSKGameModel.Challenge;
        }
        public int LevelIndex { get; set; }
        public int AIScore { get; set; }

        /// <summary>
        /// Positive when the player leads and negative when the AI leads, so 7 - 9 = -2.
        /// GameRecordManager ranks challenge records by this value.
        /// </summary>
        public int GapPoint
        {
            get
            {
                return this.PlayScore - this.AIScore;
            }
        }
    }

    public class ClassicGameRecord : GameRecord
    {
        public ClassicGameRecord()
        {
            this.GameMode = BSKGameModel.Classic;
        }
    }

    public class PvPGameRecord : GameRecord
    {
        public PvPGameRecord()
        {
            this.GameMode = BSKGameModel.PvP;
        }
        public int AILevel { get; set; }
        public int AIScore { get; set; }
        /// <summary>
        /// Derived from the two scores only: equal scores draw, a higher AI score loses, and
        /// anything else wins.
        /// </summary>
        public GameResult Result
        {
            get
            {
                if (this.AIScore == this.PlayScore)
                {
                    return GameResult.Draw;
                }
                else if (this.AIScore > this.PlayScore)
                {
                    return GameResult.Lost;
                }
                else
                {
                    return GameResult.Win;
                }
            }
        }
    }
    public class EventGameRecord : GameRecord
    {
        public EventGameRecord()
        {
            this.GameMode = BSKGameModel.Event;
            this.GoalTimeSequence = new GoalTimeModel();
        }

        /// <summary>
        /// This field is public and can be set to null, which Reset handles by creating a new
        /// GoalTimeModel.
        /// </summary>
        public GoalTimeModel GoalTimeSequence;

        public void Reset()
        {
            this.PlayScore = 0;
            // Stamps local time, not UTC.
            this.PlayTime = DateTime.Now;
            if (this.GoalTimeSequence != null)
            {
                this.GoalTimeSequence.Reset();
            }
            else
            {
                this.GoalTimeSequence = new GoalTimeModel();
            }
        }
    }
}
