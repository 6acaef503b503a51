/*
 * Turns a layer mask into the list of layer numbers whose bits are set, and tests one layer
 * against a mask through that list.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LayerMaskUtils
{	
	public static List<int> GetMaskIndices(LayerMask aMask)
	{
		List<int> maskIndices = new List<int>(32);
		int maskFlag;
		for(int i = 0; i < 32; i++)
		{
			// Example: a mask value of 9 matches flags 1 and 8, giving indices 0 and 3.
			maskFlag = 1 << i;
			if((aMask.value & maskFlag) != 0)
			{
				maskIndices.Add(i);
			}
		}
		return maskIndices;
	}
	
	public static bool ContainsLayer(this int layerNum, LayerMask aMask)
	{
		List<int> maskedLayers = GetMaskIndices(aMask);
		return maskedLayers.Contains(layerNum);
	}
}
