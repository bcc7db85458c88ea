// Stand-in for the EasyButtons editor plugin: the [Button] attribute only marks methods (no inspector here).
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
    }
}
