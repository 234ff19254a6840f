/*
 * Supplies the tag tree to the tree control. A null parent yields the top-level Tags, and any
 * other BacnetTag yields its Child list.
 */
using Aga.Controls.Tree;
using System.Collections;
using System.Collections.Generic;

namespace BacnetImport
{
    public class RegistryModel : ITreeModel
    {
        public List<BacnetTag> Tags = new List<BacnetTag>(); 

        /// <summary>
        /// This is an iterator, so the Tags check runs only when the result is enumerated. A parent
        /// that is neither null nor a BacnetTag yields nothing.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (Tags != null)
            {
                BacnetTag BacT = parent as BacnetTag;
                if (parent == null)
                {
                    foreach (var t1 in Tags)
                        yield return t1;
                }
                else if (BacT != null)
                {
                    foreach (var t1 in BacT.Child)
                        yield return t1;
                }

            }
        }

        /// <summary>
        /// Objects that are not BacnetTag, including null, report no children, which matches what
        /// GetChildren yields for them.
        /// </summary>
        public bool HasChildren(object parent)
        {
            var SObj = parent as BacnetTag;
            if (SObj == null)
                return false;
            if (SObj.Child.Count > 0)
                return true;
            return false;
        }
    }
}
