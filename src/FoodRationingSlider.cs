/*
 * Declares a component with no members, so it adds no behaviour.
 */
using UnityEngine;
using Jalmeria.Audio;

public class FoodRationingSlider : MonoBehaviour
{
}
