/*
 * Stores per-user dialog sizes, split ratios and option flags in an XML file named
 * ApmUserPref.xml, in the folder of the file that MS_USERPREF expands to. LoadFromFile
 * deserializes that file. If there is no path, the file is absent or reading throws, it uses a
 * fresh instance whose constructor fills defaults through Initialize. Validate then resets
 * out-of-range values to those same defaults. SaveToFile writes the fields back to the same path.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Bentley.APModeling.Info
{
    [XmlRoot("ApmUserPref", Namespace = "", IsNullable = false)]
    public class ApmUserPref
    {
        /// <summary>
        /// XmlSerializer writes public fields as elements, so a field's name here and in the nested
        /// classes is its element name in the saved file.
        /// </summary>
        public InfoDialog infoDlg = new InfoDialog();
        public Setting setting = new Setting();
        public LockApm lockApm = new LockApm();
        public Expression expression = new Expression();
        public Dimension dimension = new Dimension();

        /// <summary>
        /// Private, so code outside the class can't use new; LoadFromFile is the shown way to get
        /// an instance, already filled with defaults.
        /// </summary>
        private ApmUserPref()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Validate falls back to these same values. A default changed here must be changed
            // there as well, or new files and repaired files will disagree.
            infoDlg.splitScale = 0.3;
            infoDlg.isDimensionOn = false;
            infoDlg.isApmEnabled = true;
            infoDlg.isReevaluate = false;

            setting.dlgWidth = 820;
            setting.dlgHeight = 410;
            setting.dlgPageIndx = 0;
            setting.lastSelectedIndex = -1;
            setting.searchMode = 0;
            setting.importMode = 2;
            setting.searchRecursive = false;
            setting.searchAppendTools = false;
            setting.displayInActive = false;
            setting.lvDlgWidth = 448;
            setting.lvDlgHeight = 240;
            setting.relPageVSplitScale = 0.2;
            setting.relPageHSplitScale = 0.5;
            setting.toolPageSplitScale = 0.3;
            setting.ngDlgWidth = 820;
            setting.ngDlgHeight = 410;

            lockApm.isSelectedChecked = false;
            lockApm.isParentsChecked = false;
            lockApm.isChildrenChecked = true;

            expression.hasExpandDialog = false;

            dimension.displayAngle = Math.PI;
        }
        private void Validate()
        {
            // Split ratios must lie strictly between 0.1 and 0.9. For example, a stored 0.95, or
            // exactly 0.1, resets to 0.3.
            if (infoDlg.splitScale <= 0.1 || infoDlg.splitScale >= 0.9)
                infoDlg.splitScale = 0.3;

            // Sizes from 0 to 2048 are kept and anything else takes the default. The ng dialog
            // sizes below also reject 0.
            if (setting.lvDlgWidth < 0 || setting.lvDlgWidth > 2048)
                setting.lvDlgWidth = 448;
            if (setting.lvDlgHeight < 0 || setting.lvDlgHeight > 2048)
                setting.lvDlgHeight = 240;
            if (setting.dlgWidth < 0 || setting.dlgWidth > 2048)
                setting.dlgWidth = 820;
            if (setting.dlgHeight < 0 || setting.dlgHeight > 2048)
                setting.dlgHeight = 410;
            // searchMode accepts only 0 or 1, and importMode only 0 through 2; any other stored
            // number returns to 0 or 2.
            if (setting.searchMode < 0 || setting.searchMode > 1)
                setting.searchMode = 0;
            if (setting.importMode < 0 || setting.importMode > 2)
                setting.importMode = 2;
            if (setting.relPageVSplitScale <= 0.1 || setting.relPageVSplitScale >= 0.9)
                setting.relPageVSplitScale = 0.2;
            if (setting.relPageHSplitScale <= 0.1 || setting.relPageHSplitScale >= 0.9)
                setting.relPageHSplitScale = 0.5;
            if (setting.toolPageSplitScale <= 0.1 || setting.toolPageSplitScale >= 0.9)
                setting.toolPageSplitScale = 0.3;
            if (setting.ngDlgWidth <= 0 || setting.ngDlgWidth > 2048)
                setting.ngDlgWidth = 820;
            if (setting.ngDlgHeight <= 0 || setting.ngDlgHeight > 2048)
                setting.ngDlgHeight = 410;

            // Only angles strictly between 0 and π are kept; everything else, π included, is set
            // to π, which is also the default.
            if (dimension.displayAngle <= 0.0 || dimension.displayAngle >= Math.PI)
                dimension.displayAngle = Math.PI;
        }

        private static string GetSavePath()
        {
            // An unset or empty expansion yields an empty path. File.Exists is false for it, so
            // LoadFromFile falls back to defaults.
            string apmUserPref = Bentley.Internal.MicroStation.Environment.ExpandVariable("MS_USERPREF");
            if (string.IsNullOrEmpty(apmUserPref))
                return string.Empty;
            return Path.Combine(Path.GetDirectoryName(apmUserPref), "ApmUserPref.xml");
        }

        public static ApmUserPref LoadFromFile()
        {
            ApmUserPref userPref = null;
            try
            {
                string path = ApmUserPref.GetSavePath();
                if (File.Exists(path))
                    userPref = Controls.ObjectXMLSerializer<ApmUserPref>.Load(path);
            }
            catch (Exception)
            {
                // an unreadable file gives the defaults
            }
            if (null == userPref)
                userPref = new ApmUserPref();
            // Runs on both loaded and fresh instances, so a range-checked field that was edited
            // out of range reaches callers as its default.
            userPref.Validate();
            return userPref;
        }

        public void SaveToFile()
        {
            try
            {
                Controls.ObjectXMLSerializer<ApmUserPref>.Save(this, ApmUserPref.GetSavePath());
            }
            catch (Exception e)
            {
                // Debug.Assert is compiled only into debug builds, so in other builds a failed
                // save passes silently.
                System.Diagnostics.Debug.Assert(false, e.Message);
            }
        }

        #region public class
        public class InfoDialog
        {
            public double splitScale;
            public bool isDimensionOn;
            public bool isApmEnabled;
            public bool isReevaluate;
        }

        public class Setting
        {
            public int dlgWidth;
            public int dlgHeight;
            public int dlgPageIndx;
            public int searchMode;
            public int importMode;
            public int lastSelectedIndex;
            public bool searchRecursive;
            public bool searchAppendTools;
            public bool displayInActive;
            public int lvDlgHeight;
            public int lvDlgWidth;
            public double relPageVSplitScale;
            public double relPageHSplitScale;
            public double toolPageSplitScale;
            public int ngDlgWidth;
            public int ngDlgHeight;
        }

        public class LockApm
        {
            public bool isSelectedChecked;
            public bool isParentsChecked;
            public bool isChildrenChecked;
        }

        public class Expression
        {
            public bool hasExpandDialog;
        }

        public class Dimension
        {
            public double displayAngle;
        }
        #endregion
    }

}
