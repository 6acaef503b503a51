/*
 * Scene singleton mapping tile types to colour sets, each with one character colour and top, right
 * and back block face colours. GetConfigByType returns the first entry whose tile type matches, or
 * null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ZalvovexUtils;

public class ColorConfigurations : Singleton<ColorConfigurations>
{
    public List<ColorConfig> colorConfigs;

    public ColorConfig GetConfigByType(BaseBlockControl.eTileTypes type)
    {
        return colorConfigs.FirstOrDefault(m => m.tileType == type);
    }

    [System.Serializable]
    public class ColorConfig
    {
        public BaseBlockControl.eTileTypes tileType;
        public BlockColor color;
    }

    [System.Serializable]
    public class BlockColor
    {
        [Header("CharacterColor")]
        public Color characterColor;
        [Header("BlockColor")]
        public Color topColor;
        public Color rightColor;
        public Color backColor;
    }
}
