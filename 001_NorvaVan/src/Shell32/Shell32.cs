/*
 * Declares managed views of Windows Shell automation interfaces, bound to COM by fixed GUIDs and
 * embedded as type-equivalent definitions through TypeIdentifier instead of a separate interop
 * assembly. Folder hands out its contents through Items. The FolderItems that Items returns can be
 * walked with foreach. Each entry can be read as FolderItem or FolderItem2 for its name and path.
 * Folder.GetDetailsOf returns one detail column of an item as text. Strings cross the COM boundary
 * as BSTRs.
 */
namespace Shell32
{
	using System.Collections;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, TypeIdentifier, Guid("744129E0-CBE5-11CE-8350-444553540000")]
	public interface FolderItems : IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard COM enumerator id. The custom marshaler wraps the returned
		/// variant enumerator as a .NET IEnumerator, so foreach works over the items.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler,
			MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	
	[ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000"), TypeIdentifier, DefaultMember("Name")]
	public interface FolderItem
	{
		[DispId(0)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;

			[MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
	
	[ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), DefaultMember("Title"), TypeIdentifier]
	public interface Folder
	{
		[DispId(0)]
		string Title
		{
			[DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		FolderItems Items();
		
		/// <summary>
		/// vItem goes across as a VARIANT, so an item object can be passed unchanged. iColumn
		/// selects which detail column is read.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020009)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDetailsOf([In] [MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
	}

	[TypeIdentifier, DefaultMember("Name"), ComImport, Guid("EDC817AA-92B8-11D1-B075-00C04FC33AA5")]
	public interface FolderItem2 : FolderItem
	{
		/// <summary>
		/// Name is redeclared with new so this derived COM interface carries it in its own layout
		/// ahead of Path.
		/// </summary>
		[DispId(0)]
        new string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;

			[MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		[DispId(0x60020004)]
		string Path
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020004)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
	
}
