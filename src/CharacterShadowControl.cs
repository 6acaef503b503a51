/*
 * Copies the character's x and z onto this object every frame while keeping its own height, so it
 * follows the character across the ground. Does nothing when no CharacterControl exists.
 */
using UnityEngine;
using static ZalvovexUtils;

public class CharacterShadowControl : MonoBehaviour
{
    public void Update()
    {
        if (CharacterControl.Instance == null)
            return;
        Vector3 newPosition = transform.position;
        newPosition.x = CharacterControl.Instance.transform.position.x;
        newPosition.z = CharacterControl.Instance.transform.position.z;
        transform.position = newPosition;
    }

}
