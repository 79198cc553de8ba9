/*
 * Declares a map interaction tool with no members of its own; everything comes from
 * AbstractMapInteractionTool, built with the arguments true and false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Jalmeria.Map;
using Jalmeria.Map.Physics;
using Jalmeria.Item;
using Jalmeria.UI.Tab;
using UnityEngine.UI;
using Jalmeria.Item.Tool;
using Jalmeria.Recipe;
using Jalmeria.Map.Animation;
using Jalmeria.Building;
using DG.Tweening;
using Jalmeria.Map.Renderer;

namespace Jalmeria.Village.Manager
{
    public class StoreTool : AbstractMapInteractionTool
    {
        public StoreTool() : base(true, false)
        {
        
        }
    }
}
