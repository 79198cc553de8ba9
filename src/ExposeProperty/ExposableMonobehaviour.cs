using System;
using UnityEngine;

namespace ExposeProperty
{
    /// <summary>
    /// Marks properties that are meant to be exposed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExposePropertyAttribute : System.Attribute
    {

    }
    /// <summary>
    /// Empty base class for behaviours with exposed properties.
    /// </summary>
    public class ExposableMonobehaviour : MonoBehaviour
    {
    }
}
