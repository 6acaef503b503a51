/*
 * Plays the Animator's Jump state when a collider whose layer passes ContainsLayer against the
 * configured tileLayer enters this trigger.
 */
using UnityEngine;

public class CharacterAnimationControl : MonoBehaviour {
    public Animator characterAnimator;

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer.ContainsLayer(LayerConfiguration.Instance.tileLayer)) {
            characterAnimator.Play("Jump");
        }
    }
}
