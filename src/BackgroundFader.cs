/*
 * Cross-fades a RawImage background to a new sprite through its material. The target texture goes
 * into _FadeInTex while a tween eases _Blend from 0 to 1 over fadeTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using static ZalvovexUtils;

public class BackgroundFader : Singleton<BackgroundFader> {

    private RawImage backgroundRenderer;
    public float fadeTime;

    private void Awake() {
        backgroundRenderer = GetComponent<RawImage>();
    }

    public void Fade(Sprite targetSprite) {
        backgroundRenderer.material.SetTexture("_FadeInTex", targetSprite.texture);
        // A fade still running is dropped, so its completion cannot reset this one.
        LeanTween.cancel(gameObject);

        LeanTween.value(gameObject, 0, 1, fadeTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            backgroundRenderer.material.SetFloat("_Blend", val);
        }).setOnComplete(() => {
            // Once the blend finishes, the target becomes the base texture and _Blend returns to
            // 0, so the next fade starts from the new image.
            backgroundRenderer.texture = targetSprite.texture;
            backgroundRenderer.material.SetFloat("_Blend", 0);
        });
    }

}
