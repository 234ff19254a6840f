using Aga.Controls.Tree;
using System.Collections;
using System.Collections.Generic;

namespace DlmsImport
{
    public class RegistryModel : ITreeModel
    {
        public List<DlmsTag> Tags = new List<DlmsTag>();

        /// <summary>
        /// A null parent is the root and yields the top-level tags.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            var tag = parent as DlmsTag;
            return parent == null ? Tags : tag != null ? tag.Child : new List<DlmsTag>();
        }

        public bool HasChildren(object parent)
        {
            var tag = parent as DlmsTag;
            return tag != null && tag.Child.Count > 0;
        }
    }
}
