/*
 * Base for shop tabs: Awake runs the Init hook, SelectItem slides the tab in from 150 units to the
 * right while fading its canvas group in, and DeselectItem slides it 150 units left while fading
 * out. Subclasses hook in before and after each animation through the virtual methods, and
 * IsSelectable lets a tab refuse selection.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseShopContentElement : MonoBehaviour {

    public enum ShopContentTypes {
        CharacterShop,
        UpgradeShop,
        CurrencyShop,
    }
    public string title;

    public ShopContentTypes contentType;

    public CanvasGroup canvasGroup;

#region SelectAnimation
    [Header("SelectAnimation")]
    public float selectAnimationTime;
    public AnimationCurve selectAnimationCurve;
#endregion

    private void Awake() {
        Init();
    }
    //default implementation
    protected virtual void Init () { }
    protected virtual void PreSelectItem() { }
    /// <summary>
    /// Position and alpha are set before tweening so the tab always starts hidden and offset;
    /// OnItemSelected runs only when the fade tween completes, after selectAnimationTime.
    /// </summary>
    public void SelectItem ()
    {
        // trigger any pre animation changed stuff
        PreSelectItem();

        canvasGroup.alpha = 0;
        Vector3 originalPos = transform.position;
        transform.position += Vector3.right * 150;
        LeanTween.move(gameObject, originalPos, selectAnimationTime).setEase(selectAnimationCurve);
        LeanTween.value(gameObject, 0, 1, selectAnimationTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            canvasGroup.alpha = val;
        }).setOnComplete(()=>{OnItemSelected();});
    }

    protected virtual void OnItemSelected (){}
    public void DeselectItem () {
        OnItemPreDeselected();
        Vector3 originalPos = transform.position;
        Vector3 final = transform.position + Vector3.left * 150;
        LeanTween.move(gameObject, final, selectAnimationTime).setEase(LeanTweenType.easeOutCubic);
        LeanTween.value(gameObject, 1, 0, selectAnimationTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            canvasGroup.alpha = val;
        }).setOnComplete(()=>{
            // Snaps back to the pre-slide position so the next SelectItem offsets from the same
            // place.
            transform.position = originalPos;
            OnItemDeselected();
        });
    }

    protected virtual void OnItemPreDeselected(){ }

    protected virtual void OnItemDeselected (){ }

    public virtual bool IsSelectable() { return true;}
}
