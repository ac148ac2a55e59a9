using System;
using System.Collections.Generic;
using System.Linq;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// A node of a result tree. Nodes of two trees that stand for the same rule or trace are equal, so
    /// a search result can be looked up in the tree of all applications.
    /// </summary>
    public class ResultTreeNode : IResultTreeNode
    {
        private readonly List<IResultTreeNode> _childNodes = new List<IResultTreeNode>();

        public ResultTreeNode(long id, string name, ResultTreeNodeType type, Uri image = null, long size = 0)
        {
            Id = id;
            Name = name;
            TreeNodeType = type;
            Image = image;
            OwnSize = size;
        }

        public long Id { get; }

        public string Name { get; }

        public ResultTreeNodeType TreeNodeType { get; }

        public IEnumerable<IResultTreeNode> ChildNodes => _childNodes;

        public Uri Image { get; }

        private long OwnSize { get; }

        public long CleanDataSize => OwnSize + _childNodes.Sum(node => node.CleanDataSize);

        /// <summary>
        /// Kept in the blacklist of Settings.Current by the node's id; traces themselves are never
        /// listed.
        /// </summary>
        public bool IgnoredByCleaner
        {
            get { return Settings.Current.BlacklistedIds.Contains(Id); }
            set
            {
                if (value && !IgnoredByCleaner)
                    Settings.Current.BlacklistedIds.Add(Id);
                else if (!value)
                    Settings.Current.BlacklistedIds.RemoveAll(id => id == Id);
            }
        }

        public void Add(IResultTreeNode node)
        {
            _childNodes.Add(node);
        }

        public string GetDisplayName(bool german)
        {
            return Name;
        }

        public IResultTreeNode GetChildNodeWithName(string name)
        {
            return _childNodes.FirstOrDefault(node => node.Name == name);
        }

        public IEnumerable<IResultTreeNode> GetAllSubnodesOfType(ResultTreeNodeType type)
        {
            foreach (IResultTreeNode child in _childNodes)
            {
                if (child.TreeNodeType == type)
                    yield return child;
                foreach (IResultTreeNode node in child.GetAllSubnodesOfType(type))
                    yield return node;
            }
        }

        public override bool Equals(object obj)
        {
            var node = obj as IResultTreeNode;
            return node != null && node.Id == Id && node.TreeNodeType == TreeNodeType && node.Name == Name;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
