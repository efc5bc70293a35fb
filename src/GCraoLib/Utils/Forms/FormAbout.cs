using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GCraoLib.Utils.Forms
{
    /// <summary>
    /// Shows an assembly's title, version and copyright, read from its attributes.
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout(Assembly assembly)
        {
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));

            this.Text = "About";
            this.ClientSize = new Size(220, 140);
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            // GetCustomAttribute gives null when the assembly lacks the attribute, and that line
            // of the label is then left empty.
            label.Text = (title != null ? title.Title : "") + Environment.NewLine
                + "Version " + assembly.GetName().Version + Environment.NewLine
                + (copyright != null ? copyright.Copyright : "");
            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.Dock = DockStyle.Bottom;
            buttonOk.DialogResult = DialogResult.OK;
            this.AcceptButton = buttonOk;
            // The fill label is added before the bottom button, and docking runs from the end of
            // the collection, so the button gets its bottom strip first and the label fills the
            // rest.
            this.Controls.Add(label);
            this.Controls.Add(buttonOk);
        }
    }
}
