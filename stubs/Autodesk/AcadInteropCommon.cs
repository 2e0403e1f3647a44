// Stand-in for the AutoCAD COM interop (Autodesk.AutoCAD.Interop.Common): AutoCAD is a CAD host that cannot run
// here (no COM on Mono). The drawing lives in memory: entities, layers, linetypes and the view; no DWG is read or
// written. Members are the ones TelteVio calls; VARIANT results are `dynamic`. The enums ACAD_COLOR, AcRegenType,
// AcSelect and AcZoomScaleType are declared by src/Autodesk/AutoCAD/Interop/InteropStubs.cs, so they are taken
// here as `object`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.Interop.Common
{
    internal static class Cad
    {
        // One lock for every drawing: the queue's worker thread and the UI thread both call in.
        internal static readonly object Sync = new object();
        static int lastId;

        internal static int NextId() => ++lastId;

        internal static void Log(string line) => Console.WriteLine("[AutoCAD] " + line);

        // A point VARIANT: double[2] or double[3], answered as X, Y, Z.
        internal static double[] Pt(object p)
        {
            var a = (double[])p;
            return new[] { a[0], a[1], a.Length > 2 ? a[2] : 0 };
        }

        internal static string Fmt(double[] v, int dim)
        {
            var parts = new List<string>();
            for (int i = 0; i + dim <= v.Length; i += dim)
                parts.Add("(" + string.Join(",", v.Skip(i).Take(dim).Select(d => d.ToString("0.###", CultureInfo.InvariantCulture))) + ")");
            return string.Join(" ", parts);
        }

        internal static COMException KeyNotFound(string key) => new COMException("Key not found: " + key, unchecked((int)0x80020009));
    }

    public abstract class AcadEntity
    {
        internal AcadDocument Doc;
        internal int Id;
        internal double[] V;            // vertices, flat
        internal int D = 3;             // values per vertex
        internal virtual bool Linear => false;
        internal virtual bool IsClosed => false;
        internal virtual double R => 0;
        internal abstract string Dxf { get; }
        string layer = "0", linetype = "ByLayer";
        int colorIndex = 256;           // ByLayer
        double linetypeScale = 1;

        public abstract string ObjectName { get; }

        public string Layer
        {
            get { lock (Cad.Sync) return layer; }
            set
            {
                string was;
                lock (Cad.Sync)
                {
                    was = layer;
                    layer = (Doc.Layers.Find(value) ?? throw Cad.KeyNotFound(value)).Name;
                }
                if (was != layer) Cad.Log($"#{Id} layer {layer}");
            }
        }

        public string Linetype
        {
            get { lock (Cad.Sync) return linetype; }
            set { lock (Cad.Sync) linetype = (Doc.Linetypes.Find(value) ?? throw Cad.KeyNotFound(value)).Name; }
        }

        public double LinetypeScale
        {
            get { lock (Cad.Sync) return linetypeScale; }
            set { lock (Cad.Sync) linetypeScale = value; }
        }

        public dynamic color
        {
            get { lock (Cad.Sync) return colorIndex; }
            set { lock (Cad.Sync) colorIndex = Convert.ToInt32(value); }
        }

        public void Move(object FromPoint, object ToPoint)
        {
            double[] a = Cad.Pt(FromPoint), b = Cad.Pt(ToPoint);
            lock (Cad.Sync)
                for (int i = 0; i < V.Length; i++)
                    V[i] += b[i % D] - a[i % D];
        }

        public void GetBoundingBox(out object MinPoint, out object MaxPoint)
        {
            lock (Cad.Sync)
            {
                var (lo, hi) = Box();
                MinPoint = lo;
                MaxPoint = hi;
            }
        }

        public void Delete()
        {
            lock (Cad.Sync) Doc.ModelSpace.Items.Remove(this);
        }

        internal void Init(AcadDocument doc, object vertices, int minVertices)
        {
            Doc = doc;
            Id = Cad.NextId();
            layer = doc.ActiveLayer.Name;
            linetype = doc.ActiveLinetype.Name;
            SetVerts(vertices, minVertices);
        }

        internal dynamic GetVerts()
        {
            lock (Cad.Sync) return (double[])V.Clone();
        }

        internal void SetVerts(object value, int minVertices)
        {
            var a = (double[])value;
            if (a.Length % D != 0 || a.Length < D * minVertices)
                throw new ArgumentException("Invalid argument: " + a.Length + " coordinate values");
            lock (Cad.Sync) V = (double[])a.Clone();
        }

        internal dynamic GetAt(int vertex)
        {
            lock (Cad.Sync) return new[] { V[vertex * 3], V[vertex * 3 + 1], V[vertex * 3 + 2] };
        }

        internal void SetAt(int vertex, object point)
        {
            var p = Cad.Pt(point);
            lock (Cad.Sync) Array.Copy(p, 0, V, vertex * 3, 3);
        }

        IEnumerable<double[]> Vertices()
        {
            for (int i = 0; i < V.Length; i += D)
                yield return new[] { V[i], V[i + 1], D > 2 ? V[i + 2] : 0 };
        }

        internal (double[] lo, double[] hi) Box()
        {
            double[] lo = { double.MaxValue, double.MaxValue, double.MaxValue }, hi = { double.MinValue, double.MinValue, double.MinValue };
            foreach (var p in Vertices())
                for (int k = 0; k < 3; k++)
                {
                    lo[k] = Math.Min(lo[k], p[k] - (k < 2 ? R : 0));
                    hi[k] = Math.Max(hi[k], p[k] + (k < 2 ? R : 0));
                }
            return (lo, hi);
        }

        // Window selection: the whole entity lies inside the rectangle.
        internal bool InsideWindow(double[] lo, double[] hi)
        {
            var (a, b) = Box();
            return a[0] >= lo[0] && a[1] >= lo[1] && b[0] <= hi[0] && b[1] <= hi[1];
        }

        // Crossing selection: inside, or touching the rectangle's outline.
        internal bool Crosses(double[] lo, double[] hi)
        {
            var v = Vertices().ToList();
            if (R > 0)
            {
                double cx = v[0][0], cy = v[0][1];
                double nx = Math.Max(lo[0], Math.Min(cx, hi[0])) - cx, ny = Math.Max(lo[1], Math.Min(cy, hi[1])) - cy;
                double fx = Math.Max(Math.Abs(lo[0] - cx), Math.Abs(hi[0] - cx)), fy = Math.Max(Math.Abs(lo[1] - cy), Math.Abs(hi[1] - cy));
                return nx * nx + ny * ny <= R * R && fx * fx + fy * fy >= R * R;
            }
            if (v.Any(p => p[0] >= lo[0] && p[0] <= hi[0] && p[1] >= lo[1] && p[1] <= hi[1])) return true;
            if (!Linear) return false;
            int n = IsClosed ? v.Count : v.Count - 1;
            for (int i = 0; i < n; i++)
                if (SegmentHits(v[i], v[(i + 1) % v.Count], lo, hi)) return true;
            return false;
        }

        // Liang-Barsky clipping of segment p-q against the rectangle lo-hi.
        static bool SegmentHits(double[] p, double[] q, double[] lo, double[] hi)
        {
            double t0 = 0, t1 = 1, dx = q[0] - p[0], dy = q[1] - p[1];
            double[] pp = { -dx, dx, -dy, dy }, qq = { p[0] - lo[0], hi[0] - p[0], p[1] - lo[1], hi[1] - p[1] };
            for (int i = 0; i < 4; i++)
            {
                if (pp[i] == 0) { if (qq[i] < 0) return false; continue; }
                double t = qq[i] / pp[i];
                if (pp[i] < 0) { if (t > t1) return false; t0 = Math.Max(t0, t); }
                else { if (t < t0) return false; t1 = Math.Min(t1, t); }
            }
            return true;
        }
    }

    public class AcadPoint : AcadEntity
    {
        public override string ObjectName => "AcDbPoint";
        internal override string Dxf => "POINT";
        public dynamic Coordinates { get => GetVerts(); set => SetVerts(Cad.Pt(value), 1); }
    }

    public class AcadLine : AcadEntity
    {
        public override string ObjectName => "AcDbLine";
        internal override string Dxf => "LINE";
        internal override bool Linear => true;
        public dynamic StartPoint { get => GetAt(0); set => SetAt(0, value); }
        public dynamic EndPoint { get => GetAt(1); set => SetAt(1, value); }
    }

    public class AcadLWPolyline : AcadEntity
    {
        bool closed;
        public AcadLWPolyline() { D = 2; }
        public override string ObjectName => "AcDbPolyline";
        internal override string Dxf => "LWPOLYLINE";
        internal override bool Linear => true;
        internal override bool IsClosed => Closed;
        public dynamic Coordinates { get => GetVerts(); set => SetVerts(value, 2); }
        public bool Closed { get { lock (Cad.Sync) return closed; } set { lock (Cad.Sync) closed = value; } }
    }

    // A heavy 2D polyline: TelteVio only reads it (nothing adds one).
    public class AcadPolyline : AcadEntity
    {
        public override string ObjectName => "AcDb2dPolyline";
        internal override string Dxf => "POLYLINE";
        internal override bool Linear => true;
        public dynamic Coordinates { get => GetVerts(); set => SetVerts(value, 2); }
    }

    public class Acad3DPolyline : AcadEntity
    {
        public override string ObjectName => "AcDb3dPolyline";
        internal override string Dxf => "POLYLINE";
        internal override bool Linear => true;
        public dynamic Coordinates { get => GetVerts(); set => SetVerts(value, 2); }
    }

    // Like AutoCAD's multiline it has no Closed property.
    public class AcadMLine : AcadEntity
    {
        double scale = 1;
        public override string ObjectName => "AcDbMline";
        internal override string Dxf => "MLINE";
        internal override bool Linear => true;
        public dynamic Coordinates { get => GetVerts(); set => SetVerts(value, 2); }
        public double MLineScale { get { lock (Cad.Sync) return scale; } set { lock (Cad.Sync) scale = value; } }
    }

    public class AcadText : AcadEntity
    {
        string text;
        double height, rotation;
        internal AcadText(string textString, double h) { text = textString; height = h; }
        public override string ObjectName => "AcDbText";
        internal override string Dxf => "TEXT";
        public dynamic InsertionPoint { get => GetAt(0); set => SetAt(0, value); }
        public string TextString { get { lock (Cad.Sync) return text; } set { lock (Cad.Sync) text = value; } }
        public double Height { get { lock (Cad.Sync) return height; } set { lock (Cad.Sync) height = value; } }
        public double Rotation { get { lock (Cad.Sync) return rotation; } set { lock (Cad.Sync) rotation = value; } }
    }

    public class AcadBlockReference : AcadEntity
    {
        double rotation, xs, ys, zs;
        internal AcadBlockReference(string name, double x, double y, double z, double rot) { Name = name; xs = x; ys = y; zs = z; rotation = rot; }
        public override string ObjectName => "AcDbBlockReference";
        internal override string Dxf => "INSERT";
        public string Name { get; }
        public dynamic InsertionPoint { get => GetAt(0); set => SetAt(0, value); }
        public double Rotation { get { lock (Cad.Sync) return rotation; } set { lock (Cad.Sync) rotation = value; } }
        public double XScaleFactor { get { lock (Cad.Sync) return xs; } set { lock (Cad.Sync) xs = value; } }
        public double YScaleFactor { get { lock (Cad.Sync) return ys; } set { lock (Cad.Sync) ys = value; } }
        public double ZScaleFactor { get { lock (Cad.Sync) return zs; } set { lock (Cad.Sync) zs = value; } }
    }

    // Circles and arcs are only read by TelteVio (nothing adds one).
    public class AcadCircle : AcadEntity
    {
        internal double radius;
        public override string ObjectName => "AcDbCircle";
        internal override string Dxf => "CIRCLE";
        internal override double R => radius;
        public dynamic Center { get => GetAt(0); set => SetAt(0, value); }
        public double Radius { get { lock (Cad.Sync) return radius; } set { lock (Cad.Sync) radius = value; } }
    }

    public class AcadArc : AcadEntity
    {
        internal double radius;
        public override string ObjectName => "AcDbArc";
        internal override string Dxf => "ARC";
        internal override double R => radius;
        public dynamic Center { get => GetAt(0); set => SetAt(0, value); }
        public double Radius { get { lock (Cad.Sync) return radius; } set { lock (Cad.Sync) radius = value; } }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public dynamic StartPoint => OnArc(StartAngle);
        public dynamic EndPoint => OnArc(EndAngle);

        double[] OnArc(double angle)
        {
            double[] c = GetAt(0);
            return new[] { c[0] + Radius * Math.Cos(angle), c[1] + Radius * Math.Sin(angle), c[2] };
        }
    }

    public class AcadModelSpace : IEnumerable
    {
        readonly AcadDocument doc;
        internal readonly List<AcadEntity> Items = new List<AcadEntity>();
        internal AcadModelSpace(AcadDocument d) { doc = d; }

        public IEnumerator GetEnumerator()
        {
            lock (Cad.Sync) return Items.ToList().GetEnumerator();
        }

        T Add<T>(T e, object vertices, int minVertices, string what, string extra = "") where T : AcadEntity
        {
            lock (Cad.Sync)
            {
                e.Init(doc, vertices, minVertices);
                Items.Add(e);
            }
            Cad.Log($"{what} #{e.Id} {Cad.Fmt(e.V, e.D)}{extra} layer {e.Layer}");
            return e;
        }

        public AcadPoint AddPoint(object Point) => Add(new AcadPoint(), Cad.Pt(Point), 1, "AddPoint");

        public AcadLine AddLine(object StartPoint, object EndPoint) =>
            Add(new AcadLine(), Cad.Pt(StartPoint).Concat(Cad.Pt(EndPoint)).ToArray(), 2, "AddLine");

        public AcadLWPolyline AddLightWeightPolyline(object VerticesList) => Add(new AcadLWPolyline(), VerticesList, 2, "AddLightWeightPolyline");

        public Acad3DPolyline Add3DPoly(object PointsArray) => Add(new Acad3DPolyline(), PointsArray, 2, "Add3DPoly");

        public AcadMLine AddMLine(object VertexList) => Add(new AcadMLine(), VertexList, 2, "AddMLine");

        public AcadText AddText(string TextString, object InsertionPoint, double Height) =>
            Add(new AcadText(TextString, Height), Cad.Pt(InsertionPoint), 1, "AddText",
                $" \"{TextString}\" height {Height.ToString(CultureInfo.InvariantCulture)}");

        // Name is a block of the drawing or a .dwg path; the block takes the file's name, as in AutoCAD.
        public AcadBlockReference InsertBlock(object InsertionPoint, string Name, double Xscale, double Yscale, double ZScale, double Rotation, object Password = null)
        {
            string block = Name.Substring(Name.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            if (block.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)) block = block.Substring(0, block.Length - 4);
            return Add(new AcadBlockReference(block, Xscale, Yscale, ZScale, Rotation), Cad.Pt(InsertionPoint), 1,
                "InsertBlock", $" {block} scale {Xscale.ToString(CultureInfo.InvariantCulture)} rotation {Rotation.ToString(CultureInfo.InvariantCulture)}");
        }
    }

    public class AcadLayer
    {
        int colorIndex = 7;
        internal AcadLayer(string name) { Name = name; }
        public string Name { get; }
        public dynamic color { get { lock (Cad.Sync) return colorIndex; } set { lock (Cad.Sync) colorIndex = Convert.ToInt32(value); } }
    }

    public class AcadLayers
    {
        readonly List<AcadLayer> items = new List<AcadLayer> { new AcadLayer("0") };

        internal AcadLayer Find(string name)
        {
            lock (Cad.Sync) return items.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // By position or by name; an absent name throws, as AutoCAD does.
        public AcadLayer Item(object Index)
        {
            lock (Cad.Sync) return Index is string name ? Find(name) ?? throw Cad.KeyNotFound(name) : items[Convert.ToInt32(Index)];
        }

        public AcadLayer Add(string Name)
        {
            lock (Cad.Sync)
            {
                var layer = Find(Name);
                if (layer == null) items.Add(layer = new AcadLayer(Name));
                return layer;
            }
        }
    }

    public class AcadLineType
    {
        string name;
        internal AcadLineType(string n) { name = n; }
        public string Name { get { lock (Cad.Sync) return name; } set { lock (Cad.Sync) name = value; } }
    }

    public class AcadLineTypes : IEnumerable
    {
        readonly List<AcadLineType> items = new[] { "ByBlock", "ByLayer", "Continuous" }.Select(n => new AcadLineType(n)).ToList();

        internal AcadLineType Find(string name)
        {
            lock (Cad.Sync) return items.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public AcadLineType Item(object Index)
        {
            lock (Cad.Sync) return Index is string name ? Find(name) ?? throw Cad.KeyNotFound(name) : items[Convert.ToInt32(Index)];
        }

        public IEnumerator GetEnumerator()
        {
            lock (Cad.Sync) return items.ToList().GetEnumerator();
        }
    }

    // A copy of the view: changes take effect when it is assigned back to AcadDocument.ActiveViewport.
    public class AcadViewport
    {
        public dynamic Center { get; set; }
        public dynamic Direction { get; set; }
        public dynamic Target { get; set; }
        public double Height { get; set; }
    }
}
