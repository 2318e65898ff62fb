using UnityEngine;

namespace Calrano
{
    /// <summary>
    /// Marks a field the inspector shows read-only; the drawer is editor code.
    /// </summary>
    public class ShowOnlyAttribute : PropertyAttribute
    {
    }
}
