namespace Hosting
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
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

  private ILProcessor processor;

  public static void AddMsg(MessageType AType, string AMsg)
  {
    Messages.Add(new KeyValuePair<MessageType, string>(AType, AMsg));
  }

  /// <summary>
  /// Builds the form from the host's IWinForm and shows it on this control.
  /// </summary>
  /// <returns>The root control, or null when the form cannot be loaded.</returns>
  public Control LoadWinForm(IWinForm AWinForm, ITypeResolutionService ATypeService)
  {
    if (AWinForm == null)
      throw new ArgumentNullException("AWinForm", Strings.rsCannotCreateEditorForNullWinform);
    if (processor != null)
      processor.Dispose();
    Controls.Clear();
    host = new DesignerHost();
    processor = new ILProcessor(host, ATypeService);
    host.processors[host] = processor;
    Control root;
    try
    {
      root = processor.CreateRootControl(AWinForm, true, AWinForm.intfGetWinFormResource().intfGetName());
    }
    catch (Exception E)
    {
      AddMsg(MessageType.mtError, String.Format(Strings.rsCannotProcessInitializeComponents, E.Message));
      return null;
    }
    if (root is Form)
      ((Form)root).TopLevel = false;
    Controls.Add(root);
    root.Show();
    return root;
  }

  /// <summary>
  /// The properties of the named component, for the host to save.
  /// </summary>
  public IWinFormPropertyArray GetProperties(string AComponentName)
  {
    PropertyArray Res = new PropertyArray();
    object comp = host.components[AComponentName];
    foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(comp))
    {
      if (pd.SerializationVisibility == DesignerSerializationVisibility.Hidden)
        continue;
      object Value = null;
      try
      {
        Value = pd.GetValue(comp);
        PropertyData Data = ResourceLoader.GetPropData(AComponentName + "." + pd.Name, pd.PropertyType, pd.Attributes, Value, comp, host);
        Data.ShouldSerialize = pd.ShouldSerializeValue(comp);
        Res.Add(Data);
      }
      catch (Exception E)
      {
        AddMsg(MessageType.mtError, String.Format(Strings.rsCannotSerializeProperty, AComponentName, pd.Name, Value, E.Message));
      }
    }
    return Res;
  }
}
}
