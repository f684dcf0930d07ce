/*
 * Loads and saves component property values for a form designer and answers resource-manager calls
 * made while the designer runs. ProcessMethod sends "ApplyResources", "GetObject" and "GetString"
 * calls to handlers that look up stored properties in the processor's mControlResources. Those
 * handlers decode the stored bytes with GetPropValue and assign the results to components. In the
 * other direction, GetPropData and SerializeValue encode a value and its default into PropertyData
 * streams, which PropertyArray exposes through interface methods. Both directions must agree on
 * the byte layout: a BinaryWriter for primitives, DateTime ticks packed with the kind, and
 * BinaryFormatter for everything else.
 */
#define DESIGN

namespace Hosting
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

#region Supporting classes

/// <summary>
/// Holds one encoded property: its name, its type name, the encoded current value in data and the
/// encoded default in default_data. The intf methods expose these fields through
/// IWinFormPropertyData, and FieldName and Name both return the same name.
/// </summary>
class PropertyData: IWinFormPropertyData
{
  private string name;
  private string type;
  private bool should_serialize;
  /// <summary>
  /// Filled by SerializeValue through GetPropData; the stream is public so the encoder can write
  /// into it directly.
  /// </summary>
  public MemoryStream data;
  public MemoryStream default_data;
  /// <summary>
  /// Stays false unless GetPropData finds a DefaultValueAttribute on the property.
  /// </summary>
  private bool has_default;
  
  public PropertyData(string AName, string AType)
  {
    name = AName;
    type = AType;
	// Starts true; only the ShouldSerialize setter changes it.
	should_serialize = true;
	data = new MemoryStream();
    default_data = new MemoryStream();
  }
  
  public string FieldName
  {
    get 
	{
	  return name;
	}
  }
  
  public string Name
  {
    get
	{
	  return name;
	}
  }
  public string Type
  {
    get
	{
	  return type;
	}
  }
  public bool ShouldSerialize
  {
    get
	{
	  return should_serialize;
	}
	set
	{
	  should_serialize = value;
	}
  }
  public bool HasDefault
  {
	get
	{
	  return has_default;
	}
	set
	{
	  has_default = value;
	}
  }
  
  public string intfGetName()
  {
    return name;
  }
  
  public bool intfGetShouldSerialize()
  {
    return should_serialize;
  }
  
  public string intfGetType()
  {
    return type;
  }
    
  /// <summary>
  /// ToArray copies the whole stream content no matter where Position stands, so reading after
  /// writing needs no rewind.
  /// </summary>
  public byte[] intfGetData()
  {
    return data.ToArray();
  }
  
  public byte[] intfGetDefaultData()
  {
    return default_data.ToArray();
  }
  
  public bool intfHasDefault()
  {
    return has_default;
  }
}

/// <summary>
/// Ordered list of PropertyData behind IWinFormPropertyArray; an index outside 0..Count-1 makes
/// List throw.
/// </summary>
class PropertyArray: IWinFormPropertyArray
{
  private List<PropertyData> props;
  
  public PropertyArray()
  {
    props = new List<PropertyData>();
  }
  
  public int intfGetPropertyCount()
  {
    return props.Count;
  }
  
  public IWinFormPropertyData intfGetProperty(int Index)
  {
    return props[Index];
  }
  
  public void Add(PropertyData propdata)
  {
    props.Add(propdata);
  }

}



/// <summary>
/// Class for loading resource with type ResourceTypeLoad_IWinResource
/// </summary>
class ResourceLoader
{
  /// <summary>
  /// Source of the shared state used here: mControlResources for lookups, ProcessedProps for
  /// recording reads, and ResToComponent for recording which component took each property.
  /// </summary>
  private ILProcessor processor;
  
  public ResourceLoader(ILProcessor AProcessor)
  {
    processor = AProcessor;
  }
  
  /// <summary>
  /// Records the property in ProcessedProps before checking its size, so a property with no data is
  /// still recorded. For Size 4 it allocates a 4-byte unmanaged buffer, lets the property fill it,
  /// copies it into a managed array and frees the buffer in finally. It returns a stream at
  /// position 0, or null when Size is zero or negative.
  /// </summary>
  private MemoryStream GetDataStream(IWinFormProperty intfprop)
  {
    processor.ProcessedProps.Add(intfprop);
    int Size = intfprop.intfGetDataSize();
    byte[] Data = null;
    if (Size > 0)
    {
      IntPtr Prop = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(byte)) * Size);
      try
      {
        intfprop.intfGetData(ref Prop);
        Data = new byte[Size];
        Marshal.Copy(Prop, Data, 0, Size);
      } 
      finally
      {
        Marshal.FreeCoTaskMem(Prop);
      }
    
