// Stand-in for the AutoCAD COM interop (Autodesk.AutoCAD.Interop): AutoCAD is a CAD host that cannot run here
// (no COM on Mono). `new AcadApplication()` gives a running in-memory AutoCAD with one open drawing. Command strings
// are written to stdout ("[AutoCAD] SendCommand ..."), and a command line "NAME value" that names a system variable
// sets it, as typing it in AutoCAD does; other commands (LISP, Civil 3D, UNDO, dialogs) are only recorded. Undo marks
// do nothing. Utility.GetPoint answers the centre of the current view (a click in the middle of the drawing);
// nobody is at the screen to pick an entity, so Utility.GetEntity answers as a cancel. The IAcadSelectionSet
// interface is declared by src/Autodesk/AutoCAD/Interop/InteropStubs.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        internal AcadDocument Active;
        int top, left, width = 1280, height = 800;
        bool visible;

        public AcadApplication()
        {
            Documents = new AcadDocuments(this);
            Documents.New("Drawing1.dwg");
            Cad.Log("started, drawing Drawing1.dwg");
        }

        public AcadDocument ActiveDocument { get { lock (Cad.Sync) return Active; } }
        public AcadDocuments Documents { get; }
        public string Version => "24.3s (stand-in)";
        public long HWND => 0;              // no window here
        public bool Visible { get { lock (Cad.Sync) return visible; } set { lock (Cad.Sync) visible = value; } }
        public int WindowTop { get { lock (Cad.Sync) return top; } set { lock (Cad.Sync) top = value; } }
        public int WindowLeft { get { lock (Cad.Sync) return left; } set { lock (Cad.Sync) left = value; } }
        public int Width { get { lock (Cad.Sync) return width; } set { lock (Cad.Sync) width = value; } }
        public int Height { get { lock (Cad.Sync) return height; } set { lock (Cad.Sync) height = value; } }

        public void Quit()
        {
            lock (Cad.Sync)
            {
                Documents.Docs.Clear();
                Active = null;
            }
            Cad.Log("Quit");
        }

        public void Update() { }

        // No COM server can be loaded here.
        public object GetInterfaceObject(string ProgID) =>
            throw new COMException("Problem in loading application: " + ProgID, unchecked((int)0x80040154));

        public void ZoomCenter(object Center, double Magnify) => Active.View(Cad.Pt(Center), Magnify);

        // Only the relative scale (acZoomScaledRelative = 1) is used by TelteVio.
        public void ZoomScaled(double scale, object ScaleType)
        {
            if (Convert.ToInt32(ScaleType) != 1) throw new NotSupportedException("only acZoomScaledRelative");
            lock (Cad.Sync) Active.View(null, (double)Active.Vars["VIEWSIZE"] / scale);
        }

        public void ZoomWindow(object LowerLeft, object UpperRight)
        {
            double[] a = Cad.Pt(LowerLeft), b = Cad.Pt(UpperRight);
            Active.View(new[] { (a[0] + b[0]) / 2, (a[1] + b[1]) / 2, 0 }, Math.Max(Math.Abs(b[1] - a[1]), Math.Abs(b[0] - a[0])));
        }

        public void ZoomExtents()
        {
            lock (Cad.Sync)
            {
                var boxes = Active.ModelSpace.Items.Select(e => e.Box()).ToList();
                if (boxes.Count == 0) return;
                double x0 = boxes.Min(b => b.lo[0]), y0 = boxes.Min(b => b.lo[1]), x1 = boxes.Max(b => b.hi[0]), y1 = boxes.Max(b => b.hi[1]);
                double size = Math.Max(x1 - x0, y1 - y0);
                Active.View(new[] { (x0 + x1) / 2, (y0 + y1) / 2, 0 }, size > 0 ? size : (double)Active.Vars["VIEWSIZE"]);
            }
        }

        public void ZoomAll() => ZoomExtents();
    }

    public class AcadDocuments
    {
        readonly AcadApplication app;
        internal readonly List<AcadDocument> Docs = new List<AcadDocument>();
        int created;
        internal AcadDocuments(AcadApplication a) { app = a; }

        internal AcadDocument New(string name)
        {
            lock (Cad.Sync)
            {
                created++;
                var d = new AcadDocument(app, name ?? $"Drawing{created}.dwg");
                Docs.Add(d);
                app.Active = d;
                return d;
            }
        }

        // The template is not read (no DWG here): the new drawing starts empty.
        public AcadDocument Add(object Name = null)
        {
            var d = New(null);
            Cad.Log($"Documents.Add {Name} -> {d.Name}");
            return d;
        }

        public AcadDocument Open(string Name, object ReadOnly = null, object Password = null)
        {
            var d = New(Name);
            Cad.Log("Documents.Open " + Name);
            return d;
        }
    }

    public class AcadDocument
    {
        internal string Name;
        AcadLayer activeLayer;
        AcadLineType activeLinetype;

        internal readonly Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["VIEWCTR"] = new[] { 6.0, 4.5, 0 }, ["VIEWSIZE"] = 9.0, ["VIEWTWIST"] = 0.0,
            ["VIEWDIR"] = new[] { 0.0, 0, 1 }, ["TARGET"] = new[] { 0.0, 0, 0 },
            ["CMDECHO"] = (short)1, ["PICKAUTO"] = (short)5, ["PDMODE"] = (short)0, ["PDSIZE"] = 0.0,
            ["LTSCALE"] = 1.0, ["INSUNITS"] = (short)1, ["CMLJUST"] = (short)0, ["CMLSCALE"] = 1.0, ["CMLSTYLE"] = "STANDARD",
        };

        internal AcadDocument(AcadApplication app, string name)
        {
            Application = app;
            Name = name;
            ModelSpace = new AcadModelSpace(this);
            Layers = new AcadLayers();
            Linetypes = new AcadLineTypes();
            activeLayer = Layers.Item("0");
            activeLinetype = Linetypes.Item("ByLayer");
            Utility = new AcadUtility(this);
            SelectionSets = new AcadSelectionSets(this);
            PickfirstSelectionSet = new AcadSelectionSet(this, "PICKFIRST");
        }

        public AcadApplication Application { get; }
        public AcadModelSpace ModelSpace { get; }
        public AcadLayers Layers { get; }
        public AcadLineTypes Linetypes { get; }
        public AcadUtility Utility { get; }
        public AcadSelectionSets SelectionSets { get; }
        public AcadSelectionSet PickfirstSelectionSet { get; }
        public AcadLayer ActiveLayer { get { lock (Cad.Sync) return activeLayer; } set { lock (Cad.Sync) activeLayer = value; } }
        public AcadLineType ActiveLinetype { get { lock (Cad.Sync) return activeLinetype; } set { lock (Cad.Sync) activeLinetype = value; } }

        public AcadViewport ActiveViewport
        {
            get
            {
                lock (Cad.Sync)
                    return new AcadViewport { Center = GetVariable("VIEWCTR"), Height = (double)Vars["VIEWSIZE"], Direction = GetVariable("VIEWDIR"), Target = GetVariable("TARGET") };
            }
            set
            {
                lock (Cad.Sync)
                {
                    View(Cad.Pt(value.Center), value.Height);
                    Vars["VIEWDIR"] = Cad.Pt(value.Direction);
                    Vars["TARGET"] = Cad.Pt(value.Target);
                }
            }
        }

        internal void View(double[] center, double size)
        {
            lock (Cad.Sync)
            {
                if (center != null) Vars["VIEWCTR"] = center;
                Vars["VIEWSIZE"] = size;
            }
        }

        public dynamic GetVariable(string Name)
        {
            lock (Cad.Sync)
            {
                if (!Vars.TryGetValue(Name, out var v)) throw new ArgumentException("Error getting system variable " + Name);
                return v is double[] a ? a.Clone() : v;
            }
        }

        // The value takes the variable's type (CMDECHO stays a short when set from an int).
        public void SetVariable(string Name, object Value)
        {
            lock (Cad.Sync)
                Vars[Name] = Vars.TryGetValue(Name, out var old) && old is IConvertible && Value is IConvertible
                    ? Convert.ChangeType(Value, old.GetType(), CultureInfo.InvariantCulture) : Value;
        }

        public void SendCommand(string Command)
        {
            Cad.Log("SendCommand \"" + Command.Replace("\n", "\\n") + "\"");
            var words = Command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 2) return;
            string name = words[0].TrimStart('_', '.', '\'');
            lock (Cad.Sync)
                if (Vars.ContainsKey(name) && !name.StartsWith("VIEW", StringComparison.OrdinalIgnoreCase) && name != "TARGET")
                    SetVariable(name, words[1]);
        }

        public void StartUndoMark() { }
        public void EndUndoMark() { }
        public void Regen(object WhichViewports) { }

        public void SaveAs(string FullFileName, object SaveAsType = null, object SecurityParams = null)
        {
            lock (Cad.Sync) Name = FullFileName;
            Cad.Log("SaveAs " + FullFileName);
        }

        public void Close(object SaveChanges = null, object FileName = null)
        {
            lock (Cad.Sync)
            {
                Application.Documents.Docs.Remove(this);
                if (Application.Active == this) Application.Active = Application.Documents.Docs.LastOrDefault();
            }
            Cad.Log("Close " + Name);
        }
    }

    public class AcadUtility
    {
        readonly AcadDocument doc;
        internal AcadUtility(AcadDocument d) { doc = d; }

        public dynamic GetPoint(object Point = null, object Prompt = null)
        {
            double[] c = doc.GetVariable("VIEWCTR");
            var p = new[] { c[0], c[1], 0 };
            Cad.Log($"GetPoint {Prompt} -> {Cad.Fmt(p, 3)}");
            return p;
        }

        public void GetEntity(out object Object, out object PickedPoint, object Prompt = null) =>
            throw new COMException("Method 'GetEntity' of object 'IAcadUtility' failed", unchecked((int)0x80020009));

        public void Prompt(string Message) => Cad.Log("Prompt " + Message.Trim());
    }

    public class AcadSelectionSets
    {
        readonly AcadDocument doc;
        internal readonly Dictionary<string, AcadSelectionSet> Sets = new Dictionary<string, AcadSelectionSet>(StringComparer.OrdinalIgnoreCase);
        internal AcadSelectionSets(AcadDocument d) { doc = d; }

        // As in AutoCAD, a name already in use fails.
        public AcadSelectionSet Add(string Name)
        {
            lock (Cad.Sync)
            {
                if (Sets.ContainsKey(Name)) throw new COMException("Duplicate record name: " + Name, unchecked((int)0x80020009));
                return Sets[Name] = new AcadSelectionSet(doc, Name);
            }
        }
    }

    public class AcadSelectionSet : IEnumerable
    {
        readonly AcadDocument doc;
        readonly string name;
        readonly List<AcadEntity> items = new List<AcadEntity>();
        internal AcadSelectionSet(AcadDocument d, string n) { doc = d; name = n; }

        public int Count { get { lock (Cad.Sync) return items.Count; } }
        public AcadEntity Item(object Index) { lock (Cad.Sync) return items[Convert.ToInt32(Index)]; }

        public IEnumerator GetEnumerator()
        {
            lock (Cad.Sync) return items.ToList().GetEnumerator();
        }

        public void Select(object Mode) => Select(Mode, null, null, null, null);
        public void Select(object Mode, object Point1) => Select(Mode, Point1, null, null, null);
        public void Select(object Mode, object Point1, object Point2) => Select(Mode, Point1, Point2, null, null);

        // Mode (AcSelect): 0 window, 1 crossing, 5 all. Filters: DXF group 0 (entity type) and 8 (layer).
        public void Select(object Mode, object Point1, object Point2, object FilterType, object FilterData)
        {
            int mode = Convert.ToInt32(Mode);
            if (mode != 0 && mode != 1 && mode != 5) throw new NotSupportedException("selection mode " + mode);
            double[] lo = null, hi = null;
            if (mode != 5)
            {
                double[] a = Cad.Pt(Point1), b = Cad.Pt(Point2);
                lo = new[] { Math.Min(a[0], b[0]), Math.Min(a[1], b[1]) };
                hi = new[] { Math.Max(a[0], b[0]), Math.Max(a[1], b[1]) };
            }
            var codes = (FilterType as Array)?.Cast<object>().Select(Convert.ToInt32).ToArray() ?? new int[0];
            var values = (FilterData as Array)?.Cast<object>().Select(v => v.ToString().Split(',')).ToArray();
            lock (Cad.Sync)
                foreach (var e in doc.ModelSpace.Items)
                {
                    if (mode == 0 && !e.InsideWindow(lo, hi) || mode == 1 && !e.Crosses(lo, hi) || items.Contains(e)) continue;
                    bool pass = true;
                    for (int i = 0; i < codes.Length; i++)
                    {
                        if (codes[i] != 0 && codes[i] != 8) throw new NotSupportedException("filter group code " + codes[i]);
                        string have = codes[i] == 0 ? e.Dxf : e.Layer;
                        pass &= values[i].Any(v => string.Equals(v.Trim(), have, StringComparison.OrdinalIgnoreCase));
                    }
                    if (pass) items.Add(e);
                }
        }

        public void Clear()
        {
            lock (Cad.Sync) items.Clear();
        }

        public void Delete()
        {
            lock (Cad.Sync)
            {
                items.Clear();
                doc.SelectionSets.Sets.Remove(name);
            }
        }
    }

    // Named by TelteVio only (a using alias).
    public class AcadMenuGroup
    {
    }
}
