/*
 * A BACnet tag tree node with a tri-state check that stays consistent across the tree. Setting
 * Check pushes the value down to enabled children, then asks Parent to recompute through
 * UpdateCheck. The private Block flag keeps that push-down and the parent recompute from calling
 * back into each other. The full constructors enable a node only for a supported, complete leaf,
 * while the short ones create enabled group nodes. Clone copies a whole subtree, and
 * PropertyChanged serves data binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BacnetImport
{
    [System.SerializableAttribute()]
    public class BacnetTag
        : INotifyPropertyChanged, ICloneable
    {
        public int StateRead { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        private bool Block = false;
        public BacnetTag Parent;
        /// <summary>
        /// Derives the check state from the children. Any null child gives null, all true gives
        /// true and all false gives false; a mix of true and false, or no children, also gives
        /// null. For example, children {true, false} give null. Block is held during the assignment
        /// so the setter does not push the result back down, but it still notifies and recomputes
        /// the parent.
        /// </summary>
        public void UpdateCheck()
        {
            bool checkIsTrue = false;
            bool checkIsFalse = false;
            bool checkIsNull = false;
            foreach (var child in Child)
            {
                if (child.Check == true) checkIsTrue = true;
                if (child.Check == false) checkIsFalse = true;
                if (child.Check == null) checkIsNull = true;
                if (checkIsTrue && checkIsFalse && checkIsNull) break;
            }
            bool? _check = null;
            if (checkIsNull) _check = null;
            else if (checkIsTrue && !checkIsFalse) _check = true;
            else if (!checkIsTrue && checkIsFalse) _check = false;

            Block = true;
            if (_check != Check) Check = _check;
            Block = false;
        }
        private bool? _Check = false;
        public bool? Check
        {
            get {
                    return _Check;

            }
            set
            {
                if (_Check != value)
                {
                    _Check = value;
                    // A direct set pushes the value to each enabled child that differs. Block is
                    // held during the loop so each child's setter skips calling this node's
                    // UpdateCheck.
                    if (!Block)
                    {
                        Block = true;
                        foreach (var child in Child)
                        {
                            // Disabled children keep their own value, so a later UpdateCheck on
                            // this node can turn a true or false into null.
                            if (child.Enable && child.Check != value)
                            {
                                child.Check = value;
                            }
                        }
                        Block = false;
                    }
                    if (Parent != null && !Parent.Block) Parent.UpdateCheck();
                }
                // Raised on every assignment, including one that leaves the value unchanged.
                OnPropertyChanged("Check");
            }
        }

        private bool enable;
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                OnPropertyChanged("Enable");
            }
        }

        public string Object { get; set; }

        public string Number { get; set; }

        public string Property { get; set; }

        public string DataType { get; set; }

        public System.Nullable<bool> RW = null;
        /// <summary>
        /// A null RW, left by the constructors without an access string, reads as an empty string.
        /// On set, only the exact text "ReadWrite" gives true, so "ReadOnly", any other text or
        /// null all give false.
        /// </summary>
        public string RWValue
        {
            get {
                if (RW == null) { return ""; }
                else if (RW == false) { return "ReadOnly"; }
                else { return "ReadWrite"; }
            }
            set {
                RW = value== "ReadWrite";
                OnPropertyChanged("RWValue");
            }
        }
        public string Description { get; set; }

        private string currentValue;
        public string CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }

        /// <summary>
        /// Data type names accepted for an importable tag; the comparison is exact and
        /// case-sensitive, so "Int32" is not accepted.
        /// </summary>
        private static List<string> SupportType = new List<string> {
            "byte", "sbyte", "int16", "int32", "uint16", "uint32",
            "int64", "uint64", "datetime", "float", "double", "string", "bool"
        };

        public List<BacnetTag> Child = new List<BacnetTag>();

        public BacnetTag(string NameIn,
            string FullNameIn,
            string ObjectIn,
            string NumberIn,
            string PropertyIn,
            string DataTypeIn,
            string AccessIn,
            string CommentIn,
            string ValueIn)
        {
            Name = NameIn;
            Object = ObjectIn;
            FullName = FullNameIn;
            Number = NumberIn;
            DataType = DataTypeIn;
            Property = PropertyIn;
            RWValue = AccessIn;
            Description = CommentIn;
            if (Description == null) Description = "";
            CurrentValue = ValueIn;
            int num;
            // A non-numeric Number is cleared so the enable test below fails; for example, "12a"
            // becomes "" and the tag is disabled, while "12" is kept.
            if (Number != string.Empty && int.TryParse(Number, out num) == false) Number = "";
            // Only a supported data type with a non-empty name, object, number and data type
            // yields an enabled leaf.
            if (SupportType.IndexOf(DataTypeIn) >= 0 && NameIn != "" && Object != "" && Number != "" && DataType != "") Enable = true;
            else Enable = false;
        }
        public BacnetTag(string NameIn,
            string FullNameIn,
            string ObjectIn,
            string NumberIn,
            string PropertyIn,
            string DataTypeIn,
            string AccessIn,
            string CommentIn,
            string ValueIn,
             ref BacnetTag ParentIn) : this(NameIn, FullNameIn, ObjectIn, NumberIn, PropertyIn, DataTypeIn, AccessIn, CommentIn, ValueIn)
        {
            Parent = ParentIn;
        }
        public BacnetTag(string NameIn,
            string CommentIn,
            ref BacnetTag ParentIn)
        {
            Name = NameIn;
            Parent = ParentIn;
            Enable = true;
        }
        public BacnetTag(string NameIn)
        {
            Name = NameIn;
            Enable = true;
        }

        public BacnetTag() : base()
        {

        }

        public BacnetTag(string NameIn,
            string FullNameIn,
            string ObjectIn,
            string NumberIn,
            string PropertyIn,
            string DataTypeIn,
            string AccessIn,
            string CommentIn,
            string ValueIn,
            bool? CheckIn,
             ref BacnetTag ParentIn) : this(NameIn, FullNameIn, ObjectIn, NumberIn, PropertyIn, DataTypeIn, AccessIn, CommentIn, ValueIn, ref ParentIn)
        {
            // Assigned to the field rather than to Check, so the initial state neither propagates
            // to children or parent nor raises PropertyChanged.
            _Check = CheckIn;
        }
        public BacnetTag(string NameIn,
            string CommentIn,
            bool? CheckIn,
            ref BacnetTag ParentIn) : this(NameIn, CommentIn, ref ParentIn)
        {
            _Check = CheckIn;
        }
        public BacnetTag(string NameIn, bool? CheckIn) : this(NameIn)
        {
            _Check = CheckIn;
        }

        /// <summary>
        /// Deep copy. A node without Parent copies only Name and Check, a node without DataType
        /// copies as a group with Name, Description and Check, and any other node copies all
        /// fields. The copy keeps the original's Parent, while each cloned child is relinked to the
        /// new copy.
        /// </summary>
        public object Clone()
        {
            BacnetTag result;
            if (Parent == null)  result = new BacnetTag(this.Name, this.Check);
            else if (DataType == null) result = new BacnetTag(Name, Description, Check, ref Parent);
            else result = new BacnetTag(Name, FullName, Object, Number, Property, DataType, RWValue, Description, CurrentValue, Check, ref Parent);
            foreach(var child in Child) {
                var addChild = (BacnetTag)child.Clone();
                addChild.Parent = result;
                result.Child.Add(addChild);
            }
            return result;
        }

        /// <summary>
        /// Kept out of binary serialization so event handlers are not serialized with the tag.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
