// Part of the MicroStation stand-in: the running host. It opens one design file, loads add-ins as
// MicroStation does (AddInAttribute, key-in table, Run, [InstanceOnLoad] classes), dispatches key-ins
// and keeps the message list. ustation.exe shows it in a window; tests drive it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bentley.MicroStation;

namespace Ustation
{
    // a scan's callback for each element descriptor; the host keeps no file positions (0)
    public unsafe delegate int SelectionScanHandler(int* mayContinueP, uint filePos, msElementDescr* edP, void* userDataP);

    public sealed class Session
    {
        public sealed class LoadedAddIn
        {
            public string Name;
            public string TaskId;
            public Assembly Assembly;
            public AddIn AddIn;
            public KeyinTable Keyins;
            public readonly List<object> Instances = new List<object>();
        }

        readonly Dictionary<string, Action<string>> m_commands = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        readonly List<LoadedAddIn> m_addIns = new List<LoadedAddIn>();
        public readonly List<string> Messages = new List<string>();
        // the elements drawn highlighted as transients
        public readonly List<DgnElement> Hilited = new List<DgnElement>();

        public static Session Current { get; private set; }
        public DgnFile File { get; private set; }
        public Exception LastError { get; private set; }
        public bool HasExited { get; private set; }

        public event Action<string> MessageAdded;
        public event Action Exited;

        public Session(string designFile)
        {
            Current = this;
            m_commands["mdl"] = MdlKeyin;
            m_commands["elementinfo"] = args => Bentley.DesignExplorer.DesignExplorerDialog.ElementInformation.Open();
            m_commands["properties"] = args => PropertiesWindow.Current.Open();
            m_commands["save"] = args => { File.Save(args.Length > 0 ? args : File.FileName); Message("Saved " + (args.Length > 0 ? args : File.FileName)); };
            // The print key-in here takes an element id and writes that element, serialized as XML
            // without its first (declaration) line, into the message list; in MicroStation, print
            // sends a view or sheet to a printer or plot file.
            m_commands["print"] = PrintKeyin;
            m_commands["exit"] = args => Exit();
            m_commands["select"] = SelectKeyin;
            m_commands["model"] = ModelKeyin;
            m_commands["point"] = PointKeyin;
            m_commands["reset"] = args => ResetKeyin();
            File = DgnFile.Load(designFile);
            Message("Opened " + File.FileName);
            LoadDesignFileApps();
        }

        // the applications of MS_DGNAPPS load with the design file, and hear that it opened
        void LoadDesignFileApps()
        {
            string apps = System.Environment.GetEnvironmentVariable("MS_DGNAPPS");
            foreach (string app in (apps ?? string.Empty).Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                LoadAddIn(app, new string[0], true);
            foreach (LoadedAddIn addIn in m_addIns.ToArray())
                addIn.AddIn.RaiseNewDesignFile(AddIn.NewDesignFileEventArgs.When.AfterDesignFileOpen);
        }

        public void Message(string text)
        {
            Messages.Add(text);
            Console.WriteLine(text);
            MessageAdded?.Invoke(text);
        }

        // runs one key-in; false when it is unknown or failed (the message list says why)
        public bool Keyin(string text)
        {
            text = (text ?? string.Empty).Trim();
            if (text.Length == 0)
                return true;
            Message("> " + text);
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                LastError = null;
                Action<string> command;
                if (m_commands.TryGetValue(words[0], out command))
                {
                    command(string.Join(" ", words, 1, words.Length - 1));
                    return true;
                }
                foreach (LoadedAddIn addIn in m_addIns.ToArray())
                {
                    string unparsed = null;
                    KeyinTable.Handler handler = null == addIn.Keyins ? null : addIn.Keyins.Match(words, out unparsed);
                    if (null != handler)
                        return RunHandler(addIn, handler, unparsed);
                }
                Message("Unknown key-in: " + text);
                return false;
            }
            catch (Exception e)
            {
                return Fail(e);
            }
        }

