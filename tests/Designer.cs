using System.Collections.Generic;
using System.Windows.Forms;
using HostStub;
using Xunit;

// Forms, the static host and the message list are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hosting.Tests
{
    /// <summary>
    /// Loads a form as the host program does.
    /// </summary>
    static class Designer
    {
        public static Control Load(FormDesignerControl ADesigner, WinForm AForm)
        {
            FormDesignerControl.Messages.Clear();
            return ADesigner.LoadWinForm(AForm, new TypeResolutionService());
        }

        public static Control Load(WinForm AForm)
        {
            return Load(new FormDesignerControl(), AForm);
        }

        public static object Component(string AName)
        {
            return FormDesignerControl.host.components[AName];
        }

        public static bool HasMessage(MessageType AType, string AText)
        {
            foreach (KeyValuePair<MessageType, string> m in FormDesignerControl.Messages)
            {
                if (m.Key == AType && m.Value.Contains(AText))
                    return true;
            }
            return false;
        }
    }
}
