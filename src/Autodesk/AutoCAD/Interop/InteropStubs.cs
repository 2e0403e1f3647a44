/*
 * Declares local COM interop definitions for an AutoCAD selection set and four AutoCAD
 * enumerations. Each is marked with TypeIdentifier, so it is matched to the embedded interop type
 * by GUID or scope and name rather than by referencing a full interop assembly. The selection-set
 * interface covers indexing, COM enumeration, selection by mode and deletion, and the enums supply
 * the values that those and other AutoCAD calls take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>
    /// ComImport and the Guid bind this interface to the existing COM interface, DispId values
    /// identify each member to COM, and DefaultMember makes Item the default member for late-bound
    /// indexing.
    /// </summary>
    [ComImport]
    [Guid("43820684-2C5B-4682-B644-AD703C70A611")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface IAcadSelectionSet : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        AcadEntity Item([In][MarshalAs(UnmanagedType.Struct)] object Index);

        /// <summary>
        /// DispId -4 is the standard COM NewEnum id, and the custom marshaler turns the returned
        /// COM enumerator into a .NET IEnumerator, so foreach can walk the set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Only Mode is required; the two points and the filter type and data are optional VARIANTs
        /// that can be left out.
        /// </summary>
        [DispId(10)]
        void Select([In] AcSelect Mode, [Optional][In][MarshalAs(UnmanagedType.Struct)] object Point1, [Optional][In][MarshalAs(UnmanagedType.Struct)] object Point2, [Optional][In][MarshalAs(UnmanagedType.Struct)] object FilterType, [Optional][In][MarshalAs(UnmanagedType.Struct)] object FilterData);

        [DispId(14)]
        void Delete();
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    [Guid("DCD27819-5EC0-4D97-936E-15767573C980")]
    [TypeIdentifier("39FFAA00-8623-488F-8C53-DD3B0B7A464F", "Autodesk.AutoCAD.Interop.Common.ACAD_COLOR")]
    public enum ACAD_COLOR
    {
        acByBlock = 0,
        acRed = 1,
        acYellow = 2,
        acGreen = 3,
        acCyan = 4,
        acBlue = 5,
        acMagenta = 6,
        acWhite = 7,
        /// <summary>
        /// acByLayer is 256 and does not follow on from acWhite; only 0 through 7 are consecutive.
        /// </summary>
        acByLayer = 256
    }

    [Guid("9C325487-B7A7-4D74-B44D-98F38AA3DDBB")]
    [TypeIdentifier("39FFAA00-8623-488F-8C53-DD3B0B7A464F", "Autodesk.AutoCAD.Interop.Common.AcRegenType")]
    public enum AcRegenType
    {
        acActiveViewport = 0,
        acAllViewports = 1
    }

    [Guid("C7CCDFE3-312A-4F35-A4AA-4BFE11FDA512")]
    [TypeIdentifier("39FFAA00-8623-488F-8C53-DD3B0B7A464F", "Autodesk.AutoCAD.Interop.Common.AcSelect")]
    public enum AcSelect
    {
        /// <summary>
        /// No explicit values are given, so members take 0 through 7 in declaration order, and
        /// inserting or reordering members would change the numbers passed to COM.
        /// </summary>
        acSelectionSetWindow,
        acSelectionSetCrossing,
        acSelectionSetFence,
        acSelectionSetPrevious,
        acSelectionSetLast,
        acSelectionSetAll,
        acSelectionSetWindowPolygon,
        acSelectionSetCrossingPolygon
    }

    [Guid("DA586C3E-0D2A-4592-A9AF-25DEE40922B1")]
    [TypeIdentifier("39FFAA00-8623-488F-8C53-DD3B0B7A464F", "Autodesk.AutoCAD.Interop.Common.AcZoomScaleType")]
    public enum AcZoomScaleType
    {
        /// <summary>
        /// Implicit values 0, 1 and 2 follow declaration order, just as in AcSelect.
        /// </summary>
        acZoomScaledAbsolute,
        acZoomScaledRelative,
        acZoomScaledRelativePSpace
    }
}
