/*
 * Holds one serializable puzzle-element description: a shape, colour and size from fixed enums
 * plus an integer number, with a copy constructor and a text form.
 */
using System;

[Serializable]
public class PuzzleElementSetup
{
	public enum ElementShape
	{
		random = 0,
		square,
		triangle,
		circle,
		star,
		ring,
		cube,
		cylinder,
		triangle90D,
		square4x1,
		square3x1,
		iceCream,
		corner5,
		quader,
		bridge,
		pyramide,
		sun,
		moon,
		cloud,
		xShape,
		heart,
		nut,
		squareHole,
		circleHalf,
		circleQuarter,
		cone
	}

	public enum ElementColor
	{
		random = 0,
		blue,
		cyan,
		green,
		brown,
		orange,
		violet,
		red,
		toast,
		skin,
		white,
		black
	}

	public enum ElementSize
	{
		casual = 0,
		small,
		zero,
		rebuild
	}

	public ElementShape shape;

	public ElementColor color;

	public ElementSize size;

	public int number;

	/// <summary>
	/// Leaves every field at its zero value: shape and colour random, size casual, number 0.
	/// </summary>
	public PuzzleElementSetup()
	{
	}

	/// <summary>
	/// Copies all four fields from p, so p must not be null.
	/// </summary>
	public PuzzleElementSetup(PuzzleElementSetup p)
	{
		shape = p.shape;
		color = p.color;
		size = p.size;
		number = p.number;
	}

	public override string ToString()
	{
		// Omits number, so setups differing only in number print alike.
		return string.Format("[PuzzleElementSetup: shape={0}, color={1}, size={2}]", shape, color, size);
	}
}
