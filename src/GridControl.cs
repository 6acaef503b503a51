/*
 * Runs a layered board of blocks built from a list of layout configs, spawns the blocks and
 * support pillars, applies colour changes and counts matches into a score. InitializeGrid or a
 * Select call sets selectedGridConfigIndex, and SelectGridConfig then rebuilds each layer through
 * SetupLayer, moves the camera, recolours the pillars and starts a coroutine that initializes the
 * new blocks one by one before the callback runs. Player actions and moving blocks change cells of
 * layer 0, then CheckMatch swaps each matched block for a fresh one and returns the count used for
 * scoring. The grid, pillarPositions, movingBlocks and the selected index are shared by all of
 * these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridControl : ZalvovexUtils.Singleton<GridControl>
{
    /// <summary>
    /// Set by SelectRandomExtraConfig. Nothing shown resets it, so once it is true, both next and
    /// previous selection pick random flagged layouts.
    /// </summary>
    private bool selectOnlyRandomConfigs;
    public enum eMatchType
    {
        Line,
        Neighbour,
        Mixed
    }

    /// <summary>
    /// Created in InitializeGrid, so GetRandomBlockPosition needs that call to have run first.
    /// </summary>
    System.Random rnd = null;

    /// <summary>
    /// Chooses the match rule in CheckMatch: full row or column, connected same-type neighbours, or
    /// a line match grown through neighbours.
    /// </summary>
    public eMatchType matchType;
    public AnimationCurve pillarSpawnAnimationCurve;

    [Header("GridConfig")]
    public List<GridConfig> gridConfigs;
    /// <summary>
    /// Holds every Moving-type block made by PlaceBlock, so SetupLayer and StartClearAll can
    /// destroy them before rebuilding or clearing.
    /// </summary>
    private List<BaseBlockControl> movingBlocks = new List<BaseBlockControl>();
   
    /// <summary>
    /// One 2D array per layer, indexed [row, column]. All match, move and colour logic reads only
    /// grid[0].
    /// </summary>
    private List<BaseBlockControl[,]> grid = new List<BaseBlockControl[,]>();
    /// <summary>
    /// Number of layers built by SelectGridConfig. It also scales the pillar height in
    /// CreatePillar.
    /// </summary>
    public int layerCount = 1;
    
    public GameObject pillarObject;
    public Transform container;
    public float blockSpacing = 1;
    /// <summary>
    /// Fixed at 5 by 5 and indexed [row, column] by PlaceBlock and SetupLayer, so layouts must have
    /// at most 5 rows and 5 columns to index it.
    /// </summary>
    private PillarControl[,] pillarPositions = new PillarControl[5, 5];

    [Header("BlockConfig")]
    public int startIndex;

    [Header("ItemConfigs")]
    public List<BaseBlockControl> blockObjects;

    /// <summary>
    /// A value of -1 (from IndexOf on a config not in the list) makes selectedGridConfig null.
    /// </summary>
    public int selectedGridConfigIndex { get; private set; }

    /// <summary>
    /// Returns null for any index outside gridConfigs rather than throwing.
    /// </summary>
    public GridConfig selectedGridConfig
    {
        get
        {
            if (selectedGridConfigIndex >= 0 && selectedGridConfigIndex < gridConfigs.Count)
                return gridConfigs[selectedGridConfigIndex];

            return null;
        }
    }

    /// <summary>
    /// Same bounds rule as selectedGridConfig, one index ahead. For example, index 2 with 3 configs
    /// gives null.
    /// </summary>
    public GridConfig nextGridConfig
    {
        get
        {
            if (selectedGridConfigIndex + 1 >= 0 && selectedGridConfigIndex + 1 < gridConfigs.Count)
                return gridConfigs[selectedGridConfigIndex + 1];

            return null;
        }
    }

    /// <summary>
    /// Only checks the upper bound, so at index -1 with any configs present it is true.
    /// </summary>
    public bool hasNextGridConfig => selectedGridConfigIndex + 1 < gridConfigs.Count;

    /// <summary>
    /// Full restart: a new random source, emptied pillar slots and a destroyed container, then the
    /// layout at startIndex is built from scratch.
    /// </summary>
    public void InitializeGrid(Action callback = null)
    {
        rnd = new System.Random();

        for (int i = 0; i < pillarPositions.GetLength(0); i++)
        {
            for (int j = 0; j < pillarPositions.GetLength(1); j++)
            {
                pillarPositions[i, j] = null;
            }
        }

        // ClearBlock empties grid, so SetupLayer sees no previous layer and places every block and
        // pillar anew.
        ClearBlock();
        SelectGridConfig(startIndex, callback);
    }

    /// <summary>
    /// Rebuilds the current layout from nothing but keeps the existing random source.
    /// </summary>
    public void ReinitializeGrid(Action callback = null)
    {
        for (int i = 0; i < pillarPositions.GetLength(0); i++)
        {
            for (int j = 0; j < pillarPositions.GetLength(1); j++)
            {
                pillarPositions[i, j] = null;
            }
        }

        ClearBlock();
        SelectGridConfig(selectedGridConfigIndex, callback);
    }

    /// <summary>
    /// Builds on top of the current grid without clearing it, so SetupLayer reuses compatible
    /// blocks from the previous layout.
    /// </summary>
    public void InitializeGrid(GridConfig gridConfig, Action callback)
    {
        SelectGridConfig(gridConfigs.IndexOf(gridConfig), callback);
    }

    /// <summary>
    /// Falls back to a random flagged layout at the end of the list or once random mode is on.
    /// </summary>
    public void SelectNextGridConfig()
    {
        if(selectOnlyRandomConfigs || !hasNextGridConfig)
        {
            SelectRandomExtraConfig();
            return;
        }

        SelectGridConfig(selectedGridConfigIndex + 1);
    }
    /// <summary>
    /// Same as SelectNextGridConfig but stepping back, with random fallback below index 0.
    /// </summary>
    public void SelectPrevGridConfig()
    {
        if (selectOnlyRandomConfigs || selectedGridConfigIndex - 1 < 0)
        {
            SelectRandomExtraConfig();
            return;
        }

        SelectGridConfig(selectedGridConfigIndex - 1);
    }

    /// <summary>
    /// Picks uniformly among configs flagged storeToRandomConfigList other than the current one. If
    /// none qualify, the selection and random mode stay unchanged.
    /// </summary>
    public void SelectRandomExtraConfig()
    {
        var eligibles = gridConfigs.Where(m => m.storeToRandomConfigList && m != selectedGridConfig).ToList();

        if(eligibles.Count > 0)
        {
            selectOnlyRandomConfigs = true;
            // The int overload of UnityEngine.Random.Range excludes its upper bound, so the index
            // stays within eligibles.
            var config = eligibles[UnityEngine.Random.Range(0, eligibles.Count)];
            SelectGridConfig(gridConfigs.IndexOf(config));
        }
    }

    /// <summary>
    /// Applies a colour to a block, scores it, and may show the no-more-moves popup when no
    /// uncoloured block is left.
    /// </summary>
    public void ColorizeBlock(BaseBlockControl blockControl, ColorConfigurations.ColorConfig colorConfig)
    {
        if (colorConfig == null)
        {
            Debug.LogError("Invalid selected event!");
            return;
        }

        // Outside debug mode, recolouring a block that already holds a different non-None type
        // ends the game instead of applying the colour.
        if (GameplayControl.Instance != null && !GameplayControl.Instance.debugMode)
        {
            if (blockControl.currentColorConfig != null && blockControl.currentColorConfig.tileType != BaseBlockControl.eTileTypes.None
                && blockControl.currentColorConfig.tileType != colorConfig.tileType)
            {
                GameplayControl.Instance.EndGame();
                return;
            }
        }

        // Kept to score a repaint of the same type lower: 3 matches with the same type give 3*5+2
        // = 17, and with a new type 3*5+5 = 20.
        var prevType = blockControl.currentTileType;
        blockControl.ChangeTileType(colorConfig.tileType, true);
        var matchCount = CheckMatch(blockControl);

        // Without a GameplayControl instance, the score goes to the TutorialControl singleton
        // instead.
        if (GameplayControl.Instance != null)
            GameplayControl.Instance.AddScore( (matchCount * 5) + (prevType == colorConfig.tileType ? 2 : 5) );
        else
            ZalvovexUtils.Singleton<TutorialControl>.Instance.AddScore((matchCount * 5) + (prevType == colorConfig.tileType ? 2 : 5));

        // The popup check runs only if it has not been shown yet and the player profile has not
        // disabled it.
        if (GameplayControl.Instance != null && !GameplayControl.Instance.isNoMorMovesPopupShown)
        {
            if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null)
            {
                if (BackendManager.Instance.playerProfile.disableNoMorePopup == false)
                {
                    if (HasMoreMoves() == false)
                    {
                        GameplayControl.Instance.ShowNoMoreMoves();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the block to None and awards a flat 10 points. No match check runs, because None
    /// never matches.
    /// </summary>
    public void ClearBlockColor(BaseBlockControl blockControl)
    {
        blockControl.ChangeTileType(BaseBlockControl.eTileTypes.None, true);

        if (GameplayControl.Instance != null)
            GameplayControl.Instance.AddScore(10);
    }

    /// <summary>
    /// Recolours the block to the type most common in its row or column lines, then scores and
    /// checks for remaining moves like ColorizeBlock.
    /// </summary>
    public void UseRainbow(BaseBlockControl blockControl)
    {
        blockControl.ChangeTileType(FindTargetTileType(blockControl), true);
        var matchCount = CheckMatch(blockControl);
        GameplayControl.Instance.AddScore((matchCount * 5) + 5);

        if (GameplayControl.Instance != null)
        {
            if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null)
            {
                if (BackendManager.Instance.playerProfile.disableNoMorePopup == false)
                {
                    if (HasMoreMoves() == false)
                    {
                        GameplayControl.Instance.ShowNoMoreMoves();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets every block of layer 0 to None with the flag false, where colouring passes true. No
    /// score or match is involved.
    /// </summary>
    public void ClearAllBlock()
    {
        var layer = grid[0];

        for (int i = 0; i < layer.GetLength(0); i++)
        {
            for (int j = 0; j < layer.GetLength(1); j++)
            {
                if (layer[i, j] != null)
                {
                    layer[i, j].ChangeTileType(BaseBlockControl.eTileTypes.None, false);
                }
            }
        }
    }

    /// <summary>
    /// Finds the block's cell in layer 0, counts the tile types along both lines through it, and
    /// returns the type with the larger top count. Returns None if the block is not on layer 0.
    /// </summary>
    BaseBlockControl.eTileTypes FindTargetTileType(BaseBlockControl blockControl)
    {
        var layer = grid[0];

        for (int i = 0; i < layer.GetLength(0); i++)
        {
            for (int j = 0; j < layer.GetLength(1); j++)
            {
                if (layer[i, j] == blockControl)
                {
                    var rowMatches = GetLineMatches(i, j, true);
                    var columnMatches = GetLineMatches(i, j, false);

                    var maxRow = GetMaxValue(rowMatches);
                    var maxColumn = GetMaxValue(columnMatches);

                    // With no coloured block on either line, a random colour from the current
                    // layout is used.
                    if (!maxRow.HasValue && !maxColumn.HasValue)
                    {
                        return selectedGridConfig.GetRandomConfig().tileType;
                    }

                    if (maxRow.HasValue && !maxColumn.HasValue)
                    {
                        return maxRow.Value.Key;
                    }

                    if (!maxRow.HasValue && maxColumn.HasValue)
                    {
                        return maxColumn.Value.Key;
                    }

                    // Ties favour the row result. For example, row {Red:2, Blue:1} and column
                    // {Blue:3} give maxRow Red 2 and maxColumn Blue 3, so Blue is returned.
                    return maxRow.Value.Value >= maxColumn.Value.Value ? maxRow.Value.Key : maxColumn.Value.Key;
                }
            }
        }

        return BaseBlockControl.eTileTypes.None;
    }

    /// <summary>
    /// Counts non-None tile types along one line of layer 0, skipping empty cells and uncoloured
    /// blocks.
    /// </summary>
    Dictionary<BaseBlockControl.eTileTypes, int> GetLineMatches(int rowIndex, int columnIndex, bool isHorizontal)
    {
        var layer = grid[0];
        var dictionary = new Dictionary<BaseBlockControl.eTileTypes, int>();

        // With isHorizontal true, the loop varies the first (row) index at a fixed columnIndex.
        // With false, it varies the second index at a fixed rowIndex.
        if (isHorizontal)
        {
            for (int horizontalIndex = 0; horizontalIndex < layer.GetLength(0); horizontalIndex++)
            {
                var blockControl = layer[horizontalIndex, columnIndex];
                if (blockControl == null || blockControl.currentTileType == BaseBlockControl.eTileTypes.None)
                    continue;

                if (!dictionary.ContainsKey(blockControl.currentTileType))
                    dictionary.Add(blockControl.currentTileType, 0);

                dictionary[blockControl.currentTileType]++;
            }
        }
        else
        {
            for (int verticalIndex = 0; verticalIndex < layer.GetLength(1); verticalIndex++)
            {
                var blockControl = layer[rowIndex, verticalIndex];
                if (blockControl == null || blockControl.currentTileType == BaseBlockControl.eTileTypes.None)
                    continue;

                if (!dictionary.ContainsKey(blockControl.currentTileType))
                    dictionary.Add(blockControl.currentTileType, 0);

                dictionary[blockControl.currentTileType]++;
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Returns the entry with the highest count, or null for an empty dictionary so callers can
    /// tell "no colours" from a zero count.
    /// </summary>
    KeyValuePair<BaseBlockControl.eTileTypes, int>? GetMaxValue(Dictionary<BaseBlockControl.eTileTypes, int> dictionary)
    {
        if (dictionary.Count == 0)
            return null;

        int maxValue = int.MinValue;
        int maxKeyIndex = -1;

        int currentIndex = 0;
        // The strict > keeps the first entry reached among equal counts, in the dictionary's
        // enumeration order.
        foreach (var kvp in dictionary)
        {
            if (kvp.Value > maxValue)
            {
                maxValue = kvp.Value;
                maxKeyIndex = currentIndex;
            }
            currentIndex++;
        }

        // ElementAt walks the same enumeration again, so the stored position picks the same pair.
        return dictionary.ElementAt(maxKeyIndex);
    }

    /// <summary>
    /// Collects the matched blocks according to matchType, replaces each with a new block of the
    /// layout's type for its cell, and returns how many were replaced.
    /// </summary>
    int CheckMatch(BaseBlockControl blockControl)
    {
        var layer = grid[0];
        List<BaseBlockControl> matches = new List<BaseBlockControl>();

        if (matchType == eMatchType.Line)
        {
            matches = DoLineMatch(blockControl);
        }
        else if (matchType == eMatchType.Neighbour)
        {
            matches = DoNeighbourMatch(blockControl, new List<BaseBlockControl>());
        }
        else
        {
            matches = DoLineMatch(blockControl);
            // In Mixed mode, neighbours are only added once a line match exists, and the flood
            // fill starts from the line-matched blocks with the ignore list off.
            if (matches.Count > 0)
                matches = DoNeighbourMatch(blockControl, matches, false);
        }

        // Counted before replacement, since the loop only swaps blocks and never changes the list.
        var count = matches.Count;

        // Placement and the grid write use originalRowIndex and originalColumnIndex, so a block
        // that moved is refilled at its starting cell of layer 0. The old object is destroyed
        // after its replacement exists.
        foreach (var match in matches)
        {
            var newBlock = PlaceBlock(GetBlockPrefabByType(selectedGridConfig.GetBlockType(match.originalRowIndex, match.originalColumnIndex)), match.originalRowIndex, match.originalColumnIndex, 0);
            newBlock.Initialize(newBlock.transform.position, 0, match.originalRowIndex, match.originalColumnIndex);
            match.DestroyBlock();
            layer[match.originalRowIndex, match.originalColumnIndex] = newBlock;
        }

        return count;
    }

    /// <summary>
    /// Flood-fills from the block and keeps the group only if it has at least columnCount members.
    /// For example, in a 4-column layout a group of 3 yields an empty list.
    /// </summary>
    List<BaseBlockControl> DoNeighbourMatch(BaseBlockControl blockControl, List<BaseBlockControl> matches, bool useIgnoreList = true)
    {
        var requiredRows = selectedGridConfig.columnCount;
        if (!matches.Contains(blockControl))
            matches.Add(blockControl);

        var ignoreList = new List<BaseBlockControl>();
        GetNeghbourMatches(blockControl, ignoreList, matches, useIgnoreList);

        // The caller's list is filled in place, but a too-small group returns a new empty list, so
        // the caller must use the return value.
        return matches.Count >= requiredRows ? matches : new List<BaseBlockControl>();
    }

    /// <summary>
    /// Recursive four-way flood fill over layer 0 from the block's current indices. checkedList
    /// holds blocks already expanded from, which stops cycles, and currentList gathers every
    /// same-type non-None neighbour reached.
    /// </summary>
    List<BaseBlockControl> GetNeghbourMatches(BaseBlockControl blockControl, List<BaseBlockControl> checkedList, List<BaseBlockControl> currentList, bool useIgnoreList = true)
    {
        var blockIndex = new Vector2Int(blockControl.rowIndex, blockControl.columnIndex);

        // The first two probes change the second (column) index by -1 and +1, and the later two
        // change the first (row) index by +1 and -1.
        var top = GetItemByIndex(blockIndex.x, blockIndex.y - 1, currentList, useIgnoreList);
        if (top != null && top.currentTileType != BaseBlockControl.eTileTypes.None && top.currentTileType == blockControl.currentTileType && !checkedList.Contains(top))
        {
            if (!currentList.Contains(top))
                currentList.Add(top);

            if (!checkedList.Contains(blockControl))
                checkedList.Add(blockControl);

            GetNeghbourMatches(top, checkedList, currentList, useIgnoreList);
        }

        var bottom = GetItemByIndex(blockIndex.x, blockIndex.y + 1, currentList, useIgnoreList);
        if (bottom != null && bottom.currentTileType != BaseBlockControl.eTileTypes.None && bottom.currentTileType == blockControl.currentTileType && !checkedList.Contains(bottom))
        {
            if (!currentList.Contains(bottom))
                currentList.Add(bottom);

            if (!checkedList.Contains(blockControl))
                checkedList.Add(blockControl);

            GetNeghbourMatches(bottom, checkedList, currentList, useIgnoreList);
        }

        var left = GetItemByIndex(blockIndex.x + 1, blockIndex.y, currentList, useIgnoreList);
        if (left != null && left.currentTileType != BaseBlockControl.eTileTypes.None && left.currentTileType == blockControl.currentTileType && !checkedList.Contains(left))
        {
            if (!currentList.Contains(left))
                currentList.Add(left);

            if (!checkedList.Contains(blockControl))
                checkedList.Add(blockControl);

            GetNeghbourMatches(left, checkedList, currentList, useIgnoreList);
        }

        var right = GetItemByIndex(blockIndex.x - 1, blockIndex.y, currentList, useIgnoreList);
        if (right != null && right.currentTileType != BaseBlockControl.eTileTypes.None && right.currentTileType == blockControl.currentTileType && !checkedList.Contains(right))
        {
            if (!currentList.Contains(right))
                currentList.Add(right);

            if (!checkedList.Contains(blockControl))
                checkedList.Add(blockControl);

            GetNeghbourMatches(right, checkedList, currentList, useIgnoreList);
        }

        return currentList;
    }

    /// <summary>
    /// Returns null for out-of-range indices, and also for a block already in the list when
    /// useIgnoreList is true, so the flood fill skips blocks it has already gathered.
    /// </summary>
    BaseBlockControl GetItemByIndex(int rowIndex, int columnIndex, List<BaseBlockControl> ignoreList, bool useIgnoreList = true)
    {
        var layer = grid[0];

        var maxRow = layer.GetLength(0);
        var maxColumn = layer.GetLength(1);

        if (rowIndex < 0 || rowIndex >= maxRow || columnIndex < 0 || columnIndex >= maxColumn)
            return null;

        var item = layer[rowIndex, columnIndex];

        // With useIgnoreList false, only checkedList in the caller prevents revisiting a block.
        return (useIgnoreList && ignoreList.Contains(item)) ? null : item;
    }

    /// <summary>
    /// Locates the block in layer 0 and gathers its full-row and full-column matches into one list
    /// without duplicates.
    /// </summary>
    List<BaseBlockControl> DoLineMatch(BaseBlockControl blockControl)
    {
        List<BaseBlockControl> matches = new List<BaseBlockControl>();
        var layer = grid[0];

        for (int i = 0; i < layer.GetLength(0); i++)
        {
            for (int j = 0; j < layer.GetLength(1); j++)
            {
                if (layer[i, j] == blockControl)
                {
                    matches = CollectRowMatch(blockControl, 0, i, matches);
                    matches = CollectColumnMatch(blockControl, 0, j, matches);
                    break;
                }
            }

            // The outer scan stops only when something matched. A found block with no matches lets
            // scanning continue over the remaining rows.
            if (matches.Count > 0)
                break;
        }

        return matches;
    }

    /// <summary>
    /// Counts cells in the row that IsMatch the block's colour. Because the threshold equals
    /// columnCount, only a completely matching row is added.
    /// </summary>
    List<BaseBlockControl> CollectRowMatch(BaseBlockControl blockControl, int layerIndex, int rowIndex, List<BaseBlockControl> matches)
    {
        var requiredMatchCount = selectedGridConfig.columnCount;

        List<BaseBlockControl> sameMatches = new List<BaseBlockControl>();

        for (int columnIndex = 0; columnIndex < selectedGridConfig.columnCount; columnIndex++)
        {
            if (grid[layerIndex][rowIndex, columnIndex] != null && grid[layerIndex][rowIndex, columnIndex].IsMatch(blockControl.currentColorConfig))
            {
                sameMatches.Add(grid[layerIndex][rowIndex, columnIndex]);
            }
        }

        // Skips blocks already present, so a cell on both the full row and the full column is
        // counted once.
        if (sameMatches.Count >= requiredMatchCount)
            matches.AddRange(sameMatches.Where(m => !matches.Contains(m)));

        return matches;
    }

    /// <summary>
    /// Column counterpart of CollectRowMatch: every one of rowCount cells in the column must match.
    /// </summary>
    List<BaseBlockControl> CollectColumnMatch(BaseBlockControl blockControl, int layerIndex, int columnIndex, List<BaseBlockControl> matches)
    {
        var requiredMatchCount = selectedGridConfig.rowCount;

        List<BaseBlockControl> sameMatches = new List<BaseBlockControl>();

        for (int rowIndex = 0; rowIndex < selectedGridConfig.rowCount; rowIndex++)
        {
            if (grid[layerIndex][rowIndex, columnIndex] != null && grid[layerIndex][rowIndex, columnIndex].IsMatch(blockControl.currentColorConfig))
            {
                sameMatches.Add(grid[layerIndex][rowIndex, columnIndex]);
            }
        }
        
        if (sameMatches.Count >= requiredMatchCount)
            matches.AddRange(sameMatches.Where(m =>!matches.Contains(m)));

        return matches;
    }

    /// <summary>
    /// Vacates the block's cell in layer 0 when it starts moving. It must pair with BlockArrived at
    /// the destination indices, and a mismatch is only logged.
    /// </summary>
    public void BlockStartMovement(BaseBlockControl blockControl)
    {
        var layer = grid[0];

        if (layer[blockControl.rowIndex, blockControl.columnIndex] == blockControl)
        {
            layer[blockControl.rowIndex, blockControl.columnIndex] = null;
        }
        else
        {
            Debug.LogError("INVALID block move at: " + blockControl.rowIndex + ";" + blockControl.columnIndex);
        }
    }

    /// <summary>
    /// Occupies the destination cell, then scores its matches with a base of 5. An already filled
    /// cell is logged and left as it was.
    /// </summary>
    public void BlockArrived(BaseBlockControl blockControl)
    {
        var layer = grid[0];


        if (layer[blockControl.rowIndex, blockControl.columnIndex] == null)
        {
            layer[blockControl.rowIndex, blockControl.columnIndex] = blockControl;

            var matchCount = CheckMatch(blockControl);
            GameplayControl.Instance.AddScore((matchCount * 5) + 5);
        }
        else
        {
            Debug.LogError("INVALID block arrive at: " + blockControl.rowIndex + ";" + blockControl.columnIndex);
        }
    }

    /// <summary>
    /// Picks a random cell of the current layout and returns its local position at height 2. The x
    /// and z values follow the same column and row spacing as PlaceBlock.
    /// </summary>
    public Vector3 GetRandomBlockPosition()
    {
        var row = rnd.Next(0, selectedGridConfig.rowCount);
        var column = rnd.Next(0, selectedGridConfig.columnCount);

        return new Vector3(column * blockSpacing, 2, row * -blockSpacing);
    }

    /// <summary>
    /// Sets the index first, because SetupLayer, the camera call and ChangePillarColors all read
    /// selectedGridConfig.
    /// </summary>
    private void SelectGridConfig(int configIndex, Action callback = null)
    {
        selectedGridConfigIndex = configIndex;

        for(int i = 0; i < layerCount; i++)
        {
            SetupLayer(selectedGridConfig, i);
        }

        FollowCamera.Instance.ChangeTargetOrtho(selectedGridConfig.orthoSize);
        // Blocks are initialized over later frames, while the pillar recolouring below runs at
        // once.
        StartCoroutine(InitializeNewBlocks(callback));
        ChangePillarColors();
    }

    /// <summary>
    /// Applies the current layout to every existing pillar, skipping empty slots.
    /// </summary>
    private void ChangePillarColors()
    {
        for (int i = 0; i < pillarPositions.GetLength(0); i++)
        {
            for (int j = 0; j < pillarPositions.GetLength(1); j++)
            {
                if(pillarPositions[i, j] != null)
                {
                    pillarPositions[i, j].ChangePillarColor(selectedGridConfig);
                }
            }
        }
    }

    /// <summary>
    /// Initializes each uninitialized block with a 0.05 s realtime pause before each one and after
    /// each layer, so the board fills in regardless of timeScale. The callback runs only after all
    /// blocks are done.
    /// </summary>
    IEnumerator InitializeNewBlocks(Action callback = null)
    {
        int layerIndex = 0;
        // A copy, since a new layout selected meanwhile replaces the entries of grid.
        foreach (var layer in grid.ToList())
        {
            for (int i = 0; i < layer.GetLength(0); i++)
            {
                for (int j = 0; j < layer.GetLength(1); j++)
                {
                    if (layer[i, j] != null && !layer[i, j].initialized)
                    {
                        yield return new WaitForSecondsRealtime(.05f);
                        layer[i, j].Initialize(layer[i, j].transform.position, layerIndex, i, j);
                    }
                }
            }
            layerIndex++;
            yield return new WaitForSecondsRealtime(.05f);
        }

        callback?.Invoke();
    }

    /// <summary>
    /// Spawns a pillar under the cell and slides it up into place over 0.5 s of unscaled time.
    /// </summary>
    void CreatePillar(int rowIndex, int columnIndex)
    {
        // With one layer and a spacing of 1 this gives 6.2, so the pillar starts at y = -11.2 and
        // ends at y = -6.2.
        var pillarHeight = layerCount * blockSpacing + 5.2f;

        GameObject go = Instantiate(pillarObject);
        go.transform.SetParent(container);
        go.transform.localPosition = new Vector3(columnIndex * blockSpacing, -pillarHeight - 5, rowIndex * -blockSpacing);
        LeanTween.moveLocalY(go, -pillarHeight, .5f).setEase(pillarSpawnAnimationCurve).setIgnoreTimeScale(true);
        PillarControl pc = go.GetComponent<PillarControl>();
        
        pillarPositions[rowIndex, columnIndex] = pc;
    }

    /// <summary>
    /// Builds a new layer array for the layout, reusing blocks from the previous layer where the
    /// cell type still fits, and destroying or replacing the others. The result is stored at
    /// layerIndex, or appended when no previous layer exists.
    /// </summary>
    void SetupLayer(GridConfig gridConfig, int layerIndex)
    {
        if (layerIndex < 0)
            return;

        BaseBlockControl[,] newLayer = new BaseBlockControl[gridConfig.rowCount, gridConfig.columnCount];
        var prevLayer = layerIndex < grid.Count ? grid[layerIndex] : null;

        // Moving blocks are always destroyed and their cells cleared before the copy, so a rebuild
        // never carries a moving block over.
        foreach (var mBlock in movingBlocks)
        {
            var moving = mBlock as MovingBlockControl;
            moving.DestroyBlock();
            prevLayer[moving.rowIndex, moving.columnIndex] = null;
        }
        movingBlocks.Clear();

        for (int i = 0; i < gridConfig.rowCount; i++)
        {
            for (int j = 0; j < gridConfig.columnCount; j++)
            {
                // The previous block is copied when the cell lies inside the old bounds. The
                // checks below then decide whether it stays.
                newLayer[i, j] = (prevLayer != null && i < prevLayer.GetLength(0) && j < prevLayer.GetLength(1)) ? prevLayer[i, j] : null;

                //block type is empty
                if (prevLayer != null && i < prevLayer.GetLength(0) && j < prevLayer.GetLength(1) && prevLayer[i, j] != null && gridConfig.GetBlockType(i, j) == GridConfig.eBlockTypes.Empty)
                {
                    // A cell that becomes Empty loses both its block and its pillar.
                    prevLayer[i, j].DestroyBlock();
                    newLayer[i, j] = null;

                    if (pillarPositions[i, j] != null)
                    {
                        pillarPositions[i, j].DestroyPillar();
                        pillarPositions[i, j] = null;
                    }
                }
                else// if block is replaceable
                {
                    // Null when the cell lies outside the old layer or held no block.
                    var prevBlock = (prevLayer == null || i >= prevLayer.GetLength(0) || j >= prevLayer.GetLength(1)) ? null : prevLayer[i, j];

                    //position was empty and block is colored or moving
                    if ((prevLayer == null || i >= prevLayer.GetLength(0) || j >= prevLayer.GetLength(1)) || prevBlock == null)
                    {
                        // Only Color and Moving cells get a new block. Any other type leaves the
                        // cell null.
                        if (gridConfig.GetBlockType(i, j) == GridConfig.eBlockTypes.Color || gridConfig.GetBlockType(i, j) == GridConfig.eBlockTypes.Moving)
                        {
                            newLayer[i, j] = PlaceBlock(GetBlockPrefabByType(gridConfig.GetBlockType(i, j)), i, j, layerIndex);
                        }
                    }
                    else if((prevLayer == null || i >= prevLayer.GetLength(0) || j >= prevLayer.GetLength(1)) || (prevBlock != null && prevBlock.blockType != gridConfig.GetBlockType(i, j)))
                    {
                        // A block whose type differs from the new cell type is replaced only when
                        // the new type is Color or Moving. Otherwise the old block stays in the
                        // new layer.
                        if (gridConfig.GetBlockType(i, j) == GridConfig.eBlockTypes.Color || gridConfig.GetBlockType(i, j) == GridConfig.eBlockTypes.Moving)
                        {
                            prevLayer[i, j].DestroyBlock();
                            newLayer[i, j] = null;

                            if (pillarPositions[i, j] != null)
                            {
                                pillarPositions[i, j].DestroyPillar();
                                pillarPositions[i, j] = null;
                            }

                            newLayer[i, j] = PlaceBlock(GetBlockPrefabByType(gridConfig.GetBlockType(i, j)), i, j, layerIndex);
                        }
                    }
                }
            }
        }

        // Blocks beyond the new bounds were never copied into newLayer, so they are destroyed
        // here.
        if (prevLayer != null)
        {
            // delete previous out of bound blocks
            for (int i = 0; i < prevLayer.GetLength(0); i++)
            {
                for (int j = 0; j < prevLayer.GetLength(1); j++)
                {
                    if (prevLayer[i, j] == null)
                        continue;

                    if (i >= newLayer.GetLength(0) || j >= newLayer.GetLength(1))
                    {
                        prevLayer[i, j].DestroyBlock();
                    }
                }
            }
        }

        // Replace or append depends on whether a previous layer existed, which keeps the grid
        // index equal to layerIndex.
        if (prevLayer != null)
        {
            grid[layerIndex] = newLayer;
        }
        else
        {
            grid.Add(newLayer);
        }
    }

    /// <summary>
    /// Spawns a prefab copy under the container at the cell's local position, hidden at zero scale,
    /// with a random quarter-turn rotation.
    /// </summary>
    BaseBlockControl PlaceBlock(BaseBlockControl block, int rowIndex, int columnIndex, int layerIndex)
    {
        var newBlock = Instantiate(block);
        newBlock.name = "[" + layerIndex + "]Block_" + rowIndex + "," + columnIndex;
        newBlock.transform.SetParent(container);
        newBlock.transform.localScale = Vector3.zero;
        // Range(0, 5) with ints gives 0 to 4, so each of the two angles is one of 0, 90, 180, 270
        // or 360 degrees.
        newBlock.transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0, 5) * 90, 0, UnityEngine.Random.Range(0, 5) * 90);
        newBlock.transform.localPosition = new Vector3(columnIndex * blockSpacing, -layerIndex * blockSpacing, rowIndex * -blockSpacing);

        // Only Color blocks get a pillar, and only where the slot is empty, so a replaced block
        // reuses an existing pillar.
        if (pillarPositions[rowIndex, columnIndex] == null && block.blockType == GridConfig.eBlockTypes.Color)
            CreatePillar(rowIndex, columnIndex);

        if (newBlock.blockType == GridConfig.eBlockTypes.Moving)
            movingBlocks.Add(newBlock);

        return newBlock;
    }

    /// <summary>
    /// Returns the first prefab with that block type, or null when none is listed.
    /// </summary>
    BaseBlockControl GetBlockPrefabByType(GridConfig.eBlockTypes blockType)
    {
        return blockObjects.FirstOrDefault(m => m.blockType == blockType);
    }

    /// <summary>
    /// Drops all layer and moving-block references and destroys every child of the container,
    /// including pillars. pillarPositions is left as it is, so callers reset it.
    /// </summary>
    public void ClearBlock()
    {
        grid.Clear();
        movingBlocks.Clear();

        // Unity's Destroy takes effect at the end of the frame, so childCount stays stable during
        // this forward loop.
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    public void ClearAll()
    {
        // Runs the staged teardown as a coroutine so the destruction plays out over several
        // frames.
        StartCoroutine(StartClearAll());
    }

    /// <summary>
    /// Removes the board piece by piece: moving blocks first, then each pillar and block of layer 0
    /// with short realtime pauses, and finally all references.
    /// </summary>
    IEnumerator StartClearAll()
    {
        // Only blocks still in motion are destroyed here. The others remain in layer 0 and are
        // removed by the loop below.
        foreach (var moving in movingBlocks)
        {
            var mov = moving as MovingBlockControl;
            if (mov != null && mov.isMoving)
                mov.DestroyBlock();
        }

        movingBlocks.Clear();

        // Iterates layer 0's bounds, so pillars outside those bounds are not destroyed, although
        // their slots are cleared at the end.
        if (grid.Count > 0)
        {
            var firstLayer = grid[0];

            for (int i = 0; i < firstLayer.GetLength(0); i++)
            {
                for (int j = 0; j < firstLayer.GetLength(1); j++)
                {
                    if (pillarPositions[i, j] != null)
                    {
                        pillarPositions[i, j].DestroyPillar();
                        yield return new WaitForSecondsRealtime(.02f);
                    }

                    if (firstLayer[i, j] != null)
                    {
                        firstLayer[i, j].DestroyBlock();
                        yield return new WaitForSecondsRealtime(.04f);
                    }
                }
            }
        }

        // The grid is emptied only after the staged destruction, so it still holds layer 0 during
        // the delays.
        grid.Clear();

        for (int i = 0; i < pillarPositions.GetLength(0); i++)
        {
            for (int j = 0; j < pillarPositions.GetLength(1); j++)
            {
                pillarPositions[i, j] = null;
            }
        }
    }

    /// <summary>
    /// True while any block in layer 0 is still uncoloured (None). Empty cells do not count as
    /// moves.
    /// </summary>
    bool HasMoreMoves()
    {
        var layer = grid[0];

        for (int i = 0; i < layer.GetLength(0); i++)
        {
            for (int j = 0; j < layer.GetLength(1); j++)
            {
                if (layer[i, j] != null)
                {
                    if (layer[i, j].currentTileType == BaseBlockControl.eTileTypes.None)
                    { 
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
