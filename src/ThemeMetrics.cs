/*
 * Holds five integer layout limits with value equality, so instances with the same numbers compare
 * equal and hash alike; one shared instance carries the starting values.
 */
using System;

internal sealed class ThemeMetrics : IEquatable<ThemeMetrics>
{
	public ThemeMetrics()
	{
	}

	public override bool Equals(object other)
	{
		return ThemeMetrics.AreEqual(this, other as ThemeMetrics);
	}

	public bool Equals(ThemeMetrics other)
	{
		return ThemeMetrics.AreEqual(this, other);
	}

	public override int GetHashCode()
	{
		// Folds the fields in a fixed order with multiply-and-add, covering the same fields
		// AreEqual compares, so equal instances hash equally; changing a field changes the hash,
		// so an instance used as a dictionary key must not be modified.
		return ((((-8832819 + this.GetWidthLimit().GetHashCode()) * -1521134295 + this.GetHeightLimit().GetHashCode()) * -1521134295 + this.GetDepthLimit().GetHashCode()) * -1521134295 + this.GetSpacing().GetHashCode()) * -1521134295 + this.GetBorderWidth().GetHashCode();
	}

	public int GetWidthLimit()
	{
		return this.widthLimit;
	}

	public void SetWidthLimit(int value)
	{
		this.widthLimit = value;
	}

	public int GetHeightLimit()
	{
		return this.heightLimit;
	}

	public void SetHeightLimit(int value)
	{
		this.heightLimit = value;
	}

	public int GetDepthLimit()
	{
		return this.depthLimit;
	}

	public void SetDepthLimit(int value)
	{
		this.depthLimit = value;
	}

	public int GetSpacing()
	{
		return this.spacing;
	}

	public void SetSpacing(int value)
	{
		this.spacing = value;
	}

	public int GetBorderWidth()
	{
		return this.borderWidth;
	}

	public void SetBorderWidth(int value)
	{
		this.borderWidth = value;
	}

	public static ThemeMetrics GetDefault()
	{
		// Returns the same mutable instance on every call, so calling its setters changes the
		// defaults seen by every caller.
		return ThemeMetrics.defaultMetrics;
	}

	public static bool AreEqual(ThemeMetrics left, ThemeMetrics right)
	{
		// The same reference, including both null, is equal; exactly one null is unequal.
		return (object)left == (object)right || (left != null && right != null && left.GetWidthLimit() == right.GetWidthLimit() && left.GetHeightLimit() == right.GetHeightLimit() && left.GetDepthLimit() == right.GetDepthLimit() && left.GetSpacing() == right.GetSpacing() && left.GetBorderWidth() == right.GetBorderWidth());
	}

	private int widthLimit = 255;

	private int heightLimit = 12;

	private int depthLimit = 96;

	private int spacing = 10;

	private int borderWidth = 4;

	private static readonly ThemeMetrics defaultMetrics = new ThemeMetrics();
}
