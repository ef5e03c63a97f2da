using System.Collections.Generic;
using System.IO;
using Bentley.Ustn;

namespace Bentley.APModeling.Info
{
    /// <summary>
    ///  Search the design files (*.dgn) of the folder, and of its subfolders when Recursive is set,
    ///  each as SearchFileMethod searches the active one
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal class SearchFolderMethod : SearchFileMethod
    {
        /// <summary>
        ///  Implement method of BaseSearchMethod.Run
        /// </summary>
        /// <returns>
        ///  true: a design file has been searched. false: none.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public override unsafe bool Run(ref List<SettingNodeTag> nodes)
        {
            m_nodeTags = nodes;
            string folder = SearchMethodFactory.Instance.Folder;
            // An empty or missing folder fails without a search; nodes is kept but not changed.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return false;
            }

            bool searched = false;
            SearchOption option = SearchMethodFactory.Instance.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            // Directory.GetFiles throws if a folder in the walk can't be read.
            foreach (string fileName in Directory.GetFiles(folder, "*.dgn", option))
            {
                DgnFileObj* file = DgnFileObj.OpenReadOnly(fileName);
                if (null != file)
                {
                    // Search comes before the "||" so every file is searched even after one has
                    // succeeded; the other order would skip the rest.
                    searched = Search(file) || searched;
                    // Each file is closed right after its search; a file that fails to open is
                    // skipped.
                    DgnFileObj.Close(file);
                }
            }
            return searched;
        }
    }
}
