// Stand-in for Bentley.Internal.MicroStation.ModelReference: a model of the open design file, its master
// units and global origin, and the text of its distances. Distances are in master units.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Text.RegularExpressions;
using Bentley.Geometry;
using Ustation;

namespace Bentley.Internal.MicroStation
{
    public sealed class ModelReference
    {
        static readonly ConditionalWeakTable<DgnModel, ModelReference> s_models = new ConditionalWeakTable<DgnModel, ModelReference>();
        static readonly string[] s_labels = { "mm", "cm", "m", "km", "in", "ft" };
        static readonly double[] s_meters = { 0.001, 0.01, 1, 1000, 0.0254, 0.3048 };

        ModelReference(DgnModel model)
        {
            Model = model;
        }

        internal DgnModel Model { get; private set; }

        internal static ModelReference Of(DgnModel model)
        {
            return null == model ? null : s_models.GetValue(model, m => new ModelReference(m));
        }

        public static ModelReference Active
        {
            get
            {
                Session session = Session.Current;
                return null == session ? null : Of(session.File.ActiveModel);
            }
        }

        /// <summary>
        /// In this stub the pointer is the Handles number of the model, not the address of a native
        /// DgnModelRef as in MicroStation, so it can serve as a key but must not be dereferenced.
        /// </summary>
        public unsafe Bentley.Ustn.DgnModelRef* DgnModelRefPtr { get { return Handles.Pointer<Bentley.Ustn.DgnModelRef>(Model); } }
        public bool IsActive { get { return this == Active; } }
        /// <summary>
        /// Fixed at true in this stub; MicroStation models can also be 2D, and for those the real
        /// property is false.
        /// </summary>
        public bool Is3D { get { return true; } }
        // the elements of the model, cells without their elements
        public Elements.Element[] GetElements()
        {
            return Model.Elements.ConvertAll(Elements.Element.Of).ToArray();
        }

        public string[] NamedACSs { get { return Model.Acs.ConvertAll(a => a.Name).ToArray(); } }

        public DPoint3d GlobalOrigin
        {
            get
            {
                double[] origin = Expressions.ParseNumbers(Model.GlobalOrigin);
                return new DPoint3d(origin.Length > 0 ? origin[0] : 0, origin.Length > 1 ? origin[1] : 0, origin.Length > 2 ? origin[2] : 0);
            }
        }

        // a distance in master units, with the unit label when asked
        public string FormatCoordinate(double value, bool showUnits)
        {
            string text = value.ToString("0.0000", CultureInfo.InvariantCulture);
            return showUnits ? text + Model.Units : text;
        }

        // a number with an optional unit label, into master units
        public bool ParseDistance(string text, out double value)
        {
            value = 0;
            Match match = Regex.Match(text ?? string.Empty, @"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*([A-Za-z]*)\s*$");
            if (!match.Success || !double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            string label = match.Groups[4].Value;
            if (label.Length == 0 || label == Model.Units)
                return true;
            int from = Array.IndexOf(s_labels, label.ToLowerInvariant()), to = Array.IndexOf(s_labels, Model.Units);
            if (from < 0 || to < 0)
                return false;
            value = value * s_meters[from] / s_meters[to];
            return true;
        }
    }
}

namespace Bentley.Geometry
{
    public struct DPoint3d
    {
        public double x, y, z;

        public DPoint3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
