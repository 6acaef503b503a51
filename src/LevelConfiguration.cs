/*
 * Holds lists of per-level XP requirements and level-up reward bundles, and looks them up by level
 * number or by reward type and item id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LevelConfiguration : ZalvovexUtils.Singleton<LevelConfiguration>
{
	public List<LevelConfig> levelConfigurations;
	public List<LevelupRewardConfig> levlupConfig;
	public enum LevelupRewardTypes {None, Currency, Character, Powerup, Map}

	[Serializable]
	public class LevelupRewardItem
	{
		public LevelupRewardTypes levelupType;
		public Sprite rewardIcon;
		public string unlockItemId;
		public int amount;
	}

	[Serializable]
	public class LevelupRewardConfig
	{
		public int level;
		public List<LevelupRewardItem> rewards;
	}

	[Serializable]
	public class LevelConfig
	{
		public int level;
		public int requiredXp;
	}
	
	public LevelConfig GetLevelConfig(int level)
	{
		// Returns null when no entry has this level; if several entries share it, the first in
		// list order wins.
		return levelConfigurations.FirstOrDefault(m => m.level == level);
	}
	
	public LevelupRewardConfig GetRewardConfigByLevel(int level)
	{
		return levlupConfig.FirstOrDefault(m => m.level == level);
	}

	public int GetLevelByRewardId(LevelupRewardTypes rewardType, string rewardId)
	{
		// Takes the first reward config in list order that holds a reward of this type with a
		// matching item id.
		var cfg = levlupConfig.FirstOrDefault(m => m.rewards.Any(mm => mm.levelupType == rewardType && mm.unlockItemId.Equals(rewardId)));
		// -1 means no level grants this reward.
		return cfg == null ? -1 : cfg.level;	
	}
}
