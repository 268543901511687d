/*
 * Excel's Range dispatch interface: each member is called late-bound through IDispatch by its
 * DispId, with arguments and results marshalled as VARIANTs or interface pointers. TypeIdentifier
 * with the Guid makes it equivalent to Excel's own Range type, and the interface can be enumerated
 * cell by cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[CompilerGenerated]
	[TypeIdentifier]
	[Guid("00020846-0000-0000-C000-000000000046")]
	public interface Range : IEnumerable
	{
		[DispId(237)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		object AutoFit();

		/// <summary>
		/// Omitted Weight and ColorIndex take the declared defaults xlThin and
		/// xlColorIndexAutomatic; omitted LineStyle and Color are sent as missing.
		/// </summary>
		[DispId(1067)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		object BorderAround([MarshalAs(UnmanagedType.Struct)] [Optional] [In] object LineStyle, [Optional] [DefaultParameterValue(XlBorderWeight.xlThin)] [In] XlBorderWeight Weight, [Optional] [DefaultParameterValue(XlColorIndex.xlColorIndexAutomatic)] [In] XlColorIndex ColorIndex, [MarshalAs(UnmanagedType.Struct)] [Optional] [In] object Color);

		[DispId(435)]
		Borders Borders
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(435)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(242)]
		object ColumnWidth
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(242)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(242)]
			[param: MarshalAs(UnmanagedType.Struct)]
			[param: In]
			set;
		}

		/// <summary>
		/// Default member; both indexes are 1-based and relative to this range, so range[1, 1] is
		/// its top-left cell, and the result comes back as object that callers cast to Range.
		/// </summary>
		[DispId(0)]
		[IndexerName("_Default")]
		object this[[MarshalAs(UnmanagedType.Struct)] [Optional] [In] object RowIndex, [MarshalAs(UnmanagedType.Struct)] [Optional] [In] object ColumnIndex]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(0)]
			[param: MarshalAs(UnmanagedType.Struct)]
			[param: Optional]
			[param: In]
			set;
		}

		/// <summary>
		/// Widens this range to the full columns it touches, for example before calling AutoFit.
		/// </summary>
		[DispId(246)]
		Range EntireColumn
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(246)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(146)]
		Font Font
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(146)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(136)]
		object HorizontalAlignment
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(136)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(136)]
			[param: MarshalAs(UnmanagedType.Struct)]
			[param: In]
			set;
		}

		/// <summary>
		/// Passing true for Across merges each row of the range separately rather than the whole
		/// block.
		/// </summary>
		[DispId(564)]
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		void Merge([MarshalAs(UnmanagedType.Struct)] [Optional] [In] object Across);

		/// <summary>
		/// Value takes an argument, so it is exposed as this get_Value and set_Value pair instead
		/// of a property; set_Value takes the data type first and the new value as p1.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[SpecialName]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_Value([MarshalAs(UnmanagedType.Struct)] [Optional] [In] object RangeValueDataType);

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(6)]
		[SpecialName]
		void set_Value([MarshalAs(UnmanagedType.Struct)] [In] [Optional] object RangeValueDataType, [MarshalAs(UnmanagedType.Struct)] [Optional] [In] object p1);

		/// <summary>
		/// Parameterless counterpart of Value; Excel returns dates and currency through it as plain
		/// numbers.
		/// </summary>
		[DispId(1388)]
		object Value2
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1388)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1388)]
			[param: MarshalAs(UnmanagedType.Struct)]
			[param: In]
			set;
		}
	}
}
