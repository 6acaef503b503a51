/*
 * Smoothly trails a target transform, tweens the field of view or orthographic size, and passes
 * shake requests to a CameraShaker. Start records the camera's starting position and its offset
 * from the target. Update then follows the target on enabled axes and holds the start position on
 * the others. The FoV and ortho tweens both run on this GameObject, so starting either one cancels
 * any tween still running.
 */
using UnityEngine;
using static ZalvovexUtils;
using EZCameraShake;

[RequireComponent(typeof(Camera))]
public class FollowCamera : Singleton<FollowCamera> {
    private Camera cam;
    private Vector3 velocity;
    private Vector3 originalPosition;
    private Vector3 originalTargetOffset;
    public CameraShaker cameraShaker;

    [Header("Shake")]
    public Vector3 posInflience;
    public Vector3 rotInfluence;
    public float magnitude;
    public float roughness;
    public float fadeIn;
    public float fadeOut;

    [Header("Target")]
    public Transform cameraTarget;

    [Header("Follow options")]
    public Vector3 offset;
    public Vector3 enabledDirections;

    [Header("Movement")]
    public float cameraMovementSpeed = 2f;
    public float fieldOfViewChangeAnimTime = 1f;

    private void Start() {
        originalPosition = transform.position;
        Camera.main.depthTextureMode = DepthTextureMode.Depth;

        // If cameraTarget is assigned only after Start, originalTargetOffset stays zero, so
        // followed axes sit at the target position plus offset.
        if (cameraTarget != null) {
            originalTargetOffset = transform.position - cameraTarget.position;
        }
    }

    public void Update() {
        if (cameraTarget == null)
            return;

        // Any positive enabledDirections component turns on following for that axis. Example: with
        // enabledDirections (0, 1, 0), target y 5, initial offset y 3 and offset y 1, the desired
        // y is 9, while x and z stay at their starting values plus offset.
        var desiredPosition = new Vector3(
        Mathf.Clamp01(enabledDirections.x) > 0 ? cameraTarget.position.x + originalTargetOffset.x + this.offset.x :
            originalPosition.x + this.offset.x,
        Mathf.Clamp01(enabledDirections.y) > 0 ? cameraTarget.position.y + originalTargetOffset.y + this.offset.y :
            originalPosition.y + this.offset.y,
        Mathf.Clamp01(enabledDirections.z) > 0 ? cameraTarget.position.z + originalTargetOffset.z + this.offset.z :
            originalPosition.z + this.offset.z
        );

        // Unscaled time drives both the smoothing and the step, so following continues while
        // Time.timeScale is 0.
        transform.position = Vector3.SmoothDamp(
            transform.position,
            desiredPosition,
            ref velocity,
            Time.unscaledDeltaTime * cameraMovementSpeed, int.MaxValue, Time.unscaledDeltaTime);
    }

    public void ChangeTargetFoV(float value) {
        if (cam == null)
            cam = GetComponent<Camera>();

        LeanTween.cancel(this.gameObject);
        LeanTween.value(gameObject, cam.fieldOfView, value, fieldOfViewChangeAnimTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            cam.fieldOfView = val;
        });
    }

    public void ChangeTargetOrtho(float value) {
        if (cam == null)
            cam = GetComponent<Camera>();

        LeanTween.cancel(this.gameObject);
        LeanTween.value(gameObject, cam.orthographicSize, value, fieldOfViewChangeAnimTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            cam.orthographicSize = val;
        });
    }


    public void Shake() {
        if (cameraShaker != null) {
            cameraShaker.ShakeOnce(this.magnitude, this.roughness, this.fadeIn, this.fadeOut, this.posInflience, this.rotInfluence);
        }
    }

    public void StopShake() {
        if (cameraShaker != null) {
            cameraShaker.StopShake();
        }
    }
}
