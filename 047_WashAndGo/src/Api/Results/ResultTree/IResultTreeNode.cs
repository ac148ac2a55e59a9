using System;
using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree
{
    public interface IResultTreeNode
    {
        long Id { get; }

        string Name { get; }

        ResultTreeNodeType TreeNodeType { get; }

        IEnumerable<IResultTreeNode> ChildNodes { get; }

        /// <summary>A picture of the application, or null.</summary>
        Uri Image { get; }

        /// <summary>Bytes the traces below this node take on disk.</summary>
        long CleanDataSize { get; }

        /// <summary>Whether the user left this application or category out of cleaning.</summary>
        bool IgnoredByCleaner { get; set; }

        string GetDisplayName(bool german);

        IResultTreeNode GetChildNodeWithName(string name);

        IEnumerable<IResultTreeNode> GetAllSubnodesOfType(ResultTreeNodeType type);
    }
}
