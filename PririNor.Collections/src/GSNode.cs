/*
 * Tree node built on GSAItem: each node holds an optional parent and an ArrayList of children.
 * AddChild only appends to the child list and never sets the child's Parent, so callers set both
 * links. A node counts as a root when it has no parent, and as a leaf when its child list is null
 * or empty.
 */
using System.Collections;

namespace PririNor.Collections
{
    public class GSNode : GSAItem
    {
        #region Fields
        protected GSNode _objParent;
        protected ArrayList _objChildren;
        #endregion

        #region Constructor

        public GSNode()
            : base()
        {
            _objChildren = new ArrayList();
        }
        #endregion

        public bool IsRoot()
        {
            if (_objParent == null)
            {
                return true;
            }
            return false;
        }

        public bool IsLeaf()
        {
            if (_objChildren == null || _objChildren.Count == 0)
            {
                return true;
            }
            return false;
        }

        public void AddChild(GSNode objNode)
        {
            // The Children setter can assign null, so the list is recreated before adding.
            if (_objChildren == null)
            {
                _objChildren = new ArrayList();
            }
            _objChildren.Add(objNode);
        }

        #region Properties
        public GSNode Parent
        {
            get
            {
                return _objParent;
            }
            set
            {
                _objParent = value;
            }
        }

        public ArrayList Children
        {
            get
            {
                return _objChildren;
            }
            set
            {
                _objChildren = value;
            }
        }
        #endregion
    }
}
