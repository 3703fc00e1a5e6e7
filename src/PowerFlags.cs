/*
 * Bit flags for bubble powers, combined and tested with bitwise AND.
 */
using System;
using UnityEngine;

[Flags]
public enum PowerFlags
{
	None = 0,
	Rocket = 1,
	Wild = 2,
	Bomb = 4,
}
