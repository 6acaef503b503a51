/*
 * A block that steps one grid cell at a time, cycling through the movement configs fetched for its
 * starting cell. Each step waits its delay, tweens the local position to the neighbouring cell,
 * and tells GridControl when movement starts and when the block arrives. The row and column are
 * updated between those two calls, and then the next step is scheduled. With fewer than two
 * configs an error is logged and the block never moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingBlockControl : BaseBlockControl
{
    public bool isMoving { get; private set; }

    /// <summary>
    /// Starts at -1 so the first SetNextAnimation increment selects entry 0.
    /// </summary>
    private int currentMovement;

    private List<GridConfig.MovingTileConfig> movementConfig;

    [SerializeField]
    public float movemenTime = 1;

    public AnimationCurve movementCurve;

    protected override void LateInitialize()
    {
        this.currentMovement = -1;

        this.movementConfig = ZalvovexUtils.Singleton<GridControl>.Instance.selectedGridConfig.GetMovementConfigForBlock(this.rowIndex, this.columnIndex);
        if (this.movementConfig.Count <= 1)
        {
            Debug.LogError("Invalid moving config for: (" + this.rowIndex + ";" + this.columnIndex + ")");
            return;
        }

        this.SetNextAnimation();
    }

    /// <summary>
    /// Wraps to the start. With 3 configs, the steps run 0, 1, 2, 0, and so on.
    /// </summary>
    private void SetNextAnimation()
    {
        this.currentMovement++;
        if (this.currentMovement > this.movementConfig.Count - 1)
        {
            this.currentMovement = 0;
        }

        StartCoroutine(this.StartMovement());
    }

    private IEnumerator StartMovement()
    {
        yield return new WaitForSeconds(this.movementConfig[this.currentMovement].movementDelay);

        // isMoving is true only during the tween, not during the delay before it.
        this.isMoving = true;

        var targetIndex = this.CalculateTargetIndex();

        // Local position is built as x from the column, y from the negated layer and z from the
        // negated row. With spacing 2, target (row 3, col 1) and layer 0, this gives (2, 0, -6).
        Vector3 targetPos = new Vector3(targetIndex.y * ZalvovexUtils.Singleton<GridControl>.Instance.blockSpacing,
                                        -this.layerIndex * ZalvovexUtils.Singleton<GridControl>.Instance.blockSpacing,
                                        targetIndex.x * -ZalvovexUtils.Singleton<GridControl>.Instance.blockSpacing);
        
        LeanTween.moveLocal(this.gameObject, targetPos, this.movemenTime).setEase(this.movementCurve);

        // Called after the tween starts but while rowIndex and columnIndex still hold the old
        // cell. BlockArrived later sees the new one.
        ZalvovexUtils.Singleton<GridControl>.Instance.BlockStartMovement(this);

        yield return new WaitForSeconds(this.movemenTime);

        this.isMoving = false;

        rowIndex = targetIndex.x;
        columnIndex = targetIndex.y;

        ZalvovexUtils.Singleton<GridControl>.Instance.BlockArrived(this);

        this.SetNextAnimation();
    }

    /// <summary>
    /// Up and Down change the column and Left and Right change the row. Any other direction returns
    /// the current cell, so that step moves in place.
    /// </summary>
    private Vector2Int CalculateTargetIndex()
    {
        switch (movementConfig[this.currentMovement].movementDir)
        {
            case GridConfig.eMovingBlockDirections.Up:
                return new Vector2Int(this.rowIndex, this.columnIndex + 1);
            case GridConfig.eMovingBlockDirections.Down:
                return new Vector2Int(this.rowIndex, this.columnIndex - 1);
            case GridConfig.eMovingBlockDirections.Left:
                return new Vector2Int(this.rowIndex - 1, this.columnIndex);
            case GridConfig.eMovingBlockDirections.Right:
                return new Vector2Int(this.rowIndex + 1, this.columnIndex);
        }

        return new Vector2Int(this.rowIndex, this.columnIndex);
    }
}
