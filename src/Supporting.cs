namespace Hosting
{
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

#region Supporting classes

public enum MessageType
{
  mtError,
  mtWarning
}

/// <summary>
/// The container of the components of one loaded form.
/// </summary>
public class DesignerHost: Container
{
  /// <summary>
  /// The processor of the host itself, and of each control that a processor creates.
  /// </summary>
  public Hashtable processors = new Hashtable();
  /// <summary>
  /// Component by name.
  /// </summary>
  public Hashtable components = new Hashtable();
  private IComponent root_component;

  public IComponent RootComponent
  {
    get
    {
      return root_component;
    }
  }

  public override void Add(IComponent AComponent, string AName)
  {
    base.Add(AComponent, AName);
    components[AName] = AComponent;
    if (root_component == null)
      root_component = AComponent;
  }
}

class FieldData
{
  public object Value;
  public bool Inherited;
  public bool ReadOnly;

  public FieldData(object AValue, bool AInherited, bool AReadOnly)
  {
    Value = AValue;
    Inherited = AInherited;
    ReadOnly = AReadOnly;
  }
}

/// <summary>
/// Stands for a user control of the project, built from its layout.
/// </summary>
class NetUserControl: UserControl
{
  public Type ReferencedType;
}

/// <summary>
/// Placeholder for a control that cannot be constructed.
/// </summary>
class UnknownControl: Control
{
}

/// <summary>
/// Placeholder for a component that cannot be constructed.
/// </summary>
class UnknownComponent: Component
{
  public UnknownComponent()
  {
  }

  public UnknownComponent(IContainer AContainer)
  {
    AContainer.Add(this);
  }
}

class ProcessException: Exception
{
  public ProcessException(string AMessage): base(AMessage)
  {
  }
}

class ThrowException: Exception
{
  public ThrowException(string AMessage): base(AMessage)
  {
  }
}

class UnsupportedInstructionException: Exception
{
  public UnsupportedInstructionException(string AMessage): base(AMessage)
  {
  }
}

#endregion
}
