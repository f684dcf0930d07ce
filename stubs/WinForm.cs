// Stand-in of the host program (an IDE): its saved forms and resource entries, kept in memory.
namespace HostStub
{
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Hosting;

/// <summary>
/// A saved form, or one object of its child tree.
/// </summary>
public class WinForm: IWinForm
{
  public string Type;
  public string Name;
  public WinFormResource Resource;
  public WinForm Ancestor;
  public List<WinForm> Children = new List<WinForm>();

  public WinForm(string AType, string AName, WinFormResource AResource, WinForm AAncestor)
  {
    Type = AType;
    Name = AName;
    Resource = AResource;
    Ancestor = AAncestor;
    if (AResource.WinForm == null)
      AResource.WinForm = this;
  }

  /// <summary>
  /// The chain of a form or user control class: each base class an ancestor, up to
  /// Form or UserControl, which has none. Every layer bears the name of the class.
  /// </summary>
  public static WinForm FromType(Type AType)
  {
    return FromType(AType, AType.Name);
  }

  private static WinForm FromType(Type AType, string AName)
  {
    WinForm Ancestor = null;
    if (AType != typeof(Form) && AType != typeof(UserControl))
      Ancestor = FromType(AType.BaseType, AName);
    return new WinForm(AType.AssemblyQualifiedName, AName, new WinFormResource(AType.FullName), Ancestor);
  }

  public string intfGetType()
  {
    return Type;
  }

  public string intfGetName()
  {
    return Name;
  }

  public IWinFormResource intfGetWinFormResource()
  {
    return Resource;
  }

  public int intfGetChildObjectCount()
  {
    return Children.Count;
  }

  public IWinFormObject intfGetChildObject(int Index)
  {
    return Children[Index];
  }

  public IWinForm intfGetAncestor()
  {
    return Ancestor;
  }
}

/// <summary>
/// The resource entries of a form.
/// </summary>
public class WinFormResource: IWinFormResource
{
  public string Name;
  public bool IsStandalone;
  public WinForm WinForm;
  public List<WinFormProperty> Entries = new List<WinFormProperty>();

  public WinFormResource(string AName)
  {
    Name = AName;
  }

  public void Add(string AName, object AValue)
  {
    Entries.Add(new WinFormProperty(AName, AValue));
  }

  public string intfGetName()
  {
    return Name;
  }

  public bool intfGetIsStandalone()
  {
    return IsStandalone;
  }

  public int intfGetPropertyCount()
  {
    return Entries.Count;
  }

  public IWinFormProperty intfGetProperty(int Index)
  {
    return Entries[Index];
  }

  public int intfGetIndexOfProperty(string AName)
  {
    return Entries.FindIndex(delegate(WinFormProperty p) { return p.Name == AName; });
  }

  public IWinForm intfGetWinForm()
  {
    return WinForm;
  }

  /// <summary>
  /// The resource of a user control class of the project, by its assembly-qualified name.
  /// </summary>
  public IWinFormResource intfFindWinFormResource(string AClassName)
  {
    Type t = System.Type.GetType(AClassName);
    if (t == null || !t.IsSubclassOf(typeof(UserControl)))
      return null;
    return WinForm.FromType(t).Resource;
  }
}

/// <summary>
/// One resource entry: strings and primitive types written with BinaryWriter,
/// other values with BinaryFormatter.
/// </summary>
public class WinFormProperty: IWinFormProperty
{
  public string Name;
  public string Type;
  public bool SerializedAsObject;
  public byte[] Data;

  public WinFormProperty(string AName, string AType, bool ASerializedAsObject, byte[] AData)
  {
    Name = AName;
    Type = AType;
    SerializedAsObject = ASerializedAsObject;
    Data = AData;
  }

  public WinFormProperty(string AName, object AValue)
  {
    Name = AName;
    MemoryStream Stream = new MemoryStream();
    if (AValue is string || AValue.GetType().IsPrimitive)
    {
      Type = AValue.GetType().FullName;
      if (AValue is char)
        AValue = (ushort)(char)AValue;
      typeof(BinaryWriter).GetMethod("Write", new Type[] { AValue.GetType() }).Invoke(new BinaryWriter(Stream), new object[] { AValue });
    }
    else
    {
      Type = AValue.GetType().AssemblyQualifiedName;
      SerializedAsObject = true;
      new BinaryFormatter().Serialize(Stream, AValue);
    }
    Data = Stream.ToArray();
  }

  /// <summary>
  /// The entry that the host saves from property data that the library handed back.
  /// </summary>
  public WinFormProperty(IWinFormPropertyData AData)
  {
    Name = AData.intfGetName();
    Type = AData.intfGetType();
    Type t = System.Type.GetType(Type);
    SerializedAsObject = !(t == typeof(string) || t.IsPrimitive);
    Data = AData.intfGetData();
  }

  public string intfGetPropertyName()
  {
    return Name;
  }

  public string intfGetType()
  {
    return Type;
  }

  public bool intfGetSerializedAsObject()
  {
    return SerializedAsObject;
  }

  public int intfGetDataSize()
  {
    return Data.Length;
  }

  public void intfGetData(ref IntPtr AData)
  {
    Marshal.Copy(Data, 0, AData, Data.Length);
  }
}
}
