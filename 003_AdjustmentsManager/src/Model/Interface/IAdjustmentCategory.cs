/*
 * Describes a category that has a name, a description and members held as untyped objects.
 */
using System.Collections.Generic;

namespace AdjustmentsManager.Model.Interface
{
    public interface IAdjustmentCategory
    {
        string Name { get; set; }
        string Description { get; set; }
        List<object> Members { get; set; }

    }
}
