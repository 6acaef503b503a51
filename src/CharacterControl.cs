/*
 * Drives a physics ball that bounces across a tile grid. Awake caches the Rigidbody, the child
 * Renderer and the start position. It then builds a CharactermovementControl, which reads swipes
 * and steers the ball on each Update. FixedUpdate checks for ground with a small sphere overlap on
 * the tile layer. When the ball is grounded and not already mid-jump, it bounces the ball, has
 * GameplayControl or TutorialControl run the current event, and shakes the follow camera. Update
 * keeps a blob shadow under the ball, stops while gameplay is paused, and ends the game once the
 * ball drops to local y -4 or lower.
 */
using System;
using UnityEngine;
using static ZalvovexUtils;

[RequireComponent(typeof(Rigidbody))]
public class CharacterControl : Singleton<CharacterControl>
{
    /// <summary>
    /// Radius of the ground-check sphere, which Jump also reuses as the delay in seconds before
    /// isJumping clears.
    /// </summary>
    const float OverlapRadius = 0.05f;

    /// <summary>
    /// Set by Jump and cleared shortly after, so FixedUpdate does not trigger the same tile again
    /// while the sphere still touches it just after launch.
    /// </summary>
    bool isJumping;

    Vector3 originalScale;
    /// <summary>
    /// Captured once in Initialize, and ResetCharacter moves the ball back here.
    /// </summary>
    Vector3 originalPostion;

    Renderer characterRenderer;

    public Transform groundCheck;
    public GameObject shadowObject;
    public LayerMask shadowLayerMask;
    public Texture rainbowTexture;

    public Color rimColor;
    public Color rainbowRimColor;

    /// <summary>
    /// Recomputed every FixedUpdate, and the movement component accepts swipe input only while this
    /// is false.
    /// </summary>
    public bool isGrounded { get; private set; }
    public bool enableMovement = true;

    /// <summary>
    /// Minimum swipe length in screen pixels, measured from the press point, before a swipe picks a
    /// direction.
    /// </summary>
    public float moveThreshold = 5f;
    public float jumpingForce = 200f;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the SmoothDamp smooth time, so larger values settle
    /// more slowly: at 60 fps, 10 gives about 0.17 s.
    /// </summary>
    public float movementSpeed = 10f;

    public Rigidbody rigid { get; private set; }
    public CharactermovementControl characterMovement {get; private set;}

    public bool enableRainbowRimColor = true;

    /*
        UnityEVENTS
    */
    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        rigid = GetComponent<Rigidbody>();
        characterRenderer = GetComponentInChildren<Renderer>();

        originalScale = transform.localScale;
        originalPostion = transform.position;

        characterMovement = new CharactermovementControl();
        // InitMovementComponent looks up the block under the start position to seed the grid
        // index, so the transform must already be in place.
        characterMovement.InitMovementComponent(this);

        isJumping = false;