        bool Fail(Exception e)
        {
            while (e is TargetInvocationException && null != e.InnerException)
                e = e.InnerException;
            LastError = e;
            Message("Error: " + e);
            return false;
        }

        bool RunHandler(LoadedAddIn addIn, KeyinTable.Handler handler, string unparsed)
        {
            int dot = handler.Function.LastIndexOf('.');
            Type type = addIn.Assembly.GetType(handler.Function.Substring(0, dot));
            MethodInfo method = null == type ? null : type.GetMethod(handler.Function.Substring(dot + 1),
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
            if (null == method)
            {
                Message("Key-in function " + handler.Function + " is not in " + addIn.Name);
                return false;
            }
            method.Invoke(null, new object[] { unparsed });
            return true;
        }

        void MdlKeyin(string args)
        {
            string[] words = args.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
            {
                Message("mdl load|silentload|unload NAME");
                return;
            }
            switch (words[0].ToLowerInvariant())
            {
                case "load":
                case "silentload":
                    if (LoadApmTool(words[1], true))
                        break;
                    LoadAddIn(words[1], words.Skip(2).ToArray(), words[0].Equals("silentload", StringComparison.OrdinalIgnoreCase));
                    break;
                case "unload":
                    if (LoadApmTool(words[1], false))
                        break;
                    LoadedAddIn addIn = FindAddIn(words[1]);
                    if (null == addIn)
                        Message(words[1] + " is not loaded");
                    else
                        UnloadAddIn(addIn, UnloadKind.UnloadedMDLFromKeyin);
                    break;
                default:
                    Message("mdl load|silentload|unload NAME");
                    break;
            }
        }

        // an APM tool registered with the design file loads and unloads as an MDL application does
        bool LoadApmTool(string name, bool load)
        {
            DgnTool tool = File.Tools.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (null == tool)
                return false;
            tool.Loaded = load;
            Message((load ? "Loaded APM tool " : "Unloaded APM tool ") + tool.Name);
            Bentley.Ustn.Relationship.IAPModeling.RaiseToolEvent(tool, load);
            return true;
        }

        void SelectKeyin(string args)
        {
            SelectionSet.Clear();
            foreach (string word in args.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                long id;
                if (long.TryParse(word, out id) && null != File.FindElement(id))
                    SelectionSet.Add(id);
                else
                    Message("No element " + word);
            }
            Message(SelectionSet.Count + " element(s) selected");
            foreach (LoadedAddIn addIn in m_addIns.ToArray())
                addIn.AddIn.RaiseSelectionChanged();
        }

        void ModelKeyin(string args)
        {
            string[] words = args.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            DgnModel model = words.Length == 2 && words[0].Equals("active", StringComparison.OrdinalIgnoreCase)
                ? File.Models.Find(m => string.Equals(m.Name, words[1].Trim(), StringComparison.OrdinalIgnoreCase)) : null;
            if (null == model)
            {
                Message("model active NAME: no such model");
                return;
            }
            File.Models.ForEach(m => m.Active = ReferenceEquals(m, model));
            Message("Active model " + model.Name);
            foreach (LoadedAddIn addIn in m_addIns.ToArray())
                addIn.AddIn.RaiseModelChanged();
        }

        public void RaiseElementChanged(DgnElement element)
        {
            Bentley.DesignExplorer.PowerPlatformIntegration.ChangeHandlerManager.OnElementChanged(element);
            foreach (LoadedAddIn addIn in m_addIns.ToArray())
                addIn.AddIn.RaiseElementChanged();
        }

        // the active tool, and the data and reset buttons that drive it
        unsafe Bentley.Ustn.MstnTool* m_activeTool;
        public readonly List<long> SelectionSet = new List<long>();

        public unsafe bool HasActiveTool { get { return null != m_activeTool; } }

        public unsafe void InstallTool(Bentley.Ustn.MstnTool* tool)
        {
            Bentley.Ustn.MstnTool* previous = m_activeTool;
            m_activeTool = tool;
            if (null != previous && previous != tool)
                CleanupTool(previous);
            Bentley.Ustn.ToolCallbacks callbacks = tool->Callbacks;
            if (null != callbacks && null != callbacks.OnPostInstall)
                callbacks.OnPostInstall();
        }

        public unsafe void StartDefaultCommand()
        {
            Bentley.Ustn.MstnTool* previous = m_activeTool;
            m_activeTool = null;
            if (null != previous)
                CleanupTool(previous);
        }

        unsafe void CleanupTool(Bentley.Ustn.MstnTool* tool)
        {
            Bentley.Ustn.ToolCallbacks callbacks = tool->Callbacks;
            if (null != callbacks && null != callbacks.OnCleanup)
                callbacks.OnCleanup();
            else
                Bentley.Ustn.MstnTool.Cleanup(tool);
            System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)tool);
        }

