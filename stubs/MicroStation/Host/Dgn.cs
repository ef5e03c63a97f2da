// Stand-in for a MicroStation design file: the stand-in's own plain XML, holding what the add-in's jobs
// read and change (models, elements, APM data, variables, relationships, APM tools, interpreters).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Ustation
{
    [XmlRoot("DesignFile")]
    public class DgnFile
    {
        [XmlAttribute] public bool ApmEnabled = true;
        [XmlAttribute] public int LocatorOption;
        [XmlElement("Model")] public List<DgnModel> Models = new List<DgnModel>();
        [XmlElement("GlobalVariable")] public List<DgnVariable> GlobalVariables = new List<DgnVariable>();
        [XmlElement("Tool")] public List<DgnTool> Tools = new List<DgnTool>();
        [XmlElement("Interpreter")] public List<DgnInterpreter> Interpreters = new List<DgnInterpreter>();
        [XmlIgnore] public string FileName;

        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(DgnFile));

        public static DgnFile Load(string fileName)
        {
            DgnFile file;
            using (StreamReader reader = new StreamReader(fileName))
                file = (DgnFile)s_serializer.Deserialize(reader);
            file.FileName = Path.GetFullPath(fileName);
            foreach (DgnModel model in file.Models)
                foreach (DgnElement element in model.Elements)
                    element.Attach(model, null);
            return file;
        }

        public void Save(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
                s_serializer.Serialize(writer, this);
        }

        public DgnModel ActiveModel
        {
            get { return Models.Find(m => m.Active) ?? (Models.Count > 0 ? Models[0] : null); }
        }

        public DgnElement FindElement(long id)
        {
            foreach (DgnModel model in Models)
            {
                DgnElement found = model.FindElement(id);
                if (null != found)
                    return found;
            }
            return null;
        }
    }

    public class DgnModel
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public bool Active;
        [XmlAttribute] public string Units = "m";
        [XmlAttribute] public string GlobalOrigin = "0,0,0";
        [XmlElement("Acs")] public List<DgnAcs> Acs = new List<DgnAcs>();
        [XmlElement("Element")] public List<DgnElement> Elements = new List<DgnElement>();

        public DgnElement FindElement(long id)
        {
            foreach (DgnElement element in AllElements())
                if (element.Id == id)
                    return element;
            return null;
        }

        // the elements and the elements of their cells, in file order
        public IEnumerable<DgnElement> AllElements()
        {
            Stack<DgnElement> pending = new Stack<DgnElement>(Enumerable.Reverse(Elements));
            while (pending.Count > 0)
            {
                DgnElement element = pending.Pop();
                yield return element;
                foreach (DgnElement child in Enumerable.Reverse(element.Children))
                    pending.Push(child);
            }
        }
    }

    // a named auxiliary coordinate system
    public class DgnAcs
    {
        [XmlAttribute] public string Name;
    }

    public class DgnElement
    {
        [XmlAttribute] public long Id;
        [XmlAttribute] public int Type;
        [XmlAttribute] public string Name;
        [XmlAttribute] public bool Visible = true;
        [XmlAttribute] public bool Locked;
        [XmlAttribute] public string Points;
        [XmlAttribute] public double PrimaryAxis;
        [XmlAttribute] public double SecondaryAxis;
        [XmlElement("Element")] public List<DgnElement> Children = new List<DgnElement>();
        [XmlElement("Apm")] public DgnApm Apm;

        [XmlIgnore] public DgnModel Model;
        [XmlIgnore] public DgnElement Parent;
        [XmlIgnore] public bool LocateHidden;

        public void Attach(DgnModel model, DgnElement parent)
        {
            Model = model;
            Parent = parent;
            foreach (DgnElement child in Children)
                child.Attach(model, this);
        }

    }

    // the APM data of an element: enabled state, locator, local variables and history features
    public class DgnApm
    {
        [XmlAttribute] public bool Enabled = true;
        [XmlElement] public DgnLocator Locator = new DgnLocator();
        [XmlElement("Variable")] public List<DgnVariable> Variables = new List<DgnVariable>();
        [XmlElement("Feature")] public List<DgnFeature> Features = new List<DgnFeature>();
    }

    public class DgnLocator
    {
        // empty: world CS; "ACS:name": a named ACS; "APM:id": an APM element
        [XmlAttribute] public string BaseCS = "";
        [XmlElement] public DgnValue Origin = new DgnValue { Type = "Point", Value = "0,0,0" };
        [XmlElement] public DgnValue Angle = new DgnValue { Type = "Angle", Value = "0" };
        [XmlElement] public DgnValue Scale = new DgnValue { Type = "Double", Value = "1" };
    }

    // a typed value or an expression
    public class DgnValue
    {
        [XmlAttribute] public string Type;
        [XmlAttribute] public string Value;
        [XmlAttribute] public string Expression;
    }

    public class DgnVariable : DgnValue
    {
        [XmlAttribute] public string Name;
    }

    public class DgnFeature
    {
        [XmlAttribute] public string Tool;
        [XmlAttribute] public string Name;
        [XmlAttribute] public int Version = 1;
        [XmlIgnore] public int Owner;
        [XmlElement("Parameter")] public List<DgnParameter> Parameters = new List<DgnParameter>();
    }

    // a feature input with the dimension that shows it in a view
    public class DgnParameter : DgnValue
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Dimension;
        [XmlAttribute] public string Moniker;
        // the name of the element an element moniker refers to
        [XmlAttribute] public string Path;
        [XmlAttribute] public string Start;
        [XmlAttribute] public string End;
        [XmlAttribute] public bool Visible = true;
        [XmlAttribute] public bool ReadOnly;
    }

    // an APM tool registered with the design file, and the parameter items it takes
    public class DgnTool
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public uint Version = 1;
        [XmlAttribute] public bool Loaded = true;
        [XmlAttribute] public bool Primitive;
        [XmlElement("Item")] public List<DgnToolItem> Items = new List<DgnToolItem>();
    }

    public class DgnToolItem
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Type;
    }

    // an expression interpreter: its prefix character ("magic"), module and default library
    public class DgnInterpreter
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Magic;
        [XmlAttribute] public string Module;
        [XmlAttribute] public string DefaultLibrary = "";
    }
}
