// Stand-in for MicroStation's Design Explorer change handling (Bentley.Interop.DesignExplorerNet.IChangeHandler,
// Bentley.DesignExplorer.PowerPlatformIntegration.ChangeHandlerManager): the registered change handlers are
// told of each element the host writes.
using System.Collections.Generic;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Interop.DesignExplorerNet;
using Ustation;

namespace Bentley.Interop.DesignExplorerNet
{
    public interface IChangeHandler
    {
        void ElementChanged(Element element);
    }
}

namespace Bentley.DesignExplorer.PowerPlatformIntegration
{
    // one for the running session, made by the first that asks for it
    public sealed class ChangeHandlerManager
    {
        static ChangeHandlerManager s_manager;
        readonly Session m_session = Session.Current;
        readonly List<IChangeHandler> m_handlers = new List<IChangeHandler>();

        ChangeHandlerManager()
        {
        }

        // null until created
        public static ChangeHandlerManager Get()
        {
            return null != s_manager && ReferenceEquals(s_manager.m_session, Session.Current) ? s_manager : null;
        }

        public static ChangeHandlerManager Create()
        {
            return Get() ?? (s_manager = new ChangeHandlerManager());
        }

        public void AddChangeHandler(IChangeHandler handler)
        {
            if (!m_handlers.Contains(handler))
                m_handlers.Add(handler);
        }

        // the host wrote the element
        internal static void OnElementChanged(DgnElement element)
        {
            ChangeHandlerManager manager = Get();
            if (null != manager)
                foreach (IChangeHandler handler in manager.m_handlers.ToArray())
                    handler.ElementChanged(Element.Of(element));
        }
    }
}
