using System;
using System.Xml.Serialization;
using System.IO;

namespace Bentley.APModeling.Info
{
    [XmlRoot("ApmUserPref", Namespace = "", IsNullable = false)]
    public class ApmUserPref
    {
        public InfoDialog infoDlg = new InfoDialog();
        public Setting setting = new Setting();
        public LockApm lockApm = new LockApm();
        public Expression expression = new Expression();
        public Dimension dimension = new Dimension();

        private ApmUserPref()
        {
            Initialize();
        }

        private unsafe void Initialize()
        {
            InfoDialog infoDlgLocal = this.infoDlg;
            infoDlgLocal.splitScale = 0.3;
            infoDlgLocal.isDimensionOn = false;
            infoDlgLocal.isApmEnabled = true;
            infoDlgLocal.isReevaluate = false;

            Setting lSetting = this.setting;
            lSetting.dlgWidth = 820;
            lSetting.dlgHeight = 410;
            lSetting.dlgPageIndx = 0;
            lSetting.lastSelectedIndex = -1;
            lSetting.searchMode = 0;
            lSetting.importMode = 2;
            lSetting.searchRecursive = false;
            lSetting.searchAppendTools = false;
            lSetting.displayInActive = false;
            lSetting.lvDlgWidth = 448;
            lSetting.lvDlgHeight = 240;
            lSetting.relPageVSplitScale = 0.2;
            lSetting.relPageHSplitScale = 0.5;
            lSetting.toolPageSplitScale = 0.3;
            lSetting.ngDlgWidth = 820;
            lSetting.ngDlgHeight = 410;

            LockApm lockApmLocal = this.lockApm;
            lockApmLocal.isSelectedChecked = false;
            lockApmLocal.isParentsChecked = false;
            lockApmLocal.isChildrenChecked = true;

            Expression expressionLocal = this.expression;
            expressionLocal.hasExpandDialog = false;

            Dimension dimensionLocal = this.dimension;
            dimensionLocal.displayAngle = Math.PI;
        }
        private unsafe void Validate()
        {
            InfoDialog infoDlgLocal = this.infoDlg;
            if (infoDlgLocal.splitScale <= 0.1 || infoDlgLocal.splitScale >= 0.9)
                infoDlgLocal.splitScale = 0.3;

            Setting lSetting = this.setting;
            if (lSetting.lvDlgWidth < 0 || lSetting.lvDlgWidth > 2048)
                lSetting.lvDlgWidth = 448;
            if (lSetting.lvDlgHeight < 0 || lSetting.lvDlgHeight > 2048)
                lSetting.lvDlgHeight = 240;
            if (lSetting.dlgWidth < 0 || lSetting.dlgWidth > 2048)
                lSetting.dlgWidth = 820;
            if (lSetting.dlgHeight < 0 || lSetting.dlgHeight > 2048)
                lSetting.dlgHeight = 410;
            if (lSetting.searchMode < 0 || lSetting.searchMode > 1)
                lSetting.searchMode = 0;
            if (lSetting.importMode < 0 || lSetting.importMode > 2)
                lSetting.importMode = 2;
            if (lSetting.relPageVSplitScale <= 0.1 || lSetting.relPageVSplitScale >= 0.9)
                lSetting.relPageVSplitScale = 0.2;
            if (lSetting.relPageHSplitScale <= 0.1 || lSetting.relPageHSplitScale >= 0.9)
                lSetting.relPageHSplitScale = 0.5;
            if (lSetting.toolPageSplitScale <= 0.1 || lSetting.toolPageSplitScale >= 0.9)
                lSetting.toolPageSplitScale = 0.3;
            if (lSetting.ngDlgWidth <= 0 || lSetting.ngDlgWidth > 2048)
                lSetting.ngDlgWidth = 820;
            if (lSetting.ngDlgHeight <= 0 || lSetting.ngDlgHeight > 2048)
                lSetting.ngDlgHeight = 410;

            Dimension dimensionLocal = this.dimension;
            if (dimensionLocal.displayAngle <= 0.0 || dimensionLocal.displayAngle >= Math.PI)
                dimensionLocal.displayAngle = Math.PI;
        }

        private static string GetSavePath()
        {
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
