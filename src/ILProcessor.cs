/*
 * Runs a control's InitializeComponent method, or for a NetUserControl root its parameterless
 * constructor, by interpreting the method's IL inside a designer host instead of calling the
 * compiled code. Process picks the method, PopulateFields seeds the fields table from the live
 * control, and ProcessMethod decodes each opcode and dispatches it through static handler tables
 * that InitProcs fills from the OpCodes class. Every handler works on a MethodContext that holds
 * the evaluation stack, locals, arguments and instruction pointer; field reads and writes aimed at
 * the root control or a NetUserControl go through the fields table rather than the object itself.
 * Calls into methods of the designed control's own code are interpreted recursively, each in a new
 * MethodContext, while other calls run through reflection. CreateControl and CreateControls build
 * the control tree from IWinFormObject descriptions and fall back to creating children from their
 * type names when the IL is not interpreted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

using System.ComponentModel.Design;

namespace Hosting 
{
    /// <summary>
    /// An internal processor. It executes IL of InitializeComponents() method of the selected control. 
    /// </summary>
	internal class ILProcessor : IDisposable
	{
        /// <summary>
        /// The root control.
        /// </summary>
        public Control mControl;

        /// <summary>
        /// Type of the root control.
        /// </summary>
        public Type mControlType;

        /// <summary>
        /// Resource of the root control.
        /// </summary>
        public IWinFormResource mControlResources;

        /// <summary>
        /// Source module of the root control.
        /// </summary>
        public Module module;

        /// <summary>
        /// Contain all fields and their values of the control and the children.
        /// </summary>
        public Hashtable fields;

        /// <summary>
        /// Contain valus of inherited fields.
        /// </summary>
        public List<object> inherited_fields;

        /// <summary>
        /// Contain readonly valus of inherited fields.
        /// </summary>
        public List<object> readonly_inherited_fields;

        /// <summary>
        /// The designer's host.
        /// </summary>
        public DesignerHost host;

        /// <summary>
        /// The designer's type resolution service.
        /// </summary>
        public ITypeResolutionService typeservice;

        /// <summary>
        /// Indicates whether it was initialized or not.
        /// </summary>
        private bool mInitialized = false;

        public Hashtable ResToComponent = new Hashtable();

        /// <summary>
        /// Loader that NewObj pushes in place of every ResourceManager, or subclass of it, that the
        /// interpreted IL constructs; Call then routes each method called on it to
        /// ResourceLoader.ProcessMethod. CreateControls and CheckAndLoadSkippedProperties also
        /// apply resources through it directly.
        /// </summary>
        public ResourceLoader ResLoader;

        /// <summary>
        /// Resource properties already applied. CheckAndLoadSkippedProperties treats every property
        /// of mControlResources that List.IndexOf cannot find here as still pending and reapplies
        /// resources for its component.
        /// </summary>
        public List<IWinFormProperty> ProcessedProps = new List<IWinFormProperty>();

        /// <summary>
        /// Maps a created object to a Hashtable of PropertyDescriptor to default value.
        /// CreatePropertyStorage fills it when the object had to be created as a more general type
        /// than the one requested, holding the properties that the requested type has and the
        /// created type lacks.
        /// </summary>
        public Hashtable PropertyStorage = new Hashtable();

        /// <summary>
        /// Maps a created object to the full name of the type that was requested for it, recorded
        /// whenever the object's actual type differs. Hashtable.Add throws when the same object is
        /// recorded a second time.
        /// </summary>
        public Hashtable ReferencedTypeNames = new Hashtable();

        /// <summary>
        /// Static counter shared by every processor in the process; each constructor increments it
        /// before building Name.
        /// </summary>
        private static int Index = 0;

        /// <summary>
        /// Per-instance label built from Index, so the first processor gets "mc1", the second
        /// "mc2", and so on.
        /// </summary>
        public string Name; 

        #region initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="AHost">Source host object.</param>
        /// <param name="ATypeService">Type resolution service. </param>
		public ILProcessor(DesignerHost AHost, ITypeResolutionService ATypeService)
		{
            // Index is incremented before use, so numbering starts at 1 rather than 0.
            Index++;
            Name = "mc" + Index.ToString();

            host = AHost;
            typeservice = ATypeService;
            fields = new Hashtable();
            inherited_fields = new List<object>();
            readonly_inherited_fields = new List<object>();
            
            // These assignments replace the collections set by the field initializers with new
            // empty ones, so every instance starts with its own empty tables.
            ResToComponent = new Hashtable();
            ResLoader = new ResourceLoader(this);
            ProcessedProps = new List<IWinFormProperty>();
            PropertyStorage = new Hashtable();
            ReferencedTypeNames = new Hashtable();
            // Builds the static opcode and handler tables on the first construction; every later
            // call returns at once because singleByteOpCodes is then set.
            InitProcs();
		}

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Drops references and empties the tables. ResToComponent, ResLoader and
            // ProcessedProps are left as they are, and any later call that touches fields,
            // inherited_fields or PropertyStorage throws NullReferenceException because those
            // references are now null.
            mControl = null;
            mControlResources = null;
            module = null;
            fields.Clear();
            fields = null;
            inherited_fields.Clear();
            inherited_fields = null;
            readonly_inherited_fields.Clear();
            readonly_inherited_fields = null;
            PropertyStorage.Clear();
            PropertyStorage = null;
            ReferencedTypeNames.Clear();
            ReferencedTypeNames = null;

            host = null;
            typeservice = null;
        }
        #endregion

        #region read IL

        /// <summary>
        /// Read a sbyte value from IL and then update position by one byte. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private sbyte ReadSByte(ref byte[] il, ref int position)
        {
            // The cast reinterprets the byte as signed, so 0xFE reads as -2; this lets one-byte
            // branch offsets point backwards.
            sbyte value = (sbyte)il[position++];
            return value;
        }

        /// <summary>
        /// Read a byte value from IL and then update position by one byte. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private byte ReadByte(ref byte[] il, ref int position)
        {
            byte value = il[position++];
            return value;
        }

        /// <summary>
        /// Read a Int16 value from IL and then update position by two bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private int ReadInt16(ref byte[] il, ref int position)
        {
            // BitConverter reads in the host's byte order, while IL stores operands little-endian,
            // so the values match on little-endian hosts such as x86 and x64.
            short value = BitConverter.ToInt16(il, position);
            position += 2;
            return value;
        }

        /// <summary>
        /// Read a UInt16 value from IL and then update position by two bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private ushort ReadUInt16(ref byte[] il, ref int position)
        {
            // Reads the two-byte local or argument index of the long forms of ldloc, stloc, ldarga
            // and starg, whose operand type is InlineVar.
            ushort value = BitConverter.ToUInt16(il, position);
            position += 2;
            return value;
        }

        /// <summary>
        /// Read an Int32 value from IL and then update position by four bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private int ReadInt32(ref byte[] il, ref int position)
        {
            // Reads branch offsets, metadata tokens, int32 constants and switch entries. Example:
            // the bytes 10 00 00 00 give 16 and move position forward by four.
            int value = BitConverter.ToInt32(il, position);
            position += 4;
            return value;
        }

        /// <summary>
        /// Read a UInt32 value from IL and then update position by four bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private uint ReadUInt32(ref byte[] il, ref int position)
        {
            uint value = BitConverter.ToUInt32(il, position);
            position += 4;
            return value;
        }

        /// <summary>
        /// Read an Int64 value from IL and then update position by eight bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private long ReadInt64(ref byte[] il, ref int position)
        {
            // Reads the eight-byte constant of ldc.i8.
            long value = BitConverter.ToInt64(il, position);
            position += 8;
            return value;
        }

        /// <summary>
        /// Read an UInt64 value from IL and then update position by eight bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private ulong ReadUInt64(ref byte[] il, ref int position)
        {
            ulong value = BitConverter.ToUInt64(il, position);
            position += 8;
            return value;
        }

        /// <summary>
        /// Read a Double value from IL and then update position by eight bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private double ReadDouble(ref byte[] il, ref int position)
        {
            // Reads the eight-byte constant of ldc.r8.
            double value = BitConverter.ToDouble(il, position);
            position += 8;
            return value;
        }

        /// <summary>
        /// Read a Single value from IL and then update position by four bytes. 
        /// </summary>
        /// <param name="il"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private float ReadSingle(ref byte[] il, ref int position)
        {
            // Reads the four-byte constant of ldc.r4.
            float value = BitConverter.ToSingle(il, position);
            position += 4;
            return value;
        }
        #endregion

        #region helper methods for fields

        /// <summary>
        /// Add a field data to the data hashtable.
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AInherited"></param>
        /// <param name="AReadOnly"></param>
        /// <returns></returns>
        private FieldData AddField(string AName, bool AInherited, bool AReadOnly)
        {
            // Field names are unique keys; adding a name that is already present throws instead of
            // overwriting, which is why SetFieldValue checks for the key before it calls here.
            if (fields.ContainsKey(AName))
            {
                throw new Exception(string.Format("Field {0} exists", AName));
            }
            
            // The entry starts with a null value, and the caller assigns the real value on the
            // returned FieldData.
            FieldData fd = new FieldData(null, AInherited, AReadOnly);
            fields.Add(AName, fd);
            return fd;
        }

        /// <summary>
        /// Set field value by field name.
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        /// <param name="AInherited"></param>
        /// <param name="AReadOnly"></param>
        private void SetFieldValue(string AName, object AValue, bool AInherited, bool AReadOnly)
        {
            // An existing entry is updated in place and keeps the inherited and read-only flags it
            // was created with; the flags passed now only shape a newly created entry and the
            // component lists below.
            if (fields.ContainsKey(AName))
            {
                FieldData fd = (FieldData)fields[AName];
                fd.Value = AValue;
            }
            else
            {
                // field does not exists - then create it
                FieldData fd = AddField(AName, AInherited, AReadOnly);
                fd.Value = AValue;
            }
            
            // Add this inherited component to the list
            if ( AValue is Component)
            {
                // Only components are tracked, and only when AInherited is true: a writable one
                // goes to inherited_fields, a read-only one to readonly_inherited_fields, each at
                // most once. A component stays listed even after its field is later set to a
                // different value.
                if (AInherited)
                {
                    if (AReadOnly == false)
                    {
                        if (inherited_fields.Contains(AValue)==false)
                        {
                            inherited_fields.Add(AValue);
                        }
                    }
                    else
                    {
                        if (readonly_inherited_fields.Contains(AValue) == false)
                        {
                            readonly_inherited_fields.Add(AValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set field value by fieldInfo.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="fi"></param>
        /// <param name="value"></param>
        /// <param name="AInherited"></param>
        /// <param name="AReadOnly"></param>
		private void SetFieldValue(object o, FieldInfo fi, object value, bool AInherited, bool AReadOnly)
		{
            // Writes aimed at a NetUserControl instance or at the root control are recorded in the
            // fields table by field name and never reach the object itself; any other target
            // object gets the value through reflection.
            if (o.GetType() == typeof(NetUserControl))
            {
                // inherited user contaol
                SetFieldValue(fi.Name, value, AInherited, AReadOnly);
                return;
            }
            if (o == mControl)
            {
                SetFieldValue(fi.Name, value, AInherited, AReadOnly);
                return; 
            }
            fi.SetValue(o, value);
		}

        /// <summary>
        /// Get field value by fieldInfo.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        private object GetFieldValue(object o, FieldInfo fi)
        {
            // Mirrors the setter: the root control and NetUserControl instances are read from the
            // fields table. A null target skips both checks and falls through to
            // fi.GetValue(null), which reads a static field.
            if (o != null)
            {
                if (o.GetType() == typeof(NetUserControl))
                {
                    return GetFieldValue(fi.Name);
                }
                else if (o == mControl)
                {
                    return GetFieldValue(fi.Name);
                }
            }
            return fi.GetValue(o);
        }

        /// <summary>
        /// Get custom field value by its name.
        /// </summary>
        /// <param name="AName"></param>
        /// <returns></returns>
        private object GetFieldValue(string AName)
        {
            // An unknown name gives null rather than throwing, so a field the IL reads before any
            // write looks like an unassigned reference.
            if (fields.Contains(AName) == false)
            {
                return null;
            }
            FieldData fd = (FieldData)fields[AName];
            return fd.Value;
        }
        
        /// <summary>
        /// Find field name by its value
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string FindFieldName(object o)
        {
            // Linear search by reference equality over the table. If several names hold the same
            // object, whichever one the Hashtable enumerates first is returned, and an empty
            // string means no field holds the object.
            foreach (string name in fields.Keys)
            {
                if (((FieldData)fields[name]).Value == o)
                {
                    return name;
                }
            }
            return "";
        }
        #endregion

        #region process
        /// <summary>
        /// Records the control under processing and, the first time only, copies the current values
        /// of its instance fields into the fields table, marked inherited and writable. Later calls
        /// only change mControl and mControlType, so a processor seeds the table once even across
        /// several Process calls.
        /// </summary>
        public void PopulateFields(Control AControl, Type AControlType)
        {
            this.mControl = AControl;
            this.mControlType = AControlType;

            if (!mInitialized)
            {
                FieldInfo[] fis = AControl.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (fis != null)
                {
                    for (int i = 0; i < fis.Length; i++)
                    {
                        FieldInfo fi = fis[i];
                        if (fi.Attributes == FieldAttributes.Private)
                        {
                            // do not need private fields because we cannot read them
                            continue;
                        }
                        // Values are read from the live control, so whatever its own constructor
                        // already created becomes the starting value of each field; because they
                        // are marked inherited, components among them are added to
                        // inherited_fields by SetFieldValue.
                        object v = fi.GetValue(AControl);
                        SetFieldValue(fi.Name, v, true, false);
                    }
                }
            }
            // Set even when the control had no fields, so the seeding above never runs a second
            // time on this processor.
            mInitialized = true;
        }

        /// <summary>
        /// Process a winform object.
        /// </summary>
        /// <param name="AControl"></param>
        /// <param name="AControlType"></param>
        /// <param name="AControlResources"></param>
        /// <param name="LastDescendant"></param>
        /// <returns></returns>
        public bool Process(Control AControl, Type AControlType, IWinFormResource AControlResources, 
            bool LastDescendant)
        {
            // Shared state for the whole run; every handler reaches it through context.processor,
            // and Stfld, Ldfld and Call compare object references against mControl.
            mControl =AControl;
            mControlType = AControlType;
            mControlResources = AControlResources;
            // Metadata tokens in the IL are resolved against this module, the manifest module of
            // the assembly that defines AControlType.
            this.module = AControlType.Assembly.ManifestModule;

            MethodBase method = null;
            // find InitializeComponent - FormDemoControl.InitializeComponent()
            if (AControl is NetUserControl && AControlType != typeof(UserControl))
            {
                // find constructor
                ConstructorInfo[] ctors = AControlType.GetConstructors();
                // For a NetUserControl built from a user-control type, the parameterless
                // constructor is chosen before InitializeComponent, so everything that constructor
                // does, including any call it makes, is interpreted through Call.
                if (ctors == null)
                {
                    return false;
                }
                for (int i = 0; i < ctors.Length; i++)
                {
                    // The InitializeComponent fallback runs only once every constructor has been
                    // tested.
                    if (ctors[i].Name == ".ctor" && ctors[i].GetParameters().Length == 0)
                    {
                        method = ctors[i];
                        break;
                    }
                    // Runs on the last pass of the constructor loop when no parameterless
                    // constructor turned up. Example: with constructors taking (int) and (string),
                    // i reaches 1 without a match and the InitializeComponent search starts.
                    if (method == null && i == ctors.Length - 1)
                    {
                        // there is no ctor defined
                        // so find InitializeComponent
                        MethodInfo[] mis = 
                            AControlType.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                        if (mis == null)
                        {
                            return false;
                        }
                        // The inner loop reuses i. Once method is set, the outer loop's remaining
                        // passes can neither match a parameterless constructor, since none exists,
                        // nor repeat the search, because method is no longer null.
                        for (i = 0; i < mis.Length; i++)
                        {
                            if (mis[i].Name == "InitializeComponent" &&
                                mis[i].GetParameters().Length == 0 &&
                                mis[i].ReturnType == typeof(void))
                            {
                                method = mis[i];
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // find InitializeComponent
                MethodInfo[] mis = AControlType.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (mis == null)
                {
                    return false;
                }
                // The first parameterless void InitializeComponent in reflection order wins. With
                // the Instance flag, GetMethods also returns public and protected methods
                // inherited from base classes, so a base InitializeComponent can be chosen when
                // the type declares none.
                for (int i = 0; i < mis.Length; i++)
                {
                    if (mis[i].Name == "InitializeComponent" && 
                        mis[i].GetParameters().Length == 0 && 
                        mis[i].ReturnType == typeof(void))
                    {
                        method = mis[i];
                        break;
                    }
                }
            }

            // When no method is found nothing is interpreted, and CreateControl falls back to
            // building the children from the resource description.
            if (method == null)
            {
                return false;
            }

            // Seeds the fields table before interpretation, so IL that reads a field the control's
            // own constructor already set sees that value instead of null.
            PopulateFields(AControl, AControlType);

            MethodContext mc = new MethodContext(method);
            mc.processor = this;
            // The method runs as an instance method with the control as argument 0, which ldarg.0
            // pushes as this; no other arguments are supplied, matching the parameterless
            // signatures selected above.
            mc.arguments = new object[1];
            mc.arguments[0] = mControl;
            // Field writes record inherited as !LastDescendant, so only writes made while
            // processing an ancestor description count as inherited.
            mc.LastDescendant = LastDescendant;
            return ProcessMethod(mc);
        }

		/// <summary>
		/// Interprets one method body on the given context. It returns false only when the method
		/// has no body, and true after a ret, after running past the last byte, or after the loop
		/// guard stops it. Handler failures are logged and execution continues with the next
		/// instruction, except a ThrowException, which ends the method; an opcode without a
		/// handler, or an operand type not handled, throws out to the caller.
		/// </summary>
		private bool ProcessMethod(MethodContext mc)
		{
			MethodBody body = mc.mi.GetMethodBody();

            if (body == null)
            {
                return false;
            }

			byte[] il = body.GetILAsByteArray();
            // One counter per IL byte offset; only offsets where an instruction starts are ever
            // incremented.
            mc.execution_count = new int[il.Length];

			IList<LocalVariableInfo> locals = body.LocalVariables;
			mc.locals = new object[locals.Count];
            // MaxStackSize is only the initial capacity; Stack grows on its own if the interpreter
            // pushes more than the declared depth.
            mc.stack = new Stack<object>(body.MaxStackSize);
			mc.ip = 0;
			mc.operand = null;
            mc.instruction_offset = 0;

			int metadataToken = 0;

			while (mc.ip < il.Length)
			{
                // An instruction executed more than 1024 times stops interpretation with an error
                // message, which bounds loops whose exit condition the interpreter never meets. A
                // loop of 1025 iterations is cut off the same way.
                mc.execution_count[mc.ip]++;
                // detect deadlock - the loop is executed so many times
                if (mc.execution_count[mc.ip] > 1024)
                {
                    // deadlock
                    string msg = string.Format(Strings.rsDeadLock, mc.instruction_offset, 
                        mc.MiName());
                    FormDesignerControl.AddMsg(MessageType.mtError, msg);
                    break;
                }

                // Offset of the instruction's first byte, kept for messages after ip has moved
                // past the opcode and operand.
                mc.instruction_offset = mc.ip;

                // get bytes from mc.ip and update mc.ip
				ushort opCode = il[mc.ip++];

				// Both tables are indexed by the first byte; for a two-byte opcode the lookup is
				// repeated with the second byte below.
				mc.code = ILProcessor.singleByteOpCodes[opCode];
				ILProcessor.ProcessCallInstruction process = ILProcessor.singleByteOpCodeProcs[opCode];

				// 0xFE is the IL prefix byte of the two-byte opcodes, for example ceq is FE 01 and
				// initobj is FE 15, so the second byte picks the entry in the multi-byte tables.
				if (opCode == 0xfe)
				{
					opCode = ReadByte(ref il, ref mc.ip);

					mc.code = ILProcessor.multiByteOpCodes[opCode];
					process = ILProcessor.multiByteOpCodeProcs[opCode];
				}

                bool IsException = false;
                for (int i = 0; i < body.ExceptionHandlingClauses.Count; i++)
                {
                    ExceptionHandlingClause eh = body.ExceptionHandlingClauses[i];

                    if (eh.HandlerOffset >= mc.instruction_offset &&
                       (eh.HandlerOffset + eh.HandlerLength  < mc.instruction_offset))
                    {
                        IsException = true;
                        break;
                    }
                }
                if (IsException == true)
                {
                    continue;
                }

                metadataToken = 0;
				Type[] genArgsT = null;
				Type[] genArgsM = null;

				// Tokens inside generic code need the generic arguments of the declaring type and
				// of the method to resolve. The empty catches leave the arrays null when they are
				// not available; GetGenericArguments on a ConstructorInfo, for example, throws
				// NotSupportedException.
				switch (mc.code.OperandType)
				{
				case OperandType.InlineField:
				case OperandType.InlineMethod:
				case OperandType.InlineTok:
				case OperandType.InlineType:
					try
					{
						genArgsT = mc.mi.DeclaringType.GetGenericArguments();
					}
					catch {}

					try
					{
						genArgsM = mc.mi.GetGenericArguments();
					}
					catch {}
					break;
				}

				// Decodes the operand into mc.operand and moves ip past it; every case then jumps
				// to InlineNone, which dispatches the handler. For an instruction without an
				// operand, mc.operand keeps the value of the previous instruction.
				switch (mc.code.OperandType)
				{
					case OperandType.InlineBrTarget:
						int position = ReadInt32(ref il, ref mc.ip);
						// Branch offsets count from the start of the next instruction, so the
						// offset is added after ip has passed the four operand bytes. Example: a
						// br at offset 10 is five bytes long, so an offset of 7 gives the target
						// 15 + 7 = 22.
						position += mc.ip;
						mc.operand = position;
						goto case OperandType.InlineNone;
					case OperandType.InlineField:
                        // read metadata token
						metadataToken = ReadInt32(ref il, ref mc.ip);
						mc.operand = module.ResolveField(metadataToken, genArgsT, genArgsM);
						goto case OperandType.InlineNone;
					case OperandType.InlineMethod:
						metadataToken = ReadInt32(ref il, ref mc.ip);
						// When ResolveMethod throws, ResolveMember resolves the same token as any
						// kind of member and its result becomes the operand.
						try
						{
							mc.operand = module.ResolveMethod(metadataToken, genArgsT, genArgsM);
						}
						catch
						{
							mc.operand = module.ResolveMember(metadataToken, genArgsT, genArgsM);
						}
						goto case OperandType.InlineNone;
					case OperandType.InlineSig:
						metadataToken = ReadInt32(ref il, ref mc.ip);
						// The operand becomes the raw signature bytes; no handler is registered
						// for calli, so its dispatch throws UnsupportedInstructionException.
						mc.operand = module.ResolveSignature(metadataToken);
						goto case OperandType.InlineNone;
					case OperandType.InlineTok:
						metadataToken = ReadInt32(ref il, ref mc.ip);
						mc.operand = null;
						try
						{
							// The top byte of a metadata token is its table number. 0x04 is the
							// Field table, so ldtoken of a field pushes a RuntimeFieldHandle and
							// anything else is treated as a type handle. A failed resolve leaves
							// the operand null.
							if ((0xFF000000 & metadataToken) == 0x04000000)
							{
								// field
								FieldInfo fi = module.ResolveField(metadataToken);
								mc.operand = fi.FieldHandle;
							}
							else
							{
								// type
								Type type = module.ResolveType(metadataToken, genArgsT, genArgsM);
								mc.operand = type.TypeHandle;
							}
						}
						catch {}
						goto case OperandType.InlineNone;
					case OperandType.InlineType:
						metadataToken = ReadInt32(ref il, ref mc.ip);
						// On NotSupportedException the token is resolved again without any generic
						// context.
						try
						{
							mc.operand = module.ResolveType(metadataToken, genArgsT, genArgsM);
						}
						catch (NotSupportedException)
						{
							mc.operand = module.ResolveType(metadataToken);
						}
						
						goto case OperandType.InlineNone;
					case OperandType.InlineI:
						mc.operand = ReadInt32(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.InlineI8:
						mc.operand = ReadInt64(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.InlineR:
						mc.operand = ReadDouble(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.InlineString:
						metadataToken = ReadInt32(ref il, ref mc.ip);
						// ldstr tokens index the user-string heap, so ResolveString returns the
						// literal itself, which Ldstr then pushes.
						mc.operand = module.ResolveString(metadataToken);
						goto case OperandType.InlineNone;
					case OperandType.InlineSwitch:

						// The switch operand is a count followed by that many four-byte offsets,
						// all relative to the end of the whole instruction, so targets can only be
						// computed after every offset is read. Example: a switch at 20 with two
						// cases ends at 20 + 1 + 4 + 8 = 33, so offsets 5 and 12 give targets 38
						// and 45.
						int caseCount = ReadInt32(ref il, ref mc.ip);

						int[] cases = new int[caseCount];

						for (int i = 0; i < caseCount; i++)
						{
							cases[i] = ReadInt32(ref il, ref mc.ip);
						}

						mc.cases = new int[caseCount];

						for (int i = 0; i < caseCount; i++)
						{
							mc.cases[i] = mc.ip + cases[i];
						}

						goto case OperandType.InlineNone;
					case OperandType.InlineVar:
						mc.operand = ReadUInt16(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.ShortInlineBrTarget:
						// The signed byte offset is added to the position after the one-byte
						// operand, so short branches reach from 128 bytes back to 127 forward.
						mc.operand = ReadSByte(ref il, ref mc.ip) + mc.ip;
						goto case OperandType.InlineNone;
					case OperandType.ShortInlineI:
						// ldc.i4.s carries a signed byte, so 0xFF becomes -1; Ldc_I4_S widens it
						// to int.
						mc.operand = ReadSByte(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.ShortInlineR:
						mc.operand = ReadSingle(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					case OperandType.ShortInlineVar:
						// The one-byte index of ldloc.s, stloc.s, ldloca.s, ldarga.s and starg.s,
						// read unsigned so indexes 0 to 255 are possible.
						mc.operand = ReadByte(ref il, ref mc.ip);
						goto case OperandType.InlineNone;
					default:
						// Only InlinePhi, which valid IL does not use, reaches this case; the
						// exception leaves ProcessMethod and reaches its caller.
						throw new Exception("Unknown operand type.");

                    case OperandType.InlineNone:
                        // A ret ends the method at once without consulting the handler table; any
                        // return value stays on mc.stack, where Call and ResolvePropName pop it
                        // from the callee's context.
                        if(mc.code.FlowControl == FlowControl.Return)
                        {
                            return true;
                        }
                        // process instruction
                        if (process == null)
                        {
                            // This is thrown before the try below, so an opcode without a handler
                            // aborts the whole method and reaches the caller, unlike a failure
                            // inside a handler.
                            throw new UnsupportedInstructionException(
                                string.Format(Strings.rsUnsupportedInstruction, 
                                mc.code.Name, mc.code.Value, mc.instruction_offset, 
                                mc.MiName()));
                        }
                        try
                        {
                            process(mc);
                        }
                        catch (TargetInvocationException ex)
                        {
                            string msg = string.Format(Strings.rsCannotProcessInstruction, mc.code.Name, mc.instruction_offset, mc.MiName(), ex.InnerException.Message);
                            FormDesignerControl.AddMsg(MessageType.mtError, msg);
                        }
                        catch (UnsupportedInstructionException ex)
                        {
                            FormDesignerControl.AddMsg(MessageType.mtError, ex.Message);
                        }
                        catch (ThrowException te)
                        {
                            // A throw in the interpreted IL becomes a warning, and moving ip to
                            // the end makes the loop exit so the method returns true.
                            string msg = string.Format(Strings.rsThrowException, te.Message, mc.instruction_offset, mc.MiName());
                            FormDesignerControl.AddMsg(MessageType.mtWarning, msg);
                            mc.ip = il.Length;
                        }
                        catch(Exception ex)
                        {
                            // Any other handler failure is logged and interpretation resumes at
                            // the next instruction, so whatever the failed handler popped or
                            // pushed before throwing stays as it is.
                            string msg = string.Format(Strings.rsCannotProcessInstruction, mc.code.Name, mc.instruction_offset, mc.MiName(), ex.Message);
                            FormDesignerControl.AddMsg(MessageType.mtError, msg);
                        }
						
						break;
				}
			}

			return true;
		}
		#endregion

        /// <summary>
        /// Adds to the host every component held in a field that the host does not contain yet,
        /// under a name resolved by ResolvePropName. A failure on one component is swallowed, so
        /// the remaining components are still added.
        /// </summary>
        public void PopulateComponentList(DesignerHost host)
        {
            // populate comonentscollection
            foreach (string s in fields.Keys)
            {
                FieldData fd = ((FieldData)fields[s]);
                if (fd.Value is Component && host.components.ContainsValue(fd.Value) == false)
                {
                    try
                    {
                        // The processor is looked up with the host itself as key, so naming goes
                        // through whichever processor is stored there, not necessarily this one.
                        ILProcessor ip = (ILProcessor)host.processors[host];
                        // resolve the component name
                        string rName = ip.ResolvePropName(fd.Value, s); 
                        host.Add((Component)fd.Value, rName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        #region il_procs
        /// <summary>
        /// Indexed by opcode byte: one-byte opcodes by their value, two-byte opcodes by their
        /// second byte after the 0xFE prefix.
        /// </summary>
        private static OpCode[] multiByteOpCodes;
        private static OpCode[] singleByteOpCodes;

        private delegate void ProcessCallInstruction(MethodContext context);

        /// <summary>
        /// Handler tables parallel to the OpCode tables; a null entry makes ProcessMethod throw
        /// UnsupportedInstructionException for that opcode.
        /// </summary>
        private static ProcessCallInstruction[] singleByteOpCodeProcs = new ProcessCallInstruction[256];
        private static ProcessCallInstruction[] multiByteOpCodeProcs = new ProcessCallInstruction[256];

        private static void SetProc(OpCode code, ProcessCallInstruction proc)
        {
            // OpCode.Value is a short, so two-byte codes are negative; the ushort cast turns ceq
            // into 0xFE01, which fails the test below and is stored under its low byte 0x01.
            ushort opCode = (ushort)code.Value;
            if (opCode < 0x0100)
            {
                singleByteOpCodeProcs[opCode] = proc;
            }
            else
            {
                multiByteOpCodeProcs[opCode & 0xFF] = proc;
            }
        }

        /// <summary>
        /// Builds the opcode and handler tables once per process, using singleByteOpCodes being
        /// null as the signal; later calls return at the guard. The handler arrays are recreated
        /// here before any handler is registered.
        /// </summary>
        private static void InitProcs()
        {
            if (singleByteOpCodes != null) return;

            singleByteOpCodes = new OpCode[0x100];
            multiByteOpCodes = new OpCode[0x100];
            singleByteOpCodeProcs = new ProcessCallInstruction[256];
            multiByteOpCodeProcs = new ProcessCallInstruction[256];

            // Every public static OpCode field of OpCodes is read through reflection, so the
            // OpCode tables cover the whole instruction set without a hand-written list.
            FieldInfo[] fields = typeof(OpCodes).GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i];
                if (field.FieldType != typeof(OpCode))
                    continue;

                OpCode opCode = (OpCode)field.GetValue(null);
                ushort intCode = (ushort)opCode.Value;

                // Every defined opcode is either one byte or the 0xFE prefix followed by one byte;
                // anything else stops initialization with an exception.
                if (intCode < 0x100)
                {
                    singleByteOpCodes[intCode] = opCode;
                }
                else if ((intCode & 0xff00) == 0xfe00)
                {
                    multiByteOpCodes[intCode & 0xFF] = opCode;
                }
                else
                {
                    throw new Exception("Invalid OpCode.");
                }
            }

            // opcodes implemented so far
            // deny some unsupported opocdes
            // nop
            SetProc(OpCodes.Nop, new ProcessCallInstruction(Nop));
            // volatile. is a prefix that changes nothing in this interpreter, so it shares the nop
            // handler.
            SetProc(OpCodes.Volatile, new ProcessCallInstruction(Nop));
            
            // ldnull
            SetProc(OpCodes.Ldnull, new ProcessCallInstruction(Ldnull));

            // ldarg
            SetProc(OpCodes.Ldarg_0, new ProcessCallInstruction(Ldarg0));
            SetProc(OpCodes.Ldarg_1, new ProcessCallInstruction(Ldarg1));
            SetProc(OpCodes.Ldarg_2, new ProcessCallInstruction(Ldarg2));
            SetProc(OpCodes.Ldarg_3, new ProcessCallInstruction(Ldarg3));
            
            // ldloc
            SetProc(OpCodes.Ldloc_0, new ProcessCallInstruction(Ldloc0));
            SetProc(OpCodes.Ldloc_1, new ProcessCallInstruction(Ldloc1));
            SetProc(OpCodes.Ldloc_2, new ProcessCallInstruction(Ldloc2));
            SetProc(OpCodes.Ldloc_3, new ProcessCallInstruction(Ldloc3));
            SetProc(OpCodes.Ldloc_S, new ProcessCallInstruction(LdlocS));
            
            // ldarga
            SetProc(OpCodes.Ldarga, new ProcessCallInstruction(Ldarga));
            SetProc(OpCodes.Ldarga_S, new ProcessCallInstruction(Ldarga_S));
            
            // ldloc
            SetProc(OpCodes.Ldloc, new ProcessCallInstruction(Ldloc));
            SetProc(OpCodes.Ldloca, new ProcessCallInstruction(Ldloca));
            SetProc(OpCodes.Ldloca_S, new ProcessCallInstruction(Ldloca_S));
            
            // ldfld
            SetProc(OpCodes.Ldsfld, new ProcessCallInstruction(Ldsfld));
            SetProc(OpCodes.Ldsflda, new ProcessCallInstruction(Ldsflda));
            SetProc(OpCodes.Ldfld, new ProcessCallInstruction(Ldfld));
            SetProc(OpCodes.Ldflda, new ProcessCallInstruction(Ldflda));
            
            // ldtoken
            SetProc(OpCodes.Ldtoken, new ProcessCallInstruction(Ldtoken));
            
            // ldstr
            SetProc(OpCodes.Ldstr, new ProcessCallInstruction(Ldstr));
            
            // ldftn
            SetProc(OpCodes.Ldftn, new ProcessCallInstruction(Ldftn));
            SetProc(OpCodes.Ldvirtftn, new ProcessCallInstruction(Ldvirtftn));
            
            // ldc_i4
            SetProc(OpCodes.Ldc_I4, new ProcessCallInstruction(Ldc_I4));
            SetProc(OpCodes.Ldc_I4_0, new ProcessCallInstruction(Ldc_I4_0));
            SetProc(OpCodes.Ldc_I4_1, new ProcessCallInstruction(Ldc_I4_1));
            SetProc(OpCodes.Ldc_I4_2, new ProcessCallInstruction(Ldc_I4_2));
            SetProc(OpCodes.Ldc_I4_3, new ProcessCallInstruction(Ldc_I4_3));
            SetProc(OpCodes.Ldc_I4_4, new ProcessCallInstruction(Ldc_I4_4));
            SetProc(OpCodes.Ldc_I4_5, new ProcessCallInstruction(Ldc_I4_5));
            SetProc(OpCodes.Ldc_I4_6, new ProcessCallInstruction(Ldc_I4_6));
            SetProc(OpCodes.Ldc_I4_7, new ProcessCallInstruction(Ldc_I4_7));
            SetProc(OpCodes.Ldc_I4_8, new ProcessCallInstruction(Ldc_I4_8));
            SetProc(OpCodes.Ldc_I4_M1, new ProcessCallInstruction(Ldc_I4_M1));
            SetProc(OpCodes.Ldc_I4_S, new ProcessCallInstruction(Ldc_I4_S));
            
            // ldc_i8
            SetProc(OpCodes.Ldc_I8, new ProcessCallInstruction(Ldc_I8));
            
            // ldc_r4
            SetProc(OpCodes.Ldc_R4, new ProcessCallInstruction(Ldc_R4));
            
            // ldc_r8
            SetProc(OpCodes.Ldc_R8, new ProcessCallInstruction(Ldc_R8));
            
            // stloc
            SetProc(OpCodes.Stloc_0, new ProcessCallInstruction(Stloc0));
            SetProc(OpCodes.Stloc_1, new ProcessCallInstruction(Stloc1));
            SetProc(OpCodes.Stloc_2, new ProcessCallInstruction(Stloc2));
            SetProc(OpCodes.Stloc_3, new ProcessCallInstruction(Stloc3));
            SetProc(OpCodes.Stloc_S, new ProcessCallInstruction(StlocS));
            SetProc(OpCodes.Stloc, new ProcessCallInstruction(Stloc));
            
            // stfld
            SetProc(OpCodes.Stfld, new ProcessCallInstruction(Stfld));
            SetProc(OpCodes.Stsfld, new ProcessCallInstruction(Stsfld));
            
            // starg
            SetProc(OpCodes.Starg, new ProcessCallInstruction(Starg));
            SetProc(OpCodes.Starg_S, new ProcessCallInstruction(Starg_S));
            
            // newobj
            SetProc(OpCodes.Newobj, new ProcessCallInstruction(NewObj));
            SetProc(OpCodes.Initobj, new ProcessCallInstruction(Initobj));
            SetProc(OpCodes.Stobj, new ProcessCallInstruction(StObj));
            
            // newarr
            SetProc(OpCodes.Newarr, new ProcessCallInstruction(NewArr));
            
            // call
            SetProc(OpCodes.Call, new ProcessCallInstruction(Call));
            // callvirt goes through the same handler as call; the method that actually runs is
            // picked there by reflection or by the override lookup.
            SetProc(OpCodes.Callvirt, new ProcessCallInstruction(Callvirt));
            
            // castclass
            SetProc(OpCodes.Castclass, new ProcessCallInstruction(Castclass));
 
            // pop
            SetProc(OpCodes.Pop, new ProcessCallInstruction(Pop));

            // unbox
            SetProc(OpCodes.Unbox, new ProcessCallInstruction(Unbox));
            // Values stay boxed on the stack all the time, so unbox, unbox.any and box are
            // registered with handlers that leave the stack unchanged.
            SetProc(OpCodes.Unbox_Any, new ProcessCallInstruction(Unbox_Any));

            // box
            SetProc(OpCodes.Box, new ProcessCallInstruction(Box));

            // dup
            SetProc(OpCodes.Dup, new ProcessCallInstruction(Dup));
            
            // br
            SetProc(OpCodes.Br, new ProcessCallInstruction(Br));
            SetProc(OpCodes.Br_S, new ProcessCallInstruction(Br_S));
            
            // brfalse
            SetProc(OpCodes.Brfalse, new ProcessCallInstruction(Brfalse));
            SetProc(OpCodes.Brfalse_S, new ProcessCallInstruction(Brfalse_S));
            
            // brtrue
            SetProc(OpCodes.Brtrue, new ProcessCallInstruction(Brtrue));
            SetProc(OpCodes.Brtrue_S, new ProcessCallInstruction(Brtrue_S));
            
            // ldlen
            SetProc(OpCodes.Ldlen, new ProcessCallInstruction(Ldlen));
            
            // ldind
            SetProc(OpCodes.Ldind_I, new ProcessCallInstruction(Ldind_I));
            SetProc(OpCodes.Ldind_I1, new ProcessCallInstruction(Ldind_I1));
            SetProc(OpCodes.Ldind_I2, new ProcessCallInstruction(Ldind_I2));
            SetProc(OpCodes.Ldind_I4, new ProcessCallInstruction(Ldind_I4));
            SetProc(OpCodes.Ldind_I8, new ProcessCallInstruction(Ldind_I8));
            SetProc(OpCodes.Ldind_R4, new ProcessCallInstruction(Ldind_R4));
            SetProc(OpCodes.Ldind_R8, new ProcessCallInstruction(Ldind_R8));
            SetProc(OpCodes.Ldind_U1, new ProcessCallInstruction(Ldind_U1));
            SetProc(OpCodes.Ldind_U2, new ProcessCallInstruction(Ldind_U2));
            SetProc(OpCodes.Ldind_U4, new ProcessCallInstruction(Ldind_U4));
            SetProc(OpCodes.Ldobj, new ProcessCallInstruction(Ldobj));

            // isinst
            SetProc(OpCodes.Isinst, new ProcessCallInstruction(IsInst));
            
            // stelem
            SetProc(OpCodes.Stelem_Ref, new ProcessCallInstruction(Stelem_Ref));
            // Every stelem form shares Stelem_Ref, which stores the boxed value with
            // Array.SetValue after the char and enum conversions it performs.
            SetProc(OpCodes.Stelem, new ProcessCallInstruction(Stelem));
            SetProc(OpCodes.Stelem_I, new ProcessCallInstruction(Stelem_I));
            SetProc(OpCodes.Stelem_I1, new ProcessCallInstruction(Stelem_I1));
            SetProc(OpCodes.Stelem_I2, new ProcessCallInstruction(Stelem_I2));
            SetProc(OpCodes.Stelem_I4, new ProcessCallInstruction(Stelem_I4));
            SetProc(OpCodes.Stelem_I8, new ProcessCallInstruction(Stelem_I8));
            SetProc(OpCodes.Stelem_R4, new ProcessCallInstruction(Stelem_R4));
            SetProc(OpCodes.Stelem_R8, new ProcessCallInstruction(Stelem_R8));
            
            // ldelem
            SetProc(OpCodes.Ldelem_I, new ProcessCallInstruction(Ldelem_I));
            // Every ldelem form shares Ldelem_Ref, since Array.GetValue already returns a
            // correctly typed boxed element.
            SetProc(OpCodes.Ldelem_I1, new ProcessCallInstruction(Ldelem_I1));
            SetProc(OpCodes.Ldelem_I2, new ProcessCallInstruction(Ldelem_I2));
            SetProc(OpCodes.Ldelem_I4, new ProcessCallInstruction(Ldelem_I4));
            SetProc(OpCodes.Ldelem_I8, new ProcessCallInstruction(Ldelem_I8));
            SetProc(OpCodes.Ldelem_U1, new ProcessCallInstruction(Ldelem_U1));
            SetProc(OpCodes.Ldelem_U2, new ProcessCallInstruction(Ldelem_U2));
            SetProc(OpCodes.Ldelem_U4, new ProcessCallInstruction(Ldelem_U4));
            SetProc(OpCodes.Ldelem_R4, new ProcessCallInstruction(Ldelem_R4));
            SetProc(OpCodes.Ldelem_R8, new ProcessCallInstruction(Ldelem_R8));
            SetProc(OpCodes.Ldelem_Ref, new ProcessCallInstruction(Ldelem_Ref));
            
            // ceq
            SetProc(OpCodes.Ceq, new ProcessCallInstruction(Ceq));

            // cgt
            SetProc(OpCodes.Cgt, new ProcessCallInstruction(Cgt));

            // cgt.un
            SetProc(OpCodes.Cgt_Un, new ProcessCallInstruction(Cgt_Un));

            // clt
            SetProc(OpCodes.Clt, new ProcessCallInstruction(Clt));

            // clt.un
            SetProc(OpCodes.Clt_Un, new ProcessCallInstruction(Clt_Un));

            // or
            SetProc(OpCodes.Or, new ProcessCallInstruction(Or));

            // and
            SetProc(OpCodes.And, new ProcessCallInstruction(And));
            
            // add
            SetProc(OpCodes.Add, new ProcessCallInstruction(Add));
            
            // sub
            SetProc(OpCodes.Sub, new ProcessCallInstruction(Sub));

            // mul
            SetProc(OpCodes.Mul, new ProcessCallInstruction(Mul));

            // div
            SetProc(OpCodes.Div, new ProcessCallInstruction(Div));

            // div.un
            SetProc(OpCodes.Div_Un, new ProcessCallInstruction(Div_Un));

            // beq
            SetProc(OpCodes.Beq, new ProcessCallInstruction(Beq));
            // Short and long branch forms share one handler because the decoder has already turned
            // both operands into absolute targets.
            SetProc(OpCodes.Beq_S, new ProcessCallInstruction(Beq_S));
            
            // bne.un
            SetProc(OpCodes.Bne_Un, new ProcessCallInstruction(Bne_Un));
            SetProc(OpCodes.Bne_Un_S, new ProcessCallInstruction(Bne_Un_S));
            
            // ble
            SetProc(OpCodes.Ble, new ProcessCallInstruction(Ble));
            SetProc(OpCodes.Ble_S, new ProcessCallInstruction(Ble_S));
            
            // ble.un
            SetProc(OpCodes.Ble_Un, new ProcessCallInstruction(Ble_Un));
            SetProc(OpCodes.Ble_Un_S, new ProcessCallInstruction(Ble_Un_S));
            
            // blt
            SetProc(OpCodes.Blt, new ProcessCallInstruction(Blt));
            SetProc(OpCodes.Blt_S, new ProcessCallInstruction(Blt_S));
            
            // blt.un
            SetProc(OpCodes.Blt_Un, new ProcessCallInstruction(Blt_Un));
            SetProc(OpCodes.Blt_Un_S, new ProcessCallInstruction(Blt_Un_S));
            
            // bgt
            SetProc(OpCodes.Bgt, new ProcessCallInstruction(Bgt));
            SetProc(OpCodes.Bgt_S, new ProcessCallInstruction(Bgt_S));
            
            // bgt.un
            SetProc(OpCodes.Bgt_Un, new ProcessCallInstruction(Bgt_Un));
            SetProc(OpCodes.Bgt_Un_S, new ProcessCallInstruction(Bgt_Un_S));
            
            // bge
            SetProc(OpCodes.Bge, new ProcessCallInstruction(Bge));
            SetProc(OpCodes.Bge_S, new ProcessCallInstruction(Bge_S));
            
            // bge.un
            SetProc(OpCodes.Bge_Un, new ProcessCallInstruction(Bge_Un));
            SetProc(OpCodes.Bge_Un_S, new ProcessCallInstruction(Bge_Un_S));
            
            // leave
            SetProc(OpCodes.Leave, new ProcessCallInstruction(Leave));
            // leave is registered as a plain branch, so it jumps straight to its target without
            // entering any finally handler on the way.
            SetProc(OpCodes.Leave_S, new ProcessCallInstruction(Leave_S));
            
            // switch
            SetProc(OpCodes.Switch, new ProcessCallInstruction(SwitchInstruction));

            // throw
            SetProc(OpCodes.Throw, new ProcessCallInstruction(Throw));
            
            // conv
            SetProc(OpCodes.Conv_I1, new ProcessCallInstruction(Conv_I1));
            SetProc(OpCodes.Conv_I2, new ProcessCallInstruction(Conv_I2));
            SetProc(OpCodes.Conv_I4, new ProcessCallInstruction(Conv_I4));
            SetProc(OpCodes.Conv_I8, new ProcessCallInstruction(Conv_I8));
            SetProc(OpCodes.Conv_U1, new ProcessCallInstruction(Conv_U1));
            SetProc(OpCodes.Conv_U2, new ProcessCallInstruction(Conv_U2));
            SetProc(OpCodes.Conv_U4, new ProcessCallInstruction(Conv_U4));
            SetProc(OpCodes.Conv_U8, new ProcessCallInstruction(Conv_U8));
            SetProc(OpCodes.Conv_R4, new ProcessCallInstruction(Conv_R4));
            SetProc(OpCodes.Conv_R8, new ProcessCallInstruction(Conv_R8));

		}

        private static void Nop(MethodContext context)
        {
        }

        private static void Ldnull(MethodContext context)
        {
            context.stack.Push(null);
        }
		
        // ldarg
        private static void Ldarg0(MethodContext context)
        {
            // For the instance methods interpreted here, arguments[0] is this; an index beyond the
            // supplied arguments throws IndexOutOfRangeException, which the instruction loop logs.
            context.stack.Push(context.arguments[0]);
        }

        private static void Ldarg1(MethodContext context)
        {
            context.stack.Push(context.arguments[1]);
        }

        private static void Ldarg2(MethodContext context)
        {
            context.stack.Push(context.arguments[2]);
        }

        private static void Ldarg3(MethodContext context)
        {
            context.stack.Push(context.arguments[3]);
        }

        private static void Ldarga(MethodContext context)
        {
            // Pushes the argument's value rather than an address, so a write through the result
            // does not change the argument.
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(context.arguments[index]);
        }

        private static void Ldarga_S(MethodContext context)
        {
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(context.arguments[index]);
        }

        private static void Ldloc0(MethodContext context)
        {
            context.stack.Push(context.locals[0]);
        }

        private static void Ldloc1(MethodContext context)
        {
            context.stack.Push(context.locals[1]);
        }

        private static void Ldloc2(MethodContext context)
        {
            context.stack.Push(context.locals[2]);
        }

        private static void Ldloc3(MethodContext context)
        {
            context.stack.Push(context.locals[3]);
        }

        private static void LdlocS(MethodContext context)
        {
            // The operand is a boxed byte for ldloc.s and a boxed ushort for ldloc;
            // Convert.ToInt32 accepts both.
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(context.locals[index]);
        }

        private static void Ldloc(MethodContext context)
        {
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(context.locals[index]);
        }

        private static void Ldloca(MethodContext context)
        {
            // Pushes a PointerToLocal marker instead of a real address; Ldfld, Stfld, Initobj,
            // StObj and Call resolve it against context.locals, which lets the IL initialize
            // value-type locals and call methods on them.
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(new PointerToLocal(index));
        }

        private static void Ldloca_S(MethodContext context)
        {
            int index = Convert.ToInt32(context.operand);
            context.stack.Push(new PointerToLocal(index));
        }

        private static void Ldfld(MethodContext context)
        {
            FieldInfo fi = context.operand as FieldInfo;
            
            object value = null;

            // The target may be a PointerToLocal from ldloca, in which case the current value of
            // that local is read.
            object o = context.stack.Pop();

            object arg;
            if (o is PointerToLocal)
            {
                arg = context.locals[((PointerToLocal)o).Index];
            }
            else
            {
                arg = o;
            }

            // Field reads on the root control or a NetUserControl come from the fields table,
            // matching how Stfld stores them; any other object is read through reflection. A null
            // target throws NullReferenceException at GetType, which the instruction loop logs.
            if (arg.GetType() == typeof(NetUserControl))
            {
                // inherited user control
                value = context.processor.GetFieldValue(fi.Name);
            }
            else if (arg == context.processor.mControl)
            {
                value = context.processor.GetFieldValue(fi.Name);
            }
            else
            {
                value = fi.GetValue(arg);
            }

            context.stack.Push(value);
        }

        private static void Ldflda(MethodContext context)
        {
            // Pushes a PointerToField with the field and its owner; the value is only read or
            // written when a later initobj, stobj or call consumes the pointer.
            FieldInfo fi = context.operand as FieldInfo;
            object arg = context.stack.Pop();
            context.stack.Push(new PointerToField(fi, arg));
        }

        private static void Ldsflda(MethodContext context)
        {
            // Static fields have no owner, so the pointer carries null in its place.
            FieldInfo fi = context.operand as FieldInfo;
            context.stack.Push(new PointerToField(fi, null));
        }

        private static void Ldsfld(MethodContext context)
        {
            FieldInfo fi = context.operand as FieldInfo;
            // Static fields are read directly through reflection, even when the root control's
            // type declares them.
            object value = fi.GetValue(null);
            context.stack.Push(value);
        }

        private static void Ldtoken(MethodContext context)
        {
            // The operand is the RuntimeFieldHandle or RuntimeTypeHandle the decoder prepared, or
            // null when resolving the token failed.
            context.stack.Push(context.operand);
        } //ldtoken

        private static void Ldstr(MethodContext context)
        {
            context.stack.Push(context.operand);
        }

        private static void Ldftn(MethodContext context)
        {
            // Pushes the method's native entry point as an IntPtr obtained from its
            // RuntimeMethodHandle.
            RuntimeMethodHandle rmh = (context.operand as MethodInfo).MethodHandle;
            context.stack.Push(rmh.GetFunctionPointer());
        }

        private static void Ldvirtftn(MethodContext context)
        {
            // Drops the object reference ldvirtftn consumes and takes the pointer of the method
            // named by the token itself, without looking up an override on the object's runtime
            // type.
            context.stack.Pop();
            Ldftn(context);
        }

        private static void Ldc_I4(MethodContext context)
        {
            // The decoder already stored a boxed int from the four-byte operand, so the value is
            // pushed as it is.
            context.stack.Push(context.operand);
        }

        private static void Ldc_I4_0(MethodContext context)
        {
            // Constants are pushed as boxed int, the type that the int paths of the branch and
            // arithmetic handlers unbox.
            context.stack.Push(0);
        }

        private static void Ldc_I4_1(MethodContext context)
        {
            context.stack.Push(1);
        }

        private static void Ldc_I4_2(MethodContext context)
        {
            context.stack.Push(2);
        }

        private static void Ldc_I4_3(MethodContext context)
        {
            context.stack.Push(3);
        }

        private static void Ldc_I4_4(MethodContext context)
        {
            context.stack.Push(4);
        }

        private static void Ldc_I4_5(MethodContext context)
        {
            context.stack.Push(5);
        }

        private static void Ldc_I4_6(MethodContext context)
        {
            context.stack.Push(6);
        }

        private static void Ldc_I4_7(MethodContext context)
        {
            context.stack.Push(7);
        }

        private static void Ldc_I4_8(MethodContext context)
        {
            context.stack.Push(8);
        }

        private static void Ldc_I4_M1(MethodContext context)
        {
            context.stack.Push(-1);
        }

        private static void Ldc_I4_S(MethodContext context)
        {
            // Widens the decoded signed byte to int, so -1 stays -1.
            int operand = Convert.ToInt32(context.operand);
            context.stack.Push(operand);
        }

        private static void Ldc_I8(MethodContext context)
        {
            // The decoder already produced a boxed long; the conversion just rebuilds the same
            // value.
            long operand = Convert.ToInt64(context.operand);
            context.stack.Push(operand);
        }

        private static void Ldc_R4(MethodContext context)
        {
            float operand = Convert.ToSingle(context.operand);
            context.stack.Push(operand);
        }

        private static void Ldc_R8(MethodContext context)
        {
            double operand = Convert.ToDouble(context.operand);
            context.stack.Push(operand);
        }

        private static void Stloc0(MethodContext context)
        {
            // Locals hold boxed values; storing replaces the box, so a later ldloc or ldloca sees
            // the new value.
            context.locals[0] = context.stack.Pop();
        }

        private static void Stloc1(MethodContext context)
        {
            context.locals[1] = context.stack.Pop();
        }

        private static void Stloc2(MethodContext context)
        {
            context.locals[2] = context.stack.Pop();
        }

        private static void Stloc3(MethodContext context)
        {
            context.locals[3] = context.stack.Pop();
        }

        private static void StlocS(MethodContext context)
        {
            int index = Convert.ToInt32(context.operand);
            context.locals[index] = context.stack.Pop();
        }

        private static void Stloc(MethodContext context)
        {
            int index = Convert.ToInt32(context.operand);
            context.locals[index] = context.stack.Pop();
        }

        private static void Stfld(MethodContext context)
        {
            FieldInfo fi = context.operand as FieldInfo;
            // The value sits above the target object on the stack, so it is popped first.
            object value = context.stack.Pop();
            object o = context.stack.Pop();

            object arg;
            if (o is PointerToLocal)
            {
                arg = context.locals[((PointerToLocal)o).Index];
            }
            else
            {
                arg = o;
            }

            // Writes to the root control or a NetUserControl only update the fields table and
            // leave the object's own fields unchanged; the entry is marked inherited when this is
            // not the last descendant.
            if (arg.GetType() == typeof(NetUserControl))
            {
                context.processor.SetFieldValue(fi.Name, value, !context.LastDescendant, false);
            }
            else if (arg == context.processor.mControl)
            {
                context.processor.SetFieldValue(fi.Name, value, !context.LastDescendant, false);
            }
            else
            {
                try
                {
					// IL keeps bool and uint values as int32 on the stack, and FieldInfo.SetValue
					// rejects a boxed Int32 for these field types, so the value is converted
					// first.
					if (fi.FieldType == typeof(System.Boolean))
					{
						bool b = Convert.ToBoolean(value);
						fi.SetValue(arg, b);
					}
					else if (fi.FieldType == typeof(System.UInt32))
					{
						uint u = Convert.ToUInt32(value);
						fi.SetValue(arg, u);
					}
                    else if (value is NetUserControl) // e.g. form1.userControl = form1.userControl1;
                    {
                        // A NetUserControl is assigned only when its runtime type is the field
                        // type or derives from it; otherwise a warning is logged and the field
                        // keeps its current value.
                        Type valueType = value.GetType();
                        if (valueType == fi.FieldType || valueType.IsSubclassOf(fi.FieldType))
                        {
                            fi.SetValue(arg, value);
                        }
                        else
                        {
                            // warning
                            FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsCannotAssign,
                                valueType.Name, fi.FieldType.Name, context.instruction_offset, context.MiName()));
                        }
                    }
                    else
                    {
                        fi.SetValue(arg, value);
                    }
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from reflection is ignored when the value is null and
                    // rethrown otherwise, where the instruction loop logs it.
                    if (value != null)
                    {
                        throw;
                    }
                }
            }
        }

        private static void Stsfld(MethodContext context)
        {
            FieldInfo fi = context.operand as FieldInfo;
            object value = context.stack.Pop();
        }

		private static void Starg(MethodContext context)
		{
			object value = context.stack.Pop();
			// starg carries a boxed ushort and starg.s a boxed byte, so each handler unboxes with
			// its own exact type; the other type would throw InvalidCastException.
			context.arguments[(ushort)context.operand] = value;
		}

		private static void Starg_S(MethodContext context)
		{
			object value = context.stack.Pop();
			// Arguments are replaced only in this context, so the new value is seen by later ldarg
			// instructions of the same method.
			context.arguments[(byte)context.operand] = value;
		}

        /// <summary>
        /// Pops one stack value per parameter, last parameter first, and converts it to the
        /// declared primitive type, because IL carries bool, char, byte and short values as int32
        /// and reflection does not convert them. Example: for SetBounds(int, int, int, int) with 1,
        /// 2, 3, 4 pushed, the first pop takes 4 into slot 3.
        /// </summary>
        private static object[] PopulateParameters(ParameterInfo[] pi, MethodContext context)
        {
            object[] parameters = new object[pi.Length];
            for (int i = 1; i <= parameters.Length; i++)
            {
                object o = context.stack.Pop();
                // i runs from 1 to the length, so parameters.Length - i indexes from the last
                // parameter back to the first.
                Type paramType = pi[parameters.Length - i].ParameterType;
                if (paramType == typeof(char))
                {
                    parameters[parameters.Length - i] = Convert.ToChar(o);
                }
                else if (paramType == typeof(bool))
                {
                    parameters[parameters.Length - i] = Convert.ToBoolean(o);
                }
                else if (paramType == typeof(byte))
                {
                    parameters[parameters.Length - i] = Convert.ToByte(o);
                }
                else if (paramType == typeof(sbyte))
                {
                    parameters[parameters.Length - i] = Convert.ToSByte(o);
                }
                else if (paramType == typeof(Int16))
                {
                    parameters[parameters.Length - i] = Convert.ToInt16(o);
                }
                else if (paramType == typeof(ushort))
                {
                    parameters[parameters.Length - i] = Convert.ToUInt16(o);
                }
                else if (paramType == typeof(int))
                {
                    parameters[parameters.Length - i] = Convert.ToInt32(o);
                }
                else if (paramType == typeof(uint))
                {
                    parameters[parameters.Length - i] = Convert.ToUInt32(o);
                }
                else if (paramType == typeof(long))
                {
                    parameters[parameters.Length - i] = Convert.ToInt64(o);
                }
                else if (paramType == typeof(ulong))
                {
                    // An ldc.i8 constant arrives as long; its bits are reinterpreted, so -1L
                    // becomes 18446744073709551615 instead of failing the range check in
                    // Convert.ToUInt64.
                    if (o.GetType() == typeof(long))
                    {
                        byte[] b = BitConverter.GetBytes((long)o);
                        parameters[parameters.Length - i] = BitConverter.ToUInt64(b, 0);
                    }
                    else
                    {
                        parameters[parameters.Length - i] = Convert.ToUInt64(o);
                    }
                }
                else if (paramType == typeof(float))
                {
                    parameters[parameters.Length - i] = Convert.ToSingle(o);
                }
                else if (paramType == typeof(double))
                {
                    parameters[parameters.Length - i] = Convert.ToDouble(o);
                }
                else if (paramType == typeof(decimal))
                {
                    parameters[parameters.Length - i] = Convert.ToDecimal(o);
                }
                else if (paramType == typeof(DateTime))
                {
                    parameters[parameters.Length - i] = Convert.ToDateTime(o);
                }
                else if (paramType == typeof(TimeSpan))
                {
                    // There is no Convert method for TimeSpan, so the value must already be a
                    // boxed TimeSpan; anything else throws InvalidCastException.
                    TimeSpan ts = (TimeSpan)o;
                    parameters[parameters.Length - i] = ts;
                }
                else
                {
                    parameters[parameters.Length - i] = o;
                }
            }
            return parameters;
        }

        /// <summary>
        /// Create an object and store it to the stack.
        /// </summary>
        /// <param name="context"></param>
        private static void NewObj(MethodContext context)
        {
            // The operand is the constructor resolved from the token; its arguments are popped
            // before any of the special cases below run.
            ConstructorInfo ci = context.operand as ConstructorInfo;
            object[] p = PopulateParameters(ci.GetParameters(), context);
            object o;
            try
            {
                // we can create standard types by default
                if (ci.ReflectedType == typeof(System.Resources.ResourceManager) ||
                    ci.ReflectedType.IsSubclassOf(typeof(System.Resources.ResourceManager)))
                {
                    // A ResourceManager, or any subclass, is never really built: the shared
                    // ResLoader is pushed instead, so every later method called on it goes to
                    // ResourceLoader.ProcessMethod in Call.
                    if (p.Length == 0)
                    {
                        o = context.processor.ResLoader;
                    }
                    else if (p.Length == 1 && p[0].GetType() != null)
                    {
                        // new ComponentResourceManager(resources.GetType())
                        o = context.processor.ResLoader;
                    }
                    else
                    {
                        throw new Exception("Invalid constructor of ComponentResourceManager");
                    }
                }
                else if (ci.ReflectedType == typeof(System.Windows.Forms.UserControl) ||
                    ci.ReflectedType.IsSubclassOf(typeof(System.Windows.Forms.UserControl)))
                {
                    // A user control with its own resource description, found by its
                    // assembly-qualified name, is built by a fresh processor from that
                    // description; without such a resource the real constructor runs.
                    string className = ci.ReflectedType.AssemblyQualifiedName;
                    IWinFormResource res = context.processor.mControlResources.intfFindWinFormResource(className);
                    if (res != null)
                    {
                        // root of user control
                        IWinFormObject userWinForm = res.intfGetWinForm();
                        // The new processor has no host, so CreateControl does not register the
                        // user control's children with the designer.
                        ILProcessor ip = new ILProcessor(null, context.processor.typeservice);
                        o = ip.CreateControl(userWinForm, true, res.intfGetName(), ci.ReflectedType, false);
                        if ((o is System.Windows.Forms.UserControl) == false)
                        {
                            throw new Exception(string.Format(Strings.rsCannotCreateControl, className));
                        }
                    }
                    else
                    {
                        o = ci.Invoke(p);
                    }
                }
                else
                {
                    o = ci.Invoke(p);
                }
            }
            // problem when invoking constructor
            catch(TargetInvocationException te)
            {
                // try to find nearest constructor
                o = CreateNearestObject(ci, p);
                // When the constructor itself throws, CreateNearestObject builds an object from a
                // nearby type; it is pushed and its missing properties are recorded before the
                // failure is rethrown as ProcessException, which the loop logs, so the IL
                // continues with that object on the stack.
                context.stack.Push(o); // put to the stack before populate to the propertystorage

                // we need to check referenced type names
                if (o.GetType() != ci.ReflectedType)
                {
                    // add to the referenced names
                    ILProcessor processor = (ILProcessor)FormDesignerControl.host.processors[FormDesignerControl.host];
                    // The processor stored under the host key, not necessarily this one, records
                    // the requested type name for the replacement object.
                    processor.ReferencedTypeNames.Add(o, ci.ReflectedType.FullName);
                }

                // add to the properties storage
                CreatePropertyStorage(o, ci.ReflectedType, context.processor);

                throw new ProcessException(string.Format(Strings.rsCannotCreateObject, ci.ReflectedType.FullName, te.InnerException.Message));
            }
            catch(Exception ex)
            {
                // Any other failure is rethrown with the requested type's name, and nothing is
                // pushed for this newobj.
                throw new ProcessException(string.Format(Strings.rsCannotCreateObject, ci.ReflectedType.FullName, ex.Message));
            }
            context.stack.Push(o);
        }

        /// <summary>
        /// For an object created as a more general type than requested, records a default value for
        /// every property the requested type has and the created type lacks, so those properties
        /// have values held in PropertyStorage. Returns null when o is null, when the requested
        /// type does not derive from the created one, or when no property was missing.
        /// </summary>
        public static Hashtable CreatePropertyStorage(object o, Type ReflectedType, ILProcessor processor)
        {
            if (o == null)
            {
                return null;
            }
            Type oType = o.GetType();
            // UnknownControl and UnknownComponent are compared as Control and Component, so a
            // requested type deriving from either base qualifies for storage.
            if (oType == typeof(UnknownControl))
            {
                oType = typeof(Control);
            }
            else if (oType == typeof(UnknownComponent))
            {
                oType = typeof(Component);
            }
            Hashtable result = null;
            // Example: requesting a class derived from Control but getting an UnknownControl makes
            // oType Control, so each property the requested class adds beyond Control gets an
            // entry.
            if (ReflectedType.IsSubclassOf(oType))
            {
                // add ReflectedType properties to the storage if the property is not defined in the control
                try
                {
                    PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(ReflectedType);
                    foreach (PropertyDescriptor pd in pdc)
                    {
                        // Matching is by name only, and GetProperty throws AmbiguousMatchException
                        // when the created type has several properties of that name; the catch
                        // below logs it and returns whatever was collected so far.
                        if (oType.GetProperty(pd.Name) == null)
                        {
                            // this property does not exist in the control so add it to the propertystorage with default value
                            if (result == null)
                            {
                                result = new Hashtable();
                                // The table is registered on first need, so an object gets an
                                // entry only when at least one property is missing; a second call
                                // for the same object throws in Hashtable.Add and is logged by the
                                // catch.
                                processor.PropertyStorage.Add(o, result);
                            }
                            // The property's DefaultValueAttribute value is stored when present,
                            // otherwise null.
                            DefaultValueAttribute dva = (DefaultValueAttribute)pd.Attributes[typeof(DefaultValueAttribute)];
                            if (dva != null)
                            {
                                result.Add(pd, dva.Value);
                            }
                            else
                            {
                                result.Add(pd, null);
                            }
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    FormDesignerControl.AddMsg(MessageType.mtError, ex.Message);
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an object from the nearest type that offers a constructor with exactly the same
        /// parameter types: UnknownControl for Control, UnknownComponent for Component, otherwise
        /// the base type, recursing up the chain when that constructor throws too. Returns null
        /// when no constructor with matching parameter types is found.
        /// </summary>
        private static object CreateNearestObject(ConstructorInfo ci, object[] p)
        {
            object result = null;
            ParameterInfo[] tpi = ci.GetParameters();
            if (ci.ReflectedType == typeof(System.Windows.Forms.Control))
            {
                ConstructorInfo[] cis = typeof(UnknownControl).GetConstructors();
                for (int i = 0; i < cis.Length; i++)
                {
                    ParameterInfo[] pi = cis[i].GetParameters();
                    // Only the first constructor whose parameter types match exactly is tried; if
                    // it throws, result stays null and the search ends.
                    if (CompareParameters(tpi, pi) == true)
                    {
                        try
                        {
                            result = cis[i].Invoke(p);
                        }
                        catch
                        {
                        }
                        break;
                    }
                }
            }
            else if (ci.ReflectedType == typeof(System.ComponentModel.Component))
            {
                ConstructorInfo[] cis = typeof(UnknownComponent).GetConstructors();
                for (int i = 0; i < cis.Length; i++)
                {
                    ParameterInfo[] pi = cis[i].GetParameters();
                    if (CompareParameters(tpi, pi) == true)
                    {
                        try
                        {
                            result = cis[i].Invoke(p);
                        }
                        catch
                        {
                        }
                        break;
                    }
                }                
            }
            else
            {
                // Example: for class B deriving from class A whose parameterless constructor
                // threw, A's parameterless constructor is tried next; if that throws too, the
                // recursive call moves on to A's base type.
                Type parentType = ci.ReflectedType.BaseType;
                ConstructorInfo[] cis = null;
                if (parentType == typeof(Control))
                {
                    cis = typeof(UnknownControl).GetConstructors();
                }
                else if (parentType == typeof(Component))
                {
                    cis = typeof(UnknownComponent).GetConstructors();
                }
                else 
                {
                    cis = parentType.GetConstructors();
                }

                for (int i = 0; i < cis.Length; i++)
                {
                    ParameterInfo[] pi = cis[i].GetParameters();
                    if (CompareParameters(tpi, pi) == true)
                    {
                        try
                        {
                            result = cis[i].Invoke(p);
                        }
                        catch
                        {
                            // Recursion stops at Control and Component, whose replacement types
                            // are tried only once.
                            if (parentType != typeof(Control) && parentType != typeof(Component))
                            {
                                result = CreateNearestObject(cis[i], p);
                            }
                        }
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True when both lists have the same length and identical parameter types at every
        /// position; names and modifiers are not compared, and two empty lists match.
        /// </summary>
        public static bool CompareParameters(ParameterInfo[] pi1, ParameterInfo[] pi2)
        {
            if (pi1.Length != pi2.Length)
            {
                return false;
            }
            if (pi1.Length == 0 && pi2.Length == 0)
            {
                return true;
            }
            for (int i = 0; i < pi1.Length; i++)
            {
                if (pi1[i].ParameterType != pi2[i].ParameterType)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Initobj(MethodContext context)
        {
            // The address comes from ldloca or ldflda; initobj stores the type's default, a
            // zero-initialized struct from Activator.CreateInstance for a value type or null for a
            // reference type.
            object o = context.stack.Pop();
            Type t = context.operand as Type;
            if (o is PointerToLocal)
            {
                int index = ((PointerToLocal)o).Index;
                if (t.IsValueType)
                {
                    context.locals[index] = Activator.CreateInstance(t);
                }
                else
                {
                    context.locals[index] = null;
                }
            }
            else if (o is PointerToField)
            {
                object value;
                if (t.IsValueType)
                {
                    value = Activator.CreateInstance(t);
                }
                else
                {
                    value = null;
                }
                object arg = ((PointerToField)o).o;
                FieldInfo fi = ((PointerToField)o).fi;
                // A field address goes through SetFieldValue, so fields of the root control or a
                // NetUserControl are set in the fields table.
                context.processor.SetFieldValue(arg, fi, value, !context.LastDescendant, false);
            }
            else if (o != null)
            {
                throw new Exception("Invalid operand type " + o.GetType().Name);
            }
            else
            {
                throw new Exception("Pointer is null");
            }
        }

        private static void StObj(MethodContext context)
        {
            // Stores through an address from ldloca or ldflda; the value is popped first because
            // it sits above the address.
            object value = context.stack.Pop();
            object o = context.stack.Pop();
            if (o is PointerToLocal)
            {
                context.locals[((PointerToLocal)o).Index] = value;
            }
            else if (o is PointerToField)
            {
                object arg = ((PointerToField)o).o;
                FieldInfo fi = ((PointerToField)o).fi;
                // Field addresses go through SetFieldValue, so the root's fields end up in the
                // fields table, marked inherited unless this is the last descendant.
                context.processor.SetFieldValue(arg, fi, value, !context.LastDescendant, false);
            }
            else
            {
                throw new StObjException("StObj: Invalid operand type " + o.GetType().Name);
            }
        }

        /// <summary>
        /// A distinct exception type for stobj on an unexpected target; the instruction loop logs
        /// it like any other handler failure.
        /// </summary>
        class StObjException : Exception
        {
            public StObjException(string message) : base(message)
            {
            }
        }

        private static void NewArr(MethodContext context)
        {
            // The element count must be a boxed int; the result is a real typed array, so Stelem
            // and the methods that receive it see the declared element type.
            int size = (int)context.stack.Pop();
            Array arr = Array.CreateInstance(context.operand as Type, size);
            context.stack.Push(arr);
        }

        private static void Stelem_Ref(MethodContext context)
        {
            // Pop order is value, index, array, the reverse of the order in which the IL pushed
            // them.
            object value = context.stack.Pop();
            int index = (int)context.stack.Pop();
            Array arr = (Array)context.stack.Pop();
            
            Type elementType = arr.GetType().GetElementType();
            // char elements arrive as int32 from ldc.i4 and SetValue would reject a boxed int, so
            // the value is unboxed as int and narrowed to char.
            if (elementType == typeof(Char))
            {
                // windows SendKeys may be char
                int i = (int)value;
                char c = (char)i;
                arr.SetValue(c, index);
            }
            else if (elementType.IsSubclassOf(typeof(Enum)))
            {
				// Enum elements also arrive as int, and the defined member with that value is
				// stored. A value equal to no defined member stores nothing; with AnchorStyles, 4
				// stores Left while 5 leaves the element unchanged.
				int ivalue = (int)value;
				Array values = Enum.GetValues(elementType);
				
				for (int x = 0; x < values.Length; x++)
				{
					object v = values.GetValue(x);
					int ev = (int)v;
					if (ev == ivalue)
					{
						arr.SetValue(v, index);
						break;
					}
				}
            }
            else
            {
                arr.SetValue(value, index);
            }
        }

        private static void Stelem(MethodContext context)
        {
            // Every typed stelem form reuses the reference form because every stack value is
            // already a boxed object.
            Stelem_Ref(context);
        }

        private static void Stelem_I(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_I1(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_I2(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_I4(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_I8(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_R4(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Stelem_R8(MethodContext context)
        {
            Stelem_Ref(context);
        }

        private static void Ldelem_Ref(MethodContext context)
        {
            // The index is popped before the array; GetValue returns the stored boxed element, so
            // no conversion is needed afterwards.
            int index = (int)context.stack.Pop();
            Array arr = (Array)context.stack.Pop();
            object value = arr.GetValue(index);
            context.stack.Push(value);
        }

        private static void Ldelem_I(MethodContext context)
        {
            // Every typed ldelem form reuses the reference form for the same reason as the stelem
            // forms.
            Ldelem_Ref(context);
        }

        private static void Ldelem_I1(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_I2(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_I4(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_I8(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_U1(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_U2(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_U4(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_R4(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        private static void Ldelem_R8(MethodContext context)
        {
            Ldelem_Ref(context);
        }

        /// <summary>
        /// Interprets call and callvirt. Constructor calls are skipped, interpreted recursively or
        /// run with the result stored into a local; method calls are dropped when they subscribe an
        /// event handler, interpreted when they belong to the designed control's code, answered by
        /// ResLoader, or invoked through reflection. Once the invocation stage is reached, the
        /// finally block pushes a result for every non-void method.
        /// </summary>
        private static void Call(MethodContext context)
        {
            if (context.operand is ConstructorInfo)
            {
                ConstructorInfo ctor = (ConstructorInfo)context.operand;
                // A base UserControl constructor called on a NetUserControl is skipped and its
                // this reference popped, because that instance already exists.
                if (ctor.DeclaringType == typeof(UserControl))
                {
                    // just the constructor call
                    if ((int)(ctor.CallingConvention & CallingConventions.HasThis) > 0)
                    {
                        if (context.arguments.Length == 1)
                        {
                            if (context.arguments[0] is NetUserControl)
                            {
                                context.stack.Pop(); // so in this case we can skip constructor call
                                return;
                            }
                        }
                    }
                } // constructor of UserControl
                else if (ctor.DeclaringType.IsSubclassOf(typeof(UserControl)))
                {
                    // A constructor of a UserControl subclass is interpreted in its own context;
                    // the object popped as this selects the processor registered for it, falling
                    // back to the current processor.
                    MethodContext mc = new MethodContext(ctor);
                    ParameterInfo[] tpi = ctor.GetParameters();
                    // Parameters are popped before this, matching the IL order that pushed this
                    // first and the arguments after it.
                    object[] p = PopulateParameters(tpi, context);
                    mc.arguments = new object[1 + p.Length];
                    if ((int)(ctor.CallingConvention & CallingConventions.HasThis) > 0)
                    {
                        object thiz = context.stack.Pop();
                        if (thiz == null)
                        {
                            throw new ProcessException(Strings.rsInstancesThisIsNil);
                        }
                        mc.arguments[0] = thiz;
                        mc.processor = (ILProcessor)FormDesignerControl.host.processors[thiz];
                    }
                    else
                    {
                        mc.arguments[0] = context.processor.mControl;
                    }
                    if (mc.processor == null) mc.processor = context.processor;
                    for (int i = 0; i < p.Length; i++)
                    {
                        mc.arguments[i + 1] = p[i];
                    }
                    mc.LastDescendant = context.LastDescendant;
                    context.processor.ProcessMethod(mc);
                    return;
                }

                // Remaining constructor calls initialize a value through its address, for example
                // call Point::.ctor on a local from ldloca: NewObj builds the object, and it is
                // stored into the local the address names.
                NewObj(context);

                // NewObj pushes the new object above the address, so the object is popped first
                // and the address second.
                object ov = context.stack.Pop();
                object tv = context.stack.Pop();
                PointerToLocal ptl = tv as PointerToLocal;
                context.locals[ptl.Index] = ov;

                return;
            }// end of ctor

            MethodInfo mi = context.operand as MethodInfo;
	
			ParameterInfo[] pi = mi.GetParameters();
			// Arguments passed by address from ldloca are replaced by the local's current value,
			// so the callee receives that value and anything it writes to a ref or out parameter
			// is not copied back into the local.
			object[] p2s = PopulateParameters(pi, context);

            for (int i = 0; i < p2s.Length; i++)
            {
                if (p2s[i] is PointerToLocal)
                {
                    p2s[i] = context.locals[((PointerToLocal)p2s[i]).Index];
                }
            }

            object thiz2s = null;
            object result = null;
            Type thizType = null;
            if ((int)(mi.CallingConvention & CallingConventions.HasThis) > 0)
            {
                // this is popped after the arguments. A null this still pushes a null result for
                // non-void methods, keeping the stack balanced, before ProcessException aborts the
                // call.
                thiz2s = context.stack.Pop();
                if (thiz2s == null)
                {
                    if (mi.ReturnParameter.ParameterType != typeof(void))
                    {
                        context.stack.Push(result);
                    }
                    throw new ProcessException(Strings.rsInstancesThisIsNil);
                }
                thizType = thiz2s.GetType();

                // skip invoking events - e.g EnabledChanged
                Type dt = mi.DeclaringType;
                // Event subscriptions are dropped: when the method has the name of an event's add
                // accessor and receives one delegate, the call returns without invoking, so the
                // handler is not attached to the designer instance.
                EventInfo[] eis = dt.GetEvents(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                foreach (EventInfo ei in eis)
                {
                    MethodInfo evt = ei.GetAddMethod();
                    if (evt != null)
                    {
                        if (evt.Name == mi.Name)
                        {
                            if (evt.ReturnParameter.ParameterType == typeof(void))
                            {
                                // event handler
                                if ((p2s.Length == 1) && (p2s[0] is MulticastDelegate))
                                {
                                    // skip it
                                    return;
                                }
                            }
                        }
                    }
                }

                // Adding a child to the root control's Controls collection also registers it with
                // the designer host under its Name, or under the name of the field holding it when
                // Name is empty, and that field name is written back to the control.
                if (context.processor.host != null)
                {
                    switch (mi.Name)
                    {
                        case "Add":
                            // A child added to a TabPage's collection also gets a name from its
                            // field when it has none.
                            if (thiz2s is System.Windows.Forms.TabPage.TabPageControlCollection)
                            {
                                // add to the TabPage collection
                                if (p2s.Length == 1)
                                {
                                    string name = ((Control)p2s[0]).Name;
                                    if (name == "")
                                    {
                                        name = context.processor.FindFieldName(p2s[0]);
                                        ((Control)p2s[0]).Name = name;
                                    }
                                    // get base type
                                    for (Type t = p2s[0].GetType(); t != null; t = t.BaseType)
                                    {
                                        // Walks the child's type chain comparing full type names;
                                        // one listed type name makes the call return without
                                        // adding the child.
                                        if (t.FullName == "Janus.Windows.GridEX.GridEX")
                                        {
                                            return;
                                        }
                                        if (t.FullName == "System.Windows.Forms.Component")
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (thiz2s == context.processor.mControl.Controls)
                            {
                                if (p2s.Length == 1)
                                {
                                    // make the control visible
                                    string name = ((Control)p2s[0]).Name;
                                    if (name == "")
                                    {
                                        name = context.processor.FindFieldName(p2s[0]);
                                        ((Control)p2s[0]).Name = name;
                                    }
                                    // components.Contains(name) keeps the host from registering
                                    // the same name twice.
                                    if (context.processor.host.components.Contains(name) == false)
                                    {
                                        context.processor.host.Add(p2s[0] as Control, name);
                                    }
                                }
                            }
                            break;
                    }
                }
            }

			try
			{
				// Calls on the ResourceLoader that NewObj pushed in place of a ResourceManager are
				// answered by the loader itself.
				if (thiz2s is ResourceLoader)
				{
					result = ((ResourceLoader)(thiz2s)).ProcessMethod(mi, p2s);
				}
				else
				{
					// Exact parameter types of the called method, used to find the same overload
					// on another type with DeclaredOnly lookups.
					Type[] pts = new Type[pi.Length];
					for (int i = 0; i < pi.Length; i++)
					{
						pts[i] = pi[i].ParameterType;
					}
					MethodInfo mi2 = null;

					// if we found exact the method - then use it
                    if (mi.DeclaringType == context.processor.mControlType)
					{
                        // A method declared by the designed control's own type is interpreted
                        // rather than invoked, so its body runs against the fields table instead
                        // of the compiled code.
                        mi2 = context.processor.mControlType.GetMethod(mi.Name, 
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly,
                            null, mi.CallingConvention, pts, null);
					}

					// overrided method?
					else if (thiz2s != null && mi.DeclaringType.IsSubclassOf(thiz2s.GetType()))
					{
						// Also interpreted when the declaring type derives from the runtime type
						// of this, which happens when the IL calls a method of a derived type on
						// an object created as its base.
						mi2 = mi.DeclaringType.GetMethod(mi.Name, 
							BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
							BindingFlags.DeclaredOnly,
							null, mi.CallingConvention, pts, null);
					}
					else
					{
						// we are calling inherited method so we can call overrided method
						if (thizType != null)
						{
                            // Methods declared in the designed control's assembly are interpreted
                            // when this has the declaring type or derives from it; methods of
                            // other assemblies are invoked through reflection.
                            if (((thizType == mi.DeclaringType &&
                                thizType.Assembly == context.processor.mControlType.Assembly)) ||
                                ((thizType.IsSubclassOf(mi.DeclaringType) &&
                                mi.DeclaringType.Assembly == context.processor.mControlType.Assembly)))
                            {
                                // Interpretation is chosen only when every argument is non-null
                                // and each parameter type is an interface, equals the argument's
                                // runtime type, or derives from it; any other combination leaves
                                // mi2 null so the call is invoked through reflection.
                                bool overridden = true;
                                bool should_not_check_parameters = false;
                                // For one declaring type and setter, named literally here, a
                                // value-type parameter only needs any value-type argument instead
                                // of a matching type.
                                if (mi.Name == "set_Groups" && mi.DeclaringType.FullName == "P1.C1.Controls.CursorToolSelector")
                                {
                                    should_not_check_parameters = true;
                                }
                                for (int i = 0; i < p2s.Length; i++)
                                {
                                    if (p2s[i] == null)
                                    {
                                        overridden = false;
                                        break;
                                    }
                                    else if (should_not_check_parameters && pi[i].ParameterType.IsValueType)
                                    {
                                        if (p2s[i].GetType().IsValueType == false)
                                        {
                                            overridden = false;
                                            break;
                                        }
                                    }
                                    else if (pi[i].ParameterType.IsInterface == false &&
                                        pi[i].ParameterType != p2s[i].GetType() &&
                                        pi[i].ParameterType.IsSubclassOf(p2s[i].GetType()) == false)
                                    {
                                        overridden = false;
                                        break;
                                    }
                                }

                                if (overridden)
                                {
                                    // find overridden method defined in the control
                                    mi2 = mi.DeclaringType.GetMethod(mi.Name,
                                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                        BindingFlags.DeclaredOnly,
                                        null, mi.CallingConvention, pts, null);
                                }
                            }
                            else if (thizType == typeof(NetUserControl) && mi.DeclaringType.IsSubclassOf(typeof(UserControl)))
                            {
                                // A method declared by a UserControl subclass and called on a
                                // NetUserControl is interpreted from that subclass's declaration.
                                mi2 = mi.DeclaringType.GetMethod(mi.Name,
                                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly,
                                        null, mi.CallingConvention, pts, null);
                            }
                            // user control
                            else if (thizType == typeof(NetUserControl))
                            {
                                // BeginInit and EndInit on a NetUserControl are searched on its
                                // ReferencedType and that type's bases up to, but not including,
                                // UserControl; the first match is interpreted.
                                if (mi.Name == "BeginInit" || mi.Name == "EndInit")
                                {
                                    for(Type t=((NetUserControl)thiz2s).ReferencedType;t!=null;t=t.BaseType)
                                    {
                                        // skip base types
                                        if (t == typeof(UserControl))
                                        {
                                            break;
                                        }
                                        mi2 = t.GetMethod(mi.Name,
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly,
                                            null, mi.CallingConvention, pts, null);
                                        // An explicit interface implementation is named by the
                                        // interface's full name plus the method name, so this
                                        // second lookup finds, for example, an explicit
                                        // ISupportInitialize.BeginInit.
                                        if (mi2 == null)
                                        {
                                            // method with declaring type name called!
                                            mi2 = t.GetMethod(mi.DeclaringType.FullName + "." + mi.Name,
                                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly,
                                                null, mi.CallingConvention, pts, null);
                                        }
                                        if (mi2 != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
						}
					}

                    try
                    {
                        if (mi2 != null)
                        {
                            // The interpreted call gets this followed by the converted parameters,
                            // and its processor is the one registered for this when there is one.
                            MethodContext mcc = new MethodContext(mi2);
                            mcc.arguments = new object[1 + p2s.Length];
                            if ((int)(mi2.CallingConvention & CallingConventions.HasThis) > 0)
                            {
                                mcc.arguments[0] = thiz2s;
                                mcc.processor = (ILProcessor)FormDesignerControl.host.processors[thiz2s];
                            }
                            else
                            {
                                mcc.arguments[0] = context.processor.mControl;
                            }
                            if (mcc.processor == null) mcc.processor = context.processor;
                            for (int i = 0; i < p2s.Length; i++)
                            {
                                mcc.arguments[i + 1] = p2s[i];
                            }

                            mcc.LastDescendant = context.LastDescendant;
                            context.processor.ProcessMethod(mcc);
                            if (mi.ReturnParameter.ParameterType != typeof(void))
                            {
                                // The return value is taken from the callee's stack after its ret;
                                // when the callee left nothing, Pop throws and the call is
                                // reported as failed.
                                result = mcc.stack.Pop();
                            }
                        }
                        else if (thiz2s is PointerToLocal)
                        {
                            // An address from ldloca is invoked on the value stored in that local.
                            result = mi.Invoke(context.locals[((PointerToLocal)thiz2s).Index], p2s);
                        }
                        else if (thiz2s is PointerToField)
                        {
                            object o = ((PointerToField)thiz2s).o;
                            FieldInfo fi = ((PointerToField)thiz2s).fi;
                            // A field address is invoked on the field's current value, read
                            // through GetFieldValue so root fields come from the fields table.
                            object o2 = context.processor.GetFieldValue(o, fi);
                            result = mi.Invoke(o2, p2s);
                        }
                        else if (thiz2s is NetUserControl)
                        {
                            // A NetUserControl only accepts methods its own type has; a call meant
                            // for another type is logged as a warning and not invoked, leaving
                            // result null.
                            Type t1 = thiz2s.GetType();
                            Type t2 = mi.DeclaringType;
                            if ((t1 == t2 || t1.IsSubclassOf(t2)))
                            {
                                result = mi.Invoke(thiz2s, p2s);
                            }
                            else
                            {
                                // warning
                                FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsCannotInvoke,
                                    t1.Name, mi.Name, context.instruction_offset, context.MiName()));
                            }
                        }
                        else
                        {
                            result = mi.Invoke(thiz2s, p2s);
                        }
                    }
                    catch(TargetInvocationException ex)
                    {
                        // An ArgumentOutOfRangeException inside the called method only produces a
                        // warning and a null result; every other failure is rethrown with the
                        // method name and offset, and the instruction loop logs it.
                        if (ex.InnerException is ArgumentOutOfRangeException)
                        {
                            // parameter out of range - when setting size of controlbar
                            FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsCannotInvokeMethod,
                                mi.Name, context.MiName(),
                                context.instruction_offset, ex.InnerException.Message));
                        }
                        else
                        {
                            if (ex.InnerException != null)
                            {
                                throw new Exception(string.Format(Strings.rsCannotInvokeMethod,
                                    mi.Name, context.MiName(),
                                    context.instruction_offset, ex.InnerException.Message));
                            }
                            else
                            {
                                throw new Exception(string.Format(Strings.rsCannotInvokeMethod,
                                    mi.Name, context.MiName(),
                                    context.instruction_offset, ex.Message));
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        throw new Exception(string.Format(Strings.rsCannotInvokeMethod, 
                            mi.Name, context.MiName(), 
                            context.instruction_offset, ex.Message));
                    }
				}
			}
            finally
            {
                // Runs on success, warning and exception alike, so every non-void call reaching
                // this stage pushes exactly one value, null when nothing was produced, and later
                // pops stay aligned.
                if (mi.ReturnParameter.ParameterType != typeof(void))
                {
                    context.stack.Push(result);
                }
            }
        }

        private static void Callvirt(MethodContext context)
        {
            // Virtual dispatch needs no separate handling here, since Call invokes on the actual
            // object or picks the override itself.
            Call(context);
        }

        /// <summary>
        /// No type check is made: the object stays on the stack unchanged.
        /// </summary>
        private static void Castclass(MethodContext context)
        {
        }

        private static void Pop(MethodContext context)
        {
            context.stack.Pop();
        }

        /// <summary>
        /// Values are already boxed on the stack, so unbox and unbox.any leave the top value in
        /// place.
        /// </summary>
        private static void Unbox(MethodContext context)
        {
        }

        private static void Unbox_Any(MethodContext context)
        {
        }

        /// <summary>
        /// box leaves the value in place for the same reason: every stack entry is already an
        /// object.
        /// </summary>
        private static void Box(MethodContext context)
        {
        }

        private static void Dup(MethodContext context)
        {
            // The same reference is pushed twice, so for a boxed struct both entries share one
            // box.
            object value = context.stack.Pop();
            context.stack.Push(value);
            context.stack.Push(value);
        }

        private static void Br(MethodContext context)
        {
            // The operand is the absolute target computed by the decoder, so a branch is just an
            // assignment to ip.
            context.ip = (int)context.operand;
        }

        private static void Br_S(MethodContext context)
        {
            Br(context);
        }

        /// <summary>
        /// Follows the brfalse rule: null, false and numeric zero are false, and any reference-type
        /// object is not. Value types other than bool, int, uint, ushort and short are expected to
        /// be boxed bytes, since they are unboxed as byte.
        /// </summary>
        private static bool IsFalse(object o)
        {
            if (o == null)
            {
                return true;
            }
            System.Type t = o.GetType();
            // Strings and other objects are non-null references and therefore never false.
            if (t.IsClass)
            {
                return false;
            }
            if (t == typeof(bool))
            {
                return !(bool)o;
            }
            else if (t == typeof(int))
            {
                if ((int)o == 0) return true;
            }
            else if (t == typeof(uint))
            {
                if ((uint)o == 0) return true;
            }
            else if (t == typeof(ushort))
            {
                if ((ushort)o == 0) return true;
            }
            else if (t == typeof(short))
            {
                if ((short)o == 0) return true;
            }
            else
            {
                if ((byte)o == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// The complement of IsFalse: it returns true exactly where IsFalse returns false, with the
        /// same expectation that other value types are boxed bytes.
        /// </summary>
        private static bool IsTrue(object o)
        {
            if (o == null)
            {
                return false;
            }
            System.Type t = o.GetType();
            if (t.IsClass)
            {
                return true;
            }
            if (t == typeof(bool))
            {
                return (bool)o;
            }
            else if (t == typeof(int))
            {
                if ((int)o == 0) return false;
            }
            else if (t == typeof(uint))
            {
                if ((uint)o == 0) return false;
            }
            else if (t == typeof(ushort))
            {
                if ((ushort)o == 0) return false;
            }
            else if (t == typeof(short))
            {
                if ((short)o == 0) return false;
            }
            else
            {
                if ((byte)o == 0) return false;
            }
            return true;
        }

        private static void Brfalse(MethodContext context)
        {
            // Pops the condition; ip only changes when the value counts as false, otherwise
            // execution continues at the next instruction.
            object value = context.stack.Pop();
            if (IsFalse(value))
            {
                context.ip = (int)context.operand;
            }
        }

        private static void Brfalse_S(MethodContext context)
        {
            Brfalse(context);
        }

        private static void Brtrue(MethodContext context)
        {
            object value = context.stack.Pop();
            if (IsTrue(value))
            {
                context.ip = (int)context.operand;
            }
        }

        private static void Brtrue_S(MethodContext context)
        {
            // On failure the popped operand is put back and the branch is tried a second time. If
            // that throws as well, the exception goes to the instruction loop.
            object value = context.stack.Peek();
            try
            {
                Brtrue(context);
            }
            catch
            {
                context.stack.Push(value);
                Brtrue(context);
            }
        }

        private static void Ldlen(MethodContext context)
        {
            // Pushes the length of the first dimension as int; a value that is not an array throws
            // InvalidCastException.
            object o = context.stack.Pop();
			Array a = (Array)o;
			int length = a.GetLength(0);
            context.stack.Push(length);
        }

        /// <summary>
        /// The ldind forms and ldobj are registered so decoding continues, and they leave the stack
        /// exactly as it is.
        /// </summary>
        private static void Ldind_I(MethodContext context)
        {
        }

        private static void Ldind_I1(MethodContext context)
        {
        }

        private static void Ldind_I2(MethodContext context)
        {
        }

        private static void Ldind_I4(MethodContext context)
        {
        }

        private static void Ldind_I8(MethodContext context)
        {
        }

        private static void Ldind_R4(MethodContext context)
        {
        }

        private static void Ldind_R8(MethodContext context)
        {
        }

        private static void Ldind_U1(MethodContext context)
        {
        }

        private static void Ldind_U2(MethodContext context)
        {
        }

        private static void Ldind_U4(MethodContext context)
        {
        }

        private static void Ldobj(MethodContext context)
        {
        }

        private static void IsInst(MethodContext context)
        {
            // Pushes the object when its runtime type equals the operand type or derives from it,
            // and null otherwise; a null input gives null.
            object o2 = context.stack.Pop();
            if (o2 == null)
            {
                context.stack.Push(null);
                return;
            }
            else
            {
                Type t1 = o2.GetType();
				Type t2 = (Type)context.operand;
				if (t1 == t2 || t1.IsSubclassOf(t2))
                {
                    context.stack.Push(o2);
                    return;
                }
                else
                {
                    context.stack.Push(null);
                    return;
                }
            }
        }
		#endregion

        /// <summary>
        /// Create control from the winformobject.
        /// </summary>
        /// <param name="WinFormObject"></param>
        /// <param name="LastDescendant"></param>
        /// <param name="ResName"></param>
        /// <returns></returns>
        public Control CreateRootControl(IWinFormObject WinFormObject, bool LastDescendant, string ResName)
        {
            // Resolves the described type through the type resolution service. When that throws
            // TypeLoadException and the description has an ancestor, the ancestor's type is used
            // with reconstruction forced; CreateControl then builds the control.
            string type = WinFormObject.intfGetType();
            Type t = null;
            bool forceReconstruct = false;
            try
            {
                // throwOnError is true, so an unknown type name raises TypeLoadException instead
                // of returning null.
                t = typeservice.GetType(type, true);
            }
            catch(TypeLoadException tle)
            {
                FormDesignerControl.AddMsg(MessageType.mtError, tle.Message);
                if (WinFormObject is IWinForm)
                {
                    // Without an ancestor t stays null, and CreateControl resolves the name again,
                    // fails and throws for it.
                    IWinForm iw = ((IWinForm)WinFormObject).intfGetAncestor();
                    if (iw != null)
                    {
                        string atype = iw.intfGetType();
                        t = typeservice.GetType(atype, true);
                        forceReconstruct = true;
                    }
                }
            }
            return CreateControl(WinFormObject, LastDescendant, ResName, t, forceReconstruct);
        }

        /// <summary>
        /// Builds a control from its description, handling ancestors first: the recursion reaches
        /// the most distant ancestor, which creates the instance, and each level on the way back
        /// processes the same instance with its own type. Only the level that created the instance
        /// registers it with the host and in processors.
        /// </summary>
        public Control CreateControl(IWinFormObject WinFormObject, bool LastDescendant, string ResName,
            Type ReferencedType, bool ForceReconstruct)
        {
            Control result = null;
            IWinForm ancestor = null;
            // Form and UserControl requests are not walked up the ancestor chain.
            if (WinFormObject is IWinForm && ReferencedType != typeof(Form) && ReferencedType != typeof(UserControl))
            {
                ancestor = ((IWinForm)WinFormObject).intfGetAncestor();
                if (ancestor != null)
                {
                    // Ancestors are processed with LastDescendant false, so fields they set are
                    // marked inherited.
                    result = CreateControl(ancestor, false, ancestor.intfGetWinFormResource().intfGetName(), ReferencedType, ForceReconstruct);
                }
            }

            string type = WinFormObject.intfGetType();
            string name = WinFormObject.intfGetName();
            
            Type t = null;
            // Forced reconstruction uses ReferencedType at every level instead of resolving the
            // level's own type name.
            if (ForceReconstruct)
            {
                t = ReferencedType;
            }
            else
            {
                try
                {
                    t = typeservice.GetType(type, true);
                }
                catch(Exception ex)
                {
                    FormDesignerControl.AddMsg(MessageType.mtWarning, ex.Message);
                }
            }

            if (result == null)
            {
                if (t == null)
                {
                    // we cannot create the object - standard processing
                    // Hosting.Strings is not allowed
                    throw new Exception(string.Format("Cannot create object of type {0}", type));
                }

                // When the resolved type is UserControl but a more derived type was requested, a
                // NetUserControl is created and given the requested type through ReferencedType.
                if (t == typeof(UserControl) && ReferencedType != typeof(UserControl))
                {
                    result = new NetUserControl();
                    ((NetUserControl)result).ReferencedType = ReferencedType;
                }
                else
                {
                    // Any other type is created through its public parameterless constructor; as
                    // Control gives null when the created object is not a control.
                    result = Activator.CreateInstance(t) as Control;
                }
                if (result != null)
                {
                    // Registers this processor for the new control, so Call and NewObj find it by
                    // instance when the IL later uses that control as this.
                    FormDesignerControl.host.processors[result] = this;
                }

                // When the created type differs from the requested one, the requested type's name
                // and its extra properties are recorded for the instance.
                if (result.GetType() != ReferencedType)
                {
                    // if we create containers - create the real instance
                    ReferencedTypeNames.Add(result, ReferencedType.FullName);
                    CreatePropertyStorage(result, ReferencedType, this);
                }

                if (host != null)
                {
                    host.Add(result, name);
                }
            }
            if (result != null)
            {
                // skip stays true unless the IL is interpreted successfully; in every other branch
                // the children are built from the description below. When the instance already has
                // this level's exact type, its own constructor has run, so PopulateFields copies
                // its fields instead of interpreting the IL.
                bool skip = true;
                IWinFormResource res = WinFormObject.intfGetWinFormResource();
                // serialize or recontruct control
                if (ForceReconstruct == true)
                {
                    FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsFormReconstructed, res.intfGetName()));
                }
                else if (res.intfGetIsStandalone() == true)
                {
                    FormDesignerControl.AddMsg(MessageType.mtWarning, Strings.rsFormReconstructed2);
                }
                else if (result != null && result.GetType() == t)
                {
                    // user control
                    PopulateFields(result, t);
                }
                else if (t != null && Process(result, t, res, LastDescendant))
                {
                    // populate component list
                    if (host != null)
                    {
                        // After successful interpretation the components held in fields join the
                        // host, and resource properties the IL never applied are applied
                        // afterwards.
                        PopulateComponentList(host);
                    }
                    CheckAndLoadSkippedProperties();
                    skip = false;
                }
                else if (WinFormObject.intfGetChildObjectCount() > 0)
                {
                    // Interpretation failed or found no method; a warning is logged only when the
                    // description has children to rebuild.
                    FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsFormReconstructed, res.intfGetName()));
                }
                if (skip == true && WinFormObject.intfGetChildObjectCount() > 0)
                {
                    // A Form's layout is suspended while its children are added and resumed with
                    // one layout pass at the end, even when creation throws.
                    if (result is Form)
                    {
                        ((Form)result).SuspendLayout();
                        try
                        {
                            CreateControls(result, WinFormObject, LastDescendant);
                        }
                        finally
                        {
                            ((Form)result).ResumeLayout(false);
                            ((Form)result).PerformLayout();
                        }
                    }
                    else
                    {
                        CreateControls(result, WinFormObject, LastDescendant);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the resource properties not applied during interpretation, grouped by the text
        /// before the first dot, then applies resources for every field component whose resolved
        /// name is in that set and, when "$this" is pending, for the root. Layout of the root and
        /// of every field control with children is suspended for the duration.
        /// </summary>
        private void CheckAndLoadSkippedProperties()
        {
            if (mControlResources == null)
            {
                return;
            }
            int nProperties = mControlResources.intfGetPropertyCount();
            List<string> areas = new List<string>();
            for (int i = 0; i < nProperties; i++)
            {
                IWinFormProperty wfp = mControlResources.intfGetProperty(i);
                // IndexOf compares with the default equality of the property objects, so a
                // property counts as applied only when an equal object was recorded in
                // ProcessedProps.
                if (ProcessedProps.IndexOf(wfp) < 0)
                {
                    string name = wfp.intfGetPropertyName();
                    // <Name>.<propery>
                    if (name.StartsWith(">>") == false)
                    {
                        // Names beginning with ">>" were excluded above. Example: "button1.Text"
                        // and "button1.Size" both add "button1" once, and a name without a dot is
                        // used whole.
                        int pi = name.IndexOf('.');
                        if (pi >= 0)
                        {
                            name = name.Substring(0, pi);
                        }
                        if (areas.IndexOf(name) < 0)
                        {
                            areas.Add(name);
                        }
                    }
                }
            }
            if (areas.Count > 0)
            {
                // The root is suspended first and resumed last, so child layouts complete inside
                // it before the root lays out.
                mControl.SuspendLayout();
                object value;
                Control cn;
                foreach (string name in fields.Keys)
                {
                    FieldData fd = (FieldData)fields[name];
                    value = fd.Value;
                    if (value != null && value is Control)
                    {
                        cn = (Control)value;
                        if (cn.Controls.Count > 0)
                        {
                            cn.SuspendLayout();
                        }
                    }
                }

                string propName;
                foreach (string name in fields.Keys)
                {
                    FieldData fd = (FieldData)fields[name];
                    value = fd.Value;
                    if (value is Component)
                    {
                        propName = ResolvePropName(value, name);
                        // Only components whose resolved name matches a pending group get
                        // resources reapplied; the others are left as the interpretation built
                        // them.
                        if (propName != null && propName != "" && areas.IndexOf(propName)>=0)
                        {
                            ResLoader.ApplyResources(value, propName, mControlResources);
                        }
                    }
                }

                // The root's own properties are grouped under "$this" and applied separately
                // because the root is not in the fields loop.
                if (areas.IndexOf("$this") >= 0)
                {
                    ResLoader.ApplyResources(mControl, "$this", mControlResources);
                }

                foreach (string name in fields.Keys)
                {
                    FieldData fd = (FieldData)fields[name];
                    value = fd.Value;
                    if (value != null && value is Control)
                    {
                        cn = (Control)value;
                        if (cn.Controls.Count > 0)
                        {
                            cn.ResumeLayout(false);
							cn.PerformLayout();
                        }
                    }
                }
                // ResumeLayout(false) defers the root's layout pass to the next layout event.
                mControl.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Applies the description's resources to AComp, then for each described child reuses a
        /// component the host already has under that name or creates one from its type name,
        /// records it as a field, registers it with the host, adds controls to AComp's Controls and
        /// recurses into the child's own children. A failure on one child is logged and the loop
        /// moves on to the next.
        /// </summary>
        private void CreateControls(Component AComp, IWinFormObject WinFormObject, bool LastDescendant)
        {
            string name = WinFormObject.intfGetName();
            IWinFormResource res = WinFormObject.intfGetWinFormResource();
            // Resources are applied to the parent before its children are created or visited.
            ResLoader.ApplyResources(AComp, name, res);

            int count = WinFormObject.intfGetChildObjectCount();
            
            for (int i = 0; i < count; i++)
            {
                IWinFormObject ch = WinFormObject.intfGetChildObject(i);
                string childName = ch.intfGetName();
                try
                {
                    Component comp = null;
                    // find the component with that name
                    comp = (Component)host.Components[childName];
                    // Components created by the interpreted IL are already in the host under their
                    // names, so only components absent from it fall through to creation here.
                    if (comp == null)
                    {
                        // User placed components

                        // object instantiation
                        string childType = ch.intfGetType();
                        // System.Type.GetType is used here rather than the type resolution
                        // service, so a name without an assembly qualifier resolves only from the
                        // calling assembly or mscorlib.
                        Type type = System.Type.GetType(childType, false);
  
                        if (type == null)
                        {
                            FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsCannotGetTypeObject, childType));
                        }
                        else
                        {
                            Type[] paramTypes = new Type[0];
                            // A public parameterless constructor is used first; otherwise the code
                            // tries the SplitContainer panels and then a constructor taking the
                            // parent's exact type.
                            ConstructorInfo cons = type.GetConstructor(paramTypes);

                            try
                            {
                                if (cons != null)
                                {
                                    comp = Activator.CreateInstance(type) as Component;
                                }
                                else if (AComp != null)
                                {
                                    // SplitContainer.Panel1 and SplitContainer.Panel2 have no default
                                    // constructors and are read-only, so take them from the container
                                    if (AComp is SplitContainer && type == typeof(SplitterPanel))
                                    {
                                        // Children named like "splitContainer1.Panel1" map to the
                                        // container's existing panels by the text after the first
                                        // dot.
                                        int iPeriod = childName.IndexOf('.');
                                        if (iPeriod >= 0)
                                        {
                                            string subNameChild = childName.Substring(iPeriod + 1);
                                            if (subNameChild == "Panel1")
                                                comp = ((SplitContainer)AComp).Panel1;
                                            else if (subNameChild == "Panel2")
                                                comp = ((SplitContainer)AComp).Panel2;
                                        }
                                    }
                                    // check whether comp was retrieved above
                                    if (comp == null)
                                    {
                                        //Try to construct an instance of type using AComp as constructor
                                        paramTypes = new Type[1];
                                        paramTypes[0] = AComp.GetType();
                                        cons = type.GetConstructor(paramTypes);
                                        if (cons != null)
                                        {
                                            Object[] parameters = new Object[1];
                                            parameters[0] = AComp;
                                            comp = Activator.CreateInstance(type, parameters) as Component;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // A missing type, a missing constructor or a constructor failure all end
                        // here: a warning is logged and the child and its descendants are skipped.
                        if (comp == null)
                        {
                            // warning message - no constructor found
                            FormDesignerControl.AddMsg(MessageType.mtWarning, string.Format(Strings.rsCannotExecuteConstructor,
                                childName));
                            continue;
                        }

                        // The new child becomes a field under its description name, inherited
                        // unless this is the last descendant.
                        SetFieldValue(childName, comp, !LastDescendant, false);

                        if (host != null)
                        {
                            host.Add(comp, childName);
                        }
                        if (comp is Control)
                        {
                            // Top-level drop-downs are not placed into a Controls collection;
                            // other controls are added unless the parent's collection is
                            // read-only, and any failure there is ignored.
                            if ((comp is ToolStripDropDown && ((ToolStripDropDown)comp).TopLevel) == false)
                            {
                                try
                                {
                                    if (((Control)AComp).Controls.IsReadOnly == false)
                                    {
                                        ((Control)AComp).Controls.Add((Control)comp);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // create children of the child
                    CreateControls(comp, ch, LastDescendant);
                }
                catch (Exception ex)
                {
                    FormDesignerControl.AddMsg(MessageType.mtError, string.Format(Strings.rsComponentException, childName, ex.Message));
                }
            }
        }
        #region il_procs_comparison

        private static void Ceq(MethodContext context)
        {
		    // Values are equal when they are the same reference or Equals says so; Equals on boxed
		    // values is type-sensitive, so an int 1 and a long 1 compare unequal. The result is
		    // int 1 or 0, as ceq produces.
		    object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            if (o2 == o1)
            {
                context.stack.Push(1);
                return;
            }
            else if (o2 != null && o1 != null)
            {
                if (o2.Equals(o1))
                {
                    context.stack.Push(1);
                    return;
                }
            }
            context.stack.Push(0);
		}

		private static void Cgt(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            long i1;
            long i2;
            // Both operands are widened to long, so int, short, byte and long mix freely; a double
            // is rounded by Convert.ToInt64, so comparing 2.4 with 2 gives 2 > 2, which pushes 0.
            i1 = System.Convert.ToInt64(o1);
            i2 = System.Convert.ToInt64(o2);
            if (i1 > i2)
            {
                context.stack.Push(1);
            }
            else
            {
                context.stack.Push(0);
            }
		}

		private static void Cgt_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            ulong i1;
            ulong i2;
            // Both operands are converted with Convert.ToUInt64, which throws OverflowException
            // for negative values; the instruction loop logs that failure.
            i1 = System.Convert.ToUInt64(o1);
            i2 = System.Convert.ToUInt64(o2);
            if (i1 > i2)
            {
                context.stack.Push(1);
            }
            else
            {
                context.stack.Push(0);
            }
		}

		private static void Clt(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            long i1;
            long i2;
            // Same widening as Cgt with the test reversed; example: 3 and 7 push 1.
            i1 = System.Convert.ToInt64(o1);
            i2 = System.Convert.ToInt64(o2);
            if (i1 < i2)
            {
                context.stack.Push(1);
            }
            else
            {
                context.stack.Push(0);
            }
		}

		private static void Clt_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            ulong i1;
            ulong i2;
            i1 = System.Convert.ToUInt64(o1);
            i2 = System.Convert.ToUInt64(o2);
            if (i1 < i2)
            {
                context.stack.Push(1);
            }
            else
            {
                context.stack.Push(0);
            }
		}

		private static void Or(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // Both operands must be boxed int; example: 1 | 4 pushes 5, while a boxed long or enum
            // throws InvalidCastException.
            object value = ((int)o2 | (int)o1);
			context.stack.Push(value);
		}

		private static void And(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // Same boxed-int requirement as Or; example: 6 & 3 pushes 2.
            object value = ((int)o2 & (int)o1);
			context.stack.Push(value);
		}

		private static void Beq(MethodContext context)
		{
			// Same equality test as Ceq, branching to the target instead of pushing a result.
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			bool eq;
            if (o2 == o1)
            {
                eq = true;
            }
            else if (o2 != null && o1 != null)
            {
                if (o2.Equals(o1))
                {
                    eq = true;
                }
                else
                {
                    eq = false;
                }
            }
            else
            {
                eq = false;
            }
			if (eq)
			{
				context.ip = (int)context.operand;
			}
		}
		
		private static void Ble(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// The comparison type is picked from either operand in the order double, float, long,
			// int; null counts as 0, and the other operand must be boxed with the same type, so an
			// int beside a double throws InvalidCastException.
			if ((o2 != null && o2.GetType() == typeof(System.Double)) || (o1 != null && o1.GetType() == typeof(System.Double)))
			{
				double d1 = 0;
				if (o1 != null) d1 = (double)o1;
				double d2 = 0;
				if (o2 != null) d2 = (double)o2;
				if (d1 <= d2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Single)) || (o1 != null && o1.GetType() == typeof(System.Single)))
			{
				float f1 = 0;
				if (o1 != null) f1 = (float)o1;
				float f2 = 0;
				if (o2 != null) f2 = (float)o2;
				if (f1 <= f2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Int64)) || (o1 != null && o1.GetType() == typeof(System.Int64)))
			{
				// Long operands are compared as doubles here, which is exact for magnitudes up to
				// 2^53.
				double L1 = 0;

				if (o1 != null) L1 = (Int64)o1;
				double L2 = 0;
				if (o2 != null) L2 = (Int64)o2;
				if (L1 <= L2)
				{
					context.ip = (int)context.operand;
				}
			}
			else
			{
				int i1 = 0;
				if (o1 != null) i1 = (int)o1;
				int i2 = 0;
				if (o2 != null) i2 = (int)o2;
				if (i1 <= i2)
				{
					context.ip = (int)context.operand;
				}
			}
		}

		private static void Ble_S(MethodContext context)
		{
			Ble(context);
		}

		private static void Ble_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // Both operands must be boxed uint or null, which counts as 0; a boxed int throws
            // InvalidCastException.
            uint i1 = 0;
            if (o1 != null) i1 = (uint)o1;
            uint i2 = 0;
            if (o2 != null) i2 = (uint)o2;
            if (i1 <= i2)
            {
                context.ip = (int)context.operand;
            }
		}

		private static void Ble_Un_S(MethodContext context)
		{
			Ble_Un(context);
		}

		private static void Blt(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Same type selection as Ble with a strict comparison; example: 2 and 2 do not branch.
			if ((o2 != null && o2.GetType() == typeof(System.Double)) || (o1 != null && o1.GetType() == typeof(System.Double)))
			{
				double d1 = 0;
				if (o1 != null) d1 = (double)o1;
				double d2 = 0;
				if (o2 != null) d2 = (double)o2;
				if (d1 < d2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Single)) || 
                (o1 != null && o1.GetType() == typeof(System.Single)))
			{
				float f1 = 0;
				if (o1 != null) f1 = (float)o1;
				float f2 = 0;
				if (o2 != null) f2 = (float)o2;
				if (f1 < f2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Int64)) || 
                (o1 != null && o1.GetType() == typeof(System.Int64)))
			{
				long L1 = 0;
				if (o1 != null) L1 = (long)o1;
				long L2 = 0;
				if (o2 != null) L2 = (long)o2;
				if (L1 < L2)
				{
					context.ip = (int)context.operand;
				}
			}
			else
			{
				int i1 = 0;
				if (o1 != null) i1 = (int)o1;
				int i2 = 0;
				if (o2 != null) i2 = (int)o2;
				if (i1 < i2)
				{
					context.ip = (int)context.operand;
				}
			}
		}

		private static void Blt_S(MethodContext context)
		{
			Blt(context);
		}

		private static void Blt_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // No null handling here: both operands must be boxed uint.
            bool b = ((uint)o1<(uint)o2);
            if (b)
            {
                context.ip = (int)context.operand;
            }
		}

		private static void Blt_Un_S(MethodContext context)
		{
			Blt_Un(context);
		}

		private static void Bgt(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Same type selection as Ble with the test reversed; example: 5.0 and 3.0 branch.
			if ((o2 != null && o2.GetType() == typeof(System.Double)) || (o1 != null && o1.GetType() == typeof(System.Double)))
			{
				double d1 = 0;
				if (o1 != null) d1 = (double)o1;
				double d2 = 0;
				if (o2 != null) d2 = (double)o2;
				if (d1 > d2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Single)) || (o1 != null && o1.GetType() == typeof(System.Single)))
			{
				float f1 = 0;
				if (o1 != null) f1 = (float)o1;
				float f2 = 0;
				if (o2 != null) f2 = (float)o2;
				if (f1 > f2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Int64)) || (o1 != null && o1.GetType() == typeof(System.Int64)))
			{
				long L1 = 0;
				if (o1 != null) L1 = (long)o1;
				long L2 = 0;
				if (o2 != null) L2 = (long)o2;
				if (L1 > L2)
				{
					context.ip = (int)context.operand;
				}
			}
			else
			{
				int i1 = 0;
				if (o1 != null) i1 = (int)o1;
				int i2 = 0;
				if (o2 != null) i2 = (int)o2;
				if (i1 > i2)
				{
					context.ip = (int)context.operand;
				}
			}
		}

		private static void Bgt_S(MethodContext context)
		{
			Bgt(context);
		}

		private static void Bgt_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // Same boxed-uint-or-null rule as Ble_Un.
            uint i1 = 0;
            if (o1 != null) i1 = (uint)o1;
            uint i2 = 0;
            if (o2 != null) i2 = (uint)o2;
            if (i1 > i2)
            {
                context.ip = (int)context.operand;
            }
		}

		private static void Bgt_Un_S(MethodContext context)
		{
			Bgt_Un(context);
		}

		private static void Bge(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Same type selection as Ble; example: 4 and 4 branch.
			if ((o2 != null && o2.GetType() == typeof(System.Double)) || (o1 != null && o1.GetType() == typeof(System.Double)))
			{
				double d1 = 0;
				if (o1 != null) d1 = (double)o1;
				double d2 = 0;
				if (o2 != null) d2 = (double)o2;
				if (d1 >= d2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Single)) || (o1 != null && o1.GetType() == typeof(System.Single)))
			{
				float f1 = 0;
				if (o1 != null) f1 = (float)o1;
				float f2 = 0;
				if (o2 != null) f2 = (float)o2;
				if (f1 >= f2)
				{
					context.ip = (int)context.operand;
				}
			}
			else if ((o2 != null && o2.GetType() == typeof(System.Int64)) || (o1 != null && o1.GetType() == typeof(System.Int64)))
			{
				long L1 = 0;
				if (o1 != null) L1 = (long)o1;
				long L2 = 0;
				if (o2 != null) L2 = (long)o2;
				if (L1 >= L2)
				{
					context.ip = (int)context.operand;
				}
			}
			else
			{
				int i1 = 0;
				if (o1 != null) i1 = (int)o1;
				int i2 = 0;
				if (o2 != null) i2 = (int)o2;
				if (i1 >= i2)
				{
					context.ip = (int)context.operand;
				}
			}
		}

		private static void Bge_S(MethodContext context)
		{
			Bge(context);
		}

		private static void Bge_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            uint i1 = 0;
            if (o1 != null) i1 = (uint)o1;
            uint i2 = 0;
            if (o2 != null) i2 = (uint)o2;
            if (i1 >= i2)
            {
                context.ip = (int)context.operand;
            }
		}

		private static void Bge_Un_S(MethodContext context)
		{
			Bge_Un(context);
		}

		private static void Beq_S(MethodContext context)
		{
			Beq(context);
		}

		private static void Bne_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            bool b;
            // Branches only when the values differ both by reference and by Equals; two nulls
            // count as equal, so they do not branch.
            if (o2 == o1)
            {
                b = true;
            }
            else if (o2 != null && o1 != null && o2.Equals(o1))
            {
                b = true;
            }
            else
            {
                b = false;
            }
            if (!b)
            {
                context.ip = (int)context.operand;
            }
		}

		private static void Bne_Un_S(MethodContext context)
		{
			Bne_Un(context);
		}

		#endregion

		#region il_procs_math
		
		private static void Add(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
            // Operands are typed by the widest kind present, checked in the order double, float,
            // ulong, long, int. Unboxing casts require matching boxed types, except in the ulong
            // and int paths, which convert.
            if ((o2 != null && o2.GetType() == typeof(double)) || (o1 != null && o1.GetType() == typeof(double)))
			{
				double d1 = 0;
				if (o1 != null)
				{
					d1 = (double)o1;
				}
				double d2 = 0;
				if (o2 != null)
				{
					d2 = (double)o2;
				}
				context.stack.Push(d1 + d2);
			}
			else if ((o2 != null && o2.GetType() == typeof(float)) ||
                (o1 != null && o1.GetType() == typeof(float)))
			{
				float f1 = 0;
				if (o1 != null)
				{
					f1 = (float)o1;
				}
				float f2 = 0;
				if (o2 != null)
				{
					f2 = (float)o2;
				}
				context.stack.Push(f1 + f2);
			}
            else if ((o2 != null && o2.GetType() == typeof(ulong)) ||
                (o1 != null && o1.GetType() == typeof(ulong)))
            {
                // The operand that is not a ulong goes through Convert.ToUInt32, so it must lie in
                // 0 to 4294967295; a negative int throws OverflowException.
                ulong l1 = 0;
                if (o1 != null)
                {
                    if (o1.GetType() == typeof(ulong))
                    {
                        l1 = (ulong)o1;
                    }
                    else
                    {
                        l1 = System.Convert.ToUInt32(o1);
                    }
                }
                ulong l2 = 0;
                if (o2 != null)
                {
                    if (o2.GetType() == typeof(ulong))
                    {
                        l2 = (ulong)o2;
                    }
                    else
                    {
                        l2 = System.Convert.ToUInt32(o2);
                    }
                }
                context.stack.Push(l1 + l2);
            }
			else if ((o2 != null && o2.GetType() == typeof(long)) ||
                (o1 != null && o1.GetType() == typeof(long)))
			{
				long L1 = 0;
				if (o1 != null)
				{
					L1 = (long)o1;
				}
				long L2 = 0;
				if (o2 != null)
				{
					L2 = (long)o2;
				}
				context.stack.Push(L1 + L2);
			}
			else
			{
                // In the int path both operands are converted with Convert.ToInt32; a failed
                // conversion is caught and pushes nothing.
                try
                {
                    int i1 = 0;
                    if (o1 != null)
                    {
                        i1 = System.Convert.ToInt32(o1);
                    }
                    int i2 = 0;
                    if (o2 != null)
                    {
                        i2 = System.Convert.ToInt32(o2);
                    }
                    context.stack.Push(i1 + i2);
                }
                catch
                {
                }
			}
		}

		private static void Sub(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Unlike Add, the double and float paths also accept int and ulong operands; an
			// operand of any other type counts as 0. Example: 5.5 minus an int 2 pushes 3.5.
			if ((o2 != null && o2.GetType() == typeof(double)) || (o1 != null && o1.GetType() == typeof(double)))
			{
				double d1 = 0;
				if (o1 != null)
				{
                    if (o1.GetType() == typeof(double))
                    {
                        d1 = (double)o1;
                    }
                    else if (o1.GetType() == typeof(int))
                    {
                        d1 = (int)o1;
                    }
                    else if (o1.GetType() == typeof(ulong))
                    {
                        d1 = (ulong)o1;
                    }

				}
				double d2 = 0;
				if (o2 != null)
				{
                    if (o2.GetType() == typeof(double))
                    {
                        d2 = (double)o2;
                    }
                    else if (o2.GetType() == typeof(int))
                    {
                        d2 = (int)o2;
                    }
                    else if (o2.GetType() == typeof(ulong))
                    {
                        d2 = (ulong)o2;
                    }
				}
				context.stack.Push(d1 - d2);
			}
			else if ((o2 != null && o2.GetType() == typeof(float)) ||
                (o1 != null && o1.GetType() == typeof(float)))
			{
				float f1 = 0;
				if (o1 != null)
				{
                    if (o1.GetType() == typeof(float))
                    {
                        f1 = (float)o1;
                    }
                    else if (o1.GetType() == typeof(int))
                    {
                        f1 = (int)o1;
                    }
                    else if (o1.GetType() == typeof(ulong))
                    {
                        f1 = (float)(ulong)o1;
                    }

				}
				float f2 = 0;
				if (o2 != null)
				{
                    if (o2.GetType() == typeof(float))
                    {
                        f2 = (float)o2;
                    }
                    else if (o2.GetType() == typeof(int))
                    {
                        f2 = (int)o2;
                    }
                    else if (o2.GetType() == typeof(ulong))
                    {
                        f2 = (float)(ulong)o2;
                    }
				}
				context.stack.Push(f1 - f2);
			}
            else if ((o2 != null && o2.GetType() == typeof(ulong)) ||
                (o1 != null && o1.GetType() == typeof(ulong)))
            {
                ulong l1 = 0;
                if (o1 != null)
                {
                    if (o1.GetType() == typeof(ulong))
                    {
                        l1 = (ulong)o1;
                    }
                    else
                    {
                        l1 = System.Convert.ToUInt32(o1);
                    }
                }
                ulong l2 = 0;
                if (o2 != null)
                {
                    if (o2.GetType() == typeof(ulong))
                    {
                        l2 = (ulong)o2;
                    }
                    else
                    {
                        l2 = System.Convert.ToUInt32(o2);
                    }
                }
                // ulong subtraction wraps in the default unchecked context: 1 - 2 gives
                // 18446744073709551615.
                context.stack.Push(l1 - l2);
            }
			else if ((o2 != null && o2.GetType() == typeof(long)) ||
                (o1 != null && o1.GetType() == typeof(long)))
			{
				long L1 = 0;
				if (o1 != null)
				{
					L1 = (long)o1;
				}
				long L2 = 0;
				if (o2 != null)
				{
					L2 = (long)o2;
				}
				context.stack.Push(L1 - L2);
			}
			else
			{
				// The int path unboxes exactly, so a boxed short or byte throws
				// InvalidCastException.
				int i1 = 0;
				if (o1 != null)
				{
					i1 = (int)o1;
				}
				int i2 = 0;
				if (o2 != null)
				{
					i2 = (int)o2;
				}
				context.stack.Push(i1 - i2);
			}
		}

		private static void Mul(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Same type ladder as Add, except that the int path unboxes directly instead of
			// converting.
			if ((o2 != null && o2.GetType() == typeof(double)) || (o1 != null && o1.GetType() == typeof(double)))
			{
				double d1 = 0;
				if (o1 != null)
				{
					d1 = (double)o1;
				}
				double d2 = 0;
				if (o2 != null)
				{
					d2 = (double)o2;
				}
				context.stack.Push(d1 * d2);
			}
			else if ((o2 != null && o2.GetType() == typeof(float)) || (o1 != null && o1.GetType() == typeof(float)))
			{
				float f1 = 0;
				if (o1 != null)
				{
					f1 = (float)o1;
				}
				float f2 = 0;
				if (o2 != null)
				{
					f2 = (float)o2;
				}
				context.stack.Push(f1 * f2);
			}
            else if ((o2 != null && o2.GetType() == typeof(ulong)) ||
                (o1 != null && o1.GetType() == typeof(ulong)))
            {
                ulong l1 = 0;
                if (o1 != null)
                {
                    if (o1.GetType() == typeof(ulong))
                    {
                        l1 = (ulong)o1;
                    }
                    else
                    {
                        l1 = System.Convert.ToUInt32(o1);
                    }
                }
                ulong l2 = 0;
                if (o2 != null)
                {
                    if (o2.GetType() == typeof(ulong))
                    {
                        l2 = (ulong)o2;
                    }
                    else
                    {
                        l2 = System.Convert.ToUInt32(o2);
                    }
                }
                context.stack.Push(l1 * l2);
            }
			else if ((o2 != null && o2.GetType() == typeof(long)) || (o1 != null && o1.GetType() == typeof(long)))
			{
				long L1 = 0;
				if (o1 != null)
				{
					L1 = (long)o1;
				}
				long L2 = 0;
				if (o2 != null)
				{
					L2 = (long)o2;
				}
				context.stack.Push(L1 * L2);
			}
			else
			{
				int i1 = 0;
				if (o1 != null)
				{
					i1 = (int)o1;
				}
				int i2 = 0;
				if (o2 != null)
				{
					i2 = (int)o2;
				}
				// int multiplication wraps in the default unchecked context: 65536 * 65536 gives
				// 0.
				context.stack.Push(i1 * i2);
			}
		}

		private static void Div(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// Here the long check comes before the ulong one. Integer division truncates toward
			// zero, so 7 / 2 gives 3 and -7 / 2 gives -3; an integer divisor of zero, including a
			// null one, throws DivideByZeroException, while floating division by zero gives
			// infinity.
			if ((o2 != null && o2.GetType() == typeof(double)) || (o1 != null && o1.GetType() == typeof(double)))
			{
				double d1 = 0;
				if (o1 != null)
				{
					d1 = (double)o1;
				}
				double d2 = 0;
				if (o2 != null)
				{
					d2 = (double)o2;
				}
				context.stack.Push(d1 / d2);
			}
			else if ((o2 != null && o2.GetType() == typeof(float)) || (o1 != null && o1.GetType() == typeof(float)))
			{
				float f1 = 0;
				if (o1 != null)
				{
					f1 = (float)o1;
				}
				float f2 = 0;
				if (o2 != null)
				{
					f2 = (float)o2;
				}
				context.stack.Push(f1 / f2);
			}
			else if ((o2 != null && o2.GetType() == typeof(long)) || (o1 != null && o1.GetType() == typeof(long)))
			{
				long L1 = 0;
				if (o1 != null)
				{
					L1 = (long)o1;
				}
				long L2 = 0;
				if (o2 != null)
				{
					L2 = (long)o2;
				}
				context.stack.Push(L1 / L2);
			}
            else if ((o2 != null && o2.GetType() == typeof(ulong)) ||
                (o1 != null && o1.GetType() == typeof(ulong)))
            {
                ulong l1 = 0;
                if (o1 != null)
                {
                    if (o1.GetType() == typeof(ulong))
                    {
                        l1 = (ulong)o1;
                    }
                    else
                    {
                        l1 = System.Convert.ToUInt32(o1);
                    }
                }
                ulong l2 = 0;
                if (o2 != null)
                {
                    if (o2.GetType() == typeof(ulong))
                    {
                        l2 = (ulong)o2;
                    }
                    else
                    {
                        l2 = System.Convert.ToUInt32(o2);
                    }
                }
                context.stack.Push(l1 / l2);
            }
			else
			{
				int i1 = 0;
				if (o1 != null)
				{
					i1 = (int)o1;
				}
				int i2 = 0;
				if (o2 != null)
				{
					i2 = (int)o2;
				}
				context.stack.Push(i1 / i2);
			}
		}

		private static void Div_Un(MethodContext context)
		{
			object o2 = context.stack.Pop();
			object o1 = context.stack.Pop();
			// A boxed long on either side selects the long path; example: 10L and 4L push 2.
			if ((o2 != null && o2.GetType() == typeof(long)) || (o1 != null && o1.GetType() == typeof(long)))
			{
				long L1 = 0;
				if (o1 != null)
				{
					L1 = (long)o1;
				}
				long L2 = 0;
				if (o2 != null)
				{
					L2 = (long)o2;
				}
				context.stack.Push(L1 / L2);
			}
			else
			{
				// Otherwise both operands must be boxed uint or null, which counts as 0; example:
				// 10u and 4u push 2u.
				uint i1 = 0;
				if (o1 != null)
				{
					i1 = (uint)o1;
				}
				uint i2 = 0;
				if (o2 != null)
				{
					i2 = (uint)o2;
				}
				context.stack.Push(i1 / i2);
			}
		}

		#endregion

		#region il_procs_exceptions
		
		
		private static void Leave(MethodContext context)
		{
			// leave empties no stack and runs no handler here; it only jumps to its target.
			Br(context);
		}
		
		private static void Leave_S(MethodContext context)
		{
			Br_S(context);
		}

		private static void SwitchInstruction(MethodContext context)
		{
			// The index must be a boxed int and the targets were computed by the decoder; an index
			// at or beyond the case count leaves ip alone, so execution falls through to the next
			// instruction.
			int index = (int)context.stack.Pop();
			if (index < context.cases.Length)
			{
				context.ip = context.cases[index];
			}
		}
        
        private static void Throw(MethodContext context)
        {
            // The thrown object's ToString becomes the message of ThrowException, which
            // ProcessMethod turns into a warning that ends the current method.
            object o = context.stack.Pop();
            throw new ThrowException(o.ToString());
        }
		
		#endregion

		#region il_procs_conversion
		
		private static void Conv_I1(MethodContext context)
		{
			object o = context.stack.Pop();
			// Convert methods round and range-check, so 300 throws OverflowException and 2.5
			// becomes 2 by rounding half to even.
			sbyte s = System.Convert.ToSByte(o);
			context.stack.Push(s);
		}

		private static void Conv_I2(MethodContext context)
		{
			object o = context.stack.Pop();
			short s = System.Convert.ToInt16(o);
			context.stack.Push(s);
		}

		private static void Conv_I4(MethodContext context)
		{
			object o = context.stack.Pop();
			// Example: a boxed long 42 becomes int 42, and a boxed double 3.7 rounds to 4.
			int i = System.Convert.ToInt32(o);
			context.stack.Push(i);
		}

		private static void Conv_I8(MethodContext context)
		{
			object o = context.stack.Pop();
			Int64 L = System.Convert.ToInt64(o);
			context.stack.Push(L);
		}

		private static void Conv_U1(MethodContext context)
		{
			object o = context.stack.Pop();
			byte b = System.Convert.ToByte(o);
			context.stack.Push(b);
		}

		private static void Conv_U2(MethodContext context)
		{
			object o = context.stack.Pop();
			ushort us = System.Convert.ToUInt16(o);
			context.stack.Push(us);
		}

		private static void Conv_U4(MethodContext context)
		{
			object o = context.stack.Pop();
			uint ui = System.Convert.ToUInt32(o);
			context.stack.Push(ui);
		}

		private static void Conv_U8(MethodContext context)
		{
			object o = context.stack.Pop();
			ulong ul = System.Convert.ToUInt64(o);
			context.stack.Push(ul);
		}

		private static void Conv_R4(MethodContext context)
		{
			object o = context.stack.Pop();
			float f;
            // An int always lies inside the float range, so it is converted directly; any other
            // input must be a boxed float, whose infinities are clamped to float.MaxValue or
            // float.MinValue while NaN passes through unchanged.
            if (o.GetType() == typeof(int))
            {
                if ((int)o > float.MaxValue)
                {
                    f = float.MaxValue;
                }
                else if ((int)o < float.MinValue)
                {
                    f = float.MinValue;
                }
                else
                {
                    f = (int)o;
                }
                context.stack.Push(f);
                return;
            }
            if ((float)o > float.MaxValue)
            {
                f = float.MaxValue;
            }
            else if ((float)o < float.MinValue)
            {
                f = float.MinValue;
            }
            else
            {
                f = (float)o;
            }
			context.stack.Push(f);
		}

		private static void Conv_R8(MethodContext context)
		{
			object o = context.stack.Pop();
			double d;
            // An int converts exactly; any other input must be a boxed double, whose infinities
            // are clamped to double.MaxValue or double.MinValue.
            if (o.GetType() == typeof(int))
            {
                if ((int)o > double.MaxValue)
                {
                    d = double.MaxValue;
                }
                else if ((int)o < double.MinValue)
                {
                    d = double.MinValue;
                }
                else
                {
                    d = (int)o;
                }
                context.stack.Push(d);
                return;
            }
            if ((double)o > double.MaxValue)
            {
                d = double.MaxValue;
            }
            else if ((double)o < double.MinValue)
            {
                d = double.MinValue;
            }
            else
            {
                d = (double)o;
            }
			context.stack.Push(d);
		}

		#endregion

        #region helper_methods

        /// <summary>
        /// Resolve property name of instance. Usually, the name is the same as the instance's fieldname.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public string ResolvePropName(object o, string FieldName)
        {
            // Finds the designer name of a component: the field name or "$this" for the host's
            // root, Form.Name for forms, otherwise the string Name property, then a parameterless
            // getter of the root type that returns the same object, and finally FieldName.
            // Non-components get null.
            if ((o is Component) == false)
            {
                return null;
            }
            // For the root, FieldName wins whenever it is given; only a null FieldName yields
            // "$this".
            if (host != null && o == host.RootComponent)
            {
                if (FieldName != null)
                {
                    return FieldName;
                }
                return "$this";
            }
            if (o is Form)
            {
                return ((Form)o).Name;
            }

            // The return-type filter finds Name only when the property is typed string.
            PropertyInfo pi = o.GetType().GetProperty("Name", typeof(string));
            string name = null;
            if (pi != null)
            {
                    try
                    {
                        name = (string)pi.GetValue(o, null);
                    }
                    catch
                    {
                    }
            }


            if (mControlType != null)
            {
                // A component without a name is looked up through the root type's own declared
                // properties of exactly its type: each getter is interpreted and its result
                // compared by reference. Example: a property returning a contained panel names
                // that panel after the property.
                if (name == null || name == "")
                {
                    // search all properties of the root control - it may be its descendant 
                    PropertyInfo[] pis = mControlType.GetProperties(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    for (int i = 0; i < pis.Length; i++)
                    {
                        MethodInfo gmi = pis[i].GetGetMethod(true);
                        if (gmi != null)
                        {
                            if (gmi.ReturnParameter.ParameterType == o.GetType())
                            {
                                if (gmi.GetParameters().Length == 0)
                                {
                                    // call this method - it may return the inspected field
                                    MethodContext mc = new MethodContext(gmi);
                                    mc.processor = this;
                                    mc.arguments = new object[1];
                                    mc.arguments[0] = mControl;
                                    // The getter is interpreted, not invoked, so it reads the
                                    // fields table rather than the designer instance's own fields.
                                    ProcessMethod(mc);
                                    object rv = mc.stack.Pop();
                                    if (rv == o)
                                    {
                                        name = pis[i].Name;
                                        break;
                                    }
                                }
                            }
                        }
                    }


                }
            }
            // Falls back to FieldName, which may itself be null.
            if (name == null || name == "")
            {
                name = FieldName;
            }
            return name;
        }
        #endregion
        
        /// <summary>
        /// Interpreter state for one interpreted method call, so a recursive call from Call gets
        /// its own stack, locals and ip while sharing the processor.
        /// </summary>
        private class MethodContext
        {
            public OpCode code;
            /// <summary>
            /// The decoded operand of the current instruction: an absolute branch target, a
            /// resolved member, a constant or an index.
            /// </summary>
            public object operand;

            public ILProcessor processor;
            /// <summary>
            /// Argument 0 is this for instance methods; the remaining entries are the call's
            /// parameters.
            /// </summary>
            public object[] arguments;
            public object[] locals;
            public Stack<object> stack;
            public bool LastDescendant = false; // this only informs to skip processing of descendants

            /// <summary>
            /// Offset of the next byte to decode; branch handlers overwrite it with their target.
            /// </summary>
            public int ip;
            public int instruction_offset;
            /// <summary>
            /// Absolute targets of the most recently decoded switch instruction.
            /// </summary>
            public int[] cases;
            public int[] execution_count;

            public MethodBase mi;

            public MethodContext(MethodBase mi)
            {
                this.mi = mi;
            }

            /// <summary>
            /// Builds Namespace.Type.Method for messages; example: a constructor of Demo.Form1
            /// gives "Demo.Form1.ctor".
            /// </summary>
            public string MiName()
            {
                string s = mi.Name;
                // Names such as ".ctor" have a dot first, so no dot is added between type and name.
                if (s.Length > 0 && s[0] == '.')
                {
                    s = mi.DeclaringType.FullName + s;
                }
                else
                {
                    s = mi.DeclaringType.FullName + "." + s;
                }
               return s;
            }

        }

        /// <summary>
        /// Marker for the address of local Index, produced by ldloca; handlers dereference it
        /// against the current context's locals, so it only has meaning inside the method that
        /// created it.
        /// </summary>
        private class PointerToLocal
        {
            public int Index;
            public PointerToLocal(int AIndex)
            {
                Index = AIndex;
            }

        }

        /// <summary>
        /// Marker for a field address from ldflda or ldsflda: the field plus its owner, which is
        /// null for a static field.
        /// </summary>
        private class PointerToField
        {
            public FieldInfo fi;
            public object o;
            public PointerToField(FieldInfo fi, object o)
            {
                this.fi = fi;
                this.o = o;
            }
        }
    }
}
