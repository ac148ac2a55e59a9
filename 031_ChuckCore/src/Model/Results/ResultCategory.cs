/*
 * Builds the tree of result categories, each made from a category pattern and holding child
 * categories and the states found for it. The add methods skip items already present, and
 * truncation removes empty branches from the bottom up.
 */
using System;
using System.Collections.Generic;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model.Results
{
    /// <summary>
    /// This holds the tree structure
    /// </summary>
    public class ResultCategory
    {
        private string _name;
        private readonly List<ResultCategory> _childCategories = new List<ResultCategory>();
        private List<AbstractState> _childStates = new List<AbstractState>();
        private CCategoryPattern _categoryPattern;

        public CCategoryPattern CategoryPattern { get { return this._categoryPattern; } }

        /// <summary>
        /// The lists are returned directly, so callers can add to them without the duplicate check.
        /// </summary>
        public List<ResultCategory> Categories
        {
            get { return this._childCategories; }
        }

        public List<AbstractState> States
        {
            get { return this._childStates; }
        }

    
        public ResultCategory(CCategoryPattern categoryPattern)
        {
            // categoryPattern must not be null; its name is copied once.
            this._name = categoryPattern.Name;
            this._categoryPattern = categoryPattern;
        }

        public void AddChildCategory(ResultCategory cat)
        {
            // List.Contains uses Equals, which none of the classes shown override, so duplicates
            // are judged by reference, with a linear scan per add.
            if (!this._childCategories.Contains(cat))
            {
                this._childCategories.Add(cat);
            }
        }
  
        public void AddChildState(AbstractState state)
        {
            if (!this._childStates.Contains(state))
            {
                this._childStates.Add(state);
            }
        }

        /// <summary>
        /// Truncate - recursively drop all child categories that contain no categories and no states
        /// </summary>
        /// <param name="group">Truncate by group</param>
        public void TruncateForGroup(CGroup group)
        {
            List<ResultCategory> categoriesForDelete = new List<ResultCategory>();
            foreach (ResultCategory childCategory in this._childCategories)
            {
                // Children are truncated first, so a category whose children all became empty is
                // itself removed in the same pass; the category this is called on is never
                // removed.
                childCategory.TruncateForGroup(group);
                if (childCategory.Categories.Count == 0 && childCategory.States.Count == 0)
                {
                    categoriesForDelete.Add(childCategory);
                }
            }

            // Removal waits until after the loop because changing a List during foreach throws
            // InvalidOperationException.
            foreach (ResultCategory resultCategory in categoriesForDelete)
            {
                this._childCategories.Remove(resultCategory);
            }
        }


      
    }
}
