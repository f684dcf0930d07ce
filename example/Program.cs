// The host's part: loads a form into a FormDesignerControl in a window, prints what the
// library built, then shows the window.
//   Example.exe                      its own sample form
//   Example.exe ASSEMBLY TYPENAME    a form type of another assembly
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Hosting;
using HostStub;

namespace Example
{
    /// <summary>
    /// Title reads and writes the text of its one docked label; SampleForm places one of these and
    /// sets Title.
    /// </summary>
    public class SampleControl : UserControl
    {
        private Label titleLabel;

        public SampleControl()
        {
            // Must run first: Title goes through titleLabel, which is null until this call.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.titleLabel);
        }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }
    }

    public class SampleForm : Form
    {
        private Button button1;
        private Label label1;
        private SampleControl sampleControl1;

        /// <summary>
        /// No code in SampleForm calls this; Main hands the type to the designer control instead.
        /// ApplyResources looks for entries named button1.&lt;property&gt;, so Main's entries set
        /// Text and Location, while Size stays as written here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SampleForm));
            this.button1 = new Button();
            this.label1 = new Label();
            this.sampleControl1 = new SampleControl();
            this.SuspendLayout();
            this.button1.Name = "button1";
            this.button1.Size = new Size(160, 30);
            resources.ApplyResources(this.button1, "button1");
            this.label1.Name = "label1";
            this.label1.Location = new Point(20, 70);
            this.label1.Size = new Size(360, 20);
            this.label1.Text = resources.GetString("Greeting");
            this.sampleControl1.Name = "sampleControl1";
            this.sampleControl1.Location = new Point(20, 110);
            this.sampleControl1.Size = new Size(360, 60);
            this.sampleControl1.Title = "A user control of the example";
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sampleControl1);
            this.ClientSize = new Size(400, 200);
            this.Text = "Sample form";
            this.ResumeLayout(false);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Type formType = typeof(SampleForm);
            // Exactly two arguments load the form type from that assembly, and GetType throws if
            // the name is not found there.
            if (args.Length == 2)
                formType = Assembly.LoadFrom(args[0]).GetType(args[1], true);
            // Builds the layers SampleForm then Form, each with its own resource and each named by
            // the type's short name, which is used below.
            WinForm form = WinForm.FromType(formType);
            if (formType == typeof(SampleForm))
            {
                form.Resource.Add("button1.Text", "Button text from the host");
                form.Resource.Add("button1.Location", new Point(20, 20));
                form.Resource.Add("Greeting", "Greeting from the host's resources");
            }

            Form window = new Form();
            window.Text = "Example host";
            window.ClientSize = new Size(440, 240);
            FormDesignerControl designer = new FormDesignerControl();
            designer.Dock = DockStyle.Fill;
            window.Controls.Add(designer);
            // A failed load returns null and only adds an error to Messages, so Main carries on
            // either way.
            designer.LoadWinForm(form, new TypeResolutionService());

            Console.WriteLine("Components:");
            // host is static and replaced by every load, so this lists what the last load
            // registered.
            foreach (IComponent c in FormDesignerControl.host.Components)
                Console.WriteLine("  " + c.Site.Name + ": " + c.GetType().FullName);

            string name = formType == typeof(SampleForm) ? "button1" : form.Name;
            IWinFormPropertyArray props = designer.GetProperties(name);
            Console.WriteLine("Properties of " + name + " to serialize:");
            for (int i = 0; i < props.intfGetPropertyCount(); i++)
            {
                IWinFormPropertyData prop = props.intfGetProperty(i);
                if (prop.intfGetShouldSerialize())
                    Console.WriteLine("  " + prop.intfGetName() + " (" + prop.intfGetType().Split(',')[0] + "): " + prop.intfGetData().Length + " bytes");
            }

            Console.WriteLine("Messages:");
            foreach (KeyValuePair<MessageType, string> m in FormDesignerControl.Messages)
                Console.WriteLine("  " + m.Key + ": " + m.Value);

            Application.Run(window);
        }
    }
}
