/*
 * Bit flags for UI events, with Used as zero; All (0x37F) sets every flag except Check (128).
 */
using System;

[Flags]
public enum UIEventType
{
	Used = 0,
	TouchDown = 1,
	TouchUp = 2,
	TouchMove = 4,
	Input = 8,
	TwoFingerTap = 16,
	TwoFingerSwipe = 32,
	Scroll = 64,
	Check = 128,
	InputHold = 256,
	Axis = 512,
	All = 0x37F,
	Invalid = 0xFFF
}
