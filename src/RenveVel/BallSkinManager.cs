/*
 * Tracks ball skins: their names and sprites, which are unlocked, which ones the player and the AI
 * use, and a one-game trial skin. Init must run first and in its fixed order, because later steps
 * read what earlier ones built. Skin IDs from the CSV serve as indexes, so several loops assume
 * the IDs run from 0 to the count minus one. Unlock state, used and tried skins and the chosen
 * skin are written to CommonDataManager as they change, and a change to the player or AI skin
 * makes the matching particle manager reload.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using LitJson;
using BSKCore;
using BSKUtil;

namespace RenveVel
{
	/// <summary>
	/// 篮球皮肤管理器
	/// </summary>
	public class BallSkinManager : Singleton<BallSkinManager>
	{	
		#region 数据

		private const string BALL_SKIN_ROOT_PATH = "UI/Skin/";

		#region 皮肤字典

		/// <summary>
		/// 篮球皮肤字典
		/// </summary>
		private Dictionary<int, string> skinNameDic;

		/// <summary>
		/// Filled by LoadBallSkin with skin names mapped to sprites; the indexer lookups below
		/// throw KeyNotFoundException for names not loaded there.
		/// </summary>
		private Dictionary<string, Sprite> ballSkinSpriteDic = new Dictionary<string, Sprite>();

		private List<string> unlockedSkinNameList;

		public Dictionary<int, string> SkinNameDic
		{
			get { return skinNameDic; }
		}

		public List<string> UnlockedSkinNameList
		{
			get { return unlockedSkinNameList; }
		}

		public Dictionary<string, Sprite> BallSkinSpriteDic
		{
			get { return ballSkinSpriteDic; }
		}

		#region

		private string currentBallSkinName;
		private string currentAISkinName;
		private string onceSkinName;

		public Sprite GetBallSkinByName(string skinName )
		{
			// Returns null instead of throwing when the name has no sprite.
			Sprite sprite;
			ballSkinSpriteDic.TryGetValue(skinName, out sprite);
			return sprite;
		}

		/// <summary>
		/// 获取或设置当前篮球的皮肤名称
		/// </summary>
		public string CurrentBallSkinName {
			get {
				// A one-game skin set through OnceSkinName takes precedence over the saved choice
				// until ClearOnceSkin empties it.
				if(!string.IsNullOrEmpty(onceSkinName))
				{
					return onceSkinName;
				}
				else
				{
					return currentBallSkinName;
				}
			}
			set
			{
				// Null or empty names are ignored. A valid name is saved, then
				// BallParticlenManager reloads its effects, which read this property back.
				if(string.IsNullOrEmpty(value))
					return;
                
				currentBallSkinName = value;
				Singleton<CommonDataManager>.Instance.CurrentBallSkinName = currentBallSkinName;
				Singleton<BallParticlenManager>.Instance.UpdateParticle();
			}
		}

		/// <summary>
		/// 获取或设置当前AI篮球的皮肤名称
		/// </summary>
		public string CurrentAISkinName {
			get {
				// Falls back to the skin with ID 1 until an AI skin is chosen.
				if(string.IsNullOrEmpty(currentAISkinName))
				{
					return skinNameDic[1];
				}
				else
				{
					return currentAISkinName;
				}
			}
			set
			{
				if(string.IsNullOrEmpty(value))
					return;
                
				currentAISkinName = value;
				Singleton<AIParticleManager>.Instance.UpdateParticle();
			}
		}

		/// <summary>
		/// 下一个赛局单局可选篮球的皮肤名称
		/// </summary>
		public string OnceSkinName
		{
			set
			{
				onceSkinName = value;
				// Every assignment counts one more trial, even one that repeats the same name.
				AddTrySkinTimes();
				//更新篮球特效
				Singleton<BallParticlenManager>.Instance.UpdateParticle();
			}
		}

		/// <summary>
		/// 当前篮球的皮肤
		/// </summary>
		public Sprite CurrentBallSkin {
			get {
				// Uses the one-game skin when one is set, because it reads CurrentBallSkinName.
				return ballSkinSpriteDic[CurrentBallSkinName];
			}
		}

		public List<Sprite> AllBallSkin
		{
			get
			{
				Dictionary<string, Sprite>.ValueCollection allBallSkinValues = ballSkinSpriteDic.Values;
				List<Sprite> allBallSkin = new List<Sprite> (allBallSkinValues.Count);
				foreach (var item in allBallSkinValues) {
					allBallSkin.Add (item);
				}
				return allBallSkin;
			}
		}

		/// <summary>
		/// AI的篮球的皮肤
		/// </summary>
		public Sprite AIBallSkin {
			get {
				return ballSkinSpriteDic[CurrentAISkinName];
			}
		}

		public Sprite GuideBallSkin {
			get{
				// The guide always shows the skin with ID 0.
				return ballSkinSpriteDic[skinNameDic[0]];
			}
		}

		private List<string> usedSkinNames;

		//尝试过的皮肤名称
		private List<string> triedSkinNames;

		#endregion


		#region 解锁皮肤

		/// <summary>
		/// 皮肤解锁条件字典，解锁条件达到时从此字典中移除
		/// </summary>
		private Dictionary<int, List<BallSkinModel>> skinUnlcokConditionDic;
		/// <summary>
		/// 记录全部皮肤
		/// </summary>
		private Dictionary<string, BallSkinModel> lockedSkinModelDic;

		public Dictionary<string, BallSkinModel> LockedSkinModelDic{
			get{
				// Works on a copy, so callers can change the result without touching the stored
				// table, which keeps every skin that was locked at Init.
				var result = new Dictionary<string, BallSkinModel>(lockedSkinModelDic);
				foreach(var skinName in unlockedSkinNameList)
				{
					if(result.ContainsKey(skinName))
					{
						result.Remove(skinName);
					}
				}
				return result; 
			}
		}

		private List<BallSkinModel> newUnlockedSkins = new List<BallSkinModel>();

		public List<BallSkinModel> NewUnlockedSkins {
			get {
				return  newUnlockedSkins;
			}
		}
		/// <summary>
		/// 试玩当前的篮球皮肤
		/// </summary>
		private BallSkinModel currentTriedBallModel;

		public BallSkinModel CurrentTriedBallModel {
			get {
				return currentTriedBallModel;
			}
		}

		/// <summary>
		/// 更新当前需要试玩的模型
		/// </summary>
		/// <param name="name">篮球皮肤名称</param>
		public void UpdateTriedBallModel(string name)
		{
			// Only skins still locked at Init are in the table; any other name throws
			// KeyNotFoundException.
			currentTriedBallModel = lockedSkinModelDic[name];
		}

		/// <summary>
		/// 增加解锁的皮肤名称
		/// </summary>
		/// <param name="name">Name.</param>
		public void AddUnlockedSkinName(string name, bool needNotify = false)
		{
			// Duplicate names are ignored, and each new name rewrites the whole list as JSON in
			// CommonDataManager.
			if(!unlockedSkinNameList.Contains(name))
			{
				unlockedSkinNameList.Add(name);
				Singleton<CommonDataManager>.Instance.UnlockedSkin = JsonMapper.ToJson(unlockedSkinNameList);
				// A notification is queued only when one is asked for and the skin was locked at
				// Init.
				if(needNotify && lockedSkinModelDic.ContainsKey(name))
				{
					newUnlockedSkins.Add(lockedSkinModelDic[name]);
					Singleton<CommonDataManager>.Instance.HasNewSkin = true;

				}
			}
		}

		//解锁所有皮肤
		public void UnlockAllSkin()
		{
			//解锁所有皮肤
			for (int i = 0; i < skinNameDic.Count; i++) {
				// Relies on IDs running from 0 to Count-1; each pass saves the full list again.
				if (!unlockedSkinNameList.Contains (skinNameDic [i])) {
					unlockedSkinNameList.Add (skinNameDic [i]);
				}
				Singleton<CommonDataManager>.Instance.UnlockedSkin = JsonMapper.ToJson(unlockedSkinNameList);
			}
			//清除皮肤解锁条件
			skinUnlcokConditionDic.Clear();
		}

		/// <summary>
		/// 清楚单局有效的皮肤
		/// </summary>
		public void ClearOnceSkin()
		{
			// An empty name makes CurrentBallSkinName fall back to the saved skin, and the
			// particles are reloaded to match.
			onceSkinName = string.Empty;
			Singleton<BallParticlenManager>.Instance.UpdateParticle();
		}

		/// <summary>
		/// 清除用于通知的新皮肤
		/// </summary>
		public void ClearNewUnlockedSkins()
		{
			newUnlockedSkins.Clear();
		}

		#endregion

		#endregion

		#endregion

		#region 功能

		public void Init()
		{
			// Order matters: sprites are loaded by the names from InitSkinNameDic. The
			// unlocked-list fallback and the used list read the current skin name, and the unlock
			// conditions look up sprites by name.
			InitSkinNameDic();
			LoadBallSkin();
			InitCurrentSkinName();
			InitUnlockedSkinNameList();
			InitUnlockSkinCondition();
			InitUsedSkinNames();
			InitTriedSkinNames();
		}

		/// <summary>
		/// 初始化篮球皮肤名称的字典
		/// </summary>
		private void InitSkinNameDic()
		{			
			if(skinNameDic == null )
			{
				skinNameDic = new Dictionary<int, string>();
			}

			List<TBallSkinResModel> models = CSVModelManager.Instance.GetTBallSkinResModels();
			foreach (var item in models) {
				// Add throws on a repeated ID, so a second Init call adds the same IDs again and
				// throws.
				skinNameDic.Add(item.ID, item.BallSkinName);
			}
		} 

		private void LoadBallSkin()
		{
			for (int i = 0; i < skinNameDic.Count; i++) {
				// Indexes by 0..Count-1, so a gap in the IDs throws KeyNotFoundException.
				Sprite sprite = ResourceUtils.GetSprite(BALL_SKIN_ROOT_PATH + skinNameDic[i]);
				ballSkinSpriteDic.Add (skinNameDic [i], sprite);
			}
		}

		private void InitCurrentSkinName()
		{
			// Loads the saved name only when none is set yet.
			if(string.IsNullOrEmpty(currentBallSkinName))
			{
				currentBallSkinName = Singleton<CommonDataManager>.Instance.CurrentBallSkinName;
			}
		}

		/// <summary>
		/// 初始化已解锁的皮肤数组;
		/// </summary>
		private void InitUnlockedSkinNameList()
		{
			unlockedSkinNameList = JsonMapper.ToObject<List<string>>(Singleton<CommonDataManager>.Instance.UnlockedSkin);
			// When the stored JSON yields no list, the current skin alone counts as unlocked.
			if (unlockedSkinNameList == null) {
				unlockedSkinNameList = new List<string> ();
				unlockedSkinNameList.Add (currentBallSkinName);
			}
		}

		private void InitUnlockSkinCondition()
		{
			List<TUnlockSkinConditionModel> conditionModels = CSVModelManager.Instance.GetTUnlockSkinConditonModels();
			skinUnlcokConditionDic = new Dictionary<int, List<BallSkinModel>>();
			lockedSkinModelDic = new Dictionary<string, BallSkinModel>();

			foreach (var item in conditionModels) {
				//已经解锁，不添加解锁条件
				if (unlockedSkinNameList.Contains (item.Name))
					continue;

				//已经存储当前解锁条件的，就直接使用
				List<BallSkinModel> ballSkinModelArray = null;
				//没有存储当前解锁条件的，就新建一个
				if (!skinUnlcokConditionDic.ContainsKey (item.Type)) {
					ballSkinModelArray = new List<BallSkinModel> ();
				} else {
					ballSkinModelArray = skinUnlcokConditionDic [item.Type];
				}

				// Each still-locked skin gets a model with its sprite from ballSkinSpriteDic. Add
				// throws if the CSV names a skin twice, and the sprite lookup throws for a name
				// with no loaded sprite.
				BallSkinModel model = new BallSkinModel (item);
				model.BallSprite = ballSkinSpriteDic [model.Name];
				lockedSkinModelDic.Add(model.Name, model);
				ballSkinModelArray.Add (model);
				skinUnlcokConditionDic [item.Type] = ballSkinModelArray;
			}
		}

		private void InitUsedSkinNames()
		{
			string jsonString = Singleton<CommonDataManager>.Instance.UseDifferentSkinNames;
			// On the first run, the current skin counts as used and the list is saved at once.
			if(string.IsNullOrEmpty(jsonString))
			{
				usedSkinNames = new List<string>();
				usedSkinNames.Add(currentBallSkinName);
				Singleton<CommonDataManager>.Instance.UseDifferentSkinNames = JsonMapper.ToJson(usedSkinNames);
			}
			else
			{
				usedSkinNames = JsonMapper.ToObject<List<string>>(jsonString);
			}
		}

		private void InitTriedSkinNames()
		{
			string jsonString = Singleton<CommonDataManager>.Instance.TryDifferentSkinNames;
			if(string.IsNullOrEmpty(jsonString))
			{
				// Unlike the used list, an empty tried list is not saved until CheckDiffSkins adds
				// to it.
				triedSkinNames = new List<string>();
			}
			else
			{
				triedSkinNames = JsonMapper.ToObject<List<string>>(jsonString);
			}
		}

		/// <summary>
		/// 初始化AI的皮肤
		/// </summary>
		public void InitAISkin()
		{
			// The int overload of Random.Range excludes its upper bound, so index is a valid ID
			// when the IDs run 0..Count-1. Sprites are compared, so two names that share one
			// sprite also count as the same skin.
			int index = UnityEngine.Random.Range(0, ballSkinSpriteDic.Count);//用随机数在篮球皮肤散列表中取篮球
			while(CurrentBallSkin == ballSkinSpriteDic[skinNameDic[index]])//如果AI皮肤和人物皮肤相同则切一个AI皮肤
			{
				index = UnityEngine.Random.Range(0, ballSkinSpriteDic.Count);
			}
			CurrentAISkinName = skinNameDic[index];
		}

		public bool IsAllSkinUnlock()
		{
			// Compares counts only; it is true when the unlocked list holds as many names as there
			// are skins.
			return skinNameDic.Count == unlockedSkinNameList.Count;
		}


		/// <summary>
		/// 我们需要判断当然解锁的皮肤有么有尝试过，如果没有尝试过跳出推荐界面
		/// friendly implement
		/// </summary>
		public void CheckDiffSkins()
		{
			// A one-game skin is recorded as tried; otherwise the saved skin is recorded as used.
			// Each list is saved as JSON only when a new name is added.
			if(!string.IsNullOrEmpty(onceSkinName))
			{
				//单局皮肤，增加尝试过的
				if(!triedSkinNames.Contains(onceSkinName))
				{
					triedSkinNames.Add(onceSkinName);
					Singleton<CommonDataManager>.Instance.TryDifferentSkinNames = JsonMapper.ToJson(triedSkinNames);
				}
			}
			else
			{
				//当前篮球皮肤，是没有使用过的，增加
				if(!usedSkinNames.Contains(currentBallSkinName))
				{
					usedSkinNames.Add(currentBallSkinName);
					Singleton<CommonDataManager>.Instance.UseDifferentSkinNames = JsonMapper.ToJson(usedSkinNames);
				}
			}
		}

		/// <summary>
		/// 增加试玩皮肤的次数
		/// </summary>
		private void AddTrySkinTimes()
		{
			// Persisted at once through CommonDataManager.
			Singleton<CommonDataManager>.Instance.TrySkinTimes += 1;
		}

		public void CheckHadUnlockBall(SkinUnlockType type, bool isNeedNotify)
		{
			// The unlock type's numeric value keys the condition groups built in
			// InitUnlockSkinCondition.
			int key = (int)type;

			//已经解锁过的皮肤没有条件，跳出判断
			if (skinUnlcokConditionDic == null || !skinUnlcokConditionDic.ContainsKey (key)) {
				return;
			}
			List<BallSkinModel> ballSkinModels = skinUnlcokConditionDic [key];
			List<BallSkinModel> unlockedModels = new List<BallSkinModel>();
			foreach (var model in ballSkinModels) {
				// A skin already unlocked (queued, bought or won) is skipped. Unlocked skins are
				// removed after the loop, so the list is not changed while it is being read.
				if (model.IsUnlocked && !unlockedSkinNameList.Contains(model.Name)) {
					newUnlockedSkins.Add (model);

					// Called without needNotify, so the model enters newUnlockedSkins only once,
					// through the line above.
					AddUnlockedSkinName (model.Name);
					Singleton<CommonDataManager>.Instance.HasNewSkin = true;
					unlockedModels.Add(model);
					// The notification carries the unlocked model as its only argument.
					if(isNeedNotify)
						NotificationController.Instance.SendNotification((uint)NOTIFICATION_ENUM.BALLSKIN_UNLOCK, new object[]{model});

				}
			}
			if(unlockedModels.Count > 0)
			{
				foreach(var unlockedModel in unlockedModels)
				{
					ballSkinModels.Remove(unlockedModel);
				}
				skinUnlcokConditionDic[key] = ballSkinModels;
			}
		}

		#endregion
	}
}
