using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Excel's application object, reached through IDispatch; new Application() starts Excel and
	/// fails where Excel is not installed.
	/// </summary>
	[ComImport]
	[Guid("000208D5-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		[DispId(572)]
		Workbooks Workbooks
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(572)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(558)]
		bool Visible
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(558)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(558)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// The registered class that creates Excel's application object.
	/// </summary>
	[ComImport]
	[Guid("00024500-0000-0000-C000-000000000046")]
	public class ApplicationClass
	{
	}
}
