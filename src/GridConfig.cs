/*
 * Holds one grid layout: its size, camera settings, nextConfigLimit, character mass, a row-major
 * block type list, weighted tile types, moving-tile settings and background and pillar colours.
 * Awake folds validBlockTypes into integer weights per tile type. GetRandomConfig draws from those
 * weights and resolves the type through ColorConfigurations.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ZalvovexUtils;

public class GridConfig : MonoBehaviour
{
    public int rowCount = 2;
    public int columnCount = 2;
    public float cameraFov = 40f;
    public float orthoSize = 3f;
    public float nextConfigLimit = 100;
    public float characterMass = 50;

    public bool storeToRandomConfigList;
    /// <summary>
    /// Filled once in Awake, keyed by tile type with summed weights scaled by 100.
    /// </summary>
    Dictionary<BaseBlockControl.eTileTypes, int> storedWeightList = new Dictionary<BaseBlockControl.eTileTypes, int>();
    public List<eBlockTypes> blockTypes;
    public List<ValidBlockTypes> validBlockTypes;
    public List<MovingTileConfig> movementBlockEvents;

    public Sprite backgroundSprite;
    public Color pillarTopColor;
    public Color pillarRightColor1;
    public Color pillarRightColor2;
    public Color pillarBackColor1;
    public Color pillarBackColor2;
    void Awake()
    {
        // Weights for the same tile type are summed in hundredths, so a fractional weight such as
        // 0.5 keeps its share.
        foreach (var item in validBlockTypes)
        {
            if (!storedWeightList.ContainsKey(item.tileType))
                storedWeightList.Add(item.tileType, 0);
            // Weights 0.5 and 1.25 listed for the same type add up to 50 + 125 = 175.
            storedWeightList[item.tileType] += Mathf.RoundToInt(item.weight * 100);
        }
    }

    public eBlockTypes GetBlockType(int rowIndex, int columnIndex)
    {
        // Row-major lookup: with columnCount 3, row 1 column 2 reads index 5, so the list needs
        // rowCount × columnCount entries.
        return blockTypes[rowIndex * columnCount + columnIndex];
    }

    public ColorConfigurations.ColorConfig GetRandomConfig()
    {
        // Checks the source list rather than the weight dictionary, and returns null when it is
        // empty.
        if (validBlockTypes.Count == 0)
        {
            return null;
        }
        BaseBlockControl.eTileTypes randomType = WeightedRandomizer.From<BaseBlockControl.eTileTypes>(storedWeightList).TakeOne();
        return ColorConfigurations.Instance.GetConfigByType(randomType);
    }

    public List<MovingTileConfig> GetMovementConfigForBlock(int rowIndex, int columnIndex)
    {
        // Returns every entry for that cell, possibly none, with indexX matched to the row and
        // indexY to the column.
        return movementBlockEvents.Where(m => m.indexX == rowIndex && m.indexY == columnIndex).ToList();
    }

    [System.Serializable]
    public class ValidBlockTypes
    {
        public BaseBlockControl.eTileTypes tileType;
        public float weight;
    }

    [System.Serializable]
    public class MovingTileConfig
    {
        public int indexX;
        public int indexY;
        public eMovingBlockDirections movementDir;
        public float movementDelay;
    }

    public enum eBlockTypes
    {
        Color,
        Empty,
        Moving,

        /// <summary>
        /// Its value, 3, equals the number of members before it.
        /// </summary>
        COUNT
    }

    public enum eMovingBlockDirections
    {
        Up,
        Down,
        Left,
        Right
    }
}
