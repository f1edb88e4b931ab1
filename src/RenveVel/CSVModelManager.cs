/*
 * Builds lists of typed row models from CSV tables loaded by resource path, with one method per
 * table. Each call creates its own CSVLoader, reloads the table and builds a new list in record
 * order. For each record it walks the header names and copies matching columns into model fields,
 * converting the text with Convert. Unmatched headers are ignored, and columns that the table
 * lacks leave their fields at default values. A cell that fails conversion throws out of the
 * method, and no partial list is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenveVel 
{
    //实例类型: singleton
    public class CSVModelManager : Singleton<CSVModelManager>
    {

		//获取冒险模式配置
		public List<TAdventureSetting> GetAdventureSettings()
		{
			// 给数据模型赋值
			List<TAdventureSetting> adventureSettings = new List<TAdventureSetting>();
			// A new loader on each call means repeated calls reload the table from scratch.
			CSVLoader csvLoader = new CSVLoader();
			// 读取
			CSVTable table = csvLoader.LoadCSV("CSVTable/AdventureSetting");
			// Each record becomes one model, so the list length equals the record count.
			foreach (var line in table.Records)
			{
				TAdventureSetting adventureSetting = new TAdventureSetting();
				// Looping over the headers makes column order irrelevant. Only the header text
				// decides which field receives a cell.
				foreach (var headerName in table.Headers)
				{
					// string.Equals is exact and case-sensitive, so a header such as "id" would be
					// skipped and ID left at 0.
					if (string.Equals(headerName, "ID"))
					{
						adventureSetting.ID = Convert.ToInt32(line.GetField(headerName));
					}
					else if (string.Equals(headerName, "TargetValue"))
					{
						adventureSetting.TargetValue = Convert.ToDouble(line.GetField(headerName));
					}
					else if (string.Equals(headerName, "TimeLimit"))
					{
						adventureSetting.TimeLimit = Convert.ToDouble(line.GetField(headerName));
					}
					else if (string.Equals(headerName, "Type"))
					{
						adventureSetting.Type = Convert.ToInt32(line.GetField(headerName));
					}
					else if (string.Equals(headerName, "Name"))
					{
						adventureSetting.Name = Convert.ToString(line.GetField(headerName));
					}
					else if (string.Equals(headerName, "Desc"))
					{
						// Text fields are copied as they are, without trimming.
						adventureSetting.Desc = Convert.ToString(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "ActiveColor"))
                    {
                        adventureSetting.ActiveColor = Convert.ToString(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "IdleColor"))
                    {
                        adventureSetting.IdleColor = Convert.ToString(line.GetField(headerName));
                    }

                }
				// A row is added even if none of its headers matched, which gives a model with all
				// fields at their defaults.
				adventureSettings.Add(adventureSetting);
			}
			return adventureSettings;
		}

        //获取AI_Level表格
        public List<TAILevelModel> GetAILevel()
        {
            // 给数据模型赋值
            List<TAILevelModel> aiLevels = new List<TAILevelModel>();
            CSVLoader csvLoader = new CSVLoader();
            // 读取
            CSVTable table = csvLoader.LoadCSV("CSVTable/AILevel");
            foreach (var line in table.Records)
            {
                TAILevelModel aiLevel = new TAILevelModel();
                foreach (var headerName in table.Headers)
                {
                    // Header names differ from field names here: AILevel fills aiLevel, and each
                    // probability header gains an ai prefix.
                    if (string.Equals(headerName, "AILevel"))
                    {
                        aiLevel.aiLevel = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "ShootDetectProb"))
                    {
                        // The probabilities are parsed as doubles with no range check, so values
                        // outside 0 to 1 pass through unchanged.
                        aiLevel.aiShootDetectProb = Convert.ToDouble(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "BarrierDetectProb"))
                    {
                        aiLevel.aiBarrierDetectProb = Convert.ToDouble(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "SmartProb"))
                    {
                        aiLevel.aiSmartProb = Convert.ToDouble(line.GetField(headerName));
                    }
                }
                aiLevels.Add(aiLevel);
            }
            return aiLevels;
        }

        //获取表格模型
        public List<TSkinModel> GetTSkinModels()
        {
            // 给数据模型赋值
            List<TSkinModel> skinModels = new List<TSkinModel>();
            CSVLoader csvLoader = new CSVLoader();
            // 读取
            CSVTable table = csvLoader.LoadCSV("CSVTable/SkinName");
            // Each record is read into one TSkinModel.
            foreach (var line in table.Records)
            {
                TSkinModel skinModel = new TSkinModel();
                foreach (var headerName in table.Headers)
                {
                    // This table uses a lowercase "name" header, while AdventureSetting and
                    // BallSkinResource use "Name", so each table must keep its own spelling.
                    if (string.Equals(headerName, "ID"))
                    {
                        skinModel.ID = Convert.ToInt32( line.GetField(headerName));
                    }else if (string.Equals(headerName, "name"))
                    {
                        // Text cells are assigned directly without Convert.
                        skinModel.SkinName = line.GetField(headerName);
                    }
                    else if (string.Equals(headerName, "JPG"))
                    {
                        skinModel.JPGName = line.GetField(headerName);
                    }
                }
                skinModels.Add(skinModel);
            }
            return skinModels;
        }

        //获取队伍名称模型
        public List<TTeanmModel> GetTTeamModels()
        {
            // 给数据模型赋值
            List<TTeanmModel> teamModels = new List<TTeanmModel>();
            CSVLoader csvLoader = new CSVLoader();
            // 读取
            CSVTable table = csvLoader.LoadCSV("CSVTable/TeamName");
            foreach (var line in table.Records)
            {
                TTeanmModel teamModel = new TTeanmModel();
                foreach (var headerName in table.Headers)
                {
                    if (string.Equals(headerName, "ID"))
                    {
                        teamModel.ID = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "name"))
                    {
                        teamModel.Name = line.GetField(headerName);
                    }
                }
                teamModels.Add(teamModel);
            }
            return teamModels;
        }

        //获取解锁皮肤条件
        public List<TUnlockSkinConditionModel> GetTUnlockSkinConditonModels()
        {
            // 给数据模型赋值
            List<TUnlockSkinConditionModel> skinConditonModels = new List<TUnlockSkinConditionModel>();
            CSVLoader csvLoader = new CSVLoader();
            // 读取
            CSVTable table = csvLoader.LoadCSV("CSVTable/UnlockSkinCondition");
            // Each record becomes one unlock condition.
            foreach (var line in table.Records)
            {
                TUnlockSkinConditionModel conditionModel = new TUnlockSkinConditionModel();
                foreach (var headerName in table.Headers)
                {
                    if (string.Equals(headerName, "ID"))
                    {
                        conditionModel.ID = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "name"))
                    {
                        conditionModel.Name = line.GetField(headerName);
                    }
                    else if (string.Equals(headerName, "unlock"))
                    {
                        // UnlockNumber and Type are both parsed as integers.
                        conditionModel.UnlockNumber = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "unlock_type"))//视频或者金币
                    {
                        conditionModel.Type = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "description"))
                    {
                        conditionModel.Description = line.GetField(headerName);
                    }
                    else if (string.Equals(headerName, "coin_need_state"))//是否可以用于金币解锁
                    {
                        conditionModel.CoinUnlockType = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "coin_count"))//金币解锁的数量
                    {
                        conditionModel.CoinCount = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "special_group"))//是否在特殊皮肤组中
                    {
                        // Only a cell value of exactly 1 sets the flag. Values such as 0 or 2 give
                        // false.
                        conditionModel.InSpecialGroup = Convert.ToInt32(line.GetField(headerName)) == 1;
                    }
                    else if (string.Equals(headerName, "random_group"))//是否在随机皮肤组中
                    {
                        // The random group uses the same rule, where only 1 means true.
                        conditionModel.InRandomGroup = Convert.ToInt32(line.GetField(headerName)) == 1;
                    }
                }
                skinConditonModels.Add(conditionModel);
            }
            return skinConditonModels;
        }

        //获取小球贴图资源
        public List<TBallSkinResModel> GetTBallSkinResModels()
        {
            // 给数据模型赋值
            List<TBallSkinResModel> ballSkinResModells = new List<TBallSkinResModel>();
            CSVLoader csvLoader = new CSVLoader();
            // 读取
            CSVTable table = csvLoader.LoadCSV("CSVTable/BallSkinResource");
            foreach (var line in table.Records)
            {
                TBallSkinResModel ballSkinResModel = new TBallSkinResModel();
                foreach (var headerName in table.Headers)
                {
                    if (string.Equals(headerName, "ID"))
                    {
                        ballSkinResModel.ID = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "Name"))
                    {
                        ballSkinResModel.BallSkinName = line.GetField(headerName);
                    }else if (string.Equals(headerName, "JPG"))
                    {
                        ballSkinResModel.JPGName = line.GetField(headerName);
                    }
                    else if (string.Equals(headerName, "R"))
                    {
                        // R, G and B are parsed as plain integers with no range check.
                        ballSkinResModel.R = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "G"))
                    {
                        ballSkinResModel.G = Convert.ToInt32(line.GetField(headerName));
                    }
                    else if (string.Equals(headerName, "B"))
                    {
                        ballSkinResModel.B = Convert.ToInt32(line.GetField(headerName));
                    }
                }
                // The models keep the CSV record order.
                ballSkinResModells.Add(ballSkinResModel);
            }
            return ballSkinResModells;
        }
    }
}