      return new MemoryStream(Data);
    } else
      return null;
  }
  
  /// <summary>
  /// Matches on the exact declared type. When the declared type is only object, it falls back to
  /// the stored type name, which may be either the full or the assembly-qualified name; for
  /// example, PropType object with TypeName "System.Int32" matches int.
  /// </summary>
  private bool IsPropertyOfType(Type PropType, string TypeName, Type TypeToCompare)
  {
    if (PropType == TypeToCompare)
      return true;
    if ((PropType == typeof(object)) && ((TypeName == TypeToCompare.FullName) || (TypeName == TypeToCompare.AssemblyQualifiedName)))
      return true;
    return false;  
  }
  
  /// <summary>
  /// Any failure in the steps below is caught at the end, reported as an error and turned into a
  /// null result, so callers must accept null. The serialized-as-object flag is checked first and
  /// overrides the declared type.
  /// </summary>
  public object GetPropValue(Type PropType, IWinFormProperty intfprop)
  {
    try   
    {
    MemoryStream miStream = GetDataStream(intfprop);
    if (miStream == null)
      return null;
    if (intfprop.intfGetSerializedAsObject())
    {
      BinaryFormatter bf = new BinaryFormatter();
      return bf.Deserialize(miStream);
    } else
    {  
      string TypeName = intfprop.intfGetType();
      if (IsPropertyOfType(PropType, TypeName, typeof(string)))
      {
        // ReadString expects the length prefix that BinaryWriter.Write(string) puts in front of
        // the characters in SerializeValue.
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadString();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(char)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        // A char is stored as a UInt16 code unit, matching the writer side.
        return (char)(miReader.ReadUInt16());
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(bool)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadBoolean();
      }  
      if (IsPropertyOfType(PropType, TypeName, typeof(byte)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadByte();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(sbyte)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadSByte();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(short)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadInt16();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(ushort)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadUInt16();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(int)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadInt32();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(uint)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadUInt32();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(long)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadInt64();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(ulong)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadUInt64();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(float)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadSingle();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(double)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadDouble();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(decimal)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        return miReader.ReadDecimal();
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(DateTime)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        // The 64-bit value holds the ticks in its low 62 bits and the DateTimeKind in its top two
        // bits. Utc (1), for example, is stored as ticks | 0x4000000000000000.
        UInt64 rawValue = miReader.ReadUInt64();
	    const UInt64 TicksMask = 0x3FFFFFFFFFFFFFFF;
	    const UInt64 FlagsMask = 0xC000000000000000;
	    long ticks = (long)(rawValue & TicksMask);
	    // Shifting right by 62 leaves only the two flag bits, giving a value of 0 to 3 that is
	    // cast to DateTimeKind.
	    DateTimeKind Flags = (DateTimeKind)((rawValue & FlagsMask) >> 62); 
        
        return new DateTime(ticks, Flags);
      }
      if (IsPropertyOfType(PropType, TypeName, typeof(TimeSpan)))
      {
        BinaryReader miReader = new BinaryReader(miStream);
        // A TimeSpan is stored as its raw Int64 tick count.
        return new TimeSpan(miReader.ReadInt64());
      }      
      // A type outside the list above ends up here, and the catch below turns it into an error
      // message and a null result.
      throw new Exception("Cannot deserialize: "+PropType.FullName);
    }
    }catch(Exception E)
    {
      // The message names the resource property so the designer user can find the value that
      // failed to load.
      string PropName = intfprop.intfGetPropertyName();
      FormDesignerControl.AddMsg(MessageType.mtError, String.Format(Strings.rsPropertyException, PropName, E.Message));
      return null;
    }
  }
  
  /// <summary>
  /// Primitives and strings are recorded by full name and all other types by assembly-qualified
  /// name, which gives Type.GetType in ApplyResources enough to resolve them. Only the first
  /// DefaultValueAttribute is encoded, because the loop breaks after it.
  /// </summary>
  public static PropertyData GetPropData(string PropName, Type PropType, AttributeCollection PropAttr, object Value, object comp, DesignerHost host)
  {
    PropertyData Res = null;
    string TypeName = null;
    if (PropType.IsPrimitive || (PropType.FullName == "System.String"))
      TypeName = PropType.FullName;
    else
      TypeName = PropType.AssemblyQualifiedName;
    Res = new PropertyData(PropName, TypeName);
    SerializeValue(PropName, PropType, comp, Value, Res.data, host);
    if (PropAttr != null)
    {
      foreach (Attribute attr in PropAttr)
      {
        if (attr is DefaultValueAttribute)
        {
          Res.HasDefault = true;
          object DefValue = ((DefaultValueAttribute)attr).Value;
          // A null default value writes nothing, so HasDefault can be true while default_data
          // stays empty.
          SerializeValue(PropName, PropType, comp, DefValue, Res.default_data, host);
          break;
        }
      }
    }
    return Res;
  }
  
  /// <summary>
  /// A null value writes nothing at all. The processor is looked up in host.processors using the
  /// host itself as the key. If the resource already holds a property named objectName that is
  /// flagged serialized-as-object, BinaryFormatter is used whatever PropType is, which keeps the
  /// bytes readable by the same flag check in GetPropValue.
  /// </summary>
  internal static void SerializeValue(string objectName, Type PropType, object comp, object value, MemoryStream data, DesignerHost host)
  {
    if (value != null)
    {
      IWinFormProperty iprop = null;
      int ind = -1;
      ILProcessor processor = (ILProcessor)(host.processors[host]);
      if (processor.mControlResources != null)
      {
        ind = processor.mControlResources.intfGetIndexOfProperty(objectName);
      }
      if (ind >= 0)
        iprop = processor.mControlResources.intfGetProperty(ind);
      if ((iprop != null) && iprop.intfGetSerializedAsObject())
      {
        BinaryFormatter Formatter = new BinaryFormatter();
        Formatter.Serialize(data, value);
      
      } else
      {
        if (PropType == typeof(string))
        {  
          BinaryWriter Writer = new BinaryWriter(data);
          if (value == null)
          {
            Writer.Write("");
            return;
          }
          Writer.Write((string)value);
        } else
        if (PropType == typeof(char))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          char charvalue = (char)value;
          Writer.Write((UInt16)charvalue);
        } else
        if (PropType == typeof(bool))
        {  
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((bool)value);
        } else
        if (PropType == typeof(byte))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((byte)value);
        } else
        if (PropType == typeof(sbyte))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((sbyte)value);
        } else
        if (PropType == typeof(short))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((short)value);
        } else
        if (PropType == typeof(ushort))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((ushort)value);
        } else
        if (PropType == typeof(int))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          // An int property may receive a bool, which is written as the Int32 1 or 0 rather than
          // cast.
          if (value.GetType() == typeof(bool))
          {
            int v = 0; 
            if ((bool)value)
              v = 1;
            Writer.Write(v);
          } else
            Writer.Write((int)value);
        } else
        if (PropType == typeof(uint))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((uint)value);
        } else
        if (PropType == typeof(long))
        {           
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((long)value);
        } else
        if (PropType == typeof(ulong))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((ulong)value);
        } else
        if (PropType == typeof(float))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((float)value);
        } else
        if (PropType == typeof(double))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((double)value);
        } else
        if (PropType == typeof(decimal))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          Writer.Write((decimal)value);
        } else
        if (PropType == typeof(DateTime))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          DateTime dt = (DateTime)value;
          // DateTime.MaxValue.Ticks is 3155378975999999999, which is below 2^62
          // (4611686018427387904), so the ticks never reach the two top bits used for the kind.
          UInt64 x = (UInt64)dt.Ticks; 
          x |= (UInt64)dt.Kind << 62; 
          Writer.Write(x);
        } else
        if (PropType == typeof(TimeSpan))
        {
          BinaryWriter Writer = new BinaryWriter(data);
          TimeSpan ts = (TimeSpan) value;
          long x = ts.Ticks;
          Writer.Write(x);
        } else
        {
          // Types not listed above are written with BinaryFormatter only when the type is marked
          // serializable; otherwise nothing is written and the stream stays empty.
          Type objectType = value.GetType();
          if (objectType.IsSerializable)
          {
            BinaryFormatter Formatter = new BinaryFormatter();
            Formatter.Serialize(data, value);
          }
        }
      }
    }
  }
  
  /// <summary>
  /// First indexes every resource property by name, so a later duplicate name replaces an earlier
  /// one. It then walks the component's properties, skipping Hidden ones. Content properties that
  /// hold an IList are filled element by element, and all other properties are set from the key
  /// "objectName.PropertyName".
  /// </summary>
  public void ApplyResources(object AComp, string objectName, IWinFormResource resources)
  {
    int len = resources.intfGetPropertyCount();
    Hashtable ht = new Hashtable();
    for (int j = 0; j < len; j++)
    { 
      IWinFormProperty resprop = resources.intfGetProperty(j);
      string name = resprop.intfGetPropertyName();
      // The Hashtable indexer returns null for a missing key, and the lookups below depend on that
      // instead of checking with ContainsKey.
      ht[name] = resprop;
    }
    PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(AComp);
    
    for (int i = 0; i < pdc.Count; i++)
    {  
      PropertyDescriptor pd = pdc[i];
      if (pd.SerializationVisibility == DesignerSerializationVisibility.Hidden)
        continue;
      if (pd.SerializationVisibility == DesignerSerializationVisibility.Content)
      {
        object collection = pd.GetValue(AComp);
        if (collection is IList)
        {
          for (int j = 0; j < ((IList)collection).Count; j++)
          {
            string name = pd.Name;
            // Element 0 uses the bare property name and later elements add their index; for
            // example, "listBox1.Items", "listBox1.Items1", "listBox1.Items2".
            if (j > 0)
              name = name + j.ToString();
            IWinFormProperty prop = (IWinFormProperty)ht[objectName + '.' + name];
            if (prop != null)
            {
              string TypeName = prop.intfGetType();
              // The element is applied only when its stored type name resolves in the current
              // context and that type is serializable.
              Type t = Type.GetType(TypeName);
              if ((t != null) && t.IsSerializable) 
              {
                // GetPropValue returns null on a decode failure, and that null is still assigned
                // into the list.
                object PropValue = GetPropValue(t, prop);
                try
                {
                  ((IList)collection)[j] = PropValue;
                } catch (Exception E)
                {
                  FormDesignerControl.AddMsg(MessageType.mtWarning, objectName+'.'+name+": "+E.Message);
                }
                // The mapping is recorded even when the assignment above failed.
                processor.ResToComponent[prop] = AComp;
              }
            }
          }
        }
      } else
      {  
	    IWinFormProperty prop = (IWinFormProperty)ht[objectName + '.' + pd.Name];
	    if (prop == null)
	    {
	      if ((pd.Name == "Name") && (AComp is Control))
	      { 
	        // When a Control has no "objectName.Name" entry, a second entry whose key starts with
	        // ">>" supplies its Name.
	        prop = (IWinFormProperty)ht[">>" + objectName + '.' + pd.Name];
	        if (prop != null)
	        {
	          object NameValue = GetPropValue(pd.PropertyType, prop);
	          ((Control)AComp).Name = (string)NameValue;
	        }
	      }
	    } else
	    {		  
		  object PropValue = GetPropValue(pd.PropertyType, prop);
		  // AutoScaleDimensions is left unset only when the decoded value is a Size; any other
		  // value, including null, goes through SetValue.
		  if ((pd.Name != "AutoScaleDimensions") || !(PropValue is Size))
		  {
		    try
		    {
		      // A failing setter becomes a warning so the remaining properties of the component
		      // still get applied.
		      pd.SetValue(AComp, PropValue);
		    }catch(Exception E)
		    { 
		      FormDesignerControl.AddMsg(MessageType.mtWarning, objectName+'.'+pd.Name+": "+E.Message);
		    }
		  }
	    }
	    // The mapping covers both the normal key and the ">>" Name key, whichever produced prop.
	    if (prop != null)
	      processor.ResToComponent[prop] = AComp;   
      }
    }
    
          
  }
  
  /// <summary>
  /// Searches the given resource and then each ancestor form's resource in turn, returning null at
  /// the first missing form, ancestor or resource. For example, a name absent from form B but
  /// present in B's ancestor A returns A's property.
  /// </summary>
  private IWinFormProperty GetIWinFormProperty(IWinFormResource Res, string name)
  {
    int pos = Res.intfGetIndexOfProperty(name);
    if (pos >= 0)
    {  
      return Res.intfGetProperty(pos);
    } else
    {
      IWinForm wf = Res.intfGetWinForm();
      if (wf == null)
        return null;
      IWinForm ancestorWF = wf.intfGetAncestor();
      if (ancestorWF == null)
        return null;
      IWinFormResource resAnc = ancestorWF.intfGetWinFormResource();
      if (resAnc == null)
        return null;
      return GetIWinFormProperty(resAnc, name);
    }
  }
  
  /// <summary>
  /// Throws when the name is not found anywhere in the ancestor chain. The stored type name is
  /// resolved only when the value is not serialized as an object; otherwise t stays null and
  /// GetPropValue takes its BinaryFormatter path without using the type.
  /// </summary>
  private object GetObject(string objectName)
  {
    IWinFormProperty prop = GetIWinFormProperty(processor.mControlResources, objectName);
    if (prop == null)
      throw new Exception(String.Format(Strings.rsResourceNotFound, objectName));
    Type t = null;
    if (!prop.intfGetSerializedAsObject())
    { 
      string TypeName = prop.intfGetType();
      if (TypeName != null)
        t = Type.GetType(TypeName);
    }
    return GetPropValue(t, prop);
  }
  
  /// <summary>
  /// Reads the stored bytes as a length-prefixed string directly, skipping GetPropValue's type
  /// matching and error catching, so a read failure reaches the caller. It returns null when the
  /// property has no data.
  /// </summary>
  private object GetString(string name)
  {
    IWinFormProperty prop = GetIWinFormProperty(processor.mControlResources, name);
    if (prop == null)
      throw new Exception(String.Format(Strings.rsResourceNotFound, name));
    MemoryStream data = GetDataStream(prop);
    if (data != null)
    {
      BinaryReader s = new BinaryReader(data);
      return s.ReadString();
    } else
      return null;
    
  }
  
  
  
  /// <summary>
  /// Accepts a component and a name, with an optional CultureInfo that is checked but not used;
  /// both forms apply the same mControlResources.
  /// </summary>
  private object ProcessApplyResources(MethodInfo mi, object[] p)
  {
        //               p[0]: Control with resource
        //               p[1]: Resource name 
      switch (p.Length)
      {
        case 2 :
          if ((p[0] != null) && (p[1] is string))
          { //control and resource
            ApplyResources(p[0], (string)p[1], processor.mControlResources);
            return null;
          } else
          if (p[0] == null)
          {
            throw new Exception(Strings.rsApplyResourcesEmptyValue);
          } else
            throw new Exception(Strings.rsUnsupportedApplyResourcesParams);
        case 3 : //control, resource and culture info
          if ((p[0] != null) && (p[1] is string) && (p[2] is CultureInfo))
          {
            ApplyResources(p[0], (string)p[1], processor.mControlResources);
            return null;
          } else 
          if (p[0] == null)
          {
            throw new Exception(Strings.rsApplyResourcesEmptyValue);
          } else
          throw new Exception(Strings.rsUnsupportedApplyResourcesParams);
        default:
          throw new Exception(string.Format(Strings.rsUnsupportedApplyResourcesParamNumber, p.Length)); 
      }    
  }
  
  /// <summary>
  /// One- and two-argument forms return the same value, because the CultureInfo argument is only
  /// type-checked.
  /// </summary>
  private object ProcessGetObject(MethodInfo mi, object[] p)
  {
      switch (p.Length)
      {
        case 1 :
          if (p[0] is string)
          {
            object value = GetObject((string)p[0]);
            return value;
          } else
            throw new Exception(Strings.rsUnsupportedGetObjectParams);
        case 2 :
          if ((p[0] is string) && (p[1] is CultureInfo))
          {
            object value = GetObject((string)p[0]);
            return value;
          } else
            throw new Exception(Strings.rsUnsupportedGetObjectParams);
        default:
          throw new Exception(string.Format(Strings.rsUnsupportedGetObjectParamNumber, p.Length)); 
      }    
  }
  
  /// <summary>
  /// Mirrors ProcessGetObject but decodes the value as a plain string.
  /// </summary>
  private object ProcessGetString(MethodInfo mi, object[] p)
  {
      switch (p.Length)
      {
        case 1 :
          if (p[0] is string)
          {
            object value = GetString((string)p[0]);
            return value;
          } else
            throw new Exception(Strings.rsUnsupportedGetStringParams);
        case 2 :
          if ((p[0] is string) && (p[1] is CultureInfo))
          {
            object value = GetString((string)p[0]);
            return value;
          } else
            throw new Exception(Strings.rsUnsupportedGetStringParams);
        default:
          throw new Exception(string.Format(Strings.rsUnsupportedGetStringParamNumber, p.Length)); 
      }    
  }
  
  /// <summary>
  /// Dispatches on the method name alone; each handler then tells overloads apart by argument count
  /// and argument types, and any other name throws.
  /// </summary>
  public object ProcessMethod(MethodInfo mi, object[] p)
  {
    switch (mi.Name)
    {
      case "ApplyResources" :
        return ProcessApplyResources(mi, p);
      case "GetObject" :
        return ProcessGetObject(mi, p);
      case "GetString" :
        return ProcessGetString(mi, p);
      default :
        throw new Exception(string.Format(Strings.rsUnsupportedComponentResourceManagerMethod, mi.Name));
    }
  }
  
}

#endregion
}
