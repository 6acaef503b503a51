/*
 * A collectible coin that rises one unit into place while scaling to 0.8, and becomes collectible
 * only when that scale-in completes. It spins from the start and, once collectible, bobs around
 * its spawn point. A timer blinks it toward white for the last 30% of destroyTime, then shrinks it
 * and reports RemoveCoin(false). A trigger contact cancels that timer, flies the coin toward the
 * character while shrinking, and reports RemoveCoin(true). isCollected stops all further updates
 * and collections.
 */
using System.Collections;
using UnityEngine;

public class CoinControl : MonoBehaviour
{
    /// <summary>
    /// Seconds before the final shrink starts. With 5, blinking starts at 3.5 s and lasts 1.5 s,
    /// followed by a 1 s shrink.
    /// </summary>
    public float destroyTime = 5f;

    private bool canCollect;

    private bool isCollecting;
    private bool isCollected;

    [Header("Animations")]
    public float collectDistance = 2f;
    public float floatingAnimDistance = 0.3f;

    /// <summary>
    /// True while the bob is heading up; each arrival flips it.
    /// </summary>
    private bool floatinAnimUp;

    private Vector3 originalPos;
    private Vector3 targetPosition;

    private Coroutine destroyTimer;

    public GameObject particleEffect;

    public Renderer renderer;

    [Header("AnimationSpeeeds")]
    public AnimationCurve initialScaleAnimationCurve;

    public Transform rotationTarget;

    public float roationAnimationSpeed;
    public float floatingAnimationSpeed;
    public float collectAnimationSpeed;

    public Vector3 rotationAxis;

    private void Start()
    {
        this.originalPos = this.transform.position;
        // The first bob target is below the spawn point, so bobbing starts downward.
        this.targetPosition = this.originalPos + Vector3.down * this.floatingAnimDistance;

        // Offsets the coin one unit down; the move tween below brings it back to originalPos over
        // 1 s.
        this.transform.position += Vector3.down * 1f;

        LeanTween.scale(this.gameObject, Vector3.one * 0.8f, 1f).setEase(this.initialScaleAnimationCurve).setOnComplete(() =>
        {
            this.canCollect = true;
            this.particleEffect.SetActive(true);
        });

        LeanTween.move(this.gameObject, originalPos, 1f).setEase(this.initialScaleAnimationCurve);

        // The handle is kept so CollectCoin can stop the expiry sequence.
        this.destroyTimer = this.StartCoroutine(this.DestroyTimer());
    }

    private IEnumerator DestroyTimer()
    {
        yield return new WaitForSeconds(destroyTime * 0.7f);

        bool blinkForward = true;

        // The original color is read once, when blinking starts, so each blink alternates between
        // white and that color.
        var originalColor = this.renderer.material.GetColor("_Color");

        var targetColor = Color.white;

        float timer = destroyTime * 0.3f;

        // Each pass starts a 0.2 s tween from the current color and waits 0.2 s. With 1.5 s the
        // timer runs 1.5, 1.3, … 0.1, giving 8 blinks.
        while (timer > 0)
        {
            LeanTween.value(this.gameObject, this.renderer.material.GetColor("_Color"), blinkForward ? targetColor : originalColor, 0.2f).setEase(LeanTweenType.easeOutSine).setOnUpdate((Color val) =>
            {
                this.renderer.material.SetColor("_Color", val);
            });

            yield return new WaitForSeconds(0.2f);

            timer -= 0.2f;
            blinkForward = !blinkForward;
        }

        // Collection is disabled before the shrink, so touches during it are ignored.
        this.canCollect = false;

        this.particleEffect.SetActive(false);

        LeanTween.scale(this.gameObject, Vector3.zero, 1f).setEase(LeanTweenType.easeOutSine);

        yield return new WaitForSeconds(1f);

        ZalvovexUtils.Singleton<GameplayControl>.Instance.RemoveCoin(false);
    }

    /// <summary>
    /// Any collider entering the trigger collects; CollectCoin's flags filter repeats.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        this.CollectCoin();
    }

    public void Update()
    {
        if (this.isCollected)
        {
            return;
        }

        // Rotation runs during the scale-in as well, and stops only once the coin is collected.
        var rotationAmount = Time.deltaTime * this.roationAnimationSpeed;
        this.rotationTarget.transform.Rotate(Vector3.up, rotationAmount);

        UpdateFloatingAnimation();
    }

    private void UpdateFloatingAnimation()
    {
        if (!this.canCollect)
        {
            return;
        }

        // Lerp with a per-frame factor only approaches the target, so arrival uses a 0.1 threshold
        // before flipping between originalPos plus and minus floatingAnimDistance.
        if ((this.transform.position - this.targetPosition).magnitude <= 0.1f)
        {
            this.floatinAnimUp = !this.floatinAnimUp;
            this.targetPosition = floatinAnimUp ? originalPos + Vector3.up * this.floatingAnimDistance : originalPos + Vector3.down * this.floatingAnimDistance;
        }

        this.transform.position = Vector3.Lerp(this.transform.position, this.targetPosition, this.floatingAnimationSpeed * Time.deltaTime);
    }

    private void CollectCoin()
    {
        // Guards against repeated trigger hits while the collect animation is running, and against
        // touches during the scale-in or the final shrink.
        if (this.isCollected || !this.canCollect)
        {
            return;
        }

        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("collect");

        this.isCollected = true;

        if (this.destroyTimer != null)
        {
            this.StopCoroutine(destroyTimer);
            this.destroyTimer = null;
        }

        this.particleEffect.SetActive(false);

        LeanTween.scale(this.gameObject, Vector3.zero, 1f).setEase(LeanTweenType.easeOutSine);

        // The character's position is sampled once, so the coin flies to where the character was,
        // 0.5 units along the camera's up vector.
        LeanTween.move(this.gameObject, ZalvovexUtils.Singleton<CharacterControl>.Instance.transform.position + Camera.main.transform.up * 0.5f, 1f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            ZalvovexUtils.Singleton<GameplayControl>.Instance.RemoveCoin(true);
        });
    }
}
