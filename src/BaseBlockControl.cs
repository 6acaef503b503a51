/*
 * Controls one grid block. Initialize stores the block's layer, row and column, runs the
 * LateInitialize hook for subclasses, and then plays a spawn animation that grows the block from
 * zero scale as it rises one block spacing into place. Changing the tile type plays a
 * squash-and-bounce coroutine, with an optional particle, and recolors the child renderer from the
 * color config for that type. IsMatch compares tile types through those configs. DestroyBlock
 * cancels running coroutines and tweens, plays a shrink-and-drop animation that is longer while
 * gameplay is ending, and then destroys the GameObject.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseBlockControl : MonoBehaviour
{
    public enum eTileTypes { None, Purple, Orange, Blue, Pink, Black }

    /// <summary>
    /// Set to true in Initialize and never reset by this class.
    /// </summary>
    public bool initialized { get; private set; }
    public int layerIndex { get; private set; }
    public int rowIndex { get; protected set; }
    public int columnIndex { get; protected set; }
    /// <summary>
    /// These keep the spawn cell. rowIndex and columnIndex can drift from them, because
    /// MovingBlockControl rewrites those after each move.
    /// </summary>
    public int originalRowIndex { get; protected set; }
    public int originalColumnIndex { get; protected set; }

    public eTileTypes currentTileType { get; private set; }

    /// <summary>
    /// Looked up from the ColorConfigurations singleton on every access, so it follows
    /// currentTileType. Callers here check it for null.
    /// </summary>
    public ColorConfigurations.ColorConfig currentColorConfig
    {
        get { return ZalvovexUtils.Singleton<ColorConfigurations>.Instance.GetConfigByType(this.currentTileType); }
    }

    public GridConfig.eBlockTypes blockType;

    [Header("ActivateAnimationSettings")]
    public float bounceAnimationTime = 1f;
    public float scaleDownAnimationTime = 1f;

    public AnimationCurve activateBounceAnimationCurve;

    public GameObject activateParticleEffect;

    [Header("SpawnAnimationSettings")]
    public float spawnMovementTime = 1f;
    public float spawnScaleTime = 0.8f;

    public AnimationCurve spawnAnimationCurve;

    /// <summary>
    /// Captured in Awake, before StartSpawnAnimation zeroes the scale. The spawn and change
    /// animations both tween back to this value.
    /// </summary>
    private Vector3 originalScale;

    private void Awake()
    {
        this.originalScale = this.transform.localScale;
    }

    /// <summary>
    /// The indices are set before LateInitialize because subclasses read them there;
    /// MovingBlockControl fetches its movement config by row and column.
    /// </summary>
    public void Initialize(Vector3 targetPosition, int layerIndex, int rowIndex, int columnIndex)
    {
        this.initialized = true;
        this.rowIndex = this.originalRowIndex = rowIndex;
        this.columnIndex = this.originalColumnIndex = columnIndex;
        this.layerIndex = layerIndex;

        this.LateInitialize();

        this.StartSpawnAnimation(targetPosition);
    }

    protected virtual void LateInitialize()
    {

    }

    /// <summary>
    /// Keeps the current tile type and only replays the change animation, always with a particle.
    /// </summary>
    public void ChangeTileType()
    {
        this.PlayerChangeAnimation(true);
    }

    public void ChangeTileType(eTileTypes tileType, bool createParticle = true)
    {
        this.currentTileType = tileType;

        this.PlayerChangeAnimation(createParticle);
    }

    /// <summary>
    /// Both configs must be non-null and the block's type must not be None, so two None blocks
    /// never match.
    /// </summary>
    public bool IsMatch(ColorConfigurations.ColorConfig config)
    {
        return this.currentColorConfig != null && config != null && this.currentColorConfig.tileType != eTileTypes.None && this.currentColorConfig.tileType == config.tileType;
    }

    public void DestroyBlock()
    {
        this.StartDestroyAnimation();
    }

    /// <summary>
    /// The coroutine only animates scale. The colors are written at once, while the squash runs,
    /// and only on the first Renderer found in the children.
    /// </summary>
    private void PlayerChangeAnimation(bool createParticle = true)
    {
        this.StartCoroutine(this.ChangeAnimation(createParticle));

        if (this.currentColorConfig != null)
        {
            var renderer = this.GetComponentInChildren<Renderer>();
            // Reading Unity's Renderer.material gives this renderer its own material instance, so
            // the three colors affect only this block.
            renderer.material.SetColor("_Color1_B", this.currentColorConfig.color.backColor);
            renderer.material.SetColor("_Color1_R", this.currentColorConfig.color.rightColor);
            renderer.material.SetColor("_Color1_T", this.currentColorConfig.color.topColor);
        }
    }

    private void StartSpawnAnimation(Vector3 targetPosition)
    {
        // The block starts at zero scale, one blockSpacing below its target, so the spawn reads as
        // a rise into place.
        this.transform.localScale = Vector3.zero;
        this.transform.position = targetPosition + Vector3.down * ZalvovexUtils.Singleton<GridControl>.Instance.blockSpacing;

        this.StartCoroutine(this.SpawnAnimation(targetPosition));
    }

    private void StartDestroyAnimation()
    {
        // Stops the spawn and change coroutines and their tweens so they cannot resize the block
        // while it is being destroyed.
        this.StopAllCoroutines();
        LeanTween.cancel(this.gameObject);
        this.StartCoroutine(this.DestroyAnimation());
    }

    #region Animation Coroutines

    /// <summary>
    /// Scale and move tweens run together, but the wait covers only the movement time. With the
    /// defaults, the 0.8 s scale finishes before the 1 s move.
    /// </summary>
    private IEnumerator SpawnAnimation(Vector3 targetPosition)
    {
        LeanTween.scale(this.gameObject, this.originalScale, spawnScaleTime).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
        LeanTween.move(this.gameObject, targetPosition, spawnMovementTime).setEase(this.spawnAnimationCurve).setIgnoreTimeScale(true);

        yield return new WaitForSeconds(spawnMovementTime);
    }

    private IEnumerator DestroyAnimation()
    {
        // The ending branch scales to 0.3 over 1.8 s and falls 10 units over 2 s, waiting 2 s. The
        // normal branch shrinks to zero and drops one blockSpacing over the spawn times. A missing
        // GameplayControl takes the normal branch.
        if (ZalvovexUtils.Singleton<GameplayControl>.Instance != null && ZalvovexUtils.Singleton<GameplayControl>.Instance.gameStateManager.gameplayState == GameStateManager.GameplayStates.ENDING)
        {
            LeanTween.scale(this.gameObject, Vector3.one * 0.3f, 1.8f).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
            LeanTween.move(this.gameObject, this.transform.position + Vector3.down * 10, 2).setEase(spawnAnimationCurve).setIgnoreTimeScale(true);

            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            LeanTween.scale(this.gameObject, Vector3.zero, spawnScaleTime).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
            LeanTween.move(this.gameObject, this.transform.position + Vector3.down * ZalvovexUtils.Singleton<GridControl>.Instance.blockSpacing, spawnMovementTime).setEase(spawnAnimationCurve).setIgnoreTimeScale(true);

            yield return new WaitForSeconds(spawnMovementTime);
        }

        // Runs only after the wait, so the tween has finished before the object is removed.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Squashes to 90% of the original scale, then bounces back along activateBounceAnimationCurve.
    /// With the defaults of 1 s each, the change takes 2 s, after which the optional callback runs.
    /// </summary>
    private IEnumerator ChangeAnimation(bool createParticle = true, Action callback = null)
    {
        if (createParticle)
        {
            // The particle is parented to the block so it follows it. Its world rotation is reset
            // and it is placed 0.5 units above the block's center.
            var particle = GameObject.Instantiate(this.activateParticleEffect, this.transform);
            particle.gameObject.transform.rotation = Quaternion.identity;
            particle.gameObject.transform.position = this.transform.position + Vector3.up * 0.5f;
        }

        LeanTween.scale(this.gameObject, this.originalScale * 0.9f, this.scaleDownAnimationTime);

        yield return new WaitForSeconds(this.scaleDownAnimationTime);

        LeanTween.scale(this.gameObject, originalScale, this.bounceAnimationTime).setEase(this.activateBounceAnimationCurve);

        yield return new WaitForSeconds(this.bounceAnimationTime);

        if (callback != null)
        {
            callback();
        }
    }

    #endregion
}
