// Stand-in of the host program (an IDE): its type resolution service, which finds types
// by name in the loaded assemblies.
namespace HostStub
{
using System;
using System.ComponentModel.Design;
using System.Reflection;

public class TypeResolutionService: ITypeResolutionService
{
  public Type GetType(string AName)
  {
    return GetType(AName, false, false);
  }

  public Type GetType(string AName, bool AThrowOnError)
  {
    return GetType(AName, AThrowOnError, false);
  }

  public Type GetType(string AName, bool AThrowOnError, bool AIgnoreCase)
  {
    Type Res = Type.GetType(AName, false, AIgnoreCase);
    foreach (Assembly Asm in AppDomain.CurrentDomain.GetAssemblies())
    {
      if (Res == null)
        Res = Asm.GetType(AName, false, AIgnoreCase);
    }
    if (Res == null && AThrowOnError)
      throw new TypeLoadException("Cannot find type " + AName + ".");
    return Res;
  }

  public Assembly GetAssembly(AssemblyName AName)
  {
    throw new NotSupportedException();
  }

  public Assembly GetAssembly(AssemblyName AName, bool AThrowOnError)
  {
    throw new NotSupportedException();
  }

  public string GetPathOfAssembly(AssemblyName AName)
  {
    throw new NotSupportedException();
  }

  public void ReferenceAssembly(AssemblyName AName)
  {
  }
}
}
