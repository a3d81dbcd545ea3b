/*
 * Key state bit flags, so several states can be combined in one value.
 */
using System;

[Flags]
public enum KeyState
{
	Up = 0x01,
	Down = 0x02,
	Pressed = 0x04
}
