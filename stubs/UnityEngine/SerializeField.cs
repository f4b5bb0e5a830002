// Stand-in for UnityEngine.SerializeField: a private field Unity serializes (Instantiate copies it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
