/*
 * Holds one node of a tree of DLMS objects: either a value tag or a struct or root node that only
 * groups children. It raises PropertyChanged for the fields a view binds to. The full constructor
 * normalizes the attribute index, array data type and scale, then sets Enable only when the data
 * type, object class and required fields fall within the accepted lists. Checking has three
 * states: setting Check pushes the value down to enabled children, and each change climbs back up
 * through UpdateCheck so a parent reflects its children. The private Block flag, set on the node
 * currently pushing or recomputing, keeps these two walks from re-entering each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Globalization;

namespace DlmsImport
{
    public class DlmsTag: INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Set while this node pushes Check to its children or recomputes its own Check from them.
        /// A child whose Parent has Block set does not call back into that parent's UpdateCheck.
        /// UpdateCheck also sets it so that storing the derived value does not push that value back
        /// down.
        /// </summary>
        private bool Block = false;

        /// <summary>
        /// Null for a root, and Clone uses that to choose the root constructor. Check changes climb
        /// upward through this link.
        /// </summary>
        public DlmsTag Parent = null;

        public int StateRead { set; get; }
        public string Name { set; get; }
        /// <summary>
        /// Derives this node's Check from its children. Any null child gives null, all true gives
        /// true and all false gives false. A mix of true and false with no null, or no children at
        /// all, leaves newcheck at null. Example: children true and false give null, while true and
        /// true give true.
        /// </summary>
        public void UpdateCheck()
        {
            bool Checked = false, UnChecked=false, IsNull=false;
            foreach (var tag in Child)
            {
                if(tag.Check == true)
                {
                    Checked = true;
                }
                if(tag.Check == false)
                {
                    UnChecked = true;
                }
                if(tag.Check == null)
                {
                    IsNull = true;
                }

                // Once all three states have been seen the result cannot change, so the scan stops
                // early.
                if(Checked && UnChecked && IsNull)
                {
                    break;
                }
            }
            bool? newcheck = null;
            if (IsNull)
            {
                newcheck = null;
            }
            else if (Checked && !UnChecked)
            {
                newcheck = true;
            }
            else if (!Checked)
            {
                if (UnChecked)
                {
                    newcheck = false;
                }
            }

            // With Block set, the Check setter stores the derived value without pushing it back to
            // the children. It still calls the parent's UpdateCheck, so the recompute carries on
            // up to the root.
            Block = true;
            if (newcheck != Check)
            {
                Check = newcheck;
            }
            Block = false;
        }
        public string FullName { set; get; }

        private bool? _Check;
        /// <summary>
        /// A new value is stored, then pushed into every enabled child whose value differs, and
        /// each child recurses into its own children. The parent is then asked to recompute unless
        /// it is the node currently pushing. Disabled children keep their value, so this node may
        /// end up holding a value its children alone would not give. PropertyChanged is raised even
        /// when the value did not change.
        /// </summary>
        public bool? Check
        {
            set
            {
                if (_Check != value)
                {
                    _Check = value;
                    if (!Block)
                    {
                        // Blocking here stops each child's setter from calling back into this
                        // node's UpdateCheck while the loop is still running.
                        Block = true;
                        foreach (var tag in Child)
                        {
                            if (tag.Enable)
                            {
                                if (tag.Check != value)
                                {
                                    tag.Check = value;
                                }
                            }
                        }
                        Block = false;
                    }
                    if ((Parent != null) && (!Parent.Block))
                    {
                        Parent.UpdateCheck();
                    }
                }
                OnPropertyChanged("Check");
            }

            get
            {
                return _Check;
            }
        }

        private bool enable = false;
        public bool Enable
        {
            set
            {
                enable = value;
                OnPropertyChanged("Enable");
            }
            get { return enable; }
        }
        public string OBIS { set; get; }
        public string DataType { set; get; }
        public string DlmsType { set; get; }
        private string scale;
        public string Scale
        {
            set
            {
                scale = value;
                OnPropertyChanged("Scale");
            }
            get
            {
                return scale;
            }
        }
        private string unit;
        public string Unit
        {
            set
            {
                unit = value;
                OnPropertyChanged("Unit");
            }
            get
            {
                return unit;
            }
        }
        public string AttributeIndex { set; get; }
        public string CaptureObjectOBIS { set; get; }

        private string currentValue;
        public string CurrentValue
        {
            set
            {
                currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
            get
            {
                return currentValue;
            }
        }

        public bool IsStruct;
        
        public bool? RW;

        /// <summary>
        /// Text form of RW for display: null gives an empty string, false gives "ReadOnly" and true
        /// gives "ReadWrite".
        /// </summary>
        public string RWValue
        {
            get
            {
                if (!RW.HasValue)
                {
                    return "";
                }
                else
                {
                    if (RW.Value == false)
                    {
                        return "ReadOnly";
                    }
                    else
                    {
                        return "ReadWrite";
                    }
                }
            }
            set
            {
                // Struct nodes carry no access right, so any text clears RW. For other nodes, any
                // text other than "ReadWrite" gives false.
                if (IsStruct)
                {
                    RW = null;
                }
                else
                {
                    RW = (value == "ReadWrite");
                }
                OnPropertyChanged("RWValue");
            }

        }

        public int NumByte;
        public int NumBit;
        public string Comment { set; get; }
        public List<DlmsTag> Child = new List<DlmsTag>();

        /// <summary>
        /// Lower-case data type names the full constructor accepts. The comparison happens after
        /// the input is lowered and, for arrays, after the element type is taken out.
        /// </summary>
        private static List<string> SupportType = new List<string>()
        {
            "byte",
            "sbyte",
            "int16",
            "int32",
            "uint16",
            "uint32",
            "int64",
            "uint64",
            "datetime",
            "float",
            "double",
            "string",
            "bool",
        };
        /// <summary>
        /// Object class names matched exactly, including case, against DlmsType; a tag with any
        /// other class is left disabled.
        /// </summary>
        string[] DlmsSupportTypes = new string[]
        {
            "Data (IC:1)",
            "Register (IC:3)",
            "ProfileGeneric (IC:7)",
            "ExtendedRegister (IC:4)",
            "ExtendedRegister (IC:4)",
            "DemandRegister (IC:5)",
        };
        /// <summary>
        /// Builds a value tag and decides Enable. _Check is written straight to the field, so
        /// building a node neither propagates nor announces a check change.
        /// </summary>
        public DlmsTag(string NameIn, string FullNameIn, string ObisIn, string DataTypeIn, string DlmsTypeIn, string ScaleIn, string UnitIn, string AttributeIndexIn, string CaptureObjectOBISIn, string CommentIn, string ValueIn)
        {
            _Check = false;
            CurrentValue = ValueIn;

            Name = NameIn;
            OBIS = ObisIn;
            Unit = UnitIn;
            FullName = FullNameIn;
            DataType = DataTypeIn;
            AttributeIndex = AttributeIndexIn;
            // An empty index defaults to "2". A non-numeric or null one is cleared here and then
            // replaced with "Hours" below, so AttributeIndex never ends up empty. Example: ""
            // gives "2", "3" stays "3", and "x" gives "Hours".
            if (AttributeIndex != string.Empty)
            {
                if (!int.TryParse(AttributeIndex, out int x))
                {
                    AttributeIndex = "";
                }
            }
            else
            {
                AttributeIndex = "2";
            }

            CaptureObjectOBIS = CaptureObjectOBISIn;
            if (AttributeIndex == string.Empty)
            {
                AttributeIndex = "Hours";
            }
            Comment = CommentIn;
            DlmsType = DlmsTypeIn;

            IsStruct = false;
            RW = false;

            // Only this local copy is lowered; the DataType property keeps the caller's spelling.
            DataTypeIn = DataTypeIn.ToLower();

            if (DataTypeIn.IndexOf("array") >= 0)
            {
                // An array type must split into exactly two parts around "of", the second being
                // the element type: "array of uint16" gives "uint16". Any other shape leaves the
                // tag disabled and returns before Scale is set and the remaining checks run.
                var parts = DataTypeIn.Split(new string[] { "of" }, StringSplitOptions.None);
                if (parts.Length != 2)
                {
                    Enable = false;
                    return;
                }
                DataTypeIn = parts[1].Trim(' ');
            }

            Scale = ScaleIn;
            // An empty or zero scale means a factor of 1. A scale that does not parse as an
            // invariant-culture number, such as non-numeric text or null, becomes empty and so
            // disables the tag.
            if ((Scale == "") || (Scale == "0"))
            {
                Scale = "1";
            }

            try
            {
                double.Parse(Scale, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Scale = "";
            }

            // Enable is true only when the element type is supported, the name, OBIS, attribute
            // index, class and scale are all non-empty, and the class is a listed one.
            if (
                    (SupportType.IndexOf(DataTypeIn) < 0) ||
                    (NameIn == "") ||
                    (OBIS == "") ||
                    (AttributeIndex == "") ||
                    (DlmsType == "") ||
                    (Scale == "") ||
                    (Array.FindIndex(DlmsSupportTypes, x => { return x == DlmsType; }) < 0)
                )
            {
                Enable = false;
            }
            else
            {
                Enable = true;
            }
        }

        public DlmsTag(string NameIn, string FullNameIn, string ObisIn, string DataTypeIn, string DlmsTypeIn, string ScaleIn, string UnitIn, string AttributeIndexIn, string CaptureObjectOBISIn, string CommentIn, string ValueIn, ref DlmsTag ParentIn):
            this(NameIn, FullNameIn, ObisIn, DataTypeIn, DlmsTypeIn, ScaleIn, UnitIn, AttributeIndexIn, CaptureObjectOBISIn, CommentIn, ValueIn)
        {
            Parent = ParentIn;
        }
        /// <summary>
        /// Struct node: IsStruct makes RWValue keep RW null, and it is enabled so a parent's Check
        /// reaches it and, through it, its children.
        /// </summary>
        public DlmsTag(string NameIn, string CommentIn, ref DlmsTag ParentIn)
        {
            _Check = false;
            Name = NameIn;
            Comment = CommentIn;
            Parent = ParentIn;
            IsStruct = true;
            Enable = true;
        }

        /// <summary>
        /// Root node with no Parent; Clone rebuilds any parentless node through this constructor,
        /// via the overload that also takes a check value.
        /// </summary>
        public DlmsTag(string NameIn)
        {
            _Check = false;
            Name = NameIn;
            IsStruct = true;
            Enable = true;
        }

        public DlmsTag()
        {

        }

        /// <summary>
        /// These overloads write _Check directly after the base constructor has run, with no
        /// propagation and no PropertyChanged.
        /// </summary>
        public DlmsTag(string NameIn, string FullNameIn, string ObisIn, string DataTypeIn, string DlmsTypeIn, string ScaleIn, string UnitIn, string AttributeIndexIn, string CaptureObjectOBISIn, string CommentIn, string ValueIn, bool? CheckIn, ref DlmsTag ParentIn) : this(NameIn, FullNameIn, ObisIn, DataTypeIn, DlmsTypeIn, ScaleIn, UnitIn, AttributeIndexIn, CaptureObjectOBISIn, CommentIn, ValueIn)
        {
            Parent = ParentIn;
            _Check = CheckIn;
        }
        public DlmsTag(string NameIn, string CommentIn, bool? CheckIn, ref DlmsTag ParentIn) : this(NameIn, CommentIn, ref ParentIn)
        {
            _Check = CheckIn;
        }

        public DlmsTag(string NameIn, bool? CheckIn) : this(NameIn)
        {
            _Check = CheckIn;
        }

        /// <summary>
        /// The constructor is chosen by the node's shape: a root, a struct node with no DataType,
        /// or a full tag. The full constructor runs again, so Enable and the normalized fields are
        /// worked out anew, and the access (RW) is copied. The clone shares this node's Parent, and
        /// each cloned child has the clone as its Parent.
        /// </summary>
        public object Clone()
        {
            DlmsTag clone;
            if(Parent == null)
            {
                clone = new DlmsTag(Name, Check);
            }
            else if (DataType == null)
            {
                clone = new DlmsTag(Name, Comment, Check, ref Parent);
            }
            else
            {
                clone = new DlmsTag(Name, FullName, OBIS, DataType, DlmsType, Scale, Unit, AttributeIndex, CaptureObjectOBIS, Comment, CurrentValue, Check, ref Parent);
                clone.RW = RW;
            }

            // Children are cloned recursively and reparented to the clone, so the copy is a
            // separate subtree. The clone itself is not added to its Parent's Child list.
            foreach (var child in Child)
            {
                var cloneChild = (DlmsTag)child.Clone();
                cloneChild.Parent = clone;
                clone.Child.Add(cloneChild);
            }
            return clone;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property when any handler is attached; with none
        /// attached it does nothing.
        /// </summary>
        public void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
