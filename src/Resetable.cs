/*
 * Declares a single parameterless Reset method for implementing types.
 */
using UnityEngine;

public interface Resetable {
	void Reset();
}
