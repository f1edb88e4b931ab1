/*
 * Builds team name and sprite lookups and tracks the selected team. Init fills ID-to-name pairs
 * from CSVModelManager team models, then loads one sprite per name from the team image folder.
 * That order is required because the image step reads the name dictionary. The current team name
 * is cached and mirrored to CommonDataManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BSKUtil;

namespace RenveVel
{
    public class TeamManager : Singleton<TeamManager>
    {
        private const String DEFAULT_IMG_PATH = "UI/ChooseTeamView/Team/";

        private Dictionary<String, Sprite> teamImgDic;
        public Dictionary<String, Sprite> TeamImgDic
        {
            get
            {
                return teamImgDic;
            }
        }

        private void LoadTeamImg()
        {
            if (teamImgDic == null)
            {
                teamImgDic = new Dictionary<String, Sprite>();
            }
            // Names are looked up by index, so team IDs must run from 0 to Count - 1. A gap in the
            // IDs throws KeyNotFoundException.
            for (int i = 0; i < this.teamNameDic.Count; i++)
            {
                String key = this.teamNameDic[i];
                Sprite sprite = ResourceUtils.GetSprite(DEFAULT_IMG_PATH + key);
                // Add throws when a name is already present, including names loaded by an earlier
                // Init.
                teamImgDic.Add(key, sprite);
            }
        }

        private Dictionary<int, String> teamNameDic;

        public Dictionary<int, String> TeamNameDic
        {
            get
            {
                return teamNameDic;
            }
        }

        private void InitTeamDic()
        {
            if (teamNameDic == null)
            {
                teamNameDic = new Dictionary<int, String>();
            }

            List<TTeanmModel> currentModelArray = Singleton<CSVModelManager>.Instance.GetTTeamModels();
            foreach (var item in currentModelArray)
            {
                // For duplicate IDs, the first name seen is kept.
                if (!this.teamNameDic.ContainsKey(item.ID))
                {
                    this.teamNameDic.Add(item.ID, item.Name);
                }
            }
        }

        private String currentTeamName;
        public String CurrentTeamName
        {
            get
            {
                // A null or empty cache is refilled from CommonDataManager on each read until a
                // name is found.
                if (String.IsNullOrEmpty(currentTeamName))
                {
                    currentTeamName = Singleton<CommonDataManager>.Instance.CurrentTeamName;
                }
                return currentTeamName;
            }
            set
            {
                this.currentTeamName = value;
                Singleton<CommonDataManager>.Instance.CurrentTeamName = value;
            }
        }

        public void Init()
        {
            InitTeamDic();
            LoadTeamImg();
        }
        public Sprite CurrentTeamSprite
        {
            get
            {
                String teamName = CurrentTeamName;
                // Returns null when no team is chosen or its name has no loaded sprite. teamImgDic
                // exists only after Init.
                if (teamName != null && teamImgDic.ContainsKey(teamName))
                {
                    return this.teamImgDic[teamName];
                }
                return null;
            }
        }
    }
}
