/*
 * An enum of three ship states with no further logic.
 */
using UnityEngine;

public enum ShipMode
{
	ShipReady,
	ShipFlyingForward,
	ShipRotating
}
