/*
 * Provides a drop-down picker for a coordinate-system property in the EC property grid. The editor
 * builds a BaseCSDropDownPanel, preselects the current value, and then blocks in the editor
 * service's DropDownControl until an item pick, Enter or Escape closes it; only the first two copy
 * the panel's selection into m_value. The panel lists the world system, then the active model's
 * named ACSs, then a trailing pick-APM entry, with each item carrying a BaseCS in UserData.
 * PaintValue draws the icon that matches the stored value's type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.UI.Attributes;
using Bentley.UI.Controls.WinForms;

namespace Bentley.APModeling.Info
{
    internal partial class BaseCSDropDownPanel : PopupPanel
    {
        #region Private methods
        /// <summary>
        /// Builds a bordered panel that fills the popup and hosts the image list box. The border
        /// takes the themed text-box border colour when visual styles are supported, and ButtonFace
        /// otherwise. Items are filled before the list is added to the panel.
        /// </summary>
        private void CreateControls()
        {
            Color borderColor;
            if (VisualStyleRenderer.IsSupported)
                {
                VisualStyleRenderer renderer = new VisualStyleRenderer (VisualStyleElement.TextBox.TextEdit.Normal);
                borderColor = renderer.GetColor (ColorProperty.BorderColor);
                }
            else
                {
                borderColor = SystemColors.ButtonFace;
                }

            BorderedPanel panel = new BorderedPanel ();
            panel.BorderColor = borderColor;
            panel.Dock = DockStyle.Fill;

            m_listBox = new ImageListBox ();
            m_listBox.Dock = DockStyle.Fill;
            m_listBox.ImageList = APModelingInfoApp.Instance.ImageList.ImageList;
            m_listBox.EnableMouseTracking = true;
            m_listBox.ItemHeight = 14;
            InitListValues ();
            panel.Controls.Add (m_listBox);
            Controls.Add (panel);

            }

        /// <summary>
        /// Fills the list in a fixed order: WCS first, then a separator and one item per named ACS
        /// only when there are any, then a separator and the pick-APM item last. The SelectedValue
        /// setter relies on the APM entry staying last. A missing image key makes IndexOfKey return
        /// -1, so the first image is used instead.
        /// </summary>
        private void InitListValues ()
            {
            // add WCS
            ImageListBoxItem listItem = new ImageListBoxItem (ElementUtil.GetWcsName ());
            m_listBox.Items.Add (listItem);
            // Each item's UserData holds the BaseCS it stands for; TrySetListValue and
            // SelectedValue read it back from there.
            listItem.UserData = new BaseCS (BaseCS.CSType.WorldCS, listItem.Text, null);
            listItem.Indent = false;
            int imageIndex = m_listBox.ImageList.Images.IndexOfKey ("WCS");
            if (0 > imageIndex)
                imageIndex = 0;
            listItem.ImageIndex = imageIndex;

            // add ACSs (if any)
            BaseCS[] acss = GetACSs ();
            // The separator after WCS appears only when at least one ACS follows, so a model with
            // no named ACSs shows WCS, one separator and the APM item.
            if (0 != acss.Length)
                {
                m_listBox.Items.Add (new SeparatorListBoxItem ());
                }
            int count = 0;
            while (count < acss.Length)
                {
                listItem = new ImageListBoxItem (acss[count].Text);
                m_listBox.Items.Add (listItem);
                listItem.UserData = acss[count];
                listItem.Indent = false;
                imageIndex = m_listBox.ImageList.Images.IndexOfKey ("ACS");
                if (0 > imageIndex)
                    imageIndex = 0;
                listItem.ImageIndex = imageIndex;
                count++;
                }

            m_listBox.Items.Add (new SeparatorListBoxItem ());
            // add ApM item *as last entry*
            listItem = new ImageListBoxItem (APModelingInfoApp.Instance.GetLocalizedString ("PROP_Locator_SelectApm"));
            m_listBox.Items.Add (listItem);
            listItem.UserData = new BaseCS (BaseCS.CSType.Apm, listItem.Text, null);
            listItem.Indent = false;
            int apmIndex = m_listBox.ImageList.Images.IndexOfKey ("APM");
            if (0 > apmIndex)
                apmIndex = 0;
            listItem.ImageIndex = apmIndex;

            // call size-changed to broadcast the change in my item count
            ChangeSize ();
            }

        /// <summary>
        ///  Scan through the list of items, use Equals to check if there is one that 
        ///  matches the given BaseCS value; if so, select that item (which updates
        ///  the display). Return true if matching, false otherwise.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool TrySetListValue (BaseCS value)
            {
            // Separators and items without a BaseCS in UserData are skipped, and the first match
            // in list order wins.
            foreach (object obj in m_listBox.Items)
                {
                ImageListBoxItem item = obj as ImageListBoxItem;
                if (null == item)
                    continue;
                BaseCS myCS = item.UserData as BaseCS;
                if (null == myCS)
                    continue;
                if (myCS.Equals (value))
                    {
                    m_listBox.SelectedItem = item;
                    return true;
                    }
                }
            return false;
            }

        // the named ACSs of the active model
        private BaseCS[] GetACSs ()
            {
            // With no active model the name list is empty, so the result is an empty array rather
            // than null, which InitListValues relies on when it reads Length. Each name becomes a
            // LocalCS value with no element.
            Bentley.Internal.MicroStation.ModelReference modelRef = Bentley.Internal.MicroStation.ModelReference.Active;
            string[] names = (null == modelRef) ? new string[0] : modelRef.NamedACSs;
            BaseCS[] acss = new BaseCS[names.Length];
            for (int i = 0; i < names.Length; i++)
                acss[i] = new BaseCS (BaseCS.CSType.LocalCS, names[i], null);
            return acss;
            }

        private void RemoveEventHandlers ()
            {
            m_listBox.SelectedValueChanged -= OnListSelectedValueChanged;
            m_listBox.MouseClick -= OnListMouseClick;
            }
        #endregion

        #region Panel event handlers

        /// <summary>
        /// Passes the click arguments to the inherited OnItemSelected; the panel does not check
        /// which item was hit.
        /// </summary>
        private void OnListMouseClick (object sender, MouseEventArgs args)
            {
            OnItemSelected (args);
            }

        /// <summary>
        /// Copies the chosen item's BaseCS into SelectedValue. A null selection, a separator or an
        /// item without a BaseCS leaves it unchanged.
        /// </summary>
        private void OnListSelectedValueChanged (object sender, EventArgs args)
            {
            if (null == m_listBox.SelectedItem)
                return;
            ImageListBoxItem item = m_listBox.SelectedItem as ImageListBoxItem;
            if (null == item)
                return;

            BaseCS value = item.UserData as BaseCS;

            if (null != value)
                {
                this.SelectedValue = value;
                }

            }
        #endregion

        #region Public Properties and overrides

        protected override Control DefaultFocusControl
            {
            get { return m_listBox as Control; }
            }

        /// <summary>
        /// Reads the BaseCS of the selected list item, or null when nothing is selected or the
        /// selection is not an image item.
        /// </summary>
        public BaseCS SelectedValue
            {
            get
                {
                ImageListBoxItem item;
                if ((null != m_listBox) && (null != m_listBox.SelectedItem))
                    {
                    item = m_listBox.SelectedItem as ImageListBoxItem;
                    if (null == item)
                        {
                        return null;
                        }
                    return item.UserData as BaseCS;
                    }
                return null;
                }
            set
                {
                // The setter does nothing before the list exists or while it is empty. It also
                // does nothing when the new value equals the current one, so no change event is
                // raised for a repeat.
                if (m_listBox != null && m_listBox.Items.Count > 0)
                    {
                    BaseCS oldValue = SelectedValue;
                    if ((null == oldValue) || !oldValue.Equals (value))
                        {
                        // When no item matches and the value is an APM with an element, a new item
                        // named after that APM is inserted, selected, and the popup is resized.
                        // Any other unmatched value leaves the selection as it was but still
                        // raises the change event.
                        if (!TrySetListValue (value) && ((BaseCS.CSType.Apm == value.Type) && (null != value.Element)))
                            {
                            // NOTE: this assumes that the item I need to add will always be the last item in the list; if this ever changes
                            // I'll have to revisit this code.
                            ImageListBoxItem newListItem;
                            ElementEx element = new ElementEx (value.Element);
                            string apmName;
                            if (null == element)
                                apmName = String.Empty;
                            else
                                apmName = element.ApmName;
                            int apmIndex = m_listBox.ImageList.Images.IndexOfKey ("APM");
                            newListItem = new ImageListBoxItem (apmName);
                            // Count - 1 puts the new item just ahead of the pick-APM entry. For
                            // example, with WCS, a separator, two ACSs, a separator and APM (six
                            // items), it lands at index 5 and APM moves to index 6.
                            m_listBox.Items.Insert (m_listBox.Items.Count - 1, newListItem);
                            newListItem.ImageIndex = (0 <= apmIndex) ? apmIndex : 0;
                            newListItem.UserData = new BaseCS (BaseCS.CSType.Apm, apmName, value.Element);
                            newListItem.Indent = false;
                            m_listBox.SelectedItem = newListItem;
                            // call size-changed to broadcast the change in my item count
                            ChangeSize ();
                            }
                        // Raised for any differing value, whether a match was found, an item was
                        // added, or nothing matched.
                        OnSelectedValueChanged (EventArgs.Empty);
                        }
                    }
                }
            }
        #endregion

        #region Public methods
        /// <summary>
        /// If building the controls or wiring the handlers throws, haveResources stays false and
        /// the finally block disposes the partly built panel before the exception leaves the
        /// constructor.
        /// </summary>
        public BaseCSDropDownPanel ()
            {
            bool haveResources = false;
            try
                {
                CreateControls ();
                m_listBox.SelectedValueChanged += new EventHandler (OnListSelectedValueChanged);
                m_listBox.MouseClick += OnListMouseClick;
                haveResources = true;
                }
            finally
                {
                if (!haveResources)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// On explicit disposal the list handlers are detached first, and the finally block makes
        /// sure the base still disposes if that throws. Disposal from the finalizer path skips the
        /// handlers.
        /// </summary>
        protected override void Dispose (bool disposing)
            {
            if (disposing)
                {
                try
                    {
                    RemoveEventHandlers ();
                    }
                finally
                    {
                    base.Dispose (true);
                    }
                }
            else
                base.Dispose (false);
            } // Dispose
        #endregion

        #region Class Instance Members
        /// <summary>
        /// Stays null until CreateControls assigns it; the SelectedValue accessors check for that.
        /// </summary>
        private ImageListBox m_listBox = null;
        #endregion

        } // class BaseCSDropDownPanel


    internal class BaseCSTypeEditor : ECPropertyUITypeEditor
    {
        #region Private event handlers
        /// <summary>
        /// Handles both a picked item and Enter. It stores the panel's current BaseCS, which may be
        /// null, in m_value, then closes the drop-down, which lets the DropDownControl call in
        /// EditValue return.
        /// </summary>
        private void OnEditorItemSelected (object sender, EventArgs args)
            {
            BaseCSDropDownPanel panel = sender as BaseCSDropDownPanel;

            if (null != panel)
                {
                m_value = panel.SelectedValue;
                }
            m_edSvc.CloseDropDown ();
            m_edSvc = null;
            }

        /// <summary>
        /// Escape closes the drop-down without touching m_value, so EditValue still holds the value
        /// it started with and returns the original.
        /// </summary>
        private void OnEditorEscapePressed (object sender, EventArgs args)
            {
            m_edSvc.CloseDropDown ();
            m_edSvc = null;
            }
        #endregion

        #region Public Properties
        /// <summary>
        /// A drop-down style is offered only when the grid supplies a context with an instance;
        /// otherwise the base class decides.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
            {
            if (null != context && null != context.Instance)
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;

            return base.GetEditStyle (context);
            }

        public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider,
            object value, IECPropertyValue propValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propDescr)
            {
            // The incoming value is returned unchanged unless every argument is present, an editor
            // service is available and the value is a BaseCS.
            if (null != context && null != context.Instance && null != provider && null != propValue)
                {
                if (null == (m_edSvc = (IWindowsFormsEditorService)provider.GetService (typeof (IWindowsFormsEditorService))))
                    return value;

                if (null == (m_value = value as BaseCS))
                    return value;

                BaseCSDropDownPanel editorPanel = new BaseCSDropDownPanel ();
                // Setting the current value before showing the panel may insert an APM item for
                // it, so an APM value backed by an element appears as its own entry.
                editorPanel.SelectedValue = m_value;

                editorPanel.ItemSelected += new EventHandler (OnEditorItemSelected);
                editorPanel.EnterPressed += new EventHandler (OnEditorItemSelected);
                editorPanel.EscapePressed += new EventHandler (OnEditorEscapePressed);

                // show the drop-down editor
                m_edSvc.DropDownControl (editorPanel);

                // DropDownControl blocks until a handler calls CloseDropDown, so by this point
                // m_value holds the outcome. The handlers are detached and the panel disposed
                // before returning.
                editorPanel.ItemSelected -= new EventHandler (OnEditorItemSelected);
                editorPanel.EnterPressed -= new EventHandler (OnEditorItemSelected);
                editorPanel.EscapePressed -= new EventHandler (OnEditorEscapePressed);

                editorPanel.Dispose ();

                // The new BaseCS is returned only when one was chosen and it differs from the
                // original. A null pick or an equal one returns the original object.
                return ((null != m_value) && !m_value.Equals (value)) ? m_value : value;
                }

            return value;
            }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true for every context and property, so PaintValue is requested for each value
        /// of this property.
        /// </summary>
        public override bool GetPaintValueSupported (ITypeDescriptorContext context,
            IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
            {
            return true;
            }

        public override void PaintValue (System.Drawing.Design.PaintValueEventArgs args,
            IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
            {
            if (null != args && null != propValue && null != propValue.Instance
                && (!propValue.IsNull))
                {
                string imageName = string.Empty;
                System.Drawing.Image img;
                Graphics gfx = args.Graphics;

                if (null != propValue.NativeValue)
                    {
                    // The native value is cast directly to BaseCS. Its type picks the image key
                    // WCS, ACS or APM, and any other type leaves the key empty; the image is drawn
                    // only when the lookup returns one.
                    BaseCS cs = (BaseCS)propValue.NativeValue;

                    if (BaseCS.CSType.WorldCS == cs.Type)
                        {
                        imageName = "WCS";
                        }
                    else if (BaseCS.CSType.LocalCS == cs.Type)
                        {
                        imageName = "ACS";
                        }
                    else if (BaseCS.CSType.Apm == cs.Type)
                        {
                        imageName = "APM";
                        }
                    img = APModelingInfoApp.Instance.ImageList.Images[imageName];
                    if (null != img)
                        {
                        // The image is stretched to the full width of the paint bounds, keeps its
                        // own height, and is anchored at the top-left corner of the bounds.
                        var newsize = new System.Drawing.Size (args.Bounds.Width, img.Height);
                        var newLocation = args.Bounds.Location;
                        var destRect = new System.Drawing.Rectangle (newLocation, newsize);
                        gfx.DrawImage (img, destRect);
                        }
                    }
                }
            }
        #endregion

        #region Private Properties
        /// <summary>
        /// Both fields matter only during one EditValue call: the handlers use m_edSvc to close the
        /// drop-down and then clear it, and m_value carries the pick back.
        /// </summary>
        private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc = null;
        private BaseCS m_value = null;
        #endregion

        } // class BaseCSTypeEditor
    } // namespace
