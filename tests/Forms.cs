// Forms of a project, compiled into the tests. Only their InitializeComponent is
// interpreted; none of them is constructed.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Hosting.Tests
{
    /// <summary>
    /// Plain literal values and no resources; JobTests checks each of them after the load.
    /// </summary>
    public class SimpleForm : Form
    {
        private Button button1;
        private Label label1;

        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.label1 = new Label();
            this.button1.Name = "button1";
            this.button1.Text = "OK";
            this.button1.Location = new Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Text = "Name";
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Text = "Simple";
        }
    }

    /// <summary>
    /// JobTests supplies every key but missing, and puts Title only on the ancestor layer; missing
    /// gives an error while the rest of the layout still loads.
    /// </summary>
    public class ResourceForm : Form
    {
        private Button button1;
        private Label label1;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ResourceForm));
            this.button1 = new Button();
            this.label1 = new Label();
            resources.ApplyResources(this.button1, "button1");
            this.label1.Name = "label1";
            this.label1.Text = resources.GetString("label1.Caption");
            this.label1.Location = (Point)resources.GetObject("label1.Where");
            this.Text = resources.GetString("Title");
            this.button1.Tag = resources.GetString("missing");
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
        }
    }

    public class BaseForm : Form
    {
        protected Button baseButton;

        private void InitializeComponent()
        {
            this.baseButton = new Button();
            this.baseButton.Text = "Base";
            this.Controls.Add(this.baseButton);
        }
    }

    public class DerivedForm : BaseForm
    {
        private Label derivedLabel;

        /// <summary>
        /// baseButton is not created here; it comes from BaseForm's layout, which runs first, so
        /// its Text ends as Derived and it precedes derivedLabel among the controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.derivedLabel = new Label();
            this.baseButton.Text = "Derived";
            this.Controls.Add(this.derivedLabel);
        }
    }

    public interface ICaption
    {
        void Apply(string AText);
    }

    // The parameterless constructor is not the first one, nor InitializeComponent the first method.
    public class CaptionControl : UserControl, ICaption
    {
        private Label label1;

        public CaptionControl(string ACaption) : this()
        {
            Caption = ACaption;
        }

        /// <summary>
        /// JobTests expects Dock Top on the label, so the line after InitializeComponent has to run
        /// as well.
        /// </summary>
        public CaptionControl()
        {
            InitializeComponent();
            this.label1.Dock = DockStyle.Top;
        }

        public string Caption
        {
            get { return label1.Text; }
            // Caption = "Hi" leaves [Hi] in the label, as JobTests checks.
            set { label1.Text = "[" + value + "]"; }
        }

        public void Apply(string AText)
        {
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.Controls.Add(this.label1);
        }
    }

    public class UserControlForm : Form
    {
        private CaptionControl captionControl1;

        private void InitializeComponent()
        {
            this.captionControl1 = new CaptionControl();
            this.captionControl1.Caption = "Hi";
            this.Controls.Add(this.captionControl1);
            F();
        }

        /// <summary>
        /// ILProcessorTests expects a warning whose text names this method by its full name.
        /// </summary>
        private void F()
        {
            ((ICaption)this.captionControl1).Apply("x");
        }
    }

    public class BrokenControl : Control
    {
        public BrokenControl()
        {
            throw new InvalidOperationException("broken");
        }
    }

    public class BrokenComponent : Component
    {
        public BrokenComponent(IContainer AContainer)
        {
            throw new InvalidOperationException("broken");
        }
    }

    public class BrokenForm : Form
    {
        private IContainer components;
        private BrokenComponent brokenComponent1;
        private BrokenControl broken1;
        private Button button1;

        /// <summary>
        /// Both Broken constructors throw; JobTests expects placeholders for the two, with broken1
        /// keeping the values set below and button1 loading normally.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.brokenComponent1 = new BrokenComponent(this.components);
            this.broken1 = new BrokenControl();
            this.button1 = new Button();
            this.broken1.Location = new Point(5, 6);
            this.broken1.Text = "kept";
            this.button1.Text = "OK";
            this.Controls.Add(this.broken1);
            this.Controls.Add(this.button1);
        }
    }

    public class ArithmeticForm : Form
    {
        private Button button1;
        private Label label1;
        private Label label2;

        /// <summary>
        /// Checked in ILProcessorTests: Inner(100, 20) = 80, Half(90, 3) = 30, LongInner gives (100
        /// - 20) / 2 = 40, DoubleInner gives (100 - 20) / 4 = 20, and UnsignedHalf gives 90 / 3 =
        /// 30.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.button1.Size = new Size(Inner(100, 20), Half(90, 3));
            this.button1.Location = new Point((int)LongInner(100L, 20L), (int)DoubleInner(100.0, 20.0));
            this.label1.Location = new Point((int)UnsignedHalf(90u, 3u), Signed(4, 4));
            this.label1.Size = new Size(Signed(3, 5), Signed(5, 3));
            this.label2.Location = new Point(Unsigned(3u, 5u), Unsigned(5u, 3u));
            this.label2.Size = new Size(Unsigned(4u, 4u), 1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
        }

        private int Inner(int w, int m) { return w - m; }
        private int Half(int w, int d) { return w / d; }
        private long LongInner(long w, long m) { return (w - m) / 2; }
        private double DoubleInner(double w, double m) { return (w - m) / 4; }
        private uint UnsignedHalf(uint w, uint d) { return w / d; }

        /// <summary>
        /// Each comparison that holds adds its own power of two: (4, 4) gives 2 + 8 + 16 = 26, (3,
        /// 5) gives 1 + 2 + 32 = 35, and (5, 3) gives 4 + 8 + 32 = 44.
        /// </summary>
        private int Signed(int a, int b)
        {
            int r = 0;
            if (a < b) r += 1;
            if (a <= b) r += 2;
            if (a > b) r += 4;
            if (a >= b) r += 8;
            if (a == b) r += 16;
            if (a != b) r += 32;
            return r;
        }

        /// <summary>
        /// Same sums on uint arguments, expected to match the signed ones.
        /// </summary>
        private int Unsigned(uint a, uint b)
        {
            int r = 0;
            if (a < b) r += 1;
            if (a <= b) r += 2;
            if (a > b) r += 4;
            if (a >= b) r += 8;
            if (a == b) r += 16;
            if (a != b) r += 32;
            return r;
        }
    }
}
