// Stand-in for MicroStation's design-file object (DgnFileObj): the active design file, or one opened
// read-only beside it as mdlWorkDgn_openFile does, with the APM data found in it: the features of its APM
// elements and the APM tools registered with it, each as a tool name and a NodeParameter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bentley.Ustn.Relationship;
using Ustation;

namespace Bentley.Ustn
{
    // a design file: a handle of a DgnFile
    public struct DgnFileObj
    {
        // a registered tool gives the parameters it takes as a feature of its own
        static readonly ConditionalWeakTable<DgnTool, DgnFeature> s_toolParameters = new ConditionalWeakTable<DgnTool, DgnFeature>();

        public static unsafe DgnFileObj* GetActive()
        {
            return Handles.Pointer<DgnFileObj>(Session.Current.File);
        }

        // null when the file cannot be read as a design file
        public static unsafe DgnFileObj* OpenReadOnly(string fileName)
        {
            try
            {
                return Handles.Pointer<DgnFileObj>(DgnFile.Load(fileName));
            }
            catch (Exception)
            {
                return null;
            }
        }

        // closes a file opened read-only; the active file stays open
        public static unsafe void Close(DgnFileObj* file)
        {
            if (!ReferenceEquals(Handles.Get<DgnFile>(file), Session.Current.File))
                Handles.Release((int)(long)file);
        }

        public static unsafe int GetFeatureCount(DgnFileObj* file)
        {
            return Features(file).Count;
        }

        // the tool name and the parameters of a feature of an APM element of the file
        public static unsafe NodeParameter* GetFeature(DgnFileObj* file, int index, WString* toolName)
        {
            DgnFeature feature = Features(file)[index];
            WString.Construct(toolName, feature.Tool);
            return Handles.Pointer<NodeParameter>(feature);
        }

        public static unsafe int GetToolCount(DgnFileObj* file)
        {
            return Handles.Get<DgnFile>(file).Tools.Count;
        }

        // the name of a registered tool and the parameters it takes
        public static unsafe NodeParameter* GetTool(DgnFileObj* file, int index, WString* toolName)
        {
            DgnTool tool = Handles.Get<DgnFile>(file).Tools[index];
            WString.Construct(toolName, tool.Name);
            DgnFeature parameters = s_toolParameters.GetValue(tool, t => new DgnFeature
            {
                Tool = t.Name,
                Version = (int)t.Version,
                Parameters = t.Items.ConvertAll(i => new DgnParameter { Name = i.Name, Type = i.Type }),
            });
            return Handles.Pointer<NodeParameter>(parameters);
        }

        static unsafe List<DgnFeature> Features(DgnFileObj* file)
        {
            return Handles.Get<DgnFile>(file).Models.SelectMany(m => m.AllElements()).Where(e => null != e.Apm).SelectMany(e => e.Apm.Features).ToList();
        }
    }
}
