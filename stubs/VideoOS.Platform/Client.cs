// Stand-in for the VideoOS.Platform SDK's plug-in and view item types: the host loads a
// PluginDefinition, creates each view item through its ViewItemPlugin and ViewItemManager, then
// calls Init, and Close when the view item goes away.
using System.Collections.Generic;
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract string Name { get; }
        public abstract List<ViewItemPlugin> ViewItemPlugins { get; }
    }
}

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemPlugin
    {
        public abstract ViewItemManager GenerateViewItemManager();
    }

    public abstract class ViewItemManager
    {
        public abstract ViewItemUserControl GenerateViewItemUserControl();
    }

    public class ViewItemUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public virtual bool ShowToolbar
        {
            get { return true; }
        }

        /// <summary>
        /// The client maximises the view item on a double click; this host keeps its fixed layout.
        /// </summary>
        protected void FireDoubleClickEvent()
        {
        }
    }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        /// <summary>
        /// Theming is the client's: this host keeps the controls' own colours.
        /// </summary>
        public void RegisterUIControlForAutoTheming(Control control)
        {
        }
    }
}
