using System.Drawing;
using System.Windows.Forms;
using HostStub;
using Xunit;

namespace Hosting.Tests
{
    /// <summary>
    /// The handlers of the interpreter, on helpers that a form's InitializeComponent calls.
    /// </summary>
    public class ILProcessorTests
    {
        [Fact]
        public void ArithmeticTakesValue1OpValue2()
        {
            Designer.Load(WinForm.FromType(typeof(ArithmeticForm)));

            Button button1 = (Button)Designer.Component("button1");
            // int sub and div
            Assert.Equal(new Size(80, 30), button1.Size);
            // long and double sub and div
            Assert.Equal(new Point(40, 20), button1.Location);
            // div.un
            Assert.Equal(30, ((Label)Designer.Component("label1")).Location.X);
        }

        [Fact]
        public void ConditionalBranchesCompareValue1WithValue2()
        {
            Designer.Load(WinForm.FromType(typeof(ArithmeticForm)));

            Label label1 = (Label)Designer.Component("label1");
            Label label2 = (Label)Designer.Component("label2");
            // a < b: 1, a <= b: 2, a > b: 4, a >= b: 8, a == b: 16, a != b: 32
            Assert.Equal(26, label1.Location.Y);
            Assert.Equal(new Size(35, 44), label1.Size);
            Assert.Equal(new Point(35, 44), label2.Location);
            Assert.Equal(26, label2.Size.Width);
        }

        [Fact]
        public void MessageNamesAMethodWithAOneLetterName()
        {
            Designer.Load(WinForm.FromType(typeof(UserControlForm)));

            Assert.True(Designer.HasMessage(MessageType.mtWarning, "in Hosting.Tests.UserControlForm.F."));
        }
    }
}
