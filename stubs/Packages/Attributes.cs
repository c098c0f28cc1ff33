// Stand-ins for the attributes of Tremble (TinyGoose.Tremble) and Unity Visual Scripting that the
// scripts carry. They only mark the classes and fields.
using System;

namespace TinyGoose.Tremble
{
    public class PrefabEntityAttribute : Attribute
    {
    }
}

namespace Unity.VisualScripting
{
    public class DoNotSerializeAttribute : Attribute
    {
    }
}