        unsafe void PointKeyin(string args)
        {
            // In this stub the point key-in takes an element id, then optional x, y and z (0 where
            // missing), and hands that element to the tool with no locate; in MicroStation, a
            // data-point key-in such as point absolute gives only coordinates, and the tool
            // locates elements itself.
            double[] numbers = args.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(w => double.Parse(w, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            DgnElement element = numbers.Length > 0 ? File.FindElement((long)numbers[0]) : null;
            if (null == m_activeTool)
            {
                Message("No active tool");
                return;
            }
            Bentley.Ustn.MstnButtonEvent ev = new Bentley.Ustn.MstnButtonEvent();
            ev.m_element = Handles.Pointer<IElementRef>(element);
            ev.m_point = new Bentley.Geometry.DPoint3d(numbers.Length > 1 ? numbers[1] : 0, numbers.Length > 2 ? numbers[2] : 0, numbers.Length > 3 ? numbers[3] : 0);
            Bentley.Ustn.ToolCallbacks callbacks = m_activeTool->Callbacks;
            if (null != callbacks && null != callbacks.OnDataButton)
                callbacks.OnDataButton(&ev, false);
            else
                ModifyElement(m_activeTool, &ev);
        }

        unsafe void ResetKeyin()
        {
            Bentley.Ustn.ToolCallbacks callbacks = null == m_activeTool ? null : m_activeTool->Callbacks;
            Bentley.Ustn.MstnButtonEvent ev = new Bentley.Ustn.MstnButtonEvent();
            if (null != callbacks && null != callbacks.OnResetButton)
                callbacks.OnResetButton(&ev);
            else
                StartDefaultCommand();
        }

        // the element under the button, if the tool takes it, is changed on a copy and written back; then the tool restarts.
        // A tool that uses the selection set (by default, when there is one) works on the selected elements instead:
        // the button accepts them.
        public unsafe bool ModifyElement(Bentley.Ustn.MstnTool* tool, Bentley.Ustn.MstnButtonEvent* ev)
        {
            Bentley.Ustn.ToolCallbacks callbacks = tool->Callbacks;
            Bentley.Ustn.MstnElementSetTool.UsesSelection uses = null == callbacks.AllowSelection ? Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Check : callbacks.AllowSelection();
            if (Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_None != uses && SelectionSet.Count > 0)
                return AcceptSelectionSet(tool, ev);
            if (Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Required == uses)
            {
                Message("Select elements first");
                return false;
            }
            DgnElement element = Handles.Get<DgnElement>(ev->m_element);
            if (null == element || element.LocateHidden)
            {
                Message("No element found");
                return false;
            }
            Bentley.Ustn.Element.ElemHandle eh;
            Bentley.Ustn.Element.ElemHandle.Construct(&eh, ev->m_element, Handles.Pointer<Bentley.Ustn.DgnModelRef>(element.Model));
            int status = ModifyOne(callbacks, &eh);
            if (null != callbacks.OnRestartTool)
                callbacks.OnRestartTool();
            return 0 == status;
        }

        // one element: if the tool takes it, it is changed on a copy and written back; 0 = modified
        unsafe int ModifyOne(Bentley.Ustn.ToolCallbacks callbacks, Bentley.Ustn.Element.ElemHandle* eh)
        {
            DgnElement element = eh->Element;
            sbyte* reason = stackalloc sbyte[256];
            reason[0] = 0;
            if (null != callbacks.IsElementValid && !callbacks.IsElementValid(eh, reason))
            {
                Message("Element " + element.Id + " not accepted " + new string(reason));
                return 1;
            }
            Bentley.Ustn.Element.EditElemHandle eeh;
            Bentley.Ustn.Element.EditElemHandle.Construct(&eeh, eh);
            int status = null == callbacks.OnElementModify ? 1 : callbacks.OnElementModify(&eeh);
            if (0 == status)
                Bentley.Ustn.Element.EditElemHandle.ReplaceInModel(&eeh);
            Bentley.Ustn.Element.EditElemHandle.Destruct(&eeh);
            Message("Element " + element.Id + (0 == status ? " modified" : " not modified"));
            return status;
        }

        // the tool's agenda: the selected elements (or those the tool takes from them); it processes them (or each
        // is modified); then the tool restarts
        unsafe bool AcceptSelectionSet(Bentley.Ustn.MstnTool* tool, Bentley.Ustn.MstnButtonEvent* ev)
        {
            Bentley.Ustn.ToolCallbacks callbacks = tool->Callbacks;
            Bentley.Ustn.Element.ElementAgenda agenda;
            Bentley.Ustn.Element.ElementAgenda.Construct(&agenda);
            if (null != callbacks.BuildAgenda)
                callbacks.BuildAgenda(&agenda);
            else
                foreach (long id in SelectionSet)
                {
                    DgnElement element = File.FindElement(id);
                    Bentley.Ustn.Element.ElementAgenda.Insert(&agenda, Handles.Pointer<IElementRef>(element), Handles.Pointer<Bentley.Ustn.DgnModelRef>(element.Model), false);
                }
            int status = 0;
            if (null != callbacks.ProcessAgenda)
                status = callbacks.ProcessAgenda(&agenda, ev);
            else
                for (int i = 0; i < Bentley.Ustn.Element.ElementAgenda.GetCount(&agenda); i++)
                {
                    Bentley.Ustn.Element.ElemHandle eh;
                    Bentley.Ustn.Element.ElementAgenda.GetEntry(&agenda, i, &eh);
                    status |= ModifyOne(callbacks, &eh);
                }
            Bentley.Ustn.Element.ElementAgenda.Destruct(&agenda);
            Message("Selection set " + (0 == status ? "processed" : "not processed"));
            if (null != callbacks.OnRestartTool)
                callbacks.OnRestartTool();
            return 0 == status;
        }

        // hands each selected element, as an element descriptor, to the callback, while it may continue
        public unsafe void ScanSelectionSet(SelectionScanHandler handler, void* userData)
        {
            foreach (long id in SelectionSet.ToArray())
            {
                DgnElement element = File.FindElement(id);
                if (null == element)
                    continue;
                msElementDescr descr = new msElementDescr();
                descr.m_modelRef = Handles.Of(element.Model);
                descr.m_elementRef = Handles.Of(element);
                int mayContinue = 1;
                handler(&mayContinue, 0u, &descr, userData);
                if (0 == mayContinue)
                    break;
            }
        }

        void PrintKeyin(string args)
        {
            long id;
            DgnElement element = long.TryParse(args.Trim(), out id) ? File.FindElement(id) : null;
            if (null == element)
            {
                Message("No element " + args);
                return;
            }
            StringWriter writer = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(DgnElement), new System.Xml.Serialization.XmlRootAttribute("Element")).Serialize(writer, element);
            foreach (string line in writer.ToString().Split('\n').Skip(1))
                Message(line.TrimEnd('\r'));
        }

        public LoadedAddIn FindAddIn(string name)
        {
            return m_addIns.Find(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)
                                   || string.Equals(a.TaskId, name, StringComparison.OrdinalIgnoreCase));
        }

