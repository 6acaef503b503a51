/*
 * Renders one gameplay event as an icon in the event strip. The container creates it, calls
 * Initialize to style it by event type, then moves it into a slot and later activates or destroys
 * it. All tweens here ignore timeScale, so they still play while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayEventUIElement : MonoBehaviour {
   private GameplayVerticalEventContainer container;
   public BaseGameplayEvent itemData { get; private set; }
   
   public AnimationCurve moveAnimationCurve;
   public AnimationCurve scaleAnimationCurve;

   public Image img;
   public Image rainbowImg;
   public Image clearAllImg;

   public float moveAnimationTime = 1;
   public float scaleAnimationTime = 0.5f;
   
   public void Initialize(GameplayVerticalEventContainer container, BaseGameplayEvent itemEvent) {
      this.container = container;
      this.itemData = itemEvent;

      // ClearColor and ColorChange events tint the base image with the event's character color;
      // Rainbow hides the base image and shows the rainbow image; other types keep the prefab's
      // look.
      switch (itemEvent.eventType) {
         case GameplayEventControl.eEventTypes.ClearColor:
            img.color = ((ClearColorGameplayEvent) itemEvent).colorConfig.color.characterColor;
            break;
         case GameplayEventControl.eEventTypes.ColorChange:
            img.color = ((ColorGameplayEvent)itemEvent).colorConfig.color.characterColor;
            break;
         case GameplayEventControl.eEventTypes.Rainbow:
            img.gameObject.SetActive(false);
            rainbowImg.gameObject.SetActive(true);
            break;
         default:
            break;
      }
   }

   public void MoveToPosition(Vector3 targetPosition, bool animateSize = false) {
      // Cancelling first stops an earlier move, scale or activation tween on this icon from
      // fighting the new target.
      LeanTween.cancel(gameObject);

      // Only reflow calls grow the icon back to 1x; otherwise its scale is left unchanged.
      if (animateSize) {
         LeanTween.scale(gameObject, Vector3.one, scaleAnimationTime)
            .setEase(scaleAnimationCurve)
            .setIgnoreTimeScale(true);
      }
      
      LeanTween.moveLocal(gameObject, targetPosition, moveAnimationTime)
         .setEase(moveAnimationCurve)
         .setIgnoreTimeScale(true);
   }

   public void ActivateItem() {
      // Marks the icon as the active event: it grows to 1.2x and slides 100 units right of its
      // current local position.
      LeanTween.scale(gameObject, Vector3.one * 1.2f, scaleAnimationTime)
         .setEase(scaleAnimationCurve)
         .setIgnoreTimeScale(true);

      LeanTween.moveLocal(gameObject, transform.localPosition + Vector3.right * 100, moveAnimationTime)
         .setEase(moveAnimationCurve)
         .setIgnoreTimeScale(true);
   }

   public void DestroyItem() {
      Destroy(gameObject);
   }
}
