/*
 * Event data that carries a list of elements, a file name and an existing-file flag, set once in
 * the constructor and only read afterwards; the list is the caller's own instance, so changes to
 * it show here.
 */
using System;
using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    internal class FileDataEventArgs : EventArgs
    {
        private List<ElementEx> m_elements;
        private string m_fileName;
        private bool m_existing;

        public List<ElementEx> Elements
        {
            get { return m_elements; }
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        public bool Existing
        {
            get { return m_existing; }
        }

        public FileDataEventArgs(List<ElementEx> elements, string fileName, bool isExisting)
        {
            m_elements = elements;
            m_fileName = fileName;
            m_existing = isExisting;
        }
    }
}
