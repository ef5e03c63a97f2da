using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    /// <summary>
    ///  data search way
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal enum DataSearchMode
    {
        /// <summary>
        ///  Search current file setting
        /// </summary>
        /// <since>CONNECT Edition</since>
        CurrentFile,
        /// <summary>
        ///  Search special directory setting file
        /// </summary>
        /// <since>CONNECT Edition</since>
        SpecialDirectory,
        /// <summary>
        ///  Search default user setting
        /// </summary>
        /// <since>CONNECT Edition</since>
        DefaultLoc,
    }

    /// <summary>
    ///  Interface for data search
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal interface ISearchMethod
    {
        /// <summary>
        ///  Search data
        /// </summary>
        /// <param name="nodes">founded data</param>
        /// <returns>
        ///  true: success. false: failure.
        /// </returns>
        /// <since>CONNECT Edition</since>
        bool Run(ref List<SettingNodeTag> nodes);
    }

    /// <summary>
    ///  A base data search class
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal abstract class BaseSearchMethod : ISearchMethod
    {
        /// <summary>
        ///  Founded data
        /// </summary>
        /// <since>CONNECT Edition</since>
        protected List<SettingNodeTag> m_nodeTags;
        
        /// <summary>
        ///  Search data, the actual implement of the method
        /// </summary>
        /// <param name="nodes">founded data</param>
        /// <returns>
        ///  true: success. false: failure.
        /// </returns>
        /// <remarks>
        ///  You must implement this method for specialized search.
        /// </remarks>
        /// <since>CONNECT Edition</since>
        public abstract bool Run(ref List<SettingNodeTag> nodes);

    }

    /// <summary>
    ///  Data search method factory, create instance of ISearchMethod 
    /// </summary>
    /// <seealso cref="ISearchMethod"/>
    /// <since>CONNECT Edition</since>
    internal sealed class SearchMethodFactory
    {
        /// <summary>
        ///  The only instace of SearchMethodFactory
        /// </summary>
        /// <since>CONNECT Edition</since>
        static private SearchMethodFactory s_instance;

        /// <summary>
        ///  The mode of searching data
        /// </summary>
        /// <seealso cref="DataSearchMode"/>
        /// <since>CONNECT Edition</since>
        private DataSearchMode m_mode;

        /// <summary>
        ///  Whether to continue to search the other data after founded data
        /// </summary>
        /// <since>CONNECT Edition</since>
        private bool m_chbAppend;

        /// <summary>
        ///  Whether search in subdirectories
        /// </summary>
        /// <since>CONNECT Edition</since>
        private bool m_chbRecursive;

        /// <summary>
        ///  The specialized search directory if DataSearchMode is 
        ///  DataSearchMode.SpecialDirectory
        /// </summary>
        /// <since>CONNECT Edition</since>
        private string m_folder;

        /// <summary>
        ///  Private constructor
        /// </summary>
        /// <since>CONNECT Edition</since>
        private SearchMethodFactory() {}

        /// <summary>
        ///  Get ISearchMethod object according to DataSearchMode
        /// </summary>
        /// <returns>
        ///  A ISearchMethod object or null
        /// </returns>
        /// <seealso cref="ISearchMethod"/>
        /// <seealso cref="DataSearchMode"/>
        /// <since>CONNECT Edition</since>
        public ISearchMethod GetSearchMethod() 
        {
            // Only the mode is read here; Append, Recursive and Folder are not passed to the
            // returned object. Mode starts as CurrentFile, the first enum value, until it is set.
            DataSearchMode mode = Mode;

            switch (mode)
            {
                case DataSearchMode.CurrentFile:
                    {
                        // A new method object is built on every call, so no search state is shared
                        // between calls.
                        return new SearchFileMethod();
                    }
                case DataSearchMode.SpecialDirectory:
                    {
                        return new SearchFolderMethod();
                    }
                default:
                    {
                        // DefaultLoc and any value outside the enum end here, so callers must
                        // handle a null result.
                        return null;
                    }
            }
        }
        
        /// <summary>
        ///  The instance of class SearchMethodFactory
        /// </summary>
        /// <since>CONNECT Edition</since>
        public static SearchMethodFactory Instance 
        { 
            get 
            {
                // The factory is created on first access, and every later access returns that same
                // object. Mode, Append, Recursive and Folder therefore persist across all callers
                // until changed.
                if (null == s_instance)
                {
                    s_instance = new SearchMethodFactory();
                }

                return s_instance; 
            }
        }

        /// <summary>
        ///  The mode of searching data
        /// </summary>
        /// <seealso cref="DataSearchMode"/>
        /// <since>CONNECT Edition</since>
        public DataSearchMode Mode
        {
            get { return m_mode; }
            // A new mode affects only the next GetSearchMethod call. Objects it already returned
            // are not changed.
            set { m_mode = value; }
        }

        /// <summary>
        ///  Whether to continue to search the other data after founded data
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool Append
        {
            get { return m_chbAppend; }
            set { m_chbAppend = value; }
        }

        /// <summary>
        ///  Whether search in subdirectories
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool Recursive
        {
            get { return m_chbRecursive; }
            set { m_chbRecursive = value; }
        }

        /// <summary>
        ///  The specialized search directory if DataSearchMode is
        ///  DataSearchMode.SpecialDirectory
        /// </summary>
        /// <since>CONNECT Edition</since>
        public string Folder
        {
            get { return m_folder; }
            // The value is stored as given, including null. No check is made that the directory
            // exists.
            set { m_folder = value; }
        }
    }
}
