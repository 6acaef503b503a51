/*
 * A singleton holding serializable character entries (id, name, coin price and prefab) that finds
 * one entry by id.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class CharacterConfiguration : ZalvovexUtils.Singleton<CharacterConfiguration>
{
    [System.Serializable]
    public class CharacterConfig
    {
        public string   characterId;
        public string   characterName;
        public int      coinPrice;

        public GameObject   characterPrefab;
    }

    public List<CharacterConfig> characterConfigs;

    public CharacterConfig GetCharacterConfigById(string characterId)
    {
        // Returns the first entry whose id matches, or null when none does.
        return characterConfigs.FirstOrDefault(m => m.characterId.Equals(characterId));
    }
}
