using System.Collections.Generic;

namespace CPIXML.Model.Common
{
    /// <summary>
    /// A node of a tree that can list its children.
    /// </summary>
    public interface IParent<T>
    {
        IEnumerable<T> GetChildren();
    }
}
