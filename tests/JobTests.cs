/*
 * Checks what FormDesignerControl builds from host forms, loaded through Designer.Load from
 * WinForm chains made by FromType or by hand. Each test reads components back by name from the
 * static host, which every load replaces, and searches the message list, which Designer.Load
 * clears first. The cases cover plain values, resource entries, inheritance, user controls,
 * constructors that throw, form and control types that cannot be found, and property values handed
 * back by GetProperties and then loaded again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using HostStub;
using Xunit;

namespace Hosting.Tests
{
    public class JobTests
    {
        [Fact]
        public void InitializeComponentIsInterpretedOntoAPlainForm()
        {
            FormDesignerControl designer = new FormDesignerControl();
            Control root = Designer.Load(designer, WinForm.FromType(typeof(SimpleForm)));

            // The root is a plain Form, not SimpleForm, registered under the layer's name
            // SimpleForm and parented to the designer.
            Assert.Equal(typeof(Form), root.GetType());
            Assert.Same(designer, root.Parent);
            Assert.Same(root, Designer.Component("SimpleForm"));
            Assert.Equal("Simple", root.Text);
            Button button1 = (Button)Designer.Component("button1");
            Assert.Same(root, button1.Parent);
            Assert.Equal("OK", button1.Text);
            Assert.Equal(new Point(10, 20), button1.Location);
            Assert.Equal("Name", ((Label)Designer.Component("label1")).Text);
        }

        [Fact]
        public void ResourcesAreServedFromTheHostsEntries()
        {
            WinForm form = WinForm.FromType(typeof(ResourceForm));
            form.Resource.Add("button1.Text", "Press");
            form.Resource.Add("label1.Caption", "Caption");
            form.Resource.Add("label1.Where", new Point(7, 8));
            // Nothing in ResourceForm asks for label1.Enabled, yet the assert below expects it to
            // reach label1.
            form.Resource.Add("label1.Enabled", false);
            // form.Ancestor is the Form layer with its own resource; Title is served from there.
            form.Ancestor.Resource.Add("Title", "From the ancestor");

            Control root = Designer.Load(form);

            Label label1 = (Label)Designer.Component("label1");
            Assert.Equal("Press", ((Button)Designer.Component("button1")).Text);
            Assert.Equal("Caption", label1.Text);
            Assert.Equal(new Point(7, 8), label1.Location);
            Assert.Equal("From the ancestor", root.Text);
            Assert.False(label1.Enabled);
            Assert.True(Designer.HasMessage(MessageType.mtError, "Cannot found resource: missing."));
            Assert.Same(root, label1.Parent);
        }

        [Fact]
        public void DerivedFormGetsTheAncestorsLayoutFirst()
        {
            Control root = Designer.Load(WinForm.FromType(typeof(DerivedForm)));

            Button baseButton = (Button)Designer.Component("baseButton");
            // The derived layout ran after the base one, so its value replaced Base.
            Assert.Equal("Derived", baseButton.Text);
            Assert.Same(baseButton, root.Controls[0]);
            Assert.Same(Designer.Component("derivedLabel"), root.Controls[1]);
        }

        [Fact]
        public void UserControlIsBuiltFromItsOwnLayout()
        {
            Control root = Designer.Load(WinForm.FromType(typeof(UserControlForm)));

            UserControl control = (UserControl)Designer.Component("captionControl1");
            // Built as NetUserControl rather than CaptionControl, with its children from
            // CaptionControl's own layout.
            Assert.Equal("NetUserControl", control.GetType().Name);
            Assert.Same(root, control.Parent);
            // The brackets show that Caption's setter ran on the label.
            Assert.Equal("[Hi]", control.Controls[0].Text);
            // its parameterless constructor, declared after another one, runs in full
            Assert.Equal(DockStyle.Top, control.Controls[0].Dock);
        }

        [Fact]
        public void ControlWhoseConstructorThrowsBecomesAPlaceholder()
        {
            Control root = Designer.Load(WinForm.FromType(typeof(BrokenForm)));

            Control broken = (Control)Designer.Component("broken1");
            Assert.Equal("UnknownControl", broken.GetType().Name);
            Assert.Same(root, broken.Parent);
            // Assignments to the placeholder still apply after the constructor failed.
            Assert.Equal(new Point(5, 6), broken.Location);
            Assert.Equal("kept", broken.Text);
            Assert.True(Designer.HasMessage(MessageType.mtError, "Cannot create object Hosting.Tests.BrokenControl. Message: broken."));
            Assert.Equal("OK", ((Button)Designer.Component("button1")).Text);
            Assert.Equal("UnknownComponent", Designer.Component("brokenComponent1").GetType().Name);
        }

        [Fact]
        public void LoadRefusesWhatItCannotBuild()
        {
            FormDesignerControl designer = new FormDesignerControl();
            Assert.Throws<ArgumentNullException>(() => designer.LoadWinForm(null, new TypeResolutionService()));

            // An unknown type with no ancestor layer returns null and only reports an error; the
            // next test gives one a Form layer, and that load succeeds.
            Assert.Null(Designer.Load(designer, new WinForm("No.Such.Form", "Lost", new WinFormResource("Lost.resx"), null)));
            Assert.True(Designer.HasMessage(MessageType.mtError, "Cannot process InitializeComponents of the form."));
        }

        [Fact]
        public void FormOfAnUnknownTypeIsRebuiltFromTheSavedTree()
        {
            WinFormResource res = new WinFormResource("LostForm.resx");
            // The type name is unknown, so the children come from the saved Children list on top
            // of the Form layer. All three children share one resource, keyed by their names, and
            // the unknown ghost1 only draws a warning.
            WinForm form = new WinForm("Lost.LostForm", "LostForm", res, WinForm.FromType(typeof(Form)));
            form.Children.Add(new WinForm(typeof(Button).AssemblyQualifiedName, "button1", res, null));
            form.Children.Add(new WinForm("No.Such.Control", "ghost1", res, null));
            form.Children.Add(new WinForm(typeof(Label).AssemblyQualifiedName, "label1", res, null));
            res.Add("LostForm.Text", "Lost");
            res.Add("button1.Text", "Go");
            res.Add("label1.Location", new Point(3, 4));

            Control root = Designer.Load(form);

            Assert.Equal("Lost", root.Text);
            Assert.True(Designer.HasMessage(MessageType.mtWarning, "Your file LostForm.resx has been updated"));
            Assert.True(Designer.HasMessage(MessageType.mtWarning, "Cannot get System.Type for No.Such.Control."));
            Button button1 = (Button)Designer.Component("button1");
            Assert.Same(root, button1.Parent);
            Assert.Equal("Go", button1.Text);
            Assert.Equal(new Point(3, 4), ((Label)Designer.Component("label1")).Location);
        }

        [Fact]
        public void PropertiesHandedBackLoadTheSameValues()
        {
            FormDesignerControl designer = new FormDesignerControl();
            Designer.Load(designer, WinForm.FromType(typeof(SimpleForm)));
            Button button1 = (Button)Designer.Component("button1");
            button1.Text = "Saved";
            // Changed after the load so that the values handed back differ from
            // InitializeComponent's OK and (10, 20).
            button1.Location = new Point(33, 44);

            IWinFormPropertyArray props = designer.GetProperties("button1");
            // A fresh chain, so the second load sees only the two entries kept below.
            WinForm form = WinForm.FromType(typeof(SimpleForm));
            for (int i = 0; i < props.intfGetPropertyCount(); i++)
            {
                IWinFormPropertyData prop = props.intfGetProperty(i);
                if (prop.intfGetName() == "button1.Text" || prop.intfGetName() == "button1.Location")
                    form.Resource.Entries.Add(new WinFormProperty(prop));
            }
            Assert.Equal(2, form.Resource.Entries.Count);
            // Mono's BinaryFormatter throws on a Cursor: that property is left out and reported.
            Assert.True(Designer.HasMessage(MessageType.mtError, "Cannot serialize property button1: Cursor = "));

            // The same designer again: LoadWinForm disposes the old processor, clears its controls
            // and replaces host, so button1 has to be looked up anew.
            Designer.Load(designer, form);

            button1 = (Button)Designer.Component("button1");
            Assert.Equal("Saved", button1.Text);
            Assert.Equal(new Point(33, 44), button1.Location);
        }
    }
}
