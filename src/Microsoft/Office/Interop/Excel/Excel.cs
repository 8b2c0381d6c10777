/*
 * Declares the COM interfaces needed to drive Excel through automation: Application exposes
 * Workbooks, whose Open returns a Workbook with Sheets, ReadOnly, Save and Close; Worksheet
 * exposes Name and Cells. The vtable-bound interfaces use _VtblGap placeholders so that each
 * declared member binds to its real native slot, while Range is dispatch-only and binds by DISPID.
 * TypeIdentifier together with the matching Guid makes the runtime treat each interface as
 * equivalent to the interop type with that Guid, so live COM objects can be cast to it.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable CS1591

namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;


    // CoClass: Sheets
    [ComImport()]
    [DefaultMember("_Default")]
    [Guid("000208D7-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Sheets : IEnumerable
    {
        /// <summary>
        /// The number after the last underscore is how many vtable slots the gap occupies, here 10,
        /// so GetEnumerator lands on the slot after them. Removing or resizing any gap shifts every
        /// later member onto the wrong native function.
        /// </summary>
        [SpecialName]
        void _VtblGap1_10(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// DISPID -4 is the standard new-enumerator id, and the custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, which lets foreach walk the collection.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    // CoClass: Workbooks
    [ComImport()]
    [DefaultMember("_Default")]
    [Guid("000208DB-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Workbooks : IEnumerable
    {
        [SpecialName]
        void _VtblGap1_12(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// LCIDConversion(15) makes the runtime pass a locale id as the native argument at index
        /// 15, right after the 15 declared parameters, so adding or removing a parameter means
        /// moving this index too. C# lets callers omit the Optional object parameters, which are
        /// then passed as Type.Missing.
        /// </summary>
        [LCIDConversion(15)]
        [DispId(1923)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Workbook Open(
                        [In][MarshalAs(UnmanagedType.BStr)] string Filename,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object UpdateLinks,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object ReadOnly,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Format,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Password,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object WriteResPassword,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object IgnoreReadOnlyRecommended,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Origin,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Delimiter,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Editable,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Notify,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Converter,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object AddToMru,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object Local,
                        [Optional][In][MarshalAs(UnmanagedType.Struct)] object CorruptLoad);
    }

    /// <summary>
    /// This is a vtable-bound interface, so calls go by slot position, unlike Range. Workbook below
    /// shares its Guid and inherits it without adding members.
    /// </summary>
    [ComImport()]
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface _Workbook
    {
        [SpecialName]
        void _VtblGap1_20(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// The locale id follows the three declared parameters, at index 3.
        /// </summary>
        [LCIDConversion(3)]
        [DispId(277)]
        void Close(
                        [In][Optional][MarshalAs(UnmanagedType.Struct)] object SaveChanges,
                        [In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename,
                        [In][Optional][MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);
        [SpecialName]
        void _VtblGap2_63(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        [DispId(296)]
        bool ReadOnly
        {
            // Index 0 puts the locale id first; with no other inputs, the getter sends only the
            // locale id and receives the bool.
            [LCIDConversion(0)]
            [DispId(296)]
            get;
        }
        [SpecialName]
        void _VtblGap3_10(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// Save declares no parameters, so the locale id is its only native input.
        /// </summary>
        [LCIDConversion(0)]
        [DispId(283)]
        void Save();
        [SpecialName]
        void _VtblGap4_9(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        [DispId(485)]
        Sheets Sheets
        {
            [DispId(485)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Application shares this Guid and inherits this interface empty, so every member callable on
    /// it is declared here in slot order.
    /// </summary>
    [ComImport()]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface _Application
    {
        [SpecialName]
        void _VtblGap1_45(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        [DispId(572)]
        Workbooks Workbooks
        {
            [DispId(572)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [SpecialName]
        void _VtblGap2_24(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// The getter and setter share DISPID 139 but take consecutive vtable slots, getter first,
        /// and both carry the text as a BSTR.
        /// </summary>
        [DispId(139)]
        string Caption
        {
            [DispId(139)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(139)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [SpecialName]
        void _VtblGap3_151(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        [DispId(302)]
        void Quit();
        [SpecialName]
        void _VtblGap4_51(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// Both accessors take the locale id first, and the bool crosses as a VARIANT_BOOL.
        /// </summary>
        [DispId(558)]
        bool Visible
        {
            [LCIDConversion(0)]
            [DispId(558)]
            get;
            [LCIDConversion(0)]
            [DispId(558)]
            [param: In]
            set;
        }
    }

    // CoClass: Application (CLSID 00024500-0000-0000-C000-000000000046)
    [ComImport()]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Application : _Application
    {
    }

    // CoClass: Workbook
    [ComImport()]
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Workbook : _Workbook
    {
    }

    /// <summary>
    /// This interface is vtable-bound like _Workbook; Worksheet below inherits it with the same
    /// Guid.
    /// </summary>
    [ComImport()]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface _Worksheet
    {
        [SpecialName]
        void _VtblGap1_11(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        [DispId(110)]
        string Name
        {
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(110)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [SpecialName]
        void _VtblGap2_32(); // .NET によって内部用に予約されています。そのメソッドのシグネチャを展開しないでください。
        /// <summary>
        /// The returned Range is dispatch-only, so indexing it and reading Text go through
        /// IDispatch.
        /// </summary>
        [DispId(238)]
        Range Cells
        {
            [DispId(238)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    // CoClass: Worksheet
    [ComImport()]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Worksheet : _Worksheet
    {
    }

    /// <summary>
    /// Dispatch-only, so members are called by DISPID and need no vtable gaps. The default member
    /// returns the cell as a late-bound object, so callers write Cells[row, col].Text.
    /// </summary>
    [ComImport()]
    [InterfaceType(2)]
    [Guid("00020846-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Range
    {
        /// <summary>
        /// Row and column are passed as VARIANTs and either may be omitted. IndexerName gives the
        /// property the name _Default, and it sits at DISPID 0, the standard value member.
        /// </summary>
        [DispId(0)]
        [IndexerName("_Default")]
        dynamic this[[In][Optional][MarshalAs(UnmanagedType.Struct)] object RowIndex, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// Text is read-only and comes back as a VARIANT boxed in object, so callers must convert
        /// it themselves.
        /// </summary>
        [DispId(138)]
        object Text
        {
            [DispId(138)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        /// <summary>
        /// Unlike Text, Value has a setter, so it is the member that writes a cell; both directions
        /// pass a VARIANT.
        /// </summary>
        [DispId(6)]
        object Value
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(6)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
