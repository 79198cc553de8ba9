/*
 * Declares a subclass of UIOnMapGraphics that adds no members of its own.
 */
namespace Jalmeria.Map.Graphics {
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildingSiteUIOnMapGraphics : UIOnMapGraphics
{
}
}
