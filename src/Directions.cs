/*
 * Direction bit flags; Back shares Left's bit and Forward shares Right's bit, so each pair reads
 * as the same value.
 */
using System;

[Flags]
public enum Directions
{
	None = 0x0,
	Left = 0x01,
	Back = 0x01,
	Up = 0x02,
	Right = 0x04,
	Forward = 0x04,
	Down = 0x08
}
