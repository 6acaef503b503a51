/*
 * Turns mouse swipes into one-tile steps for the CharacterControl that owns it. Input is read only
 * while the ball is airborne. A press records a start point, and the first drag past the threshold
 * picks a direction, sets a world target one blockSpacing from the current tile and advances the
 * row/column index. Input then stays locked until release. Every update eases x and z toward the
 * target with SmoothDamp, leaving y to physics.
 */
using UnityEngine;
using static ZalvovexUtils;

public class CharactermovementControl
{
    /// <summary>
    /// True after release and false once a swipe is handled, so each press yields at most one step.
    /// </summary>
    bool enableInput;
    Vector2? startMousePosition;
    Vector3? movementTarget;
    /// <summary>
    /// x holds the row index and y the column index, used only for the grid bounds check.
    /// </summary>
    Vector2 movementTargetIndex;
    /// <summary>
    /// SmoothDamp's running velocity, carried between frames.
    /// </summary>
    Vector3 velocity;

    CharacterControl characterControl;

    public MoveDirections movementDirection { get; private set; }
    public MoveDirections? enabledDirection { get; private set; }

    public enum MoveDirections
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    public void InitMovementComponent(CharacterControl characterControl)
    {
        movementDirection = MoveDirections.None;
        this.characterControl = characterControl;
        BaseBlockControl currentBlock = characterControl.GetBlock(characterControl.transform.position);
        if (currentBlock != null)
            movementTargetIndex = new Vector2(currentBlock.rowIndex, currentBlock.columnIndex);
    }

    public void Update()
    {
        if (!characterControl.isGrounded)
        {
            InputUpdate();
        }
        MovementUpdate();
    }

    void MovementUpdate()
    {
        if (!movementTarget.HasValue)
            return;

        // Keeps the current y so only horizontal position is eased, and physics keeps control of
        // the bounce.
        Vector3 tempTarget = new Vector3(movementTarget.Value.x, characterControl.transform.position.y, movementTarget.Value.z);
        characterControl.transform.position = Vector3.SmoothDamp(characterControl.transform.position, tempTarget, ref velocity, Time.deltaTime * characterControl.movementSpeed);

    }

    void InputUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            if (!startMousePosition.HasValue)
            {
                startMousePosition = Input.mousePosition;
            }

            if (enableInput)
            {
                UpdateMovement();
            }
        }
        else
        {
            movementDirection = MoveDirections.None;
            startMousePosition = null;
            enableInput = true;
        }
    }

    void UpdateMovement()
    {
        // Measured from the press point, not from the previous frame.
        Vector2 delta = ((Vector2)Input.mousePosition) - startMousePosition.Value;
        if (delta.magnitude < characterControl.moveThreshold) // take threshold into account
        {
            return;
        }

        // rotate the coordinate system 40 degrees
        float angle = 0.6981317f;
        // Rotates the swipe by 40° counterclockwise to match the grid's diagonal view. A right
        // swipe (10,0) becomes (7.66, 6.43) and reads as Right, and an up swipe (0,10) becomes
        // (-6.43, 7.66) and reads as Up. Ties go to the vertical branch.
        float x = delta.x * Mathf.Cos(angle) - delta.y * Mathf.Sin(angle);
        float y = delta.x * Mathf.Sin(angle) + delta.y * Mathf.Cos(angle);

        // chose direction
        if (Mathf.Abs(x) > Mathf.Abs(y)) //horizontal
        {
            UpdateHorizontalMovement(x);
        }
        else // vertical
        {
            UpdateVerticalMovement(y);
        }

        if (movementDirection != MoveDirections.None)
        {
            // Returns before enableInput is cleared, so a disallowed direction does not use up the
            // press.
            if (enabledDirection.HasValue && enabledDirection.Value != movementDirection)
                return;

            BaseBlockControl currentBlock = characterControl.GetBlock(characterControl.transform.position);
            // Without a block underneath, the step starts from the ball's own position.
            Vector3 currentBlockPos = (currentBlock == null) ? characterControl.gameObject.transform.position : currentBlock.transform.position;
            Vector2 targetIndex = movementTargetIndex;
            // Right and Left move along z and change the row, while Up and Down move along x and
            // change the column. From tile (0,0,0) with spacing 1, Right targets (0,0,-1) and row
            // + 1.
            switch (movementDirection)
            {
                case MoveDirections.Right:
                    movementTarget = currentBlockPos + Vector3.back * GridControl.Instance.blockSpacing;
                    targetIndex.x += 1;
                    break;
                case MoveDirections.Left:
                    movementTarget = currentBlockPos + Vector3.forward * GridControl.Instance.blockSpacing;
                    targetIndex.x -= 1;
                    break;
                case MoveDirections.Up:
                    movementTarget = currentBlockPos + Vector3.right * GridControl.Instance.blockSpacing;
                    targetIndex.y += 1;
                    break;
                case MoveDirections.Down:
                    movementTarget = currentBlockPos + Vector3.left * GridControl.Instance.blockSpacing;
                    targetIndex.y -= 1;
                    break;
            }
            // x (the row) is checked against rowCount and y (the column) against columnCount. An
            // out-of-grid step keeps the ball on its current tile and leaves the index unchanged.
            if (targetIndex.x > GridControl.Instance.selectedGridConfig.rowCount - 1 ||
            targetIndex.x < 0 ||
            targetIndex.y > GridControl.Instance.selectedGridConfig.columnCount - 1 ||
            targetIndex.y < 0)
            {
                movementTarget = currentBlockPos;
            }
            else
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlaySound("move");
                movementTargetIndex = targetIndex;
            }
        }

        // Locks input even after an out-of-grid step, until the button is released.
        enableInput = false;
    }

    void UpdateHorizontalMovement(float horizontalDir)
    {
        movementDirection = (horizontalDir < 0) ? MoveDirections.Left : MoveDirections.Right;
    }

    void UpdateVerticalMovement(float verticalDir)
    {
        movementDirection = (verticalDir < 0) ? MoveDirections.Down : MoveDirections.Up;
    }

    public void SetEnabledDirection(MoveDirections direction)
    {
        enabledDirection = direction;
    }

    public void ResetForcedDirection()
    {
        // Null lets swipes in any direction move the ball.
        enabledDirection = null;
    }

    /// <summary>
    /// Clears the target and sets the index to (0,0), but leaves enabledDirection and the
    /// SmoothDamp velocity unchanged.
    /// </summary>
    public void ResetMovement()
    {
        movementTarget = null;
        movementTargetIndex = Vector2.zero;
        movementDirection = MoveDirections.None;
    }
}
