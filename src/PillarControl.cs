/*
 * Colors a pillar's shader from a grid config, either at once (Initialize) or by fading each side
 * over colorFadeTime. DestroyPillar sinks the pillar 6 units in local Y over 1.2 s, also shrinking
 * it to 0.3 while gameplay is ending, and destroys it when the move completes.
 */
using UnityEngine;

public class PillarControl : MonoBehaviour
{
    public Renderer pillarRenderer;

    public float colorFadeTime;

    public void Initialize(GridConfig gridConfig)
    {
        this.pillarRenderer.material.SetColor("_Color1_B", gridConfig.pillarBackColor1);
        this.pillarRenderer.material.SetColor("_Color2_B", gridConfig.pillarBackColor2);
        this.pillarRenderer.material.SetColor("_Color1_R", gridConfig.pillarRightColor1);
        this.pillarRenderer.material.SetColor("_Color2_R", gridConfig.pillarRightColor2);
        this.pillarRenderer.material.SetColor("_Color1_T", gridConfig.pillarTopColor);
    }

    public void ChangePillarColor(GridConfig gridConfig)
    {
        // Each of the five sides fades on its own tween, starting from the color currently on the
        // material.
        this.ChangeSideColor("_Color1_B", gridConfig.pillarBackColor1);
        this.ChangeSideColor("_Color2_B", gridConfig.pillarBackColor2);
        this.ChangeSideColor("_Color1_R", gridConfig.pillarRightColor1);
        this.ChangeSideColor("_Color2_R", gridConfig.pillarRightColor2);
        this.ChangeSideColor("_Color1_T", gridConfig.pillarTopColor);
    }

    public void DestroyPillar()
    {
        // While ending, a shrink is added; the sink below runs in both cases and owns the Destroy.
        if (ZalvovexUtils.Singleton<GameplayControl>.Instance.gameStateManager.gameplayState == GameStateManager.GameplayStates.ENDING)
        {
            LeanTween.scale(this.gameObject, Vector3.one * 0.3f, 1.2f).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
        }

        LeanTween.moveLocalY(this.gameObject, this.transform.localPosition.y - 6, 1.2f).
            setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true).setOnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

    public void ChangeSideColor(string name, Color targetColor)
    {
        // The property name is captured by the update closure. The fade ignores time scale, so it
        // still runs while time is paused.
        LeanTween.value(this.gameObject, this.pillarRenderer.material.GetColor(name), targetColor, this.colorFadeTime).setEase(LeanTweenType.easeOutSine).setOnUpdate((Color val) =>
        {
            this.pillarRenderer.material.SetColor(name, val);
        }).setIgnoreTimeScale(true);
    }
}
