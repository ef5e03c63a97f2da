// Stand-in for MicroStation's form hosting (Bentley.Windowing): FormManager keeps the named GuiForms; a
// GuiForm is a top-level form that an ITopLevelFormCreator makes and that hosts the controls added to it.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Bentley.Windowing
{
    // an object whose lifetime a top-level form follows (an add-in)
    public interface IMatchLifetime
    {
    }

    public interface ITopLevelFormCreator
    {
        Form CreateTopLevelForm(GuiForm guiForm);
        ToolBar GetToolBarForTopLevelForm(GuiForm guiForm);
        MainMenu GetMainMenuForTopLevelForm(GuiForm guiForm);
    }

    public sealed class GuiForm
    {
        readonly List<Control> m_controls = new List<Control>();
        Form m_form;

        internal GuiForm(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Control WinformsControl { get { return m_form; } }

        internal void Attach(Form form)
        {
            m_form = form;
            m_form.Disposed += (sender, e) => FormManager.Instance.Remove(this);
        }

        // the controls stack from the top in the order they are added; a filling control takes the rest
        public void AddControl(Control control)
        {
            m_controls.Add(control);
            m_form.Controls.Add(control);
            control.BringToFront();
        }

        public void RemoveAllControls()
        {
            if (!m_form.IsDisposed)
                foreach (Control control in m_controls)
                    m_form.Controls.Remove(control);
            m_controls.Clear();
        }

        public void DoLayout()
        {
            m_form.PerformLayout();
        }

        public void Show()
        {
            m_form.Show();
        }

        // forgets the form and closes it
        public void Release()
        {
            FormManager.Instance.Remove(this);
            if (!m_form.IsDisposed)
                m_form.Close();
        }
    }

    public sealed class FormManager
    {
        static readonly FormManager s_instance = new FormManager();
        readonly Dictionary<string, GuiForm> m_forms = new Dictionary<string, GuiForm>();

        public static FormManager Instance { get { return s_instance; } }

        // the open form of that name, or null
        public GuiForm GetForm(string name)
        {
            GuiForm form;
            return m_forms.TryGetValue(name, out form) ? form : null;
        }

        // the third argument means nothing to the stand-in (the add-in passes "")
        public GuiForm CreateForm(string name, ITopLevelFormCreator creator, string unused)
        {
            GuiForm guiForm = new GuiForm(name);
            Form form = creator.CreateTopLevelForm(guiForm);
            if (null == form)
                return null;
            ToolBar toolBar = creator.GetToolBarForTopLevelForm(guiForm);
            if (null != toolBar)
                form.Controls.Add(toolBar);
            MainMenu menu = creator.GetMainMenuForTopLevelForm(guiForm);
            if (null != menu)
                form.Menu = menu;
            guiForm.Attach(form);
            m_forms[name] = guiForm;
            return guiForm;
        }

        internal void Remove(GuiForm form)
        {
            GuiForm registered;
            if (m_forms.TryGetValue(form.Name, out registered) && registered == form)
                m_forms.Remove(form.Name);
        }
    }
}
