namespace Hosting
{
using System;

#region Host interfaces

/// <summary>
/// An object of the host's saved form tree: the form itself or one of its children.
/// </summary>
public interface IWinFormObject
{
  string intfGetType();
  string intfGetName();
  IWinFormResource intfGetWinFormResource();
  int intfGetChildObjectCount();
  IWinFormObject intfGetChildObject(int Index);
}

/// <summary>
/// A form of the host; its ancestor is the form it inherits from, or null.
/// </summary>
public interface IWinForm: IWinFormObject
{
  IWinForm intfGetAncestor();
}

/// <summary>
/// The resource entries that the host keeps for a form.
/// </summary>
public interface IWinFormResource
{
  string intfGetName();
  bool intfGetIsStandalone();
  int intfGetPropertyCount();
  IWinFormProperty intfGetProperty(int Index);
  int intfGetIndexOfProperty(string AName);
  IWinForm intfGetWinForm();
  IWinFormResource intfFindWinFormResource(string AClassName);
}

/// <summary>
/// One resource entry of the host.
/// </summary>
public interface IWinFormProperty
{
  string intfGetPropertyName();
  string intfGetType();
  bool intfGetSerializedAsObject();
  int intfGetDataSize();
  /// <summary>
  /// Copies the value's bytes into the buffer that the caller allocated.
  /// </summary>
  void intfGetData(ref IntPtr AData);
}

/// <summary>
/// A property value that the library hands back to the host to save.
/// </summary>
public interface IWinFormPropertyData
{
  string intfGetName();
  bool intfGetShouldSerialize();
  string intfGetType();
  byte[] intfGetData();
  byte[] intfGetDefaultData();
  bool intfHasDefault();
}

public interface IWinFormPropertyArray
{
  int intfGetPropertyCount();
  IWinFormPropertyData intfGetProperty(int Index);
}

#endregion
}
