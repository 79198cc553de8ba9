/*
 * Declares a DefaultTool subclass that adds nothing beyond an empty constructor.
 */
using Jalmeria.Map;
using Jalmeria.UI.Tab.Content;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Village.Manager
{
    public class TopMovingParchmentTool : DefaultTool
    {
        public TopMovingParchmentTool()
        {
        }
    }
}
