/*
 * Holds the tile, dead-zone and ground layer masks on one singleton.
 */
using UnityEngine;

public class LayerConfiguration : ZalvovexUtils.Singleton<LayerConfiguration>
{
	public LayerMask tileLayer;
	public LayerMask deadZoneLayer;
	public LayerMask groundLayer;
}
