namespace Hosting
{
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// The control that the host puts in its own window to show a form.
/// </summary>
public class FormDesignerControl: UserControl
{
  /// <summary>
  /// The host of the form loaded last.
  /// </summary>
  public static DesignerHost host;

  /// <summary>
  /// Every message, with its type, in order.
  /// </summary>
  public static readonly List<KeyValuePair<MessageType, string>> Messages = new List<KeyValuePair<MessageType, string>>();

  public static void AddMsg(MessageType AType, string AMsg)
  {
    Messages.Add(new KeyValuePair<MessageType, string>(AType, AMsg));
  }
}
}
