using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// The warning effect's settings asset; this code reads none of its values yet.
    /// </summary>
    public class WarningConfig : ScriptableObject
    {
    }
}
