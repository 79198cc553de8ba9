/*
 * Report carrying the icon sprites of buildings that were destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.EventReport
{
    public class DestroyedBuildingsReport : AbstractReport
	{
        public List<Sprite> destroyedBuildingIcons;
    }
}
