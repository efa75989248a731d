// Stand-in for Grasshopper's component kernel: document objects, components with their input and output
// parameters, and the data access a solution hands to SolveInstance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public abstract class GH_DocumentObject
    {
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            // Only the name is kept here. Grasshopper also stores the nickname, description,
            // category and subcategory, but this stub drops them.
            Name = name;
        }

        public string Name { get; set; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        /// <summary>Set when the object needs solving in the next solution.</summary>
        public bool Expired { get; internal set; } = true;

        internal GH_Document Document;

        public GH_Document OnPingDocument() => Document;

        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void RemovedFromDocument(GH_Document document) { }

        /// <summary>Marks the object (and what depends on it) for the next solution; recompute starts one.</summary>
        public virtual void ExpireSolution(bool recompute)
        {
            // Grasshopper also expires the objects downstream of an expired object. This stub
            // marks only the object itself, and among these files only the number slider passes
            // expiry on to its recipients.
            Expired = true;
            if (recompute) Document?.RequestSolution();
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }

        /// <summary>
        /// In Grasshopper, the base Write and Read save and restore the object's own fields, such
        /// as its name and instance id. Here both do nothing and return true.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public interface IGH_Param
    {
        string Name { get; }
        /// <summary>The objects wired into this parameter.</summary>
        IList<IGH_Param> Sources { get; }
        /// <summary>The parameters this one feeds.</summary>
        IList<IGH_Param> Recipients { get; }
        /// <summary>The data the parameter holds in the current solution.</summary>
        object VolatileData { get; }
    }

    public class GH_Param : IGH_Param
    {
        public GH_Param(GH_Component owner, string name, string nickname, string description, GH_ParamAccess access)
        {
            // Nickname, description and access are ignored here, though Grasshopper's parameters
            // keep them. Declaring list or tree access therefore changes nothing in how this stub
            // hands data to SolveInstance.
            Owner = owner; Name = name;
        }

        public GH_Component Owner { get; }
        public string Name { get; }
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public IList<IGH_Param> Recipients { get; } = new List<IGH_Param>();
        /// <summary>The value typed into the parameter itself, used when nothing is wired in.</summary>
        public object PersistentData { get; private set; }
        public object VolatileData { get; internal set; }

        public void SetPersistentData(object value) => PersistentData = value;

        public void AddSource(IGH_Param source)
        {
            Sources.Add(source);
            source.Recipients.Add(this);
            Owner?.ExpireSolution(false);
        }

        /// <summary>What an input reads: its first source's data, else its own persistent data.</summary>
        internal object CurrentValue => Sources.Count > 0 ? Sources[0].VolatileData : PersistentData;
    }

    /// <summary>
    /// Grasshopper's data access also offers GetDataList, GetDataTree, SetDataTree and the current
    /// iteration. This stub has only single-item reads and item or list writes.
    /// </summary>
    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display) { Display = display; }
        public DisplayPipeline Display { get; }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component : GH_DocumentObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        /// <summary>The text shown under the component.</summary>
        public string Message { get; set; }
        /// <summary>Errors a solution raised (Grasshopper shows them on the component).</summary>
        public List<string> RuntimeMessages { get; } = new List<string>();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            AppendAdditionalComponentMenuItems(menu);
        }

        public virtual BoundingBox ClippingBox => BoundingBox.Empty;
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        /// <summary>One solve: outputs are cleared, then SolveInstance runs once with the inputs' current data.</summary>
        public void ComputeData()
        {
            Expired = false;
            foreach (GH_Param output in Params.Output) output.VolatileData = null;
            try
            {
                // Grasshopper calls SolveInstance once for each matched set of input items. This
                // stub calls it exactly once per solve, no matter what the inputs hold.
                SolveInstance(new GH_DataAccess(this));
            }
            catch (Exception ex)
            {
                RuntimeMessages.Add(ex.Message);
            }
        }

        public class GH_InputParamManager
        {
            readonly GH_Component _owner;
            internal GH_InputParamManager(GH_Component owner) { _owner = owner; }

            int Add(string name, string nickname, string description, GH_ParamAccess access, object value)
            {
                var p = new GH_Param(_owner, name, nickname, description, access);
                p.SetPersistentData(value);
                _owner.Params.Input.Add(p);
                return _owner.Params.Input.Count - 1;
            }

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) =>
                Add(name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
                Add(name, nickname, description, access, @default);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) =>
                Add(name, nickname, description, access, @default);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(name, nickname, description, access, null);
        }

        public class GH_OutputParamManager
        {
            readonly GH_Component _owner;
            internal GH_OutputParamManager(GH_Component owner) { _owner = owner; }

            int Add(string name, string nickname, string description, GH_ParamAccess access)
            {
                _owner.Params.Output.Add(new GH_Param(_owner, name, nickname, description, access));
                return _owner.Params.Output.Count - 1;
            }

            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(name, nickname, description, access);
        }
    }

    /// <summary>Reads a component's inputs and records its outputs for one solve.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        readonly GH_Component _component;
        internal GH_DataAccess(GH_Component component) { _component = component; }

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= _component.Params.Input.Count) return false;
            object value = ((GH_Param)_component.Params.Input[index]).CurrentValue;
            if (value is T typed)
            {
                destination = typed;
                return true;
            }
            // Numbers convert between their types, as Grasshopper's number casts do.
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    destination = (T)Convert.ChangeType(value, typeof(T));
                    return true;
                }
                catch (Exception) { }
            }
            return false;
        }

        public bool SetData(int index, object data)
        {
            ((GH_Param)_component.Params.Output[index]).VolatileData = data;
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            ((GH_Param)_component.Params.Output[index]).VolatileData = data?.Cast<object>().ToList();
            return true;
        }
    }
}
