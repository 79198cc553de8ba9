/*
 * Declares a marker attribute for properties and an empty MonoBehaviour base class.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : System.Attribute
{

}

namespace ExposeProperty
{
    public class ExposableMonobehaviour : MonoBehaviour
    {
    }
}