        // the add-in assembly: already in this process, or NAME.dll beside the host or in MS_MDLAPPS
        static Assembly FindAssembly(string name)
        {
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    return loaded;
            List<string> folders = new List<string> { Path.GetDirectoryName(typeof(Session).Assembly.Location) };
            string path = System.Environment.GetEnvironmentVariable("MS_MDLAPPS");
            if (!string.IsNullOrEmpty(path))
                folders.AddRange(path.Split(new[] { ';', Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string folder in folders)
            {
                string file = Path.Combine(folder, name + ".dll");
                if (System.IO.File.Exists(file))
                    return Assembly.LoadFrom(file);
            }
            return null;
        }

        public AddIn LoadAddIn(string name, string[] commandLine, bool silent)
        {
            LoadedAddIn addIn = FindAddIn(name);
            if (null != addIn)
            {
                if (!silent)
                    Message(addIn.Name + " is already loaded");
                return addIn.AddIn;
            }
            Assembly assembly = FindAssembly(name);
            Type type = null == assembly ? null : assembly.GetTypes().FirstOrDefault(t => typeof(AddIn).IsAssignableFrom(t) && t.IsDefined(typeof(AddInAttribute), false));
            if (null == type)
            {
                Message("Cannot load " + name + ": no add-in found");
                return null;
            }
            AddInAttribute attribute = (AddInAttribute)type.GetCustomAttributes(typeof(AddInAttribute), false)[0];
            addIn = new LoadedAddIn
            {
                Name = assembly.GetName().Name,
                TaskId = string.IsNullOrEmpty(attribute.MdlTaskID) ? name : attribute.MdlTaskID,
                Assembly = assembly,
                Keyins = string.IsNullOrEmpty(attribute.KeyinTree) ? null : KeyinTable.Load(assembly, attribute.KeyinTree),
            };
            m_addIns.Add(addIn);
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
            addIn.AddIn = (AddIn)constructor.Invoke(new object[] { new IntPtr(Handles.Of(addIn)) });
            addIn.AddIn.InvokeRun(commandLine);
            foreach (Type marked in assembly.GetTypes().Where(t => t.IsDefined(typeof(Bentley.InstanceOnLoadAttribute), false)))
                addIn.Instances.Add(Activator.CreateInstance(marked, true));
            if (!silent)
            {
                Message("Loaded " + addIn.Name + " (" + addIn.TaskId + ")");
                if (null != addIn.Keyins)
                    foreach (KeyinTable.Handler handler in addIn.Keyins.Handlers)
                        Message("  " + handler.Text);
            }
            return addIn.AddIn;
        }

        public void UnloadAddIn(LoadedAddIn addIn, UnloadKind kind)
        {
            addIn.AddIn.RaiseUnloading();
            m_addIns.Remove(addIn);
            foreach (LoadedAddIn other in m_addIns.ToArray())
                other.AddIn.RaiseUnloadAnyApp(kind);
            // the instances go while the add-in is still there: one that asks for it must not load it again
            foreach (IDisposable instance in addIn.Instances.OfType<IDisposable>())
                instance.Dispose();
            addIn.AddIn.InvokeOnUnloaded();
            addIn.AddIn.Dispose();
            Message("Unloaded " + addIn.Name);
        }

        public void Exit()
        {
            if (HasExited)
                return;
            HasExited = true;
            StartDefaultCommand();
            // the design file closes before the add-ins unload
            foreach (LoadedAddIn addIn in m_addIns.ToArray())
            {
                try { addIn.AddIn.RaiseNewDesignFile(AddIn.NewDesignFileEventArgs.When.BeforeDesignFileClose); }
                catch (Exception e) { Fail(e); }
            }
            foreach (LoadedAddIn addIn in Enumerable.Reverse(m_addIns.ToArray()))
            {
                try { UnloadAddIn(addIn, UnloadKind.UnloadedByExit); }
                catch (Exception e) { Fail(e); }
            }
            if (ReferenceEquals(this, Current))
                Current = null;
            Exited?.Invoke();
        }
    }
}
