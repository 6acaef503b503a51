/*
 * Records a pooled instance's source prefab and its started state for ZalvovexPool.
 */
using UnityEngine;

public class ZalvovexPooled : MonoBehaviour
{
	[System.NonSerialized]
	public GameObject prefab;
	[System.NonSerialized]
	public bool started = false;
}