        // Starts with the normal look: no texture, rim in rimColor and colour correction on, the
        // same settings ColorizeCharacter restores.
        characterRenderer.material.SetTexture("_MainTexture", null);
        characterRenderer.material.SetColor("_RimColor", rimColor);
        characterRenderer.material.SetFloat("_ColorCorrectionEnable", 1);
    }

    void Update()
    {
        // Placed before the pause check so the shadow keeps tracking while paused.
        PlaceShadow();

        if (GameplayControl.Instance != null && GameplayControl.Instance.isPaused)
            return;

        if (GameplayControl.Instance != null) // failcheck
        {
            // Ending the game returns early, so movement is not updated on the frame the ball is
            // lost.
            if (transform.localPosition.y <= -4)
            {
                GameplayControl.Instance.EndGame();
                return;
            }
        }


        if (enableMovement && characterMovement != null)
        {
            characterMovement.Update();
        }
    }

    void PlaceShadow()
    {
        if (shadowObject != null)
        {
            RaycastHit hit;
            // Vector2.down converts to (0, -1, 0), and the ray tests all layers up to 1000 units
            // below.
            if (Physics.Raycast(transform.position, Vector2.down, out hit, 1000f))
            {
                shadowObject.SetActive(true);
                Vector3 newPosition = hit.point;
                newPosition.y += 0.1f;
                shadowObject.transform.position = newPosition;
                float distance = Mathf.Abs(transform.position.y - shadowObject.transform.position.y);
                // The shadow shrinks with height: a distance of 0.1 gives a scale of 0.39, and at
                // 2 units or more it stays at 0.2.
                shadowObject.transform.localScale = Vector3.Lerp(Vector3.one * 0.4f, Vector3.one * 0.2f, Mathf.Clamp01(distance / 2f));

            }
            else
            {
                shadowObject.SetActive(false);
            }
        }
    }

    void FixedUpdate()
    {
        // Only colliders on the tile layer count as ground, and groundCheck must be assigned.
        isGrounded = Physics.OverlapSphere(groundCheck.position, OverlapRadius, LayerConfiguration.Instance.tileLayer).Length > 0;

        if (isGrounded && !isJumping)
        {
            // Landing both bounces the ball and runs the current event, so each tile touch is one
            // gameplay step.
            ActivateCurrentBlock();
            if (FollowCamera.Instance != null)
                FollowCamera.Instance.Shake();
        }
    }

    /*
        PUBLIC METHODS
    */
    public void FreezeCharacter()
    {
        // The Rigidbody is fetched lazily so these setters also work when called before Awake.
        if (rigid == null)
            rigid = GetComponent<Rigidbody>();
        rigid.constraints = RigidbodyConstraints.FreezeAll;
    }

    public void UnFreezCharacter()
    {
        if (rigid == null)
            rigid = GetComponent<Rigidbody>();
        rigid.constraints = RigidbodyConstraints.None;
    }

    public void ChangeCharacterMass(float targetMass)
    {
        if (rigid == null)
            rigid = GetComponent<Rigidbody>();
        rigid.mass = targetMass;
    }

    /// <summary>
    /// Zeroes velocity, returns the ball to its start position, sets the movement index to (0,0)
    /// and the tint to white, but leaves any running tween alone.
    /// </summary>
    public void ResetCharacter()
    {
        isJumping = false;
        isGrounded = false;
        rigid.velocity = Vector3.zero;
        transform.position = originalPostion;
        characterMovement.ResetMovement();
        characterRenderer.material.SetColor("_TintColor", Color.white);
    }

    /// <summary>
    /// Cancels any running tween on this object so two colour tweens do not overwrite each other.
    /// It restores the normal material settings, then tweens _TintColor from its current value to
    /// the target over 0.5 s. With ignoreTimeScale set, the tween also runs at time scale 0.
    /// </summary>
    public void ColorizeCharacter(ColorConfigurations.BlockColor selectedColor, bool ignoreTimeScale = false)
    {
        LeanTween.cancel(gameObject);
        characterRenderer.material.SetTexture("_MainTexture", null);
        characterRenderer.material.SetFloat("_RimEnable", 1);
        characterRenderer.material.SetColor("_RimColor", rimColor);
        characterRenderer.material.SetFloat("_ColorCorrectionEnable", 1);
        LeanTween.value(gameObject, characterRenderer.material.GetColor("_TintColor"), selectedColor.characterColor, .5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(
            (Color val) =>
            {
                characterRenderer.material.SetColor("_TintColor", val);
            }).setIgnoreTimeScale(ignoreTimeScale);
    }

    /// <summary>
    /// White tint and colour correction off let rainbowTexture show unmodified. The rim takes
    /// rainbowRimColor or is switched off, and ColorizeCharacter turns it back on.
    /// </summary>
    public void SetRainbowColor()
    {
        LeanTween.cancel(gameObject);
        characterRenderer.material.SetColor("_TintColor", Color.white);
        if (enableRainbowRimColor)
            characterRenderer.material.SetColor("_RimColor", rainbowRimColor);
        else
            characterRenderer.material.SetFloat("_RimEnable", 0);
        characterRenderer.material.SetFloat("_ColorCorrectionEnable", 0);
        characterRenderer.material.SetTexture("_MainTexture", rainbowTexture);
    }

    /*
        PRIVATE METHODS
    */
    void ActivateCurrentBlock()
    {
        // The bounce comes first, and GameplayControl takes precedence over TutorialControl when
        // both exist.
        Jump();

        if (GameplayControl.Instance != null)
        {
            GameplayControl.Instance.ExceCurrentEvent();
        }
        else if (TutorialControl.Instance != null)
        {
            TutorialControl.Instance.ExceCurrentEvent();
        }
        else // just for testing
        {
            BaseBlockControl currentBlock = GetBlock(transform.position);
            if (currentBlock != null)
            {
                // Random.Range with ints excludes the upper bound, so the tile type is cast from 1
                // to 4.
                int randNum = UnityEngine.Random.Range(1, 5);
                currentBlock.ChangeTileType((BaseBlockControl.eTileTypes)randNum, true);
            }
        }
    }

    void Jump()
    {
        isJumping = true;
        // Zeroing velocity first makes every bounce the same height whatever the fall speed. The
        // impulse adds jumpingForce / mass of upward speed, so 200 on a mass of 50 gives 4
        // units/s.
        rigid.velocity = Vector3.zero;
        rigid.AddForce(Vector3.up * jumpingForce, ForceMode.Impulse);

        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySound("impact");

        // Clears isJumping after OverlapRadius (0.05) seconds, long enough for the ball to leave
        // the sphere check.
        this.DelayedCall(OverlapRadius, () =>
        {
            isJumping = false;
        }, false);
    }

    public BaseBlockControl GetBlock(Vector3 position)
    {
        // Casts from 30 units above downward for 50 units, covering tiles from 30 above to 20
        // below the position.
        Vector3 stratPos = position + Vector3.up * 30f;
        RaycastHit[] hits = Physics.RaycastAll(stratPos, Vector3.down, 50f, LayerConfiguration.Instance.tileLayer);
        if (hits.Length == 0)
        {
            return null;
        }

        foreach (RaycastHit hit in hits)
        {
            BaseBlockControl block = hit.collider.GetComponent<BaseBlockControl>();
            // Returns the first block in the hit array whose layerIndex is 0, skipping tile
            // colliders without BaseBlockControl.
            if (block != null && block.layerIndex == 0)
                return block;
        }
        return null;
    }

    /// <summary>
    /// Returns null when no layer-0 block lies under the ball, so callers can tell that there is no
    /// tile apart from a tile at the origin.
    /// </summary>
    public Vector3? GetCurrentTilePosition()
    {
        BaseBlockControl currentBLock = GetBlock(transform.position);
        if (currentBLock == null)
            return null;
        return currentBLock.transform.position;
    }
}
