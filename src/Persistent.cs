/*
 * Keeps the GameObject holding this component alive across scene loads.
 */
using UnityEngine;

public class Persistent : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
