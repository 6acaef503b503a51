/*
 * Lays out gameplay event icons in a row that runs leftward from a point set by the container's
 * width and offset. AddItem appends an icon at the next slot; SelectNextEventItem destroys the
 * previously selected head, shifts the remaining icons down one slot and activates the new head.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameplayVerticalEventContainer : MonoBehaviour {

   public Vector2 offset;
   public float spacing;
   public GameplayEventUIElement itemPrefab;
   public GameObject container;

   public List<Vector3> indexRotations;
   
   /// <summary>
   /// Ordered by slot: index 0 is the rightmost icon and the one SelectNextEventItem activates.
   /// </summary>
   private List<GameplayEventUIElement> items = new List<GameplayEventUIElement>();
   private GameplayEventUIElement selectedItem;
   
   public void AddItem(BaseGameplayEvent itemEvent) {
      var itemPos = CalculateItemPosition(items.Count);
         
      var instance = Instantiate(itemPrefab, container.transform);
      instance.transform.localScale = Vector3.zero;
      // A new icon starts 80 units left of its slot at zero scale, then grows and slides right
      // into place.
      instance.transform.localPosition = itemPos + Vector2.left * 80;
      instance.Initialize(this, itemEvent);
      
      instance.MoveToPosition(itemPos, true);
      
      items.Add(instance);
   }

   private Vector2 CalculateItemPosition(int index) {
      var rectTransform = this.transform as RectTransform;
      // Example: width 400, offset (-50, 0) and spacing 60 place index 0 at x = 200 - 50 = 150 and
      // index 2 at 150 - 120 = 30.
      return new Vector2(rectTransform.rect.size.x / 2f + offset.x - index * spacing, offset.y);
   }

   public void SelectNextEventItem() {
      if (items.Count == 0) {
         return;
      }

      // On the first call nothing is selected yet, so the existing head is simply activated
      // without removing anything.
      if (selectedItem != null) {
         selectedItem.DestroyItem();
         items.Remove(selectedItem);
      }

      if (items.Count == 0) {
         selectedItem = null;
         return;
      }

      // After a removal each icon moves to the slot matching its new index, closing the gap.
      for (int i = 0; i < items.Count; i++) {
         items[i].MoveToPosition(CalculateItemPosition(i), true);
      }
      
      items[0].ActivateItem();
      selectedItem = items[0];
   }

   public Vector3 GetItemRotation(GameplayEventUIElement item) {
      var index = items.IndexOf(item);
      // Falls back to the icon's current rotation when it is not in the list or no rotation is
      // configured for its index.
      if (index >= 0 && index < indexRotations.Count) {
         return indexRotations[index];
      }

      return item.transform.eulerAngles;
   }
}
