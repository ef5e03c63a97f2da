/*
 * Hosts the add-in's single instance and its shared services: a lazily created resource manager,
 * image list and user preferences, plus events that other code subscribes to and raises through
 * the On methods. Run hooks design-file opening and builds a native tool event manager. The
 * preferences are loaded at start or on the first file open, whichever comes first. On unload they
 * are written back, and disposal frees the native manager and the resources. The static exports
 * let native code query the host's expression interpreters and allocate memory through the host
 * allocator.
 */
using System;
using System.Reflection;
using System.Resources;
using BMI = Bentley.Internal.MicroStation;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.GeometryNET;
using Bentley.UI.Controls.WinForms;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.APModeling.Info
{
	// main tool
	[AddInAttribute(MdlTaskID = "APModelingInfo", KeyinTree = "APModelingInfo.xml.Deflate", Password = "")]
	internal partial class APModelingInfoApp : AddIn, Bentley.DesignExplorer.IStringLocalizer, IDisposable
	{
        #region AddIn

		private APModelingInfoApp(IntPtr mdlDesc) : base(mdlDesc)
		{
			// Instance relies on this assignment, and OnUnloaded clears it only if it still points
			// to this object.
			s_instance = this;
		}

		protected override unsafe int Run(string[] commandLine)
		{
			NewDesignFileEvent += new NewDesignFileEventHandler(OnNewDesignFile);
			// The native manager is allocated at its own size with the host's new and constructed
			// in place; ReleaseManagedResources runs the destructor and frees it as the matching
			// pair.
			m_pToolEvent = Module1.ToolEventManagerConstruct((ToolEventManager*)Module1.@new((uint)sizeof(ToolEventManager)));
			// the design file is already open
			InitEnvironment();
			return 0;
		}

		public string GetLocalizedString(string key)
		{
			string text = ResourceManager.GetString(key);
			// A missing resource entry falls back to the key itself, so the caller shows the key
			// rather than null.
			return null == text ? key : text;
		}

        #endregion AddIn

        #region static event 

        protected override void OnUnloaded(UnloadedEventArgs e)
        {
			// save data to file
            if (null != m_pUserPref)
            {
            	// The enabled state is refreshed only when MS_PM_ENABLED is switched on; otherwise
            	// the last stored value is saved unchanged.
            	if(IsEnvConfiged)
                	m_pUserPref.infoDlg.isApmEnabled = Bentley.APModeling.Controls.Module1.isApmEnabled();
                m_pUserPref.SaveToFile();
            }

			// call base
            base.OnUnloaded(e);

			// reset the s_instance
			if(object.ReferenceEquals(this, s_instance))
				s_instance = null;
        }
		/// <summary>
		/// Each raiser copies the event to a local first, so a handler removed between the null
		/// check and the call cannot leave a null delegate.
		/// </summary>
		public virtual void OnToolChanged(ToolEventArgs e) { EventHandler<ToolEventArgs> handler = ToolChanged; if (null != handler) handler(this, e); }
		public virtual void OnFileDataChanged(FileDataEventArgs e) { EventHandler<FileDataEventArgs> handler = FileDataChanged; if (null != handler) handler(this, e); }
		public virtual void OnToolSettingChanged(EventArgs e) { EventHandler<EventArgs> handler = ToolSettingChanged; if (null != handler) handler(this, e); }

        #endregion static event 

        #region Data Members
        private System.Resources.ResourceManager m_resManager;
		private readonly AutoHandle<ApmImageList> m_imageList = new AutoHandle<ApmImageList>();
		unsafe private ToolEventManager* m_pToolEvent;
		/// <summary>
		/// Loaded lazily once per session and saved back on unload only if it was ever loaded.
		/// </summary>
		private ApmUserPref m_pUserPref;
		static APModelingInfoApp s_instance;
        #endregion Data Members

		#region properties
		public System.Resources.ResourceManager ResourceManager
		{
			get 
			{
				if ( null == m_resManager)
				{
					// Find the assembly containing the current object's type.
					Assembly asm = Assembly.GetAssembly(typeof(APModelingInfoApp));
					// Get the Resource Manger
					m_resManager = new ResourceManager("APModelingInfo", asm);
				}
				return m_resManager; 
			}
		}
		public ApmImageList ImageList
		{
			get
			{
				if (m_imageList.IsNull)
					m_imageList.Assign(new ApmImageList());
				return m_imageList.Value;
			}
		}

		// configuration
		public ApmUserPref UserPref
		{
            get 
			{
				if (null == m_pUserPref)
					m_pUserPref = ApmUserPref.LoadFromFile();
				return m_pUserPref;
			}
		}

		static public APModelingInfoApp Instance
		{
			get
			{
				if (null == s_instance)
					Bentley.MicroStation.AddIn.LoadLibraryAddIn("APModelingInfo", "APModelingInfo", null);
				return s_instance;
			}
		}

		static public bool IsEnvConfiged
		{
			get
			{
				string env = Bentley.Internal.MicroStation.Environment.ExpandVariable("MS_PM_ENABLED");
				// An unset or blank value, or 0 after trimming (case-insensitive), means off. For
				// example, " 0 " trims to 0 and gives false, while "1" gives true.
				if (String.IsNullOrEmpty(env) || 0 == string.Compare(env.Trim(), "0", true))
					return false;
				return true;
			}
		}

		#endregion properties


        #region events

        public event EventHandler<ToolEventArgs> ToolChanged;
		public event EventHandler<EventArgs> ToolSettingChanged;
		public event EventHandler<FileDataEventArgs> FileDataChanged;
        #endregion events

        #region implement event handler

        private void OnNewDesignFile(AddIn addIn, NewDesignFileEventArgs e)
        {
            // Only the after-open notification counts; InitEnvironment keeps the first loaded
            // preferences, so later files reuse them.
            if (null == e || e.WhenCode != NewDesignFileEventArgs.When.AfterDesignFileOpen)
                return;

            InitEnvironment();
        }

		private void InitEnvironment()
		{
			// the user preferences, read once a session
			if (null == m_pUserPref)
				m_pUserPref = ApmUserPref.LoadFromFile();
		}

		#endregion implement event

        #region native exports
		// the expression interpreters of the host: with no buffer, their number; else their prefix characters
		internal static unsafe uint APModelingInfoApp_getMagCnt(uint* magics, uint capacity)
		{
			// The total is returned even when the buffer is smaller. With capacity 2 and 5
			// interpreters, two prefixes are copied and 5 is returned, so a caller can size a
			// buffer and call again.
			uint count = (uint)Bentley.Ustn.Relationship.ExpressionInterpreter.GetCount();
			for (uint i = 0; null != magics && i < capacity && i < count; ++i)
				magics[i] = Bentley.Ustn.Relationship.ExpressionInterpreter.GetMagic((int)i);
			return count;
		}

		// the interpreter with the prefix character loads the library by default; it copies the path
		internal static unsafe void APModelingInfoApp_setDefaultLibForMagnic(uint magic, char* library)
		{
			Bentley.Ustn.Relationship.ExpressionInterpreter.SetDefaultLibrary(magic, library);
		}

		internal static unsafe void* APModelingInfoApp_malloc(uint size)
		{
			// Pairs with APModelingInfoApp_free so native callers allocate and release through the
			// same host allocator.
			return Module1.@new(size);
		}

		internal static unsafe void APModelingInfoApp_free(void* memory)
		{
			Module1.delete(memory);
		}
		#endregion native exports

        #region Dispose
		private unsafe void ReleaseManagedResources()
		{
			// A new delegate over the same target and method compares equal, so this removes the
			// handler added in Run.
			NewDesignFileEvent -= new NewDesignFileEventHandler(OnNewDesignFile);
			if (null != m_pToolEvent)
			{
				Module1.ToolEventManagerDestruct(m_pToolEvent);
				Module1.delete(m_pToolEvent);
				// Clearing the pointer makes a second release skip the destructor.
				m_pToolEvent = null;
			}
			if (null != m_resManager)
			{
				m_resManager.ReleaseAllResources();
				m_resManager = null;
			}
		}
        virtual protected void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				try
				{
					ReleaseManagedResources();
				}
				finally
				{
					// Runs in finally so the image list is released even if the native teardown
					// throws.
					m_imageList.Dispose();
				}
			}
		}
		sealed public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
        }

		#endregion

	}
}
