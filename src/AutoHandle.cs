/*
 * Owns one value and, if it implements IDisposable, disposes it when Assign replaces it or when
 * the handle itself is disposed; values that aren't disposable are just replaced or left as they
 * are.
 */
using System;

namespace Bentley.APModeling.Info
{
    public class AutoHandle<T> : IDisposable
    {
        private T m_val;

        public bool IsNull
        {
            get { return (null == m_val); }
        }

        public T Value
        {
            get { return m_val; }
        }

        public AutoHandle()
        {
        }

        public AutoHandle(T val)
        {
            m_val = val;
        }

        public T Assign(T val)
        {
            // The old value is disposed before the new one is stored, so callers must not keep
            // using a value after assigning another over it.
            if (null != m_val && m_val is IDisposable)
            {
                IDisposable disp = m_val as IDisposable;
                if (null != disp)
                    disp.Dispose();
            }
            m_val = val;
            return val;
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (null != m_val)
            {
                IDisposable d = m_val as IDisposable;
                if (null != d)
                    d.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
