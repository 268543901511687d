namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// The members of Excel's enumerations that the report uses, with Excel's values.
	/// </summary>
	public enum XlHAlign
	{
		xlHAlignCenter = -4108,
		xlHAlignLeft = -4131,
		xlHAlignRight = -4152
	}

	public enum XlBordersIndex
	{
		xlDiagonalDown = 5
	}

	public enum XlBorderWeight
	{
		xlThin = 2
	}

	public enum XlColorIndex
	{
		xlColorIndexAutomatic = -4105
	}

	public enum XlLineStyle
	{
		xlContinuous = 1
	}

	public enum XlRgbColor
	{
		rgbRed = 255,
		rgbGreen = 32768
	}
}
