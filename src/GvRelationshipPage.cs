/*
 * Hosts the relationships list and its toolstrip on one page that fills its parent. The
 * constructor adds both controls by reading the lazily created properties, so the first read
 * builds each one. RelationshipView is created only when it is read, and it is not added to the
 * page here.
 */
using System.Windows.Forms;
using Bentley.MicroStation.WinForms.Core;

using Bentley.MicroStation;


namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Page For Tool Element Lists in Modeling Dialog
    /// </summary>
    internal class GvRelationshipPage : Control
    {
        #region Privates       
        private GvRelationshipView m_relationshipView;
        private GvRelationsListView m_listView;
        private GvRelationsToolStrip m_relToolStrip;
        #endregion Privates

        #region Constructors
        /// <summary>
        /// Constructors
        /// </summary>
        public GvRelationshipPage()
        {
            // If anything below throws, the base Dispose runs before the exception leaves the
            // constructor.
            bool success = false;
            try
            {
                // Layout is suspended while properties and children are set; ResumeLayout(false)
                // then resumes without forcing an immediate layout.
                SuspendLayout();

                Dock = DockStyle.Fill;
                Padding = new Padding(0);
                // Name and Text both take the localized tab caption.
                Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_TabPageName3");
                Text = Name;

                // Add
                this.Controls.Add(ListView);
                this.Controls.Add(RelToolStrip);

                ResumeLayout(false);

                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Created on first read, and the same instance is returned after that; the other two
        /// properties work the same way.
        /// </summary>
        public GvRelationshipView RelationshipView
        {
            get 
            {
                if (null == m_relationshipView)
                    m_relationshipView = new GvRelationshipView();
                return m_relationshipView; 
            }
        }

        public GvRelationsListView ListView
        {
            get
            {
                if (null == m_listView)
                    m_listView = new GvRelationsListView();
                return m_listView;
            }
        }
           
        public GvRelationsToolStrip RelToolStrip
        {
            get 
            {
                if (null == m_relToolStrip)
                    m_relToolStrip = new GvRelationsToolStrip();
                return m_relToolStrip; 
            }
        }
     
        #endregion Properties
    }
}
